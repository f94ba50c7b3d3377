// Stand-in for UnityEngine.UI.Toggle (Unity UI): on/off as plain state.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        public bool isOn { get; set; }

        /// <summary>A left click flips isOn when the toggle is active and interactable.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && isActiveAndEnabled && interactable)
            {
                isOn = !isOn;
            }
        }
    }
}
