// Stand-in for UnityEngine.UI.RawImage (Unity UI): a texture on a canvas, plain state.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }
}
