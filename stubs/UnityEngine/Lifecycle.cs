// Stand-in machinery of the Unity engine (no Unity API): calls the engine messages (Awake, OnEnable, Start, Update,
// OnDisable, OnDestroy) by reflection, as the engine does, and prints what they throw without stopping.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The most derived parameterless method of that name, public or private.</summary>
        internal static MethodInfo Find(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out MethodInfo m))
            {
                return m;
            }
            for (Type t = type; m == null && t != null && t != typeof(Behaviour); t = t.BaseType)
            {
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            }
            messages[(type, name)] = m;
            return m;
        }

        /// <summary>Sends a message (calls that method if the component has it).</summary>
        internal static void Send(Component c, string message)
        {
            MethodInfo m = Find(c.GetType(), message);
            if (m == null)
            {
                return;
            }
            try
            {
                m.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>Wires and awakes a component of an active object, then OnEnable if it is enabled.</summary>
        internal static void Enable(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Inspector.Wire(c);
                Send(c, "Awake");
            }
            if (c is Behaviour b && b.enabledFlag && !b.onEnabled && !b.destroyed && b.go.activeInHierarchy)
            {
                b.onEnabled = true;
                Send(b, "OnEnable");
            }
        }

        internal static void Disable(Behaviour b)
        {
            if (b.onEnabled)
            {
                b.onEnabled = false;
                Send(b, "OnDisable");
            }
        }

        /// <summary>The object became active in the hierarchy: its components and active children wake up.</summary>
        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                Enable(c);
            }
            foreach (Transform child in go.rect.children.ToArray())
            {
                if (child.go.activeSelfFlag && go.activeInHierarchy)
                {
                    Activate(child.go);
                }
            }
        }

        /// <summary>The object stopped being active in the hierarchy: OnDisable, and its coroutines stop.</summary>
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is Behaviour b)
                {
                    StopCoroutines(b);
                    Disable(b);
                }
            }
            foreach (Transform child in go.rect.children.ToArray())
            {
                if (child.go.activeSelfFlag)
                {
                    Deactivate(child.go);
                }
            }
        }

        static void StopCoroutines(Behaviour b)
        {
            foreach (Coroutine c in EngineLoop.coroutines)
            {
                if (ReferenceEquals(c.owner, b))
                {
                    c.done = true;
                }
            }
        }

        /// <summary>Destroys a component or an object with its children; callbacks as the engine's, or none (reset).</summary>
        internal static void DestroyNow(Object obj, bool callbacks)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (callbacks && go.activeInHierarchy)
                {
                    Deactivate(go);
                }
                foreach (GameObject g in go.Hierarchy(true))
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        Finish(c, callbacks);
                    }
                    g.destroyed = true;
                }
                go.rect.Detach();
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (callbacks && c is Behaviour b)
                {
                    StopCoroutines(b);
                    Disable(b);
                }
                Finish(c, callbacks);
                c.go.components.Remove(c);
            }
        }

        static void Finish(Component c, bool callbacks)
        {
            if (callbacks && c.awoken && !c.destroyed)
            {
                Send(c, "OnDestroy");
            }
            c.destroyed = true;
        }
    }
}
