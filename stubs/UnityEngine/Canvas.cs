// Stand-in for UnityEngine.Canvas (Unity engine): a UI root; its rectangle is the screen's size.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        void Awake()
        {
            ((RectTransform)transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        }
    }
}
