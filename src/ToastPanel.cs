/*
 * A popup message that registers itself. Awake stores it in a static field and hides it. Show
 * reactivates it, fades it in and restarts its timer. Update counts unscaled time and closes the
 * toast once the timer passes 1.5 seconds, unless the pointer is over it. Both fades run for 0.25
 * seconds of unscaled time and share activeCoroutine, which Close uses so that it never starts a
 * fade while another one runs.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class ToastPanel : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public static ToastPanel activeToastPanel;
    /// <summary>
    /// Seconds since Show; it starts at zero or below, so longer text stays up longer.
    /// </summary>
    private float t = 0f;
    private Coroutine activeCoroutine;
    public TextMeshProUGUI toastText;
    [HideInInspector]
    public Color normalTextColor;
    [HideInInspector]
    public Color transparentTextColor;
    public Image img;
    public Image closeBtn;
    public Image[] childImages;
    public RawImage[] childRawImages;
    private bool pointerOver;
    private const float TOAST_TIME = 1.5f;
    private bool scaledTime = false;


    void Awake()
    {
        // The text colour is captured once, along with a zero-alpha copy, as the two ends of each
        // text fade.
        this.normalTextColor = this.toastText.color;
        this.transparentTextColor = new Color(this.normalTextColor.r, this.normalTextColor.g, this.normalTextColor.b, 0f);
        activeToastPanel = this;
        // GetComponentsInChildren also returns components on this object itself.
        childImages = GetComponentsInChildren<Image>();
        childRawImages = GetComponentsInChildren<RawImage>();
        // The panel starts hidden until Show reactivates it.
        this.gameObject.SetActive(false);
    }

    void Start()
    {

    }

    void Update()
    {
        t += Time.unscaledDeltaTime;
        if (t > TOAST_TIME && !pointerOver)
        {
            Close();
        }
    }

    public void Show(string _text, bool isPositive = false, bool block = false)
    {
        this.gameObject.SetActive(true);
        // Integer division: 45 characters give -3 and 14 give 0, so the toast lasts 1.5 seconds
        // plus one second for each full 15 characters.
        t = -_text.Length / 15;
        this.toastText.text = _text;
        // A running fade in either direction is stopped, so it cannot fight the new fade-in.
        if (this.activeCoroutine != null)
            StopCoroutine(this.activeCoroutine);
        this.img.color = new Color(0f, 0f, 0f, 0f);
        this.activeCoroutine = StartCoroutine(AppearCoroutine());
        // pointerOver only becomes true while raycastTarget is on, so only blocking toasts stay
        // open under the pointer.
        if (block)
        {
            img.raycastTarget = true;
        }
        else
        {
            img.raycastTarget = false;
        }
    }

    public void Close()
    {
        // Ignored while any fade runs, including the fade-in; Update calls it again on later
        // frames.
        if (activeCoroutine == null)
            activeCoroutine = StartCoroutine(CloseCoroutine());
    }

    public System.Collections.IEnumerator CloseCoroutine()
    {
        float closeTime = 0f;
        while (closeTime < 0.25f)
        {
            closeTime += Time.unscaledDeltaTime;
            float step = closeTime / 0.25f;
            // The fade moves white toward zero alpha, so every image ends up tinted white.
            img.color = new Color(1f, 1f, 1f, Mathf.SmoothStep(1, 0, step));

            for (int i = 0; i < childImages.Length; i ++)
                childImages[i].color = img.color;

            for (int i = 0; i < childRawImages.Length; i++)
                childRawImages[i].color = img.color;

            toastText.color = Color.Lerp(normalTextColor, transparentTextColor, Mathf.SmoothStep(0, 1f, step));
            if (closeBtn != null)
                closeBtn.color = img.color;
            yield return null;
        }
        // Deactivating stops Update; clearing pointerOver and activeCoroutine readies the next
        // Show and Close.
        this.gameObject.SetActive(false);
        pointerOver = false;
        activeCoroutine = null;
    }

    public System.Collections.IEnumerator AppearCoroutine()
    {
        float appearTime = 0f;
        while (appearTime < 0.25f)
        {
            appearTime += Time.unscaledDeltaTime;
            float step = appearTime / 0.25f;
            img.color = new Color(1f, 1f, 1f, Mathf.SmoothStep(0, 1, step));

            for (int i = 0; i < childImages.Length; i++)
                childImages[i].color = img.color;

            for (int i = 0; i < childRawImages.Length; i++)
                childRawImages[i].color = img.color;

            toastText.color = Color.Lerp(transparentTextColor, normalTextColor, Mathf.SmoothStep(0, 1, step));
            if (closeBtn != null)
                closeBtn.color = img.color;
            yield return null;
        }
        // Cleared so that Close can start the fade-out.
        activeCoroutine = null;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // false && x is always false, so leaving always clears the flag.
        pointerOver = false && img.raycastTarget;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        pointerOver = true && img.raycastTarget;
    }

}
