using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The island scene's menu of a building: its title, a button for each option, the hovered
/// option's explanation and a character's line.
/// </summary>
public class BuildingInteractionMenu : MonoBehaviour
{
    public static BuildingInteractionMenu activeMenu;

    public GamepadMultiRowMenu menu;
    public TextMeshProUGUI title;
    public RectTransform optionHolder;
    public GameObject optionPrefab;
    public TextMeshProUGUI actionText;
    public TextMeshProUGUI descriptionText;
    public TextMeshProUGUI characterLine;

    void Awake()
    {
        activeMenu = this;
        gameObject.SetActive(false);
    }

    public void Init(BuildingProcessor.BuildingOptionList optionList)
    {
        gameObject.SetActive(true);
        Explain(string.Empty, string.Empty);
        Refresh(optionList);
        MenuManager.AttemptOpen(menu, true);
    }

    /// <summary>
    /// Rebuilds the buttons from the list, keeping the selection where it was.
    /// </summary>
    public void Refresh(BuildingProcessor.BuildingOptionList optionList)
    {
        title.text = optionList.title;
        Util.ReturnAllChildren(optionHolder);
        menu.ClearButtons(false, false);
        foreach (BuildingProcessor.BuildingOption option in optionList.options)
        {
            GameObject line = IxnenexPoolManager.Create(optionPrefab, Vector3.zero, Quaternion.identity);
            line.transform.SetParent(optionHolder);
            line.GetComponentInChildren<TextMeshProUGUI>().text = option.text;
            Button button = line.GetComponent<Button>();
            button.onClick.RemoveAllListeners();
            EventTrigger trigger = line.GetComponent<EventTrigger>();
            trigger.triggers.Clear();
            button.interactable = !option.labelOnly && option.callback != null;
            if (button.interactable)
            {
                button.onClick.AddListener(() => option.callback());
                menu.Add(button, menu.rows.Length);
            }
            if (option.hoverCallback != null)
            {
                Util.AddEventTriggerListener(trigger, EventTriggerType.PointerEnter, () => option.hoverCallback());
            }
        }
        menu.RefreshIndicator();
    }

    public void Explain(string action, string description)
    {
        actionText.text = action;
        descriptionText.text = description;
    }

    public void ShowCharacter(string character, string line)
    {
        characterLine.gameObject.SetActive(true);
        characterLine.text = line;
    }

    /// <summary>
    /// Closes the menu in the next frame, so the press that chose the option acts on nothing else, then runs
    /// what the chosen option does next.
    /// </summary>
    public void CloseMenu(MenuManager.OnActionCallback callback)
    {
        StartCoroutine(CloseAfterFrame(callback));
    }

    private IEnumerator CloseAfterFrame(MenuManager.OnActionCallback callback)
    {
        yield return null;
        MenuManager.AttemptClose(menu);
        characterLine.gameObject.SetActive(false);
        gameObject.SetActive(false);
        callback?.Invoke();
    }

    public void CloseMenuNoCallback()
    {
        CloseMenu(null);
    }
}
