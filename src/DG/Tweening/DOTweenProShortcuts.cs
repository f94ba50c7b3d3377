/*
 * Adds a DOSpiral extension on Transform that tweens its localPosition with the spiral plugin.
 * Before building the tween it replaces a zero speed and a missing or zero axis with defaults,
 * then copies the spiral options onto the returned tweener.
 */
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Plugins;

namespace DG.Tweening
{
    public static class DOTweenProShortcuts
    {
        static DOTweenProShortcuts()
        {
            // A plugin instance is created once, when the class is first used.
            new DG.Tweening.Plugins.SpiralPlugin();
        }


        #region SpiralPlugin
        public static Tweener DOSpiral(this Transform target,
                                       float duration,
                                       Vector3? axis = null,
                                       SpiralMode mode = SpiralMode.Expand,
                                       float speed = 1,
                                       float frequency = 10,
                                       float depth = 0,
                                       bool snapping = false)
        {
            // A speed near zero is replaced by 1, so the tween still moves.
            if (Mathf.Approximately(speed, 0)) {
                speed = 1;
            }
            // A null axis and Vector3.zero both fall back to Vector3.forward, so axis.Value below
            // cannot throw.
            if (axis == null || axis.HasValue && axis.GetValueOrDefault() == Vector3.zero) {
                axis = Vector3.forward;
            }
          
            TweenerCore<Vector3, Vector3, SpiralOptions> t = DOTween.To(
                                 DG.Tweening.Plugins.SpiralPlugin.Get(), () => target.localPosition, x => target.localPosition = x, axis.Value, duration)
                             .SetTarget(target);
            // Options are written after creation, into the tweener's plugOptions.
            t.plugOptions.mode = mode;
            t.plugOptions.speed = speed;
            t.plugOptions.frequency = frequency;
            t.plugOptions.depth = depth;
            t.plugOptions.snapping = snapping;
            return t;
        }
        #endregion
    }
}
