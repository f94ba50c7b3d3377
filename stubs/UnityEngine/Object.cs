// Stand-in for UnityEngine.Object (Unity engine): names, ids, cloning, destruction and the engine's "fake null".
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        readonly int instanceId = ++lastId;
        string objectName = "";

        /// <summary>Set when the engine has destroyed the object; it then compares equal to null.</summary>
        internal bool destroyed;

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        public int GetInstanceID()
        {
            return instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other is null && destroyed;
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !(o is null) && !o.destroyed;
        }

        /// <summary>Clones a GameObject (with components and children) or a component's GameObject, under parent.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original is GameObject go)
            {
                return (T)(Object)Inspector.Clone(go, parent, new Dictionary<Object, Object>());
            }
            if (original is Component c)
            {
                var map = new Dictionary<Object, Object>();
                Inspector.Clone(c.gameObject, parent, map);
                return (T)map[c];
            }
            var copy = (T)original.MemberwiseClone();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        /// <summary>Destroys the object at the end of the frame (OnDisable and OnDestroy are called then).</summary>
        public static void Destroy(Object obj)
        {
            if (obj)
            {
                EngineLoop.pendingDestroy.Add(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.keepOnLoad = true;
            }
        }

        /// <summary>The active objects of type T in the scene, in hierarchy order.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in EngineLoop.SceneObjects(false))
            {
                if (go is T g)
                {
                    found.Add(g);
                }
                foreach (Component c in go.components)
                {
                    if (c is T t && (!(c is Behaviour b) || b.enabled))
                    {
                        found.Add(t);
                    }
                }
            }
            return found.ToArray();
        }
    }
}
