// Stand-in for UnityEngine.Input (Unity engine): the mouse rests at the screen's centre; buttons are held in the
// frames the start holds them ("Mouse0", "Mouse1", ...) with EngineLoop.Press, down in the first of them.
namespace UnityEngine
{
    public static class Input
    {
        public static Vector3 mousePosition => new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);

        public static Vector2 mouseScrollDelta => Vector2.zero;

        public static bool GetMouseButton(int button)
        {
            return EngineLoop.IsPressed("Mouse" + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return EngineLoop.IsPressedDown("Mouse" + button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return EngineLoop.IsReleased("Mouse" + button);
        }
    }
}
