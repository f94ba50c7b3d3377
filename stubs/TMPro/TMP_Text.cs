// Stand-in for TMPro.TMP_Text (TextMeshPro): the base of the text components; the text is plain state.
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }
}
