/*
 * Shows the captain's talent window. Show fills the spare-point label and level bar from the
 * active session's captain, opens the menu with an overlay and initialises every
 * SkillUpgradeButton below it with the visitingGiants flag. While the window is open, Update
 * closes it on player 0's Y special button, and the actionTaken flag lets Close run at most once
 * per Show. The window also listens for EXP_GAINED messages so the spare-point label stays current
 * as experience arrives.
 */
using static ObserverEngine;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CharacterSkillWindow : MonoBehaviour, ObserverListener {

	private static readonly Vector2 HiddenPos = new Vector2(0, -1024);
	public GamepadMultiRowMenu characterMenu;
	public TextMeshProUGUI spareKnwoledgePoints;
	public Image levelProgress;
	private Player inputHandler;
	private bool actionTaken;

	public void Show(bool visitingGiants) {
		gameObject.SetActive(true);



		spareKnwoledgePoints.text = string.Format(TranslationHandler.Translate("talent_points_remaining"), Profile.getInstance().activeSession.captain.GetSparePoints());
		levelProgress.fillAmount = Profile.getInstance().activeSession.captain.captainExp.getLevelProgress();
		inputHandler = ReInput.players.GetPlayer(0);
		actionTaken = false;
		Profile p = Profile.getInstance();
		// The indicator stays at zero scale during the opening slide and is restored to full size
		// in the completion callback.
		characterMenu.selectionIndicator.transform.localScale = Vector3.zero;
		MenuManager.OpenWithOverlay(gameObject, characterMenu.gameObject, characterMenu, HiddenPos, delegate {
			characterMenu.selectionIndicator.transform.localScale = Vector3.one;
		}, new Vector2(0, -10), true, true, false);
		SkillUpgradeButton[] buttons = GetComponentsInChildren<SkillUpgradeButton>();
		Debug.Log("Showing skill window. Amount of buttons found?" + buttons.Length);
		for (int i = 0; i < buttons.Length; i++)
		{
			Debug.Log("Showing buttons..." + visitingGiants);
			buttons[i].Init(visitingGiants);
		}
	}

	private void Awake() {
		// Registration happens in Awake rather than Show, so Receive can refresh the label whether
		// or not the window is showing.
		SingletonTemplate<ObserverEngine>.instance.AddListener("EXP_GAINED", this);
	}

	private void Update() {
		if (!actionTaken && inputHandler.GetButtonDown(PlayerInputAxes.GetYSpecialButtonName()))
			Close();
	}

	public void Close() {
		// Both Update and direct calls can reach Close, and this guard stops a second close
		// animation until Show resets actionTaken.
		if (actionTaken)
			return;
		HideHint();
		characterMenu.interactable = false;
		actionTaken = true;
		characterMenu.selectionIndicator.transform.localScale = Vector3.zero;
		MenuManager.CloseWithOverlay(gameObject, characterMenu.gameObject, characterMenu, HiddenPos, null, 0.33f, true, true);
	}

	public void HideHint() {
		EffectDirector.activeDirector.HideHint();
	}


	/// <summary>
	/// Every received message rebuilds the label, and the message contents are not inspected.
	/// </summary>
	public void Receive(ObserverMessage message) {
		spareKnwoledgePoints.text = string.Format(TranslationHandler.Translate("talent_points_remaining"), Profile.getInstance().activeSession.captain.GetSparePoints());
	}
}
