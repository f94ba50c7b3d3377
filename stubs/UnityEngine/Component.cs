// Stand-in for UnityEngine.Component (Unity engine): a part attached to a GameObject.
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        /// <summary>Set once the component was wired and got Awake.</summary>
        internal bool awoken;

        public GameObject gameObject => go;

        public Transform transform => go.rect;

        public override string name
        {
            get => go.name;
            set => go.name = value;
        }

        public T GetComponent<T>()
        {
            return go.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return go.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return go.GetComponentsInChildren<T>(includeInactive);
        }
    }
}
