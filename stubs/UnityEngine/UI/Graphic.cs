// Stand-in for UnityEngine.UI.Graphic (Unity UI): the base of everything drawn on a canvas; colour,
// material and raycast flag are plain state, nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        Material ownMaterial;

        /// <summary>The material set, else a blank one of its own (the engine's default material).</summary>
        public virtual Material material
        {
            get => ownMaterial ??= new Material();
            set => ownMaterial = value;
        }
        public virtual bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform => transform as RectTransform;
    }
}
