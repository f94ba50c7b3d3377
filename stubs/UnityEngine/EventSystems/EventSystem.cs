// Stand-in for UnityEngine.EventSystems.EventSystem (Unity UI): the scene's event system. Nothing is
// drawn here, so a pointer ray hits nothing.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        /// <summary>The last enabled event system, as in the engine.</summary>
        public static EventSystem current { get; set; }

        protected virtual void OnEnable()
        {
            current = this;
        }

        /// <summary>Leaves raycastResults empty: no graphic is on screen to hit.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
        }
    }
}
