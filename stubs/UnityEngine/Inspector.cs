// Stand-in machinery of the Unity engine (no Unity API): what the engine's deserializer would do without the
// missing scenes and prefabs. It fills null Inspector fields with the scene's objects or blank placeholders,
// and clones objects (Instantiate) copying their serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Inspector
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engine = typeof(Object).Assembly;

        /// <summary>The component types being wired, outermost first: a type is not created again inside its own wiring.</summary>
        static readonly List<Type> wiring = new List<Type>();

        /// <summary>Fills the null Inspector fields of a game component just before its Awake.</summary>
        internal static void Wire(Component c)
        {
            Type type = c.GetType();
            if (type.Assembly == engine || wiring.Count > 8)
            {
                return;
            }
            wiring.Add(type);
            try
            {
                WireFields(c);
            }
            finally
            {
                wiring.RemoveAt(wiring.Count - 1);
            }
        }

        static void WireFields(Component owner)
        {
            for (Type t = owner.GetType(); t != null && t.Assembly != engine; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    bool shown = f.IsPublic ? !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsDefined(typeof(HideInInspector)) : f.IsDefined(typeof(SerializeField));
                    if (!shown || f.IsInitOnly || !Serializable(f.FieldType))
                    {
                        continue;
                    }
                    object value = f.GetValue(owner);
                    Type element = ElementType(f.FieldType);
                    if (element != null && (value == null || ((IList)value).Count == 0))
                    {
                        int count = EngineLoop.InspectorCounts.TryGetValue(t.Name + "." + f.Name, out int n) ? n : 1;
                        IList list = f.FieldType.IsArray ? Array.CreateInstance(element, count) : (IList)Activator.CreateInstance(f.FieldType);
                        for (int i = 0; i < count; i++)
                        {
                            object item = Blank(element, f.Name + i, owner, false);
                            if (f.FieldType.IsArray)
                            {
                                list[i] = item;
                            }
                            else
                            {
                                list.Add(item);
                            }
                        }
                        f.SetValue(owner, list);
                    }
                    else if (value is null)
                    {
                        f.SetValue(owner, Blank(f.FieldType, f.Name, owner, true));
                    }
                }
            }
        }

        /// <summary>
        /// A value for an empty Inspector slot: the scene's component of a game type on an object that is not a blank
        /// placeholder (when looking up), else a blank
        /// child object carrying the component, a blank asset, "" for strings, a new [Serializable] instance (not wired).
        /// </summary>
        static object Blank(Type t, string name, Component owner, bool lookup)
        {
            if (t == typeof(GameObject))
            {
                return Child(owner, name).go;
            }
            if (typeof(Component).IsAssignableFrom(t))
            {
                if (t == typeof(Camera))
                {
                    return Camera.main;
                }
                if (lookup && (t.Assembly != engine || t == typeof(Canvas)))
                {
                    // Blank placeholders belong to their owner (a part of a missing prefab), not to the scene.
                    foreach (GameObject go in EngineLoop.SceneObjects(true).Where(o => !o.placeholder))
                    {
                        foreach (Component c in go.components)
                        {
                            if (t.IsInstanceOfType(c) && !EngineLoop.ScreenParts.Contains(c))
                            {
                                return c;
                            }
                        }
                    }
                }
                if (t.IsAbstract || wiring.Contains(t) || wiring.Count > 8)
                {
                    return null;
                }
                Transform child = Child(owner, name);
                return typeof(Transform).IsAssignableFrom(t) ? child : child.go.AddComponent(t);
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (t.IsAbstract || t == typeof(Object))
                {
                    return null;
                }
                var asset = (Object)Activator.CreateInstance(t, true);
                asset.name = name;
                return asset;
            }
            if (t == typeof(string))
            {
                return "";
            }
            if (t.IsValueType)
            {
                object value = Activator.CreateInstance(t);
                FillArrays(value, owner);
                return value;
            }
            // Like the engine's deserializer, a class without a parameterless constructor is made without running one.
            object made = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            FillArrays(made, owner);
            return made;
        }

        /// <summary>A [Serializable] class's or struct's own arrays and lists of engine objects get one blank element, and its
        /// assets a blank asset, as its Inspector fields do (a row of sprites in a list of rows).</summary>
        static void FillArrays(object made, Component owner)
        {
            foreach (FieldInfo f in made.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                Type element = ElementType(f.FieldType);
                if (element == null && typeof(Object).IsAssignableFrom(f.FieldType) && !typeof(Component).IsAssignableFrom(f.FieldType)
                    && f.FieldType != typeof(GameObject) && f.GetValue(made) == null)
                {
                    // An asset (a sprite, a clip) in a serializable row is a blank asset too.
                    f.SetValue(made, Blank(f.FieldType, f.Name, owner, false));
                }
                else if (element != null && typeof(Object).IsAssignableFrom(element) && f.GetValue(made) == null)
                {
                    IList list = f.FieldType.IsArray ? Array.CreateInstance(element, 1) : (IList)Activator.CreateInstance(f.FieldType);
                    object item = Blank(element, f.Name + 0, owner, false);
                    if (f.FieldType.IsArray)
                    {
                        list[0] = item;
                    }
                    else
                    {
                        list.Add(item);
                    }
                    f.SetValue(made, list);
                }
            }
        }

        static Transform Child(Component owner, string name)
        {
            var go = new GameObject(name, false) { placeholder = true };
            go.rect.Attach(owner.go.rect);
            return go.rect;
        }

        static Type ElementType(Type t)
        {
            if (t.IsArray)
            {
                return t.GetElementType();
            }
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        /// <summary>The types the engine serializes: primitives, strings, enums, engine objects, [Serializable] game and engine value types, and arrays or lists of those.</summary>
        static bool Serializable(Type t)
        {
            t = ElementType(t) ?? t;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsArray && !IsEvent(t) && !(t.Namespace ?? "").StartsWith("System") && !typeof(Delegate).IsAssignableFrom(t);
        }

        static bool IsEvent(Type t)
        {
            for (; t != null; t = t.BaseType)
            {
                if (t.Namespace == "UnityEngine.Events")
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Clones an object with its components and children under parent, then wakes the clone if active.</summary>
        internal static GameObject Clone(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject clone = CloneTree(original, map);
            clone.name = original.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, (Component)pair.Value, map);
                }
            }
            clone.rect.Attach(parent);
            if (clone.activeInHierarchy)
            {
                Lifecycle.Activate(clone);
            }
            return clone;
        }

        static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(original.name, false) { activeSelfFlag = original.activeSelfFlag, placeholder = original.placeholder, tag = original.tag };
            clone.rect.CopyLayout(original.rect);
            map[original] = clone;
            map[original.rect] = clone.rect;
            foreach (Component c in original.components)
            {
                if (c is Transform)
                {
                    continue;
                }
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.go = clone;
                if (c is Behaviour b)
                {
                    ((Behaviour)copy).enabledFlag = b.enabledFlag;
                }
                clone.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in original.rect.children)
            {
                CloneTree(child.go, map).rect.Attach(clone.rect);
            }
            return clone;
        }

        /// <summary>
        /// Copies what the engine serializes: a game class's serialized fields (the others keep their initial values),
        /// every field of an engine stand-in except event listeners. References into the clone are remapped.
        /// </summary>
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool stub = t.Assembly == engine;
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    bool copied = stub
                        ? !IsEvent(f.FieldType) && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                        : (f.IsPublic ? !f.IsDefined(typeof(NonSerializedAttribute)) : f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType);
                    if (copied)
                    {
                        f.SetValue(to, Copy(f.GetValue(from), map));
                    }
                }
            }
        }

        static object Copy(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            if (value is Array a)
            {
                if (a.Rank != 1)
                {
                    return a.Clone();
                }
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    copy.SetValue(Copy(a.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(Copy(item, map));
                }
                return copy;
            }
            return value;
        }
    }
}
