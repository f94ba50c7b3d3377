// Stand-in for UnityEngine.EventSystems.EventTriggerType (Unity UI), with the engine's values.
namespace UnityEngine.EventSystems
{
    public enum EventTriggerType
    {
        PointerEnter = 0,
        PointerClick = 4,
        Select = 9
    }
}
