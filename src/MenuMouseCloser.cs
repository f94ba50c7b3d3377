/*
 * Invokes closeRequest when a click hits this object itself rather than a child, or when the click
 * uses the right mouse button.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;

public class MenuMouseCloser : MonoBehaviour, IPointerClickHandler
{
    public UnityEvent closeRequest;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.pointerCurrentRaycast.gameObject == this.gameObject || eventData.button == PointerEventData.InputButton.Right)
        {
            if (closeRequest != null)
            {
                closeRequest.Invoke();
            }
        }
    }
}
