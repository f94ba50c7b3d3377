// Stand-in for UnityEngine.Events.UnityEventBase (Unity engine): the base of the event classes.
namespace UnityEngine.Events
{
    public abstract class UnityEventBase
    {
    }
}
