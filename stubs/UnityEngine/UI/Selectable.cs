// Stand-in for UnityEngine.UI.Selectable (Unity UI): the base of the controls a player can operate.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        Image targetImage;

        public bool interactable { get; set; } = true;

        /// <summary>The image the control tints: the one set, else the Image on its own object.</summary>
        public Image image
        {
            get => targetImage != null ? targetImage : GetComponent<Image>();
            set => targetImage = value;
        }
    }
}
