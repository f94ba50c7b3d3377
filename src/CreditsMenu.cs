/*
 * Scrolls a credits text upward inside an overlay menu, starting only once the open animation has
 * finished and looping back to the start after the whole text has passed.
 */
using TMPro;
using UnityEngine;

public class CreditsMenu : MonoBehaviour {

	public GamepadMultiRowMenu creditMenu;
	public TextMeshProUGUI creditsText;
	private bool isOpen;
	private const float BASE_CREDITS_POS = -300;
	private const float SCROLL_SPEED = 30;


	public void Open() {
		MenuManager.OpenWithOverlay(gameObject, creditMenu.gameObject, creditMenu, new Vector2(0, -1500), delegate {
			// Scrolling is held off until the slide-in completes.
			isOpen = true;
		});
		isOpen = false;
		creditsText.rectTransform.anchoredPosition = new Vector2(0, -100);
	}

	public void Close() {
		MenuManager.CloseWithOverlay(gameObject, creditMenu.gameObject, creditMenu, new Vector2(0, -1500), null, 0.33f, true, true);
	}


	public void Update() {
		if (isOpen) {
			// Unscaled time keeps the text moving while the game is paused. At 30 units per
			// second, a 1200-unit-tall text travels from -100 to 1200 in about 43 seconds before
			// it wraps.
			creditsText.rectTransform.anchoredPosition += new Vector2(0, SCROLL_SPEED * Time.unscaledDeltaTime);
			if (creditsText.rectTransform.anchoredPosition.y > creditsText.rectTransform.sizeDelta.y) {
				creditsText.rectTransform.anchoredPosition = new Vector2(0, -100);
			}
		}
	}
}
