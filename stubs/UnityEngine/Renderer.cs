// Stand-in for UnityEngine.Renderer (Unity engine): draw order as plain state (nothing is drawn).
namespace UnityEngine
{
    public class Renderer : Component
    {
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }

        /// <summary>Seen by the main camera: active, and its position on the screen.</summary>
        public bool isVisible
        {
            get
            {
                Vector3 p = Camera.main.WorldToScreenPoint(transform.position);
                return go.activeInHierarchy && p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height;
            }
        }
    }
}
