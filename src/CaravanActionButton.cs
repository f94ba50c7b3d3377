using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One stop of a caravan's route in the caravan menu: the stop's text, a button that inserts a
/// new stop before it and one that removes it. Hovering or selecting the row marks its island.
/// </summary>
public class CaravanActionButton : MonoBehaviour, IPointerEnterHandler, ISelectHandler
{
    public TextMeshProUGUI actionText;
    public Button addButton;
    public Button removeButton;

    private int index;
    private Action<int> onSelected;

    public void Init(string text, int _index, Action<int> onRemove, Action<int> onInsertBefore, Action<int> _onSelected)
    {
        actionText.text = text;
        index = _index;
        onSelected = _onSelected;
        // Rows come from the pool, so the listeners of their last use go first.
        addButton.onClick.RemoveAllListeners();
        addButton.onClick.AddListener(() => onInsertBefore(index));
        removeButton.onClick.RemoveAllListeners();
        removeButton.onClick.AddListener(() => onRemove(index));
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        onSelected?.Invoke(index);
    }

    public void OnSelect(BaseEventData eventData)
    {
        onSelected?.Invoke(index);
    }
}
