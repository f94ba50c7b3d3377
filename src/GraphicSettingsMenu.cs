/*
 * Drives the graphics options screen. Awake builds a list of distinct screen sizes from the
 * platform's resolution list, and RefreshGraphicSettings, run on Open, maps the saved size,
 * display, frame cap and cursor choice onto sliders and labels. Moving the resolution or display
 * slider only updates a pending index and its label and enables the apply button. ApplyResolution
 * or ApplyMonitor then commits the choice to the profile and the screen, while frame cap,
 * fullscreen and cursor changes take effect at once.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GraphicSettingsMenu : MonoBehaviour
{
    public Slider resolutionSlider;
    public Button resolutionButton;
    /// <summary>
    /// Holds the distinct width and height pairs built from availableResolutions, and every
    /// resolution index and slider range refers to this array.
    /// </summary>
    Resolution[] resolutions;
    Resolution[] availableResolutions;
    public TextMeshProUGUI selectedResolutionText;

    /// <summary>
    /// Holds the pending slider choice, which only ApplyResolution or ApplyMonitor commits.
    /// </summary>
    [HideInInspector]
    public int selectedResolutionIndex;
    public Slider displaySlider;

    public TextMeshProUGUI selectedDisplayText;

    [HideInInspector]
    public int selectedDisplayIndex;

    public Slider framerateCapSlider;
    public TextMeshProUGUI selectedFramerateCapText;
    public TextMeshProUGUI customCursorText;
    private Profile profile;
	public Slider disableCustomCursorSlider;
    public GamepadMultiRowMenu menu;

    public void Open() {
        menu.interactable = false;
        MenuManager.OpenWithOverlay(gameObject, menu.gameObject, menu, new Vector2(0, -2048), delegate {
            menu.interactable = true;
        });
        RefreshGraphicSettings();
    }

    public void Close() {
        menu.interactable = false;
        MenuManager.CloseWithOverlay(gameObject, menu.gameObject, menu, new Vector2(0, -2048), delegate {
        }, 0.33f, true, true);
    }





    public void ChangeFramerateCap() {
        profile.settings.frameLimitIndex = ((int)framerateCapSlider.value);
        // The same slider index picks the cap from Settings.FRAMERATE_CAPS and its label from
        // FRAMERATE_CAP_NAMES, so the two arrays must keep the same length and order.
        Application.targetFrameRate = Settings.FRAMERATE_CAPS[profile.settings.frameLimitIndex];
        RefreshFramecap();
        MusicHolder.instance.PlayButtonConfirm();
    }



    public void ChangeDisplay() {
        resolutionButton.interactable = true;
        selectedDisplayIndex = (int)displaySlider.value;
        RefreshDisplayList();
        MusicHolder.instance.PlayButtonConfirm();
    }



    public void ChangeResolution() {
        resolutionButton.interactable = true;
        selectedResolutionIndex = (int)resolutionSlider.value;
        RefreshResolutionOptions();
        MusicHolder.instance.PlayButtonConfirm();
    }

    public void RefreshFramecap() {
        selectedFramerateCapText.text = string.Format(TranslationHandler.Translate("framerate_cap"), TranslationHandler.Translate(FRAMERATE_CAP_NAMES[profile.settings.frameLimitIndex]));
    }

    public void RefreshResolutionOptions() {
        selectedResolutionText.text = resolutions[selectedResolutionIndex].width + "x" + resolutions[selectedResolutionIndex].height;
    }

    public void ApplyMonitor() {
        profile.settings.displayIndex = selectedDisplayIndex;
        // An index saved for a display that is no longer attached is stored but not activated.
        if (profile.settings.displayIndex < Display.displays.Length) {
            Display.displays[profile.settings.displayIndex].Activate();
        }
        // The new display may offer different sizes, so the distinct list is rebuilt.
        RecalcResolutions();
    }

    public void ApplyResolution() {
        resolutionButton.interactable = false;
        profile.settings.screenW = resolutions[selectedResolutionIndex].width;
        profile.settings.screenH = resolutions[selectedResolutionIndex].height;
        // The fullscreen flag is passed along, so changing the size keeps the current mode.
        Screen.SetResolution(profile.settings.screenW, profile.settings.screenH, profile.settings.fullScreenMode);

        MusicHolder.instance.PlayButtonConfirm();
        RefreshGraphicSettings();
    }

    public void ToggleFullscreen() {

        MusicHolder.instance.PlayButtonConfirm();
        profile.settings.fullScreenMode = !profile.settings.fullScreenMode;
        // The cursor is confined to the window in fullscreen and released in windowed mode.
        Screen.fullScreen = profile.settings.fullScreenMode;
        if (profile.settings.fullScreenMode) {
            Cursor.lockState = CursorLockMode.Confined;
        } else {
            Cursor.lockState = CursorLockMode.None;
        }
    }

    void Awake() {
        RecalcResolutions();
    }

    void Start() {

    }

    void Update() {

    }

    public void ChangeCustomCursor() {
        GameSettingsMenu.SetOnOffOption((int)disableCustomCursorSlider.value, ref profile.settings.hardwareCursor);
		GameSettingsMenu.SetOnOffText(customCursorText, "hardware_cursor", profile.settings.hardwareCursor);
		// For the hardware cursor a null texture is passed, which restores the system cursor.
		// Otherwise the custom texture is drawn in software.
		if (profile.settings.hardwareCursor) {
			Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
		} else {
			Cursor.SetCursor(UILookup.instance.customMouseCursor, Vector2.zero, CursorMode.ForceSoftware);
		}
	}
	
	public void RefreshDisplayList() {
        // The index is shown as it is, zero-based, so the first monitor reads 0.
        selectedDisplayText.text = selectedDisplayIndex.ToString();
    }
	
	public void RefreshGraphicSettings() {
        // If the saved size is not in the list, the first entry is chosen. For example, a saved
        // 1600x900 on a list of 1280x720 and 1920x1080 shows 1280x720.
        selectedResolutionIndex = 0;
        for (int i = 0; i < resolutions.Length; i++) {
            if (resolutions[i].width == profile.settings.screenW && resolutions[i].height == profile.settings.screenH) {
                selectedResolutionIndex = i;
                break;
            }
        }
        resolutionSlider.maxValue = resolutions.Length - 1;
        resolutionSlider.value = selectedResolutionIndex;
        // A saved index beyond the attached displays is pulled down to the last one, so index 2
        // with a single display becomes 0.
        if (profile.settings.displayIndex >= Display.displays.Length) {
            profile.settings.displayIndex = Display.displays.Length - 1;
        }
        selectedDisplayIndex = profile.settings.displayIndex;
        displaySlider.maxValue = Display.displays.Length - 1;
        displaySlider.value = selectedDisplayIndex;

        framerateCapSlider.maxValue = Settings.FRAMERATE_CAPS.Length - 1;
        framerateCapSlider.value = profile.settings.frameLimitIndex;

        // Nothing is pending right after a refresh, so applying stays disabled until a slider
        // moves.
        resolutionButton.interactable = false;

        GameSettingsMenu.SetBoolSlider(disableCustomCursorSlider, Profile.getInstance().settings.hardwareCursor);
        GameSettingsMenu.SetOnOffText(customCursorText, "hardware_cursor", Profile.getInstance().settings.hardwareCursor);

        RefreshDisplayList();
        RefreshResolutionOptions();
        RefreshFramecap();
    }

    void OnEnable() {
        profile = Profile.getInstance();
    }




    /// <summary>
    /// Screen.resolutions can list the same size once per refresh rate. Two passes first count the
    /// distinct sizes and then copy the first entry of each run of equal sizes.
    /// </summary>
    void RecalcResolutions() {
        availableResolutions = Screen.resolutions;

        // Only neighbours are compared, so equal sizes are merged only where the platform list
        // places them next to each other.
        int resolutionCount = 1;
        for (int i = 1; i < availableResolutions.Length; i++) {
            if (availableResolutions[i].width != availableResolutions[i - 1].width ||
                availableResolutions[i].height != availableResolutions[i - 1].height) {
                resolutionCount++;
            }
        }

        resolutions = new Resolution[resolutionCount];
        // For example, 1280x720@60, 1280x720@144 and 1920x1080@60 give a count of 2 and keep
        // 1280x720@60 and 1920x1080@60.
        resolutions[0] = availableResolutions[0];
        int index = 1;
        for (int i = 1; i < availableResolutions.Length; i++) {
            if (availableResolutions[i].width != availableResolutions[i - 1].width ||
                availableResolutions[i].height != availableResolutions[i - 1].height) {
                resolutions[index] = availableResolutions[i];
                index++;
            }
        }
    }

    /// <summary>
    /// Each entry is passed through Translate, including the numeric ones.
    /// </summary>
    static readonly string[] FRAMERATE_CAP_NAMES = new string[] { "30", "60", "90", "120", "144", "cap_none" };
}
