// Stand-in for DG.Tweening.DOTweenModuleSprite (DOTween's sprite module): colour tween on a SpriteRenderer.
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTweenModuleSprite
    {
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return DOTween.To(ColorPlugin.instance, () => target.color, x => target.color = x, endValue, duration).SetTarget(target);
        }
    }
}
