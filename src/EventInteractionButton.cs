/*
 * Relays the shared interaction button's press and release to whichever MapRandomEvent last called
 * Init, and shows that event's progress as a 0–1 fill. Init must run before a press, otherwise
 * mapEvent is null.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventInteractionButton : MonoBehaviour
{
    public GameObject progressBar;
    public Image progressBarFill;

    MapRandomEvent mapEvent;

    public void Init(MapRandomEvent _activeEvent, bool hasProgressBar)
    {
        gameObject.SetActive(true);
        mapEvent = _activeEvent;
        if (hasProgressBar)
        {
            progressBar.gameObject.SetActive(true);
            // The fill starts empty, and callers may restore saved progress through SetProgress.
            progressBarFill.fillAmount = 0;
        } else
        {
            progressBar.gameObject.SetActive(false);
        }
    }

    public void SetProgress(float progress)
    {
        progressBarFill.fillAmount = progress;
    }

    public void OnBtnDown()
    {
        mapEvent.OnMouseDown();
    }

    public void OnBtnUp()
    {
        mapEvent.OnMouseUp();
    }
}
