/*
 * Plays the campaign ending as a slideshow of quotes. Show hides the HUD, slides the menu in,
 * starts the ending music and fades the background, then calls NextFrame for the first quote. Each
 * quote fills in gradually, and three seconds after it completes it schedules the next NextFrame,
 * so the chain runs itself until the quotes run out. The last step fades music and background, and
 * four seconds later BackToMenu loads the main menu scene. Holding cancel runs the game at triple
 * speed throughout.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using UnityEngine.SceneManagement;
using Rewired;
using UnityEngine.EventSystems;

public class CampaignVictoryMenu : MonoBehaviour { 
    public GamepadMultiRowMenu menu;
    public Image targetImage;
    public GraduallyFillingText fillText;

    public Sprite[] endingSprites;
    public string[] endingTextQuotes;

    public AudioClip endingMusic;

    /// <summary>
    /// Starts at -1 so the first NextFrame shows quote 0.
    /// </summary>
    int frame = -1;

    private GraduallyFillingText activeText;

    /// <summary>
    /// The text's y as the scene lays it out, beside a sprite; a quote without one raises it 240 above.
    /// </summary>
    private float textY;

    Player inputHandler;

    const float NEXT_FRAME_DELAY = 5f;

    /// <summary>
    /// Time.timeScale also scales DOTween's default tweens and intervals, so holding cancel
    /// shortens the fades, the text fill and the waits between quotes alike. inputHandler is
    /// assigned in Show, so Show has to run before this object updates.
    /// </summary>
    private void Update() {
        if(this.inputHandler.GetButton(PlayerInputAxes.GetCancelButtonName())) {
            Time.timeScale = 3f;
        } else {
            Time.timeScale = 1f;
        }
    }

    private void NextFrame() {
        this.frame++;
        // With three quotes, the calls for frames 0, 1 and 2 show them, and the fourth call
        // reaches 3 and ends the sequence.
        if(this.frame >= this.endingTextQuotes.Length) {
            MusicHandler.currentHandler.FadeOutMusic(4f);
            FadeUtil.FadeOutBg(this.gameObject, 0.25f, 1f, 0.8f, null);
            //to the menus after a while
            DOTween.Sequence().AppendInterval(4f).AppendCallback(delegate () {
                this.BackToMenu();
            });
        } else {
            // Quotes without a matching sprite fade the image out and move the text up 240 to use
            // the freed space; a quote with one moves it back.
            if(this.frame < this.endingSprites.Length && this.endingSprites[this.frame] != null) {
                (this.fillText.transform as RectTransform).DOAnchorPosY(this.textY, 0.5f);
                // The new sprite is assigned only once the fade-out completes, so the swap happens
                // while the image is hidden.
                this.targetImage.DOFade(0f, 0.5f).OnComplete(delegate () {
                    this.targetImage.sprite = this.endingSprites[this.frame];
                    this.targetImage.DOFade(1f, 0.5f);
                });
            } else {
                this.targetImage.DOFade(0f, 0.5f);
                //adjust text to take less space
                (this.fillText.transform as RectTransform).DOAnchorPosY(this.textY + 240f, 0.5f);
            }
            // endingSprites may be shorter than the quotes or hold nulls, and both count as having
            // no sprite above. The last argument is 0.041666668, which is 1/24.
            this.fillText.Init(TranslationHandler.Translate(this.endingTextQuotes[this.frame]), false, delegate () {
                DOTween.Sequence().AppendInterval(3f).AppendCallback(delegate () {
                    this.NextFrame();
                }); ;
            }, 0.041666668f);
        }
    }

    public void Show() {
        this.inputHandler = ReInput.players.GetPlayer(0);
        // This is captured before any NextFrame moves the text, so it keeps the scene's own layout
        // value.
        this.textY = (this.fillText.transform as RectTransform).anchoredPosition.y;
        //hide hud
        GameObject.Find("BottomMenu").SetActive(false);
        GameObject.Find("ResourceHolder").SetActive(false);

        MenuManager.OpenWithOverlay(this.gameObject, this.menu.gameObject, this.menu, new Vector2(0f, -1500f), delegate () {
            MusicHandler.currentHandler.PlayMusic(this.endingMusic, 1f, true, 1.5f);
            FadeUtil.FadeOutBg(this.gameObject, 1.5f, 0.9f, 0.5f, delegate () {
                this.NextFrame();
            });
        }, new Vector2(0f, 0f), true, false, false);
    }

    public void BackToMenu() {
        // The current map's win condition is marked as triggered before the scene changes.
        Profile.getInstance().activeSession.currentMap.gamemodeSettings.wincondition.triggered = true;
        LoadingIndicator.Show(TranslationHandler.Translate("loading"), false);
        SceneManager.LoadScene("MainMenuScene");
        MusicHandler.currentHandler.FadeOutMusic(0.5f);
    }
}
