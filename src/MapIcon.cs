using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// An island's point on the world map. It tells the map window, by the island's id, when the ship
/// starts and stops touching it, when the pointer enters and leaves it, and when it is clicked.
/// </summary>
public class MapIcon : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public Image iconImage;
    public TextMeshProUGUI nameText;

    /// <summary>
    /// Map units between the icon and the ship within which the ship touches the island.
    /// </summary>
    private const float REACH = 32f;

    private int islandId;
    private Action<int> onShipEntry;
    private Action<int> onShipLeave;
    private Action<int> onSelected;
    private Action<int> onDeselected;
    private Action<int> onClick;
    private MapWindow window;
    private bool shipTouching;

    public void Init(int id, string islandName, Sprite icon, Action<int> _onShipEntry, Action<int> _onShipLeave,
        Action<int> _onSelected, Action<int> _onDeselected, Action<int> _onClick)
    {
        islandId = id;
        nameText.text = islandName;
        iconImage.sprite = icon;
        onShipEntry = _onShipEntry;
        onShipLeave = _onShipLeave;
        onSelected = _onSelected;
        onDeselected = _onDeselected;
        onClick = _onClick;
        shipTouching = false;
        MapWindow[] windows = FindObjectsOfType<MapWindow>();
        window = windows.Length > 0 ? windows[0] : null;
    }

    void Update()
    {
        if (window == null || onShipEntry == null)
        {
            return;
        }
        // The icon reaches right and down from its position (the map steers to its right edge and
        // draws routes below it); the ship touches it when it is within REACH of that area.
        RectTransform rect = transform as RectTransform;
        Vector2 ship = window.shipImage.rectTransform.anchoredPosition;
        Vector2 nearest = new Vector2(Mathf.Max(rect.anchoredPosition.x, Mathf.Min(ship.x, rect.anchoredPosition.x + rect.sizeDelta.x)),
            Mathf.Max(rect.anchoredPosition.y - rect.sizeDelta.y, Mathf.Min(ship.y, rect.anchoredPosition.y)));
        bool touching = window.shipImage.gameObject.activeInHierarchy && Vector2.Distance(nearest, ship) < REACH;
        if (touching && !shipTouching)
        {
            shipTouching = true;
            onShipEntry(islandId);
        }
        else if (!touching && shipTouching)
        {
            shipTouching = false;
            onShipLeave(islandId);
        }
    }

    /// <summary>
    /// A pooled icon forgets its island when it goes back to the pool.
    /// </summary>
    void OnDisable()
    {
        shipTouching = false;
        onShipEntry = null;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        onSelected?.Invoke(islandId);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        onDeselected?.Invoke(islandId);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        onClick?.Invoke(islandId);
    }
}
