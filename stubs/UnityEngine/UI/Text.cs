// Stand-in for UnityEngine.UI.Text (Unity UI): a legacy text label, plain state.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }
}
