// Stand-in for UnityEngine.EventSystems.RaycastResult (Unity UI): the object a pointer ray hit.
namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public GameObject gameObject;
    }
}
