// Stand-in for UnityEngine.Renderer (Unity engine): draw order as plain state (nothing is drawn).
namespace UnityEngine
{
    public class Renderer : Component
    {
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }

        /// <summary>Seen by a camera: here, whenever its object is active.</summary>
        public bool isVisible => go.activeInHierarchy;
    }
}
