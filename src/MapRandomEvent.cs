using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the events that float on the world map. An event is enabled while the ship touches its
/// icon; holding the interaction button then runs the event's interaction.
/// </summary>
public abstract class MapRandomEvent : MonoBehaviour
{
    public delegate void EventInteraction(MapRandomEvent mapEvent);

    public enum RandomEventType
    {
        Storm,
        Wind,
        ResourceCrate
    }

    public Image icon;

    protected MapWindow window;
    /// <summary>
    /// Asks the factory to take the event off the map and back into the pool.
    /// </summary>
    protected EventInteraction removalRequest;
    /// <summary>
    /// True while the ship touches the event.
    /// </summary>
    protected bool eventEnabled;
    protected bool finished;

    /// <summary>
    /// Map units between the event and the ship within which the ship touches the event, when the
    /// icon is smaller than this.
    /// </summary>
    private const float REACH = 40f;
    private const float DISAPPEAR_TIME = 0.5f;

    /// <summary>
    /// Events come from the pool, so every use starts unfinished, untouched and fully visible.
    /// </summary>
    public void OnEnable()
    {
        finished = false;
        eventEnabled = false;
        icon.DOComplete();
        icon.color = new Color(icon.color.r, icon.color.g, icon.color.b, 1f);
    }

    public void Init(MapWindow _window, RandomEventType _eventType, EventInteraction _removalRequest)
    {
        window = _window;
        removalRequest = _removalRequest;
    }

    public abstract string GetInteractionName();

    public abstract void OnEventEnabled();

    public abstract void OnEventDisabled();

    /// <summary>
    /// One frame of the held interaction.
    /// </summary>
    public virtual void Interact()
    {
    }

    public virtual void InteractStart()
    {
    }

    public virtual void InteractStop()
    {
    }

    /// <summary>
    /// Enables the event when the ship comes within reach and disables it when the ship leaves.
    /// </summary>
    protected virtual void Update()
    {
        if (window == null)
        {
            return;
        }
        float reach = Mathf.Max(REACH, icon.rectTransform.sizeDelta.x / 2f);
        bool touching = Vector2.Distance((transform as RectTransform).anchoredPosition, window.shipImage.rectTransform.anchoredPosition) < reach;
        if (touching && !eventEnabled)
        {
            eventEnabled = true;
            OnEventEnabled();
        }
        else if (!touching && eventEnabled)
        {
            eventEnabled = false;
            OnEventDisabled();
        }
    }

    public void HideInteractionButton()
    {
        window.eventInteractButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// The interaction button was pressed: the interaction starts if the ship touches the event.
    /// </summary>
    public void OnMouseDown()
    {
        if (eventEnabled && !finished)
        {
            InteractStart();
        }
    }

    public void OnMouseUp()
    {
        InteractStop();
    }

    /// <summary>
    /// The ship sailed too far away: the event fades out and goes back to the pool. The factory has
    /// already stopped tracking it.
    /// </summary>
    public void Disappear()
    {
        if (eventEnabled)
        {
            eventEnabled = false;
            OnEventDisabled();
        }
        finished = true;
        icon.DOComplete();
        icon.DOFade(0, DISAPPEAR_TIME).OnComplete(() =>
        {
            IxnenexPoolManager.Return(gameObject);
        });
    }
}
