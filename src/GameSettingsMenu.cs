/*
 * Edits gameplay options held in the shared profile's settings. Opening copies every setting into
 * its toggle or slider and its label, and each Change method writes one control's value back to
 * the profile and refreshes only that label. The static helpers, which format on/off labels and
 * map between booleans and 0/1 slider values, are also used by the graphics settings menu. The
 * profile reference is cached in OnEnable, so every instance method that reads it needs the object
 * to have been enabled at least once.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class GameSettingsMenu : MonoBehaviour {
	
	private Profile profile;
	public GamepadMultiRowMenu menu;

	public TextMeshProUGUI upgradeDisplayText;
	public Toggle upgradeDisplayToggle;

	public TextMeshProUGUI dockingText;
	public Toggle dockingAnimToggle;

	public TextMeshProUGUI mouseWheelText;
	public Slider mousewheelSensitivitySlider;

	public TextMeshProUGUI islandSensitivityText;
	public Slider islandViewSensitivitySlider;

	public TextMeshProUGUI weeklySummaryText;
	public Toggle showWeeklySummaryToggle;

	public TextMeshProUGUI fixedIslandScrollText;
	public Toggle fixedIslandScrollToggle;

	/// <summary>
	/// The template needs a {0} slot, which receives the translated on or off word.
	/// </summary>
	public static void SetOnOffText(TextMeshProUGUI targetText, string template, bool isOn) {
		targetText.text = string.Format(TranslationHandler.Translate(template), isOn ? TranslationHandler.Translate("on") : TranslationHandler.Translate("off"));
	}
	
	/// <summary>
	/// Only exactly 1 counts as on, so 0, 2 or -1 all give false.
	/// </summary>
	public static void SetOnOffOption(int val, ref bool target) {
		target = (val == 1 ? true : false);
	}

	/// <summary>
	/// This is the inverse of SetOnOffOption: true becomes 1 and false becomes 0, so a two-step
	/// slider can stand in for a checkbox.
	/// </summary>
	public static void SetBoolSlider(Slider slider, bool isOn) {
		if (isOn) {
			slider.value = 1;
		} else {
			slider.value = 0;
		}
	}
	
	public static void SetCheckbox(Toggle checkBox, bool isOn) {
		checkBox.isOn = isOn;
	}


	public void Open() {
		// Input stays blocked during the slide-in and is re-enabled by the completion callback.
		menu.interactable = false;

		MenuManager.OpenWithOverlay(gameObject, menu.gameObject, menu, new Vector2(0, -2048), delegate {
			menu.interactable = true;
		});
		RefreshGameSettings();
	}

	public void Close() {
		// Input is disabled at once so no option can change during the closing slide.
		menu.interactable = false;

		MenuManager.CloseWithOverlay(gameObject, menu.gameObject, menu, new Vector2(0, -2048), delegate {
		}, 0.33f, true, true);
	}
	



	private void RefreshSensitivityText() {
		mouseWheelText.text = string.Format(TranslationHandler.Translate("mousewheel_sensitivity"), profile.settings.mouseScrollwheelSensitivity);
	}

	private void RefreshIslandScrollText() {
		islandSensitivityText.text = string.Format(TranslationHandler.Translate("island_scroll_sensitivity"), profile.settings.islandScrollSensitivity);
	}

	/// <summary>
	/// Controls and labels are filled from the same settings object, so they start out in
	/// agreement.
	/// </summary>
	private void RefreshGameSettings() {
		Settings s = profile.settings;
		SetCheckbox(upgradeDisplayToggle, s.showUpgradeCosts);
		SetOnOffText(upgradeDisplayText, "upgrade_costs_island_view", s.showUpgradeCosts);

		SetCheckbox(dockingAnimToggle, s.dockingAnimations);
		SetOnOffText(dockingText, "docking_animation", s.dockingAnimations);

		SetCheckbox(showWeeklySummaryToggle, s.showWeeklySummary);
		SetOnOffText(weeklySummaryText, "weekly_summary_display", s.showWeeklySummary);

		SetCheckbox(fixedIslandScrollToggle, s.fixedIslandScrollSpeed);
		SetOnOffText(fixedIslandScrollText, "fixed_island_scroll", s.fixedIslandScrollSpeed);

		mousewheelSensitivitySlider.value = s.mouseScrollwheelSensitivity;
		RefreshSensitivityText();

		islandViewSensitivitySlider.value = s.islandScrollSensitivity;
		RefreshIslandScrollText();
	}

	public void ChangeWeeklyStatus() {
		profile.settings.showWeeklySummary = showWeeklySummaryToggle.isOn;
		SetOnOffText(weeklySummaryText, "weekly_summary_display", profile.settings.showWeeklySummary);
	}

	public void ChangeFixedScrollToggle() {
		profile.settings.fixedIslandScrollSpeed = fixedIslandScrollToggle.isOn;
		SetOnOffText(fixedIslandScrollText, "fixed_island_scroll", profile.settings.fixedIslandScrollSpeed);
	}

	public void ChangeDockingAnim() {
		profile.settings.dockingAnimations = dockingAnimToggle.isOn;
		SetOnOffText(dockingText, "docking_animation", profile.settings.dockingAnimations);
	}

	public void ChangeUpgradeInfoDisplay() {
		profile.settings.showUpgradeCosts = upgradeDisplayToggle.isOn;
		SetOnOffText(upgradeDisplayText, "upgrade_costs_island_view", profile.settings.showUpgradeCosts);
	}

	public void ChangeMouseWheelSensitivity() {
		// The cast truncates, so a slider value of 3.7 would store 3.
		profile.settings.mouseScrollwheelSensitivity = (int)mousewheelSensitivitySlider.value;
		RefreshSensitivityText();
	}

	public void ChangeIslandScrollSensitivity() {
		profile.settings.islandScrollSensitivity = (int)islandViewSensitivitySlider.value;
		RefreshIslandScrollText();
	}

	private void OnEnable() {
		profile = Profile.getInstance();
	}
}
