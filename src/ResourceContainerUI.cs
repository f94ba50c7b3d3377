using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A panel showing the slots of a ResourceContainer as buttons of its gamepad menu, maxW to a row.
/// Clicking a slot hands its whole stack to onClick, right-clicking to onRightClick, pointing at it
/// calls onHover; the confirm, move and cancel buttons call their callbacks. Each frame, and on
/// RC_UI_REFRESH sent on RC_UI_CHANNEL, the slots show the container's goods and the marked kinds.
/// </summary>
public class ResourceContainerUI : MonoBehaviour, ObserverEngine.ObserverListener
{
    public const string RC_UI_CHANNEL = "rc_ui";
    public const string RC_UI_REFRESH = "rc_ui_refresh";
    public const float SLOT_SIZE = 64f;

    public delegate void ResourceContainerAction(ResourceContainerUI container, int slotNum, int amount);
    public delegate void NormalButtonCallback();

    public TextMeshProUGUI headerText;
    public RectTransform slotHolder;
    public Button confirmButton;
    public Button moveButton;
    public Button cancelButton;

    [HideInInspector]
    public GamepadMultiRowMenu containerMenu;
    [HideInInspector]
    public ResourceContainer currentContainer;

    private ResourceLoader loader;
    private List<string> markedItems;
    private bool hideAmounts;
    private ResourceContainerAction onClick;
    private ResourceContainerAction onRightClick;
    private ResourceContainerAction onHover;
    private readonly List<Button> slots = new List<Button>();

    void Awake()
    {
        containerMenu = GetComponent<GamepadMultiRowMenu>();
        SingletonTemplate<ObserverEngine>.instance.AddListener(RC_UI_CHANNEL, this);
    }

    public void Init(string header, ResourceContainer container, ResourceLoader _loader, List<string> _markedItems, int maxW,
        ResourceContainerAction _onClick, ResourceContainerAction _onRightClick, ResourceContainerAction _onHover,
        NormalButtonCallback confirm, NormalButtonCallback cancel, NormalButtonCallback move, bool enableButtons,
        bool hideHeader = false, bool hideText = false)
    {
        currentContainer = container;
        loader = _loader;
        markedItems = _markedItems;
        onClick = _onClick;
        onRightClick = _onRightClick;
        onHover = _onHover;
        hideAmounts = hideText;
        headerText.text = header;
        headerText.gameObject.SetActive(!hideHeader);
        SetButton(confirmButton, enableButtons, confirm);
        SetButton(moveButton, enableButtons, move);
        SetButton(cancelButton, enableButtons, cancel);
        Build(maxW > 0 ? maxW : Mathf.Max(1, container.storageCapacity));
    }

    /// <summary>
    /// A panel button shows only on panels with buttons enabled and when it has a callback.
    /// </summary>
    private static void SetButton(Button button, bool enabled, NormalButtonCallback callback)
    {
        button.onClick.RemoveAllListeners();
        button.gameObject.SetActive(enabled && callback != null);
        if (callback != null)
        {
            button.onClick.AddListener(() => callback());
        }
    }

    /// <summary>
    /// Replaces the slot buttons (a pooled panel keeps those of its last use) with one per slot,
    /// rowLength to a row, and sizes the panel to the grid.
    /// </summary>
    private void Build(int rowLength)
    {
        foreach (Button old in slots)
        {
            Destroy(old.gameObject);
        }
        slots.Clear();
        containerMenu.ClearButtons();
        for (int i = 0; i < currentContainer.storageCapacity; i++)
        {
            int slotNum = i;
            var slot = new GameObject("slot" + i);
            slot.transform.SetParent(slotHolder);
            (slot.transform as RectTransform).anchoredPosition = new Vector2(i % rowLength * SLOT_SIZE, -(i / rowLength) * SLOT_SIZE);
            slot.AddComponent<Image>();
            Button button = slot.AddComponent<Button>();
            button.onClick.AddListener(() => onClick?.Invoke(this, slotNum, GetAmount(slotNum)));
            var amountText = new GameObject("amount");
            amountText.transform.SetParent(slot.transform);
            amountText.AddComponent<TextMeshProUGUI>();
            var mark = new GameObject("mark");
            mark.transform.SetParent(slot.transform);
            mark.AddComponent<Image>();
            EventTrigger trigger = slot.AddComponent<EventTrigger>();
            Util.AddEventTriggerListener(trigger, EventTriggerType.PointerEnter, () => onHover?.Invoke(this, slotNum, GetAmount(slotNum)));
            var rightClick = new EventTrigger.Entry { eventID = EventTriggerType.PointerClick };
            rightClick.callback.AddListener(data =>
            {
                if ((data as PointerEventData).button == PointerEventData.InputButton.Right)
                {
                    onRightClick?.Invoke(this, slotNum, GetAmount(slotNum));
                }
            });
            trigger.triggers.Add(rightClick);
            slots.Add(button);
            containerMenu.Add(button, i / rowLength);
        }
        int rows = (currentContainer.storageCapacity + rowLength - 1) / rowLength;
        (transform as RectTransform).sizeDelta = new Vector2(Mathf.Min(rowLength, currentContainer.storageCapacity) * SLOT_SIZE, rows * SLOT_SIZE);
        Refresh();
    }

    private int GetAmount(int slotNum)
    {
        ResourceContainer.StoredItem item = currentContainer.GetItemAt(slotNum);
        return item == null ? 0 : item.amount;
    }

    /// <summary>
    /// Shows each slot's icon and amount (the amount not on panels with hidden text) and whether its
    /// kind is marked.
    /// </summary>
    public void Refresh()
    {
        for (int i = 0; i < slots.Count; i++)
        {
            ResourceContainer.StoredItem item = currentContainer.GetItemAt(i);
            Transform slot = slots[i].transform;
            slot.GetComponent<Image>().sprite = item == null ? null : loader.GetResource(item.key)?.icon;
            slot.GetChild(0).GetComponent<TextMeshProUGUI>().text = item == null || hideAmounts ? "" : item.amount.ToString();
            slot.GetChild(1).gameObject.SetActive(item != null && markedItems.Contains(item.key));
        }
    }

    void Update()
    {
        if (currentContainer != null)
        {
            Refresh();
        }
    }

    public void Receive(ObserverEngine.ObserverMessage message)
    {
        if (message.key == RC_UI_REFRESH && currentContainer != null)
        {
            Refresh();
        }
    }

    public Button GetSlot(int slotNum)
    {
        return slots[slotNum];
    }

    public GameObject GetButtonObject(int slotNum)
    {
        return slots[slotNum].gameObject;
    }

    public Vector3 GetSlotButtonPosition(int slotNum)
    {
        return slots[slotNum].transform.position;
    }
}
