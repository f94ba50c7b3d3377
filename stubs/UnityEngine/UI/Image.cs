// Stand-in for UnityEngine.UI.Image (Unity UI): a sprite on a canvas; sprite and fill are plain state.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        /// <summary>How much of the image shows, 0 to 1 (clamped, as in the engine).</summary>
        public float fillAmount
        {
            get => fill;
            set => fill = Mathf.Clamp01(value);
        }
        public bool preserveAspect { get; set; }

        float fill = 1f;
    }
}
