/*
 * Drives the save-slot screen. Refresh rebuilds the gamepad menu rows from the slot buttons and
 * the sessions in the profile, and runs on every enable. Picking a slot either asks to continue a
 * started session, which loads the scene stored in that session, or moves on to mode selection for
 * a new game. Deleting a slot asks for confirmation, replaces the slot with a fresh session and
 * refreshes the menu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SessionChoiceMenu : MonoBehaviour
{
    private int index;
    public GamepadMultiRowMenu profileSelectionMenu;
    public ModeSetupMenu modeSelectionMenu;
    public Canvas mainCanvas;
    public ProfileInfoDisplay[] profileDataDisplay;
    public Button[] addProfileButtons;
    public Button[] deleteProfileButtons;
    public Button closeButton;
    private int activeGame;
    private static Fader.OnFadeDone tt;
    public void InitModeSelection()
    {
        Debug.Log("Started first game?" + Profile.getInstance().startedFirstGame);
        // The mode menu opens only after the profile menu has finished closing. Its selection
        // indicator is hidden while it animates in, then shown and repositioned once it is in
        // place.
        MenuManager.CloseWithOverlay(profileSelectionMenu.gameObject, profileSelectionMenu.transform.GetChild(0).gameObject, profileSelectionMenu, new Vector2(0, -1500), () =>
        {
            MenuManager.OpenWithOverlay(modeSelectionMenu.gameObject, modeSelectionMenu.transform.GetChild(0).gameObject, modeSelectionMenu.menu, new Vector2(0, -1500), () =>
            {
                modeSelectionMenu.menu.selectionIndicator.gameObject.SetActive(true);
                modeSelectionMenu.menu.RefreshIndicator();
            });
            modeSelectionMenu.menu.selectionIndicator.gameObject.SetActive(false);
        });
    }

    public void Refresh()
    {
        Profile p = Profile.getInstance();
        profileSelectionMenu.ClearButtons();
        // Row 0 always holds every add button; p.sessions is indexed by the same slot number as
        // the delete buttons and info displays.
        for (int i = 0; i < addProfileButtons.Length; i++)
        {
            profileSelectionMenu.Add(addProfileButtons[i], 0);
        }
        // True once any started slot has added a delete button to row 1; the close button then
        // goes to row 2 instead of row 1, so no row is left empty.
        bool emptyRow = false;
        for (int i = 0; i < deleteProfileButtons.Length; i++)
        {
            if (p.sessions[i] != null && p.sessions[i].gameStarted)
            {
                deleteProfileButtons[i].gameObject.SetActive(true);
                profileSelectionMenu.Add(deleteProfileButtons[i], 1);
                emptyRow = true;
            }
            else
            {
                deleteProfileButtons[i].gameObject.SetActive(false);
            }
        }
        profileSelectionMenu.Add(closeButton, emptyRow ? 2 : 1);
        for (int i = 0; i < profileDataDisplay.Length; i++)
        {
            profileDataDisplay[i].Refresh(Profile.getInstance().sessions[i]);
        }
    }
    public void SelectGame(int idx)
    {
        activeGame = idx;
        MusicHolder.instance.PlayButtonConfirm();
        // A started slot goes through a confirmation before loading, and the "CO" flag only
        // changes the wording of the prompt.
        if (Profile.getInstance().sessions[idx].gameStarted)
        {
            Debug.Log("Continuing the game " + idx + " is it deprecated? " + Profile.getInstance().sessions[idx].hasFlag("CO"));
            if(Profile.getInstance().sessions[idx].hasFlag("CO")){
                ContinueGame(TranslationHandler.TranslateRichText("continue_deprecated_game"));
            } else {
                ContinueGame(TranslationHandler.Translate("continue_previous_game"));
            }
        }
        else
        {
            Debug.Log("Starting a new game " + idx);
            // The slot index is stored on the mode menu so that the sandbox setup can create the
            // session in that slot.
            modeSelectionMenu.activeGameIndex = idx;
            InitModeSelection();
        }
    }
    /// <summary>
    /// Nothing happens until the player confirms. The session is then activated, the music fades,
    /// and the scene loads once the fade to black completes.
    /// </summary>
    public void ContinueGame(string message){
        ModalMenu.currentMenu.Show(message, TranslationHandler.Translate("button_yes"), TranslationHandler.Translate("button_no"), () =>
        {
            Profile.getInstance().SetSession(activeGame);
            MenuManager.AttemptClose(profileSelectionMenu);
            LoadingIndicator.Show(TranslationHandler.Translate("loading"));
            Fader.instance.SetColor(Color.black);
            MusicHandler.currentHandler.FadeOutMusic(0.5f);
            Fader.instance.FadeNormalCallback(mainCanvas.transform as RectTransform, 0, 1, 1, true, () =>
            {
                // Only NAVIGATION goes to the navigation scene; ISLAND and any other value load
                // the map scene.
                switch (Profile.getInstance().activeSession.currentScreen)
                {
                    case GameSession.CURRENT_SCREEN.NAVIGATION:
                        SceneManager.LoadScene("NavigationScene");
                        break;
                    case GameSession.CURRENT_SCREEN.ISLAND:
                    default:
                        SceneManager.LoadScene("MapScene");
                        break;
                }
            });
        }, null, true);
    }
    public void DeleteSlot(int idx)
    {
        ModalMenu.currentMenu.Show(TranslationHandler.Translate("erase_slot_start_new_game"), TranslationHandler.Translate("button_yes"), TranslationHandler.Translate("button_no"), () =>
        {
            // Resets the slot to a new session with the starter ship, 150 gold and a maintenance
            // multiplier of 1.
            Profile.getInstance().PrepareNewSession(idx, false, new GameSession.SessionSettings(ShipData.SHIP_TYPE.STARTER, 150, true, 1, false));
            Refresh();
        }, null, true);
    }

    public void BackToMain()
    {
        MainMenuScene.instance.BackToMainMenu(profileSelectionMenu.gameObject, profileSelectionMenu.transform.GetChild(0).gameObject, profileSelectionMenu, true);
    }

    private void OnEnable()
    {
        Refresh();
    }
}
