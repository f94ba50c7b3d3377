using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A full-screen colour overlay that fades in or out over a canvas, used to hide scene changes. It calls back
/// when the fade ends.
/// </summary>
public class Fader : SingletonTemplate<Fader>
{
    public delegate void OnFadeDone();

    public Image overlay;

    public void SetColor(Color color)
    {
        overlay.color = new Color(color.r, color.g, color.b, overlay.color.a);
    }

    public void Fade(RectTransform canvas, float fromAlpha, float toAlpha, float duration, bool unscaled)
    {
        FadeNormalCallback(canvas, fromAlpha, toAlpha, duration, unscaled, null);
    }

    public void Fade(RectTransform canvas, float fromAlpha, float toAlpha, float duration, bool unscaled, UnityEvent onDone)
    {
        FadeNormalCallback(canvas, fromAlpha, toAlpha, duration, unscaled, () => onDone?.Invoke());
    }

    /// <summary>
    /// Covers the canvas with the overlay at fromAlpha and fades it to toAlpha over the duration (in unscaled time
    /// when asked), then calls onDone.
    /// </summary>
    public void FadeNormalCallback(RectTransform canvas, float fromAlpha, float toAlpha, float duration, bool unscaled, OnFadeDone onDone)
    {
        overlay.gameObject.SetActive(true);
        overlay.rectTransform.sizeDelta = canvas.sizeDelta;
        overlay.color = new Color(overlay.color.r, overlay.color.g, overlay.color.b, fromAlpha);
        overlay.DOFade(toAlpha, duration).SetUpdate(unscaled).OnComplete(() => onDone?.Invoke());
    }
}
