// Stand-in for DG.Tweening.DOTweenModuleUI (DOTween's UI module): tweens on a RectTransform and an Image.
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return AnchorPos(target, endValue, duration, 0, snapping);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return AnchorPos(target, new Vector2(endValue, 0f), duration, 1, snapping);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return AnchorPos(target, new Vector2(0f, endValue), duration, 2, snapping);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            TweenerCore<Vector2, Vector2, VectorOptions> t = DOTween.To(Vector2Plugin.instance, () => target.sizeDelta, x => target.sizeDelta = x, endValue, duration).SetTarget(target);
            t.plugOptions.snapping = snapping;
            return t;
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Image target, Color endValue, float duration)
        {
            return DOTween.To(ColorPlugin.instance, () => target.color, x => target.color = x, endValue, duration).SetTarget(target);
        }

        /// <summary>Fades the image's alpha only; its colour is left as it is.</summary>
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Image target, float endValue, float duration)
        {
            TweenerCore<Color, Color, ColorOptions> t = DOTween.To(ColorPlugin.instance, () => target.color, x => target.color = x, new Color(0f, 0f, 0f, endValue), duration).SetTarget(target);
            t.plugOptions.alphaOnly = true;
            return t;
        }

        private static TweenerCore<Vector2, Vector2, VectorOptions> AnchorPos(RectTransform target, Vector2 endValue, float duration, int axis, bool snapping)
        {
            TweenerCore<Vector2, Vector2, VectorOptions> t = DOTween.To(Vector2Plugin.instance, () => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration).SetTarget(target);
            t.plugOptions.axis = axis;
            t.plugOptions.snapping = snapping;
            return t;
        }
    }
}
