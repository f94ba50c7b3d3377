// Stand-in for UnityEngine.UI.ScrollRect (Unity UI): the scroll position as plain state, (0, 0) bottom left.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public Vector2 normalizedPosition { get; set; }
    }
}
