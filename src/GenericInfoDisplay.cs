/*
 * Hosts one pooled info panel at a time. Show parents the panel under this object, then sizes and
 * places both. Hide detaches the panel, returns it to the pool and deactivates the host.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GenericInfoDisplay : MonoBehaviour
{
    public GameObject shownInfo;

    public void Show(GameObject _info, Vector2 anchoredPos)
    {
        gameObject.SetActive(true);
        shownInfo = _info;
        // The host takes on the panel's size, and the panel is placed at half that size inside the
        // host.
        shownInfo.transform.SetParent(transform);
        (transform as RectTransform).sizeDelta = (shownInfo.transform as RectTransform).sizeDelta;
        (shownInfo.transform as RectTransform).anchoredPosition = (transform as RectTransform).sizeDelta / 2;
        (transform as RectTransform).anchoredPosition = anchoredPos;
        shownInfo.transform.localScale = transform.localScale;
    }

    public void Hide()
    {
        transform.DetachChildren();
        IxnenexPoolManager.Return(shownInfo);
        gameObject.SetActive(false);
    }
}
