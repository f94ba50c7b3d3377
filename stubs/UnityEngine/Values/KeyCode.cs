// Stand-in for UnityEngine.KeyCode (Unity engine): the key codes the game reads, with the engine's values.
namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
        H = 104,
        M = 109,
        RightControl = 305,
        LeftControl = 306
    }
}
