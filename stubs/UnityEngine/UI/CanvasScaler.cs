// Stand-in for UnityEngine.UI.CanvasScaler (Unity UI): the canvas' reference resolution, plain state. It is the screen's
// 1920x1080, the reference at which the engine lays a canvas out as the stand-in's Canvas is (screen-sized, scale 1).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(1920f, 1080f);
    }
}
