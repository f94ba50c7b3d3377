// Stand-in for UnityEngine.UI.CanvasScaler (Unity UI): the canvas' reference resolution, plain state.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
    }
}
