using UnityEngine;

/// <summary>
/// The main menu scene's controller: its buttons lead to the save slots, the settings and the credits, and the
/// sub-menus come back to it through BackToMainMenu.
/// </summary>
public class MainMenuScene : MonoBehaviour
{
    public static MainMenuScene instance;

    public GamepadMultiRowMenu menu;
    public SessionChoiceMenu sessionChoiceMenu;
    public SettingsMenu settingsMenu;
    public CreditsMenu credits;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        LoadingIndicator.Hide();
        MenuManager.AttemptOpen(menu);
    }

    public void OpenSaveSlots()
    {
        sessionChoiceMenu.Refresh();
        OpenFromMain(sessionChoiceMenu.profileSelectionMenu.gameObject, sessionChoiceMenu.profileSelectionMenu.transform.GetChild(0).gameObject, sessionChoiceMenu.profileSelectionMenu);
    }

    public void OpenSettings()
    {
        settingsMenu.Init(CloseSettings);
        OpenFromMain(settingsMenu.gameObject, settingsMenu.menu.gameObject, settingsMenu.menu);
    }

    public void OpenCredits()
    {
        MusicHolder.instance.PlayButtonConfirm();
        credits.Open();
    }

    private void CloseSettings()
    {
        BackToMainMenu(settingsMenu.gameObject, settingsMenu.menu.gameObject, settingsMenu.menu, true);
    }

    /// <summary>
    /// Slides the main menu out, then the sub-menu in.
    /// </summary>
    private void OpenFromMain(GameObject overlay, GameObject container, GamepadMultiRowMenu subMenu)
    {
        MusicHolder.instance.PlayButtonConfirm();
        MenuManager.CloseWithOverlay(menu.gameObject, menu.transform.GetChild(0).gameObject, menu, new Vector2(0, -1500), delegate
        {
            MenuManager.OpenWithOverlay(overlay, container, subMenu, new Vector2(0, -1500), delegate
            {
                subMenu.selectionIndicator.gameObject.SetActive(true);
                subMenu.RefreshIndicator();
            });
            subMenu.selectionIndicator.gameObject.SetActive(false);
        }, 0.33f);
    }

    /// <summary>
    /// Closes whichever sub-menu is given, then slides the main menu back in.
    /// </summary>
    public void BackToMainMenu(GameObject closedMenuOverlay, GameObject menuContainer, GamepadMultiRowMenu closedMenu, bool fadeBg)
    {
        MenuManager.CloseWithOverlay(closedMenuOverlay, menuContainer, closedMenu, new Vector2(0, -1500), delegate
        {
            MenuManager.OpenWithOverlay(menu.gameObject, menu.transform.GetChild(0).gameObject, menu, new Vector2(0, -1500), delegate
            {
                menu.selectionIndicator.gameObject.SetActive(true);
                menu.RefreshIndicator();
            });
            menu.selectionIndicator.gameObject.SetActive(false);
        }, 0.33f, fadeBg);
    }
}
