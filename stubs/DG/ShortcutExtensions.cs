// Stand-in for DG.Tweening.ShortcutExtensions (DOTween): tweens on a Transform, completing a component's tweens.
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>Completes the tweens whose target is this component; returns how many.</summary>
        public static int DOComplete(this Component target, bool withCallbacks = false)
        {
            // withCallbacks is passed on, but DOTween.Complete in this stub never reads it. A
            // sequence completed here still fires the callbacks it jumps over, whereas in DOTween
            // false skips a sequence's internal callbacks.
            return DOTween.Complete(target, withCallbacks);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            TweenerCore<Vector3, Vector3, VectorOptions> t = DOTween.To(Vector3Plugin.instance, () => target.position, x => target.position = x, endValue, duration).SetTarget(target);
            t.plugOptions.snapping = snapping;
            return t;
        }

        /// <summary>Moves only the x of the position; y and z stay free.</summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            TweenerCore<Vector3, Vector3, VectorOptions> t = DOTween.To(Vector3Plugin.instance, () => target.position, x => target.position = x, new Vector3(endValue, 0f, 0f), duration).SetTarget(target);
            t.plugOptions.axis = 1;
            t.plugOptions.snapping = snapping;
            return t;
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(Vector3Plugin.instance, () => target.localScale, x => target.localScale = x, endValue, duration).SetTarget(target);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }
    }
}
