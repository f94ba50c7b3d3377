// Stand-in for UnityEngine.Camera (Unity engine): an orthographic camera mapping screen, viewport and world points.
namespace UnityEngine
{
    /// <summary>
    /// Screen-to-world mapping ignores the camera's rotation, which Unity applies.
    /// </summary>
    public class Camera : Behaviour
    {
        static Camera cached;

        public float orthographicSize { get; set; } = 5f;

        /// <summary>The scene's first active camera, one created when there is none.</summary>
        public static Camera main
        {
            get
            {
                // Tags are ignored here; Unity requires the MainCamera tag and returns null
                // instead of creating a camera.
                if (!(cached && cached.isActiveAndEnabled))
                {
                    Camera[] cameras = FindObjectsOfType<Camera>();
                    cached = cameras.Length > 0 ? cameras[0] : new GameObject("Main Camera").AddComponent<Camera>();
                }
                return cached;
            }
        }

        /// <summary>World units per screen pixel.</summary>
        float unit => 2f * orthographicSize / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / unit + Screen.width / 2f, (p.y - c.y) / unit + Screen.height / 2f, p.z - c.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 p)
        {
            return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 p)
        {
            return new Vector3(p.x * Screen.width, p.y * Screen.height, p.z);
        }
    }
}
