using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades a menu's dark background image.
/// </summary>
public static class FadeUtil
{
    /// <summary>
    /// Sets the background's alpha to the start value, then fades it to the target alpha over the
    /// duration, in unscaled time, and calls back at the end.
    /// </summary>
    public static void FadeOutBg(GameObject bg, float duration, float targetAlpha, float fromAlpha = 0f, Util.VoidCallback callback = null)
    {
        Image image = bg.GetComponent<Image>();
        image.color = new Color(image.color.r, image.color.g, image.color.b, fromAlpha);
        image.DOFade(targetAlpha, duration).SetUpdate(true).OnComplete(() =>
        {
            callback?.Invoke();
        });
    }
}
