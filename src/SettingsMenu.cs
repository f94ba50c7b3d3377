/*
 * Runs the settings panel: sound and music volume sliders with percentage labels, plus a two-step
 * full data reset. Each time the panel is enabled it caches the profile and redraws from it; the
 * volume handlers write slider values into the profile and Close saves it before calling the
 * callback passed to Init.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class SettingsMenu : MonoBehaviour
{
    public delegate void OnClose();
    [HideInInspector]
    public bool isOpen;
    [HideInInspector]
    public bool isSubOpen;
    public GamepadMultiRowMenu menu;
    public Slider soundSlider;
    public TextMeshProUGUI soundText;
    public Slider musicSlider;
    public TextMeshProUGUI musicText;
    public OnClose closeCall;
    public CreditsMenu credits;
    public Text settingsTitle;
    private Profile profile;
    private GraphicSettingsMenu graphicMenu;
    int pnum;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    private const int GRAPHICS_SETTING_INDEX = 2;
    public void Init(OnClose _closeCall)
    {
        closeCall = _closeCall;
    }
    /// <summary>
    /// Saves first so that the volume changes survive even if the close callback leaves the scene.
    /// </summary>
    public void Close()
    {
        Profile.getInstance().Save(false);
        if (closeCall != null)
        {
            closeCall();
        }
    }
    private void ReEnableSettings()
    {
    }
    /// <summary>
    /// The "no" text is the first button with the do-nothing callback; the "yes" text leads to a
    /// second prompt, and only confirming that second prompt wipes the data.
    /// </summary>
    public void ConfirmFullDataReset()
    {
        ModalMenu.currentMenu.Show(TranslationHandler.Translate("full_reset_confirmation"), TranslationHandler.Translate("reset_no"), TranslationHandler.Translate("reset_yes"), ReEnableSettings, ReallyConfirmReset, true);
    }
    public void ReallyConfirmReset()
    {
        ModalMenu.currentMenu.Show(TranslationHandler.Translate("full_reset_confirmation_really"), TranslationHandler.Translate("reset_no_really"), TranslationHandler.Translate("reset_yes_really"), ReEnableSettings, DoFullReset, true);
    }
    /// <summary>
    /// Saves the reset profile and reloads the main menu, so that no scene keeps using old session
    /// state.
    /// </summary>
    void DoFullReset()
    {
        Profile.getInstance().Reset();
        Profile.getInstance().Save(false);
        SceneManager.LoadScene("MainMenuScene");
    }
    /// <summary>
    /// Depends on profile, which is set in OnEnable, so it only works after the panel has been
    /// enabled once.
    /// </summary>
    public void ChangeSoundVolume()
    {
        profile.settings.soundVolume = soundSlider.value;
        MusicHandler.RefreshMusicSounds();
        MusicHolder.instance.PlayButtonConfirm();
        RefreshSettings();
    }
    public void ChangeMusicVolume()
    {
        profile.settings.musicVolume = musicSlider.value;
        MusicHandler.RefreshMusicSounds();
        MusicHolder.instance.PlayButtonConfirm();
        RefreshSettings();
    }

    public void RefreshSettings()
    {
        isSubOpen = true;
        soundSlider.value = profile.settings.soundVolume;
        // Volumes are stored from 0 to 1 and shown as rounded percentages; for example, 0.756 is
        // shown as 76.
        soundText.text = string.Format(TranslationHandler.Translate("sound_volume"), ((int)Mathf.Round(profile.settings.soundVolume * 100)).ToString());
        musicSlider.value = profile.settings.musicVolume;
        musicText.text = string.Format(TranslationHandler.Translate("music_volume"), ((int)Mathf.Round(profile.settings.musicVolume * 100)).ToString());
    }
    public void OnEnable()
    {
        profile = Profile.getInstance();
        RefreshSettings();
    }
}
