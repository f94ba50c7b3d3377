using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A button of a GamepadMultiRowMenu that tells its owner where it sits: pressing, hovering or
/// selecting it calls the matching callback with its column (x) and row (y) in the menu.
/// </summary>
public class MultirowMenuButton : MonoBehaviour, IPointerEnterHandler, ISelectHandler
{
    public delegate void ButtonAction(int x, int y);

    public ButtonAction buttonHovered;
    public ButtonAction buttonPressed;
    public ButtonAction buttonSelected;

    private Button button;

    void Awake()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(OnPress);
    }

    public void OnPress()
    {
        Call(buttonPressed);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Call(buttonHovered);
    }

    public void OnSelect(BaseEventData eventData)
    {
        Call(buttonSelected);
    }

    /// <summary>
    /// Looks the button up in the menus' rows; a button in no menu calls nothing.
    /// </summary>
    private void Call(ButtonAction action)
    {
        if (action == null)
        {
            return;
        }
        foreach (GamepadMultiRowMenu menu in FindObjectsOfType<GamepadMultiRowMenu>())
        {
            for (int y = 0; y < menu.rows.Length; y++)
            {
                int x = menu.rows[y].IndexOf(button);
                if (x >= 0)
                {
                    action(x, y);
                    return;
                }
            }
        }
    }
}
