/*
 * Builds and drives the bottom action bar of a gamepad-navigable menu. Refresh clears the
 * GamepadMultiRowMenu and re-adds the buttons that fit the current view. It counts them in
 * btnCount, sizes the bar to match and selects the last slot; Show later reuses that count, so
 * Refresh has to run first. The ownership branch also leaves ownsIsland behind for the
 * purchase/manage hint to read. Hide closes the menu after a short tween delay, and the
 * Show...Hint methods each anchor a translated hint to one button.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BottomActionMenu : MonoBehaviour {
    public Sprite manageIslandSprite;
    public Sprite manageIslandSpritePressed;
    public Sprite buyIslandSprite;

    public Button addCaravanButton;
    public Button pauseButton;
    public Button characterPerkButton;
    public Button travelButton;
    public Button manageIslandButton;
    public Button questButton;
    public Button priceTableButton;
    public GamepadMultiRowMenu bottomMenu;
    /// <summary>
    /// Set to true by Hide and back to false in the same delayed callback that closes the menu, so
    /// it is true only while a close is pending.
    /// </summary>
    public bool closing = false;
    private bool ownsIsland;
    /// <summary>
    /// Set by each Refresh and read by Show. It has to match the number of buttons added to
    /// bottomMenu, since it sets both the bar width and the selected index.
    /// </summary>
    private int btnCount;

    public void Show() {
        // Does nothing while this object is inactive or disabled, for example after
        // Refresh(false). The selection goes to btnCount - 1, the rightmost button, using the
        // count from the last Refresh.
        if (isActiveAndEnabled) {
            MusicHolder.instance.PlayButtonConfirm();
            MenuManager.AttemptOpen(bottomMenu);
            bottomMenu.SetX(btnCount - 1);
        }
    }

    public void Refresh(bool showMenu, IslandMapStruct.Ownership ownership, bool mapMode, bool hasCaravans, bool canAddBuildings) {
        if (showMenu) {
            gameObject.SetActive(true);
            // Clearing first keeps buttons from a previous Refresh out of the list. The order of
            // the Add calls below is the left-to-right order of the bar.
            bottomMenu.ClearButtons();
            bottomMenu.Add(pauseButton);

            if (mapMode) {
                // Starts at 4 for pause, skills, prices and journal. The caravan button adds one
                // more, for 5 slots when it is shown.
                btnCount = 4;
                if (hasCaravans) {
                    addCaravanButton.gameObject.SetActive(true);
                    btnCount++;
                    bottomMenu.Add(addCaravanButton);
                } else {
                    addCaravanButton.gameObject.SetActive(false);
                }
            } else {
                // Island view: pause, skills, prices, journal and travel make 5, and the manage
                // button may add a sixth below.
                btnCount = 5;
                addCaravanButton.gameObject.SetActive(false);
            }

            bottomMenu.Add(characterPerkButton);
            bottomMenu.Add(priceTableButton);

            questButton.gameObject.SetActive(true);
            bottomMenu.Add(questButton);

            // manage island rules handler
            if (!mapMode) {
                // Only ByPlayer and ByAiPurchasable set ownsIsland. Any other ownership keeps the
                // previous value, which only the purchase/manage hint reads.
                switch (ownership) {
                    case IslandMapStruct.Ownership.ByPlayer:
                        ownsIsland = true;

                        if (canAddBuildings) {
                            manageIslandButton.gameObject.SetActive(true);
                            manageIslandButton.GetComponent<Image>().sprite = manageIslandSprite;
                            // SpriteState is a struct, so the copy is edited and then assigned
                            // back; editing it in place would not reach the Button.
                            SpriteState spriteState = manageIslandButton.GetComponent<Button>().spriteState;
                            spriteState.pressedSprite = manageIslandSpritePressed;
                            spriteState.disabledSprite = manageIslandSpritePressed;
                            manageIslandButton.GetComponent<Button>().spriteState = spriteState;
                        } else {
                            manageIslandButton.gameObject.SetActive(false);
                        }

                        break;
                    case IslandMapStruct.Ownership.ByAiPurchasable:
                        ownsIsland = false;
                        manageIslandButton.gameObject.SetActive(true);
                        manageIslandButton.GetComponent<Image>().sprite = buyIslandSprite;
                        break;
                    default:
                        manageIslandButton.gameObject.SetActive(false);
                        break;
                }
            } else {
                manageIslandButton.gameObject.SetActive(false);
            }

            // Reads the active state the branch above just set, so the manage button is added and
            // counted only when shown. activeInHierarchy also needs this bar to be active, which
            // the SetActive(true) at the top provides.
            if (manageIslandButton.gameObject.activeInHierarchy) {
                bottomMenu.Add(manageIslandButton);
                btnCount++;
            }

            if (!mapMode) {
                travelButton.gameObject.SetActive(true);
                bottomMenu.Add(travelButton);
            } else {
                travelButton.gameObject.SetActive(false); }

            (bottomMenu.transform as RectTransform).sizeDelta = new Vector2(68 * btnCount, 64);
            // Each slot is 68 units wide and the bar 64 high, so 6 buttons give 408 by 64. The
            // selection then lands on the last button added.
            bottomMenu.SetX(btnCount - 1);

        }
        else {
            gameObject.SetActive(false);
        }
    }

    public void ShowTravelHint() {
        // Every hint method uses the error hint prefab anchored to its own button, with the same
        // pivot and offset vectors, and differs only in the button and the translation keys.
        EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab, travelButton.transform.transform as RectTransform, travelButton.transform.position, TranslationHandler.Translate("fly_somewhere_else"), TranslationHandler.Translate("fly_somewhere_else_explanation"), true, new Vector2(1, 0), travelButton.transform.transform as RectTransform, new Vector2(0.5f, 1.5f));
    }

    public void ShowPurchaseManageHint() {
        // The title and description keys follow ownsIsland as the last island-view Refresh left it
        // for a ByPlayer or ByAiPurchasable island.
        EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab, manageIslandButton.transform as RectTransform, manageIslandButton.transform.position, ownsIsland ? TranslationHandler.Translate("manage_island") : TranslationHandler.Translate("purchase_island"), ownsIsland ? TranslationHandler.Translate("manage_island_desc") : TranslationHandler.Translate("purchase_island_desc"), true, new Vector2(1, 0), manageIslandButton.transform as RectTransform, new Vector2(0.5f, 1.5f));
    }

    public void ShowPriceTableHint() {
        EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab, priceTableButton.transform as RectTransform, priceTableButton.transform.position, TranslationHandler.Translate("view_known_prices"), TranslationHandler.Translate("view_known_prices_desc"), true, new Vector2(1, 0), priceTableButton.transform as RectTransform, new Vector2(0.5f, 1.5f));
    }

    public void ShowPerkButtonHint() {
        EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab, characterPerkButton.transform as RectTransform, characterPerkButton.transform.position, TranslationHandler.Translate("view_skills_and_perks"), TranslationHandler.Translate("view_skills_and_perks_desc"), true, new Vector2(1, 0), characterPerkButton.transform as RectTransform, new Vector2(0.5f, 1.5f));
    }

    public void ShowPauseButtonHint() {
        EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab, pauseButton.transform as RectTransform, pauseButton.transform.position, TranslationHandler.Translate("pause_menu"), TranslationHandler.Translate("pause_menu_desc"), true, new Vector2(1, 0), pauseButton.transform as RectTransform, new Vector2(0.5f, 1.5f));
    }

    public void ShowCaravanButtonHint() {
        EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab, addCaravanButton.transform as RectTransform, addCaravanButton.transform.position, TranslationHandler.Translate("start_new_caravan"), TranslationHandler.Translate("start_new_caravan_desc"), true, new Vector2(1, 0), addCaravanButton.transform as RectTransform, new Vector2(0.5f, 1.5f));
    }

    public void ShowQuestHint() {
        EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab, questButton.transform as RectTransform, questButton.transform.position, TranslationHandler.Translate("journal"), TranslationHandler.Translate("journal_desc"), true, new Vector2(1, 0), questButton.transform as RectTransform, new Vector2(0.5f, 1.5f));
    }

    public void HideHint() {
        EffectDirector.activeDirector.HideHint();
    }

    public void Hide() {
        HideHint();
        closing = true;

        // The 0.05 second interval delays AttemptClose, and closing stays true for that span.
        Sequence s = DOTween.Sequence();
        s.AppendInterval(0.05f);
        s.OnComplete(() => {
            MenuManager.AttemptClose(bottomMenu);
            closing = false;
        });
    }
}
