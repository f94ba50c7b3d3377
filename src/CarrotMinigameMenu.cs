/*
 * Shows a panel of colored choice buttons and forwards the player's picks to the
 * ButtonPressRegisterer given to Show. A button press becomes RegisterInput with its note index,
 * and Escape becomes CancelInput. Awake stores the single instance in a static field so other code
 * can reach it, and then hides it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CarrotMinigameMenu : MonoBehaviour {
    public static CarrotMinigameMenu carrotMenu;

    public Image[] noteSprites;
    public Button[] buttons;
    public GamepadMultiRowMenu choiceMenu;

    public interface ButtonPressRegisterer {
        void RegisterInput(int note);
        void CancelInput();
    }

    ButtonPressRegisterer buttonRegister;

    public void Awake() {
        CarrotMinigameMenu.carrotMenu = this;
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// DisableInput slides the choice row down to y -500, and EnableInput brings it back to -250.
    /// </summary>
    public void DisableInput() {
        ((RectTransform)this.choiceMenu.transform).DOAnchorPosY(-500f, .4f).SetEase(Ease.InSine);
    }

    public void EnableInput() {
        ((RectTransform)this.choiceMenu.transform).DOAnchorPosY(-250f, .4f).SetEase(Ease.OutSine);
    }

    public void Show(Color[] colors, ButtonPressRegisterer _buttonRegister) {
        MenuManager.OpenWithOverlay(this.gameObject, this.choiceMenu.gameObject, this.choiceMenu, new Vector2(0f, -1500f), null, new Vector2(0f, -1500f), false, true, false);
        this.buttonRegister = _buttonRegister;
        for(int i = 0; i < this.buttons.Length; i++) {
            // Index i tints both button i and note sprite i, so colors and noteSprites each need
            // at least as many entries as buttons.
            this.buttons[i].image.color = colors[i];
            this.noteSprites[i].color = colors[i];
        }
    }

    private void Update() {
        // buttonRegister is set only in Show, so Escape expects Show to have run first.
        if(this.choiceMenu.inputHandler.controllers.Keyboard.GetKeyDown(KeyCode.Escape)) {
            this.CancelInput();
        }
    }

    public void CancelInput() {
        this.buttonRegister.CancelInput();
    }

    public void Hide() {
        MenuManager.CloseWithOverlay(this.gameObject, this.choiceMenu.gameObject, this.choiceMenu, new Vector2(0f, -1500f), () => { }, 0.33f, false, true);
    }

    public void ButtonPress(int note) {
        this.buttonRegister.RegisterInput(note);
    }
}
