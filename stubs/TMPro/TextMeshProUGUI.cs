// Stand-in for TMPro.TextMeshProUGUI (TextMeshPro): a text label on a canvas.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
