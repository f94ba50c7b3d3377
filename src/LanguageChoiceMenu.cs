/*
 * Lets the player pick a language once. The choice is stored as the preliminary language and
 * applied to the translator, then the caller's callback runs and the loading scene is loaded.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LanguageChoiceMenu : MonoBehaviour {
	
	public GamepadMultiRowMenu menu;
	public GameObject container;
	private Util.VoidCallback onDoneCallback;
	private bool done;

	public void Show(Util.VoidCallback _oDoneCb) {
		MenuManager.OpenWithOverlay(gameObject, container, menu, new Vector2(0, -1500), null, Vector2.zero, true, false, false);
		onDoneCallback = _oDoneCb;
	}

	public void Close() {
		// done is never cleared, so any later selection on this instance does nothing.
		if (!done) {
			done = true;
			if (onDoneCallback != null) {
				onDoneCallback();
			}
			SceneManager.LoadScene("LoadingScene");
		}
	}

	public void SelectLanguage(string lang) {
		Profile.preliminaryLanguage = lang;
		TranslationHandler.getInstance().SetLanguage(lang, null);
		Debug.Log("Setting language " + lang);
		Close();
	}
}
