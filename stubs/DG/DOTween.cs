// Stand-in for DG.Tweening.DOTween (DOTween): the tween manager, advancing every live tween once a frame.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        /// <summary>The top-level tweens and sequences still running (nested ones are run by their sequence).</summary>
        internal static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            EngineLoop.LateTick += Update;
            EngineLoop.Resetting += KillAllSilently;
        }

        /// <summary>Advances every tween by the frame's time (unscaled for SetUpdate(true) tweens).</summary>
        private static void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active)
                {
                    continue;
                }
                try
                {
                    t.Advance(t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
                }
                catch (Exception e)
                {
                    // As DOTween's safe mode: an error inside a tween or its callback is logged, the others go on.
                    Debug.LogWarning("DOTween: an error inside a tween was taken care of: " + e);
                }
            }
        }

        private static void KillAllSilently()
        {
            foreach (Tween t in tweens)
            {
                t.active = false;
            }
            tweens.Clear();
        }

        public static TweenerCore<T1, T2, TPlugOptions> To<T1, T2, TPlugOptions>(ABSTweenPlugin<T1, T2, TPlugOptions> plugin,
            DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration) where TPlugOptions : struct, IPlugOptions
        {
            return new TweenerCore<T1, T2, TPlugOptions>(plugin, getter, setter, endValue, duration);
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        /// <summary>Completes every tween whose target is target (OnComplete is called); returns how many.</summary>
        public static int Complete(object target, bool withCallbacks = false)
        {
            int n = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.active && ReferenceEquals(t.target, target))
                {
                    t.Complete();
                    n++;
                }
            }
            return n;
        }

        /// <summary>Kills every tween whose target is target, completing it first if complete; returns how many.</summary>
        public static int Kill(object target, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.active && ReferenceEquals(t.target, target))
                {
                    t.Kill(complete);
                    n++;
                }
            }
            return n;
        }
    }
}
