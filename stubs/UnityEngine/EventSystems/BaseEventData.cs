// Stand-in for UnityEngine.EventSystems.AbstractEventData and BaseEventData (Unity UI): an input event's data.
namespace UnityEngine.EventSystems
{
    public abstract class AbstractEventData
    {
    }

    public class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }
}
