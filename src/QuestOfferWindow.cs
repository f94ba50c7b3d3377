/*
 * Shows a quest offer in a scrollable window and lets the player accept or decline it exactly
 * once. Show fills the display, resets the masks and the one-shot flag, and opens the overlay;
 * TakeQuest or CancelQuest then plays a short mask animation before closing. OnScroll steps
 * through scroll-animation frames, and Update stops those animations near either end of the scroll
 * area and handles shoulder-button scrolling. Show must run before Update, because Update reads
 * the input player that Show fetches.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class QuestOfferWindow : MonoBehaviour
{
    public GamepadMultiRowMenu questMenu;
    public QuestGenerator.Quest proposedQuest;
    public QuestDataDisplay questDisplay;
    /// <summary>
    /// Anchored position used both to slide the window in and to slide it back out.
    /// </summary>
    private static readonly Vector2 HiddenPos = new Vector2(0, -1124);
    public RectTransform acceptMask;
    public RectTransform declineMask;
    public ScrollRect scrollableRect;
    private float scrollTime;
    public BasicAnimation scrollAnimForward;
    public BasicAnimation scrollAnimBackward;
    private Rewired.Player inputHandler;
    /// <summary>
    /// Real-time stamp of the last frame change, used to throttle OnScroll.
    /// </summary>
    private float lastAnim;
    private float lastDirection;
    /// <summary>
    /// Set by the first accept or decline so that later presses do nothing until Show resets it.
    /// </summary>
    bool actionTaken;
    public void OnScroll(float direction)
    {
        // Throttles frame changes to at most one per 0.1 s of unscaled time, so fast wheel input
        // does not spin the animation.
        if(Time.realtimeSinceStartup - lastAnim > 0.1f){

        
        // The size of the input is kept as a countdown that Update decrements each frame.
        scrollTime = Mathf.Abs(direction);
        // A direction larger than the previous one steps the frame index forward, wrapping at the
        // end; for example, with 4 frames index 3 becomes 0. Otherwise it steps back, and index 0
        // wraps to 3.
        if (lastDirection - direction < 0)
        {
            int next = scrollAnimBackward.GetIndex() + 1;
            if(next >= scrollAnimBackward.animationParts.Length)
            {
                next = 0;
            }
            scrollAnimBackward.SetIndex(next);
            // The modulo keeps the lookup inside the frame array even if the stored index is out
            // of range.
            questMenu.gameObject.GetComponent<Image>().sprite = scrollAnimBackward.animationParts[scrollAnimBackward.GetIndex() % scrollAnimBackward.animationParts.Length];
        }
        else
        {
            int next = scrollAnimBackward.GetIndex() - 1;
            if(next < 0){
                scrollAnimBackward.SetIndex(scrollAnimBackward.animationParts.Length - 1);
            } else {
                scrollAnimBackward.SetIndex(next);
            }
            questMenu.gameObject.GetComponent<Image>().sprite = scrollAnimBackward.animationParts[scrollAnimBackward.GetIndex() % scrollAnimBackward.animationParts.Length];
        }
        lastDirection = direction;
        lastAnim = Time.realtimeSinceStartup;

        }
    }
    /// <summary>
    /// Collapses both masks to zero width so that the fill animation from an earlier offer does not
    /// carry over.
    /// </summary>
    public void Show(QuestGenerator.Quest _proposedQuest)
    {
        gameObject.SetActive(true);
        actionTaken = false;
        inputHandler = Rewired.ReInput.players.GetPlayer(0);
        proposedQuest = _proposedQuest;
        acceptMask.sizeDelta = new Vector2(0, acceptMask.sizeDelta.y);
        declineMask.sizeDelta = new Vector2(0, acceptMask.sizeDelta.y);
        questDisplay.Init(proposedQuest.GetName(), proposedQuest.GetDescription(), proposedQuest.goldReward, proposedQuest.ticketReward);
        MenuManager.OpenWithOverlay(gameObject, questMenu.gameObject, questMenu, HiddenPos, null, new Vector2(0, -25), true, true, false);
        // Runs after the overlay opens; a vertical normalized position of 1 puts the text back at
        // the top for each new quest.
        scrollableRect.normalizedPosition = new Vector2(0, 1);
    }

    // Update is called once per frame
    public void Update()
    {
        // Stops the frame animations once the countdown runs out or the view sits within 1% of the
        // top or bottom; otherwise the countdown keeps running.
        if(scrollTime < 0 || (scrollableRect.normalizedPosition.y >= 0.99f || scrollableRect.normalizedPosition.y <= 0.01f)){
            scrollAnimBackward.enabled = false;
            scrollAnimForward.enabled = false;
        } else {
            scrollTime -= Time.deltaTime;
        }
        // R1 and R2 are checked every frame while held, and R1 takes priority when both are down.
        if (inputHandler.GetButton(PlayerInputAxes.GetR1SpecialName()))
        {
            Util.ScrollGamepad(scrollableRect, -1, 0.5f);
        }
        else if (inputHandler.GetButton(PlayerInputAxes.GetR2SpecialName()))
        {
            Util.ScrollGamepad(scrollableRect, 1, 0.5f);
        }
    }
    public void ScrollDown(float amount = 0.1f)
    {
        Util.ScrollDown(scrollableRect, amount);
    }
    public void ScrollUp(float amount = 0.1f)
    {
        Util.ScrollUp(scrollableRect, amount);
    }
    /// <summary>
    /// The quest is added to the session only when the 0.33 s accept fill finishes, and the start
    /// effects run only after the overlay has fully closed. Because of this order the effect starts
    /// from the quest's origin island on the map once the window is gone.
    /// </summary>
    public void TakeQuest(){
        if(!actionTaken){
            questMenu.SelectedByMouse(0);
            questMenu.interactable = false;
            actionTaken = true;
            questMenu.selectionIndicator.DOAnchorPosX(questMenu.selectionIndicator.anchoredPosition.x + 45, 0.33f);
            acceptMask.DOSizeDelta(new Vector2(45, acceptMask.sizeDelta.y), 0.33f).SetEase(Ease.OutQuad).OnComplete(() => {
                Profile.getInstance().activeSession.AddQuest(proposedQuest);
                MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.questDone, 1);
                MenuManager.CloseWithOverlay(gameObject, questMenu.gameObject, questMenu, HiddenPos, () => {
                    QuestAnimator.AnimateQuestStart(proposedQuest);
                    ObserverEngine.instance.SendGameMessage(string.Empty, new ObserverEngine.ObserverMessage("QUEST_ACCEPTED"));
                    GameObject target = LocalMapScene.instance.islandRenderer.islandList[proposedQuest.originIslandTile];
                    EffectDirector.activeDirector.TakeQuestEffect(Camera.main.WorldToScreenPoint(target.transform.position), ResourceGatheringSceneControls.instance.bottomActionMenu.questButton.transform.position + new Vector3(-32, 32));
                    // Only multi-layer quests carry a special index, so the cast runs only after
                    // the type check.
                    if(proposedQuest.qType == QuestGenerator.QUEST_TYPE.MULTILAYER){
                       QuestAnimator.OnQuestStartProcessor((proposedQuest as QuestGenerator.MultiLayerQuest).specialIndex);
                    }
                });
            });
        }
    }
    /// <summary>
    /// Does the same as TakeQuest but fills the decline mask and closes without adding a quest.
    /// </summary>
    public void CancelQuest(){
        if(!actionTaken){
            questMenu.SelectedByMouse(1);
            questMenu.interactable = false;
            actionTaken = true;
            questMenu.selectionIndicator.DOAnchorPosX(questMenu.selectionIndicator.anchoredPosition.x + 45, 0.33f);
            declineMask.DOSizeDelta(new Vector2(45, declineMask.sizeDelta.y), 0.33f).SetEase(Ease.OutQuad).OnComplete(() => {
                MenuManager.CloseWithOverlay(gameObject, questMenu.gameObject, questMenu, HiddenPos);
            });
        }
    }
}
