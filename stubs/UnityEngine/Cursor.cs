// Stand-in for UnityEngine.Cursor (Unity engine): the lock mode and cursor image are plain state.
namespace UnityEngine
{
    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }

        internal static Texture2D texture;

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            Cursor.texture = texture;
        }
    }
}
