// Stand-in for UnityEngine.EventSystems.PointerEventData (Unity UI): a pointer event's data, plain state.
namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public InputButton button { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }

        /// <summary>
        /// pointerId stays 0 in this stub, while Unity's constructor sets it to -1.
        /// </summary>
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }
}
