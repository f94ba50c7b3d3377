// Stand-in for UnityEngine.UI.Slider (Unity UI): value and range as plain state.
namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        public float maxValue { get; set; } = 1f;
        public virtual float value { get; set; }
    }
}
