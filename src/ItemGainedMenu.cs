/*
 * Plays the item-reward presentation. The sprite drops from above into its laid-out position, then
 * the choice menu pops in and the item bobs while a background spins and pulses. Hide sends a copy
 * of the sprite flying to the quest button, closes the overlay and runs the caller's callback once
 * the close animation ends.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ItemGainedMenu : MonoBehaviour {
	
	public GamepadMultiRowMenu choiceMenu;
	public GameObject rotatingBg;
	public Image gainedItemImage;

	public AudioClip itemGainedSound;
	
	public Sprite dudukSprite;
	public Sprite eggSprite;
	public Sprite scrollASprite;
	public Sprite scrollBSprite;
	public Sprite scrollCSprite;
	public Sprite seed1Sprite;
	public Sprite seed2Sprite;
	public Sprite seed3Sprite;
	public Sprite seed4Sprite;
	public Sprite seed5Sprite;
	public Sprite seed6Sprite;
	private float basePos;
	private bool fallDone;
	private Util.VoidCallback onComplete;

	public void Show(Sprite chosenSprite, Util.VoidCallback _onComplete = null) {
		MenuManager.OpenWithOverlay(gameObject, choiceMenu.gameObject, choiceMenu, new Vector2(0, -1500), delegate {
			MusicHandler.currentHandler.PlayAudio(itemGainedSound, 1, 1, 1, true, false, false, false, 0.1f);
		}, new Vector2(0, 0), true, true, false);
		fallDone = false;
		choiceMenu.transform.localScale = Vector3.zero;
		// The resting y is read before the image is moved. Hide puts the image back at this y, so
		// the next Show reads the same value.
		basePos = gainedItemImage.rectTransform.anchoredPosition.y;
		gainedItemImage.rectTransform.anchoredPosition = new Vector2(gainedItemImage.rectTransform.anchoredPosition.x, Screen.height / 2);
		gainedItemImage.rectTransform.DOAnchorPosY(basePos, 0.8f).OnComplete(delegate {
			choiceMenu.transform.DOScale(1, 0.4f);
			fallDone = true;
		}).SetEase(Ease.InSine);
		rotatingBg.transform.DOScale(1, 0.5f);
		rotatingBg.transform.localScale = Vector3.zero;
		gainedItemImage.sprite = chosenSprite;
		onComplete = _onComplete;
		// The sprite size is doubled, then halved with integer division until neither side exceeds
		// 400. A 64x48 sprite gives 128x96, while 300x150 becomes 600x300 and then 300x150.
		int width = Mathf.RoundToInt(chosenSprite.rect.width) * 2;
		int height = Mathf.RoundToInt(chosenSprite.rect.height) * 2;
		while (width > 400 || height > 400) {
			width = width / 2;
			height = height / 2;
		}
		gainedItemImage.rectTransform.sizeDelta = new Vector2(width, height);
	}

	private void Update() {
		rotatingBg.transform.Rotate(0, 0, 15 * Time.deltaTime);
		if (fallDone) {
			// After the fall the image bobs 5 units either side of basePos, with a period of about
			// 6.3 seconds of real time, and the background scales between 0.9 and 1.1 in step.
			gainedItemImage.rectTransform.anchoredPosition = new Vector2(gainedItemImage.rectTransform.anchoredPosition.x, basePos + Mathf.Sin(Time.realtimeSinceStartup) * 5);
			float scalerFactor = 1 + Mathf.Sin(Time.realtimeSinceStartup) * 0.1f;
			rotatingBg.transform.localScale = new Vector3(scalerFactor, scalerFactor);
		}
		
		
	}

	public void Hide() {
		EffectDirector.activeDirector.ItemGainedEffect(gainedItemImage.transform.position, ResourceGatheringSceneControls.instance.bottomActionMenu.questButton.transform.position + new Vector3(-32, 32), gainedItemImage.sprite, Vector3.one * 2);
		// Any drop still in progress is finished, so it cannot move the image after the reset
		// below.
		gainedItemImage.rectTransform.DOComplete();
		gainedItemImage.rectTransform.anchoredPosition = new Vector2(gainedItemImage.rectTransform.anchoredPosition.x, basePos);
		MenuManager.CloseWithOverlay(gameObject, choiceMenu.gameObject, choiceMenu, new Vector2(0, -1500), delegate {
			if (onComplete != null) {
				onComplete();
			}
		}, 0.33f, false, true);
	}
}
