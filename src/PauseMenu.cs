/*
 * Pauses play by freezing Time.timeScale and sliding the pause menu in, then sends its buttons to
 * resume, open settings or leave for the main menu scene. The actionTaken flag is raised while an
 * open, close or fade is running and lowered in the completion callbacks, so Continue and Quit
 * ignore presses made mid-animation. Moving between the pause menu and settings closes one overlay
 * fully before opening the other.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using Rewired;

public class PauseMenu : MonoBehaviour {

    public GamepadMultiRowMenu menu;
    public Canvas canvas;
    public SettingsMenu settingsMenu;

    private bool actionTaken = false;

    private delegate void OnActionTaken();

    public void Show()
    {
        // Stays raised until the open animation's callback lowers it, so Continue or Quit pressed
        // during the slide-in do nothing.
        actionTaken = true;
        Time.timeScale = 0.0f;

        // The indicator sits at zero scale during the slide and is restored and refreshed once the
        // menu is in place.
        menu.selectionIndicator.transform.localScale = Vector3.zero;

        MenuManager.OpenWithOverlay(gameObject, menu.gameObject, menu, new Vector2(0, -1500), delegate { menu.selectionIndicator.transform.localScale = Vector3.one; menu.RefreshIndicator(); actionTaken = false; });
    }

    public void Continue()
    {
        if (!actionTaken)
        {
            Close(null);
        }
    }

    public void Quit()
    {
        if (!actionTaken)
        {
            // Never lowered on this path, so no later press can start a second fade or scene load.
            actionTaken = true;
            Fader.instance.SetColor(Color.black);
            UnityEvent cb = new UnityEvent();
            LoadingIndicator.Show(TranslationHandler.Translate("loading"), false);
            cb.AddListener(delegate {
                EffectDirector.activeDirector.HideHint();
                // Time.timeScale is global and carries across scene loads, so it is reset here or
                // the main menu would start frozen.
                Time.timeScale = 1.0f;
                SceneManager.LoadSceneAsync("MainMenuScene");
                MusicHandler.currentHandler.FadeOutMusic(0.5f);
            });
            Fader.instance.Fade(canvas.transform as RectTransform, 0.0f, 1.0f, 1.0f, true, cb);
        }
    }

    /// <summary>
    /// Time stays frozen through the 0.33 second close; only in its callback is the flag lowered,
    /// time resumed and the optional action run.
    /// </summary>
    void Close(OnActionTaken action)
    {
        menu.interactable = false;
        actionTaken = true;
        menu.selectionIndicator.transform.localScale = Vector3.zero;
        MenuManager.CloseWithOverlay(gameObject, menu.gameObject, menu, new Vector2(0, -1500), delegate {
            actionTaken = false;
            Time.timeScale = 1.0f;
            if (action != null) action();
        }, 0.33f);

    }

    public void OpenSettings()
    {
        MenuManager.CloseWithOverlay(menu.transform.parent.gameObject, menu.gameObject, menu, new Vector2(0, -1500), delegate {
            MenuManager.OpenWithOverlay(settingsMenu.gameObject, settingsMenu.menu.gameObject, settingsMenu.menu, new Vector2(0, -1500), delegate {
                settingsMenu.menu.selectionIndicator.gameObject.SetActive(true);
                settingsMenu.Init(CloseSettings);
                settingsMenu.menu.RefreshIndicator();
            });
            // Runs as the open starts, so the settings indicator stays hidden during the slide and
            // is shown in the open callback, along with CloseSettings as the way back.
            settingsMenu.menu.selectionIndicator.gameObject.SetActive(false);
        }, 0.33f);
    }

    public void CloseSettings()
    {
        BackToMainMenu(settingsMenu.gameObject, settingsMenu.menu.gameObject, settingsMenu.menu);
    }

    public void BackToMainMenu(GameObject closedMenuOverlay, GameObject menuContainer, GamepadMultiRowMenu closedMenu)
    {
        MenuManager.CloseWithOverlay(closedMenuOverlay, menuContainer, closedMenu, new Vector2(0, -1500), delegate {
            MenuManager.OpenWithOverlay(menu.transform.parent.gameObject, menu.gameObject, menu, new Vector2(0, -1500), delegate {
                menu.selectionIndicator.gameObject.SetActive(true);
                menu.RefreshIndicator();
            });
            menu.selectionIndicator.gameObject.SetActive(false);
        }, 0.33f);
    }
}
