/*
 * Opens a letter whose text and signature come from translation keys in Mail.LETTER_VARIANTS for
 * the mail's key. Closing marks an unread mail as read in the active session and sends the generic
 * letter sprite flying towards the quest button.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LetterDisplay : MonoBehaviour {
	
	public GamepadMultiRowMenu choiceMenu;
	public TextMeshProUGUI letterText;
	public TextMeshProUGUI letterSignature;
	public Image rewardImage;

	public Sprite letterSprite;

	public AudioClip mailOpenSound;

	private float basePos;
	private Mail mail;

	public void Show(Mail _mail) {
		// Hide uses this mail, so Show must run first.
		mail = _mail;
		MenuManager.OpenWithOverlay(gameObject, choiceMenu.gameObject, choiceMenu, new Vector2(0, -1500), delegate {
			MusicHandler.currentHandler.PlayAudio(mailOpenSound, 1, 1, 1, true, false, false, false, 0.1f);
		}, new Vector2(0, 0), true, true, false);
		letterText.text = TranslationHandler.Translate(Mail.LETTER_VARIANTS[mail.key].text_key);
		letterSignature.text = TranslationHandler.Translate(Mail.LETTER_VARIANTS[mail.key].from_name);
	}

	public void Hide() {
		// Mail that is already read is not read again.
		if (!mail.wasRead) {
			Profile.getInstance().activeSession.ReadMail(mail);
		}

		EffectDirector.activeDirector.ItemGainedEffect(letterText.transform.position, ResourceGatheringSceneControls.instance.bottomActionMenu.questButton.transform.position + new Vector3(-32, 32), letterSprite, Vector3.one * 2);
		
		MenuManager.CloseWithOverlay(gameObject, choiceMenu.gameObject, choiceMenu, new Vector2(0, -1500), null, 0.33f, false, true);
	}
}
