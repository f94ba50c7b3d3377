// Stand-in for UnityEngine.GameObject (Unity engine): an object in the scene holding components and children.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly RectTransform rect;
        internal bool activeSelfFlag = true;

        /// <summary>A blank stand-in for a missing scene or prefab object: it adds components and children it is asked for.</summary>
        internal bool placeholder;

        /// <summary>A prefab loaded from Resources: never in the scene itself, only its clones are.</summary>
        internal bool asset;

        internal bool keepOnLoad;

        public string tag { get; set; } = "Untagged";

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            rect = new RectTransform();
            rect.go = this;
            components.Add(rect);
            if (inScene)
            {
                EngineLoop.roots.Add(this);
            }
        }

        public Transform transform => rect;

        public GameObject gameObject => this;

        public bool activeSelf => activeSelfFlag;

        public bool activeInHierarchy
        {
            get
            {
                if (!activeSelfFlag || destroyed)
                {
                    return false;
                }
                return rect.parentT is null ? !asset : rect.parentT.go.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (value == activeSelfFlag || destroyed)
            {
                return;
            }
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            bool now = activeInHierarchy;
            if (!was && now)
            {
                Lifecycle.Activate(this);
            }
            else if (was && !now)
            {
                Lifecycle.Deactivate(this);
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return placeholder ? (T)(object)AddMissing(typeof(T)) : default;
        }

        public T GetComponentInChildren<T>()
        {
            foreach (GameObject go in Hierarchy(false))
            {
                foreach (Component c in go.components)
                {
                    if (c is T t)
                    {
                        return t;
                    }
                }
            }
            return placeholder ? (T)(object)AddMissing(typeof(T)) : default;
        }

        /// <summary>A placeholder whose children carry no T adds one to itself (when it lacks one) and to its first child (code
        /// reads [1], the first child's, of a prefab's images).</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            if (placeholder && !rect.children.Exists(child => child.go.Hierarchy(true).Any(go => go.components.Exists(c => c is T))))
            {
                if (!components.Exists(c => c is T))
                {
                    AddMissing(typeof(T));
                }
                rect.GetChild(0).go.AddMissing(typeof(T));
            }
            var found = new List<T>();
            foreach (GameObject go in Hierarchy(includeInactive))
            {
                foreach (Component c in go.components)
                {
                    if (c is T t)
                    {
                        found.Add(t);
                    }
                }
            }
            return found.ToArray();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>Adds a component; on an active object it is wired and gets Awake and OnEnable at once.</summary>
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return rect;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (activeInHierarchy)
            {
                Lifecycle.Enable(c);
            }
            return c;
        }

        /// <summary>The first object in the scene with this name, active ones only.</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineLoop.SceneObjects(false))
            {
                if (go.name == name)
                {
                    return go;
                }
            }
            return null;
        }

        /// <summary>This object and its descendants, depth first (inactive branches skipped unless asked).</summary>
        internal IEnumerable<GameObject> Hierarchy(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                yield break;
            }
            yield return this;
            foreach (Transform child in rect.children.ToArray())
            {
                foreach (GameObject go in child.go.Hierarchy(includeInactive))
                {
                    yield return go;
                }
            }
        }

        /// <summary>A placeholder asked for a component it lacks adds it (null for types that cannot be created).</summary>
        Component AddMissing(Type type)
        {
            if (type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type))
            {
                return null;
            }
            Component c = AddComponent(type);
            if (!activeInHierarchy)
            {
                // A prefab's part holds its data while inactive: its Inspector fields are filled now, Awake waits.
                Inspector.Wire(c);
            }
            return c;
        }
    }
}
