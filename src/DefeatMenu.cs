/*
 * Presents the defeat dialog with one of three messages and handles its single exit. After a game
 * over it fades to black and loads the main menu, and otherwise it just closes the overlay.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class DefeatMenu : MonoBehaviour {
	
	public Canvas canvas;
	private bool isGameOver;
	public GamepadMultiRowMenu defeatMenu;
	public GameObject defeatMenuContainer;
	public TextMeshProUGUI defeatMessage;


	public void Show(bool _isGameOver, int bail) {
		MenuManager.OpenWithOverlay(gameObject, defeatMenuContainer, defeatMenu, new Vector2(0, -1500), delegate {
			defeatMenu.selectionIndicator.gameObject.SetActive(true);
			defeatMenu.RefreshIndicator();
		});
		isGameOver = _isGameOver;
		// The indicator stays hidden until the open animation ends, then the callback above shows
		// it and repositions it.
		defeatMenu.selectionIndicator.gameObject.SetActive(false);
		// Game over takes precedence over any bail amount. A positive bail is inserted into the
		// rich-text message, and a bail of zero or less uses the no-loan text.
		if (_isGameOver) {
			defeatMessage.text = TranslationHandler.Translate("defeat_message");
		} else if (bail > 0) {
			defeatMessage.text = string.Format(TranslationHandler.TranslateRichText("defeat_message_bank_loan"), bail);
		} else {
			defeatMessage.text = string.Format(TranslationHandler.Translate("defeat_message_bank_loan_ok"));
		}
	}

	public void BackToMenu() {
		UnityEvent cb = new UnityEvent();
		
		if (isGameOver) {
			SingletonTemplate<Fader>.instance.SetColor(Color.black);
			// This runs when the fader invokes cb, so the session is flagged as not started just
			// before the scene switch.
			cb.AddListener(delegate {
				Profile.getInstance().activeSession.gameStarted = false;
				LoadingIndicator.Show(TranslationHandler.Translate("loading"), false);
				SceneManager.LoadScene("MainMenuScene");
			});
			// The music fades over half a second while the screen fade starts.
			MusicHandler.currentHandler.FadeOutMusic(0.5f);
			SingletonTemplate<Fader>.instance.Fade(canvas.transform as RectTransform, 0, 1, 1, true, cb);
		} else {
			MenuManager.CloseWithOverlay(gameObject, defeatMenuContainer, defeatMenu, new Vector2(0, -1500), null, 0.33f, true, true);
		}
	}
}
