// Stand-in for UnityEngine.UI.MaskableGraphic (Unity UI): a Graphic that a mask can clip.
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
    }
}
