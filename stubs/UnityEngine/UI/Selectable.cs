// Stand-in for UnityEngine.UI.Selectable (Unity UI): the base of the controls a player can operate.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        /// <summary>The image the control tints: the Image on its own object.</summary>
        public Image image => GetComponent<Image>();
    }
}
