// Stand-in for UnityEngine.UI.SpriteState (Unity UI): the sprites a control shows in its states.
namespace UnityEngine.UI
{
    public struct SpriteState
    {
        public Sprite disabledSprite { get; set; }
        public Sprite pressedSprite { get; set; }
    }
}
