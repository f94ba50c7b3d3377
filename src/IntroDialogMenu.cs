using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A character's line in a dialogue box: portrait, name, text and one answer button. Answering
/// closes the box and runs the callback, which may show the next line.
/// </summary>
public class IntroDialogMenu : MonoBehaviour, MenuManager.Menu
{
    public CharacterPortrait portrait;
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI dialogText;
    public TextMeshProUGUI buttonText;
    public Button confirmButton;

    private MenuManager.OnActionCallback onConfirm;
    private Player inputHandler;
    private float shownAt;
    private bool focused;

    /// <summary>
    /// Seconds after showing, or coming back on top, during which the confirm button is not read, so
    /// the press that opened the box, or closed the menu over it, does not answer it.
    /// </summary>
    public const float INPUT_DELAY = 0.4f;

    void Awake()
    {
        inputHandler = ReInput.players.GetPlayer(0);
        confirmButton.onClick.AddListener(Confirm);
        gameObject.SetActive(false);
    }

    public void Show(string character, string characterName, string text, string answer, MenuManager.OnActionCallback callback)
    {
        portrait.Show(character);
        nameText.text = characterName;
        dialogText.text = text;
        buttonText.text = answer;
        onConfirm = callback;
        shownAt = Time.realtimeSinceStartup;
        gameObject.SetActive(true);
        MenuManager.AttemptOpen(this);
    }

    void Update()
    {
        if (focused && Time.realtimeSinceStartup - shownAt > INPUT_DELAY && inputHandler.GetButtonDown(PlayerInputAxes.GetConfirmButtonName(0)))
        {
            Confirm();
        }
    }

    /// <summary>
    /// Closes the box, then runs the callback (cleared first, so a next line can set its own).
    /// </summary>
    public void Confirm()
    {
        MusicHolder.instance.PlayButtonConfirm();
        MenuManager.OnActionCallback callback = onConfirm;
        onConfirm = null;
        MenuManager.AttemptClose(this);
        gameObject.SetActive(false);
        callback?.Invoke();
    }

    public string GetId()
    {
        return gameObject.name;
    }

    public void MenuEnable(bool reopening)
    {
        gameObject.SetActive(true);
        focused = true;
        shownAt = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// A minimized box stays on screen without input; a closed one is hidden.
    /// </summary>
    public void MenuDisable(bool minimizing)
    {
        focused = false;
        if (!minimizing)
        {
            gameObject.SetActive(false);
        }
    }

    public void SetInteractable(bool isInteractable)
    {
        confirmButton.interactable = isInteractable;
    }
}
