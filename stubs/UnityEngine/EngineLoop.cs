// Stand-in machinery of the Unity engine (not a Unity API): the frame loop the start and the tests drive,
// the scene's objects, pressed keys and actions, and the Inspector element counts of the start's scene table.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>The length of one frame: 30 frames a second.</summary>
        public const float FrameStep = 1f / 30f;

        /// <summary>Inspector array/list lengths, keyed "TypeName.fieldName" (default one element).</summary>
        public static Dictionary<string, int> InspectorCounts = new Dictionary<string, int>();

        /// <summary>Components the start placed for one Inspector field of a scene's screen; the Inspector's look-up of
        /// the scene's component of a type leaves them to that field.</summary>
        public static readonly HashSet<Component> ScreenParts = new HashSet<Component>();

        /// <summary>Raised each frame after Update and coroutines, before destruction and scene loads (tweens run here).</summary>
        public static event Action LateTick;

        /// <summary>Raised by Reset after every object is gone.</summary>
        public static event Action Resetting;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<string, int> held = new Dictionary<string, int>();
        static HashSet<string> pressed = new HashSet<string>();
        static HashSet<string> pressedBefore = new HashSet<string>();

        /// <summary>Holds a key (a KeyCode name, "Mouse0" for a mouse button) or a Rewired action down for the next
        /// frames (one unless told more), as a player holds a direction.</summary>
        public static void Press(string name, int frames = 1)
        {
            held[name] = frames;
        }

        /// <summary>Held down in this frame (pressed with Press before it).</summary>
        public static bool IsPressed(string name)
        {
            return pressed.Contains(name);
        }

        /// <summary>Pressed down in this frame: held now, not in the frame before.</summary>
        public static bool IsPressedDown(string name)
        {
            return pressed.Contains(name) && !pressedBefore.Contains(name);
        }

        /// <summary>Released in this frame: it was down in the frame before.</summary>
        public static bool IsReleased(string name)
        {
            return pressedBefore.Contains(name) && !pressed.Contains(name);
        }

        /// <summary>
        /// One frame: time advances; Start for new behaviours, Update, coroutines, LateTick; then the frame's
        /// Destroy calls and a pending scene load.
        /// </summary>
        public static void Step()
        {
            pressedBefore = pressed;
            pressed = new HashSet<string>(held.Keys);
            foreach (string name in pressed)
            {
                if (--held[name] <= 0)
                {
                    held.Remove(name);
                }
            }
            Time.Advance();

            var behaviours = new List<Behaviour>();
            foreach (GameObject go in SceneObjects(false))
            {
                foreach (Component c in go.components)
                {
                    if (c is Behaviour b && b.enabledFlag)
                    {
                        behaviours.Add(b);
                    }
                }
            }
            foreach (Behaviour b in behaviours)
            {
                if (!b.started && b.isActiveAndEnabled && !b.destroyed)
                {
                    b.started = true;
                    Lifecycle.Send(b, "Start");
                }
            }
            foreach (Behaviour b in behaviours)
            {
                if (b.started && b.isActiveAndEnabled && !b.destroyed)
                {
                    Lifecycle.Send(b, "Update");
                }
            }
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && c.yieldFrame < Time.frameCount)
                {
                    c.Advance();
                }
            }
            coroutines.RemoveAll(c => c.done || !c.owner);
            try
            {
                LateTick?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }

            foreach (Object o in pendingDestroy.ToArray())
            {
                Lifecycle.DestroyNow(o, true);
            }
            pendingDestroy.Clear();
            SceneManager.FinishLoad();
        }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                Step();
            }
        }

        /// <summary>For tests: every object goes (no callbacks), time, input, random numbers and scene start over.</summary>
        public static void Reset()
        {
            foreach (GameObject go in roots.ToArray())
            {
                Lifecycle.DestroyNow(go, false);
            }
            roots.Clear();
            pendingDestroy.Clear();
            coroutines.Clear();
            held.Clear();
            ScreenParts.Clear();
            pressed.Clear();
            pressedBefore.Clear();
            Time.Reset();
            Random.Reset();
            SceneManager.Reset();
            Resources.Reset();
            Resetting?.Invoke();
        }

        /// <summary>Every object in the scene (and kept across loads), depth first from the roots in order.</summary>
        internal static IEnumerable<GameObject> SceneObjects(bool includeInactive)
        {
            foreach (GameObject root in roots.ToArray())
            {
                foreach (GameObject go in root.Hierarchy(includeInactive))
                {
                    yield return go;
                }
            }
        }
    }
}
