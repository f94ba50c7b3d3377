/*
 * Makes a building's sprite on the island map clickable. A press swaps in a pressed sprite for
 * half a second and opens the building's interaction menu, unless a tutorial step or a story
 * dialogue gets in first. Init must run before use: it records the tile, makes the icon fully
 * transparent, subscribes to the observer engine and attaches a glow sprite. The icon becomes
 * visible only when a ship_docked message fades it in. Each frame, Update pulses the glow while
 * the tile has a completable quest or glowNeeded finds something to do there, scaled by the icon's
 * own alpha.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BuildingInteractionIcon : MonoBehaviour, ObserverEngine.ObserverListener {
    public Sprite pressedSprite;
    [HideInInspector]
    public Sprite unpressedSprite;
    /// <summary>
    /// Set only through Init, and Update skips all glow work while it is null.
    /// </summary>
    public IslandTileStruct islandTile { get; protected set; }
    /// <summary>
    /// Seconds left before the pressed sprite is swapped back. It is set to 0.5 on each press and
    /// counted down in Update.
    /// </summary>
    private float pressedTime = 0.0f;
    private SpriteRenderer sr;
    public SpriteRenderer glow;

    public void Init(IslandTileStruct _islandTile) {
        sr = GetComponent<SpriteRenderer>();
        // Alpha starts at 0, so the icon stays invisible until FadeIn. The glow stays invisible
        // too, because its alpha is multiplied by this one.
        sr.color = new Color(1, 1, 1, 0);
        // Read before any press, so it records the sprite the icon was set up with.
        unpressedSprite = sr.sprite;

        islandTile = _islandTile;
        ObserverEngine.instance.AddListener("ship_info", this);

        // A glow already assigned is reused. Otherwise one is taken from the pool at this
        // position, parented to the icon and given the same sprite so its shape matches.
        if (glow == null) {
            GameObject newGlow = IxnenexPoolManager.Create(UILookup.instance.glowPrefab, transform.position, Quaternion.identity);
            glow = newGlow.GetComponent<SpriteRenderer>();
            glow.transform.SetParent(transform);
            glow.GetComponent<SpriteRenderer>().sprite = sr.sprite;
        }
    }

    public void OnMouseDown() {
        // Presses do nothing while any menu is open.
        if (!MenuManager.currentManager.hasMenuOpen()) {
            MusicHolder.instance.PlayButtonConfirm();
            pressedTime = 0.5f;
            sr.sprite = pressedSprite;
            this.ShowMenu();
        }

    }

    public void ShowMenu() {
        Profile p = Profile.getInstance();

        // Tutorial gates come first, and each one ends the call with a toast. Before FUEL_THE_SHIP
        // only the fuel depot opens; from ASCEND_TO_BOARD_THE_BALLOON until GET_PUFFIN_TASK only
        // the post office opens; from VISIT_MARKET until TASK_SELL only the trade post opens.
        if (p.activeSession.tutorialStep < GameSession.TUTORIAL_STEP.FUEL_THE_SHIP && islandTile.buildingType != "ixnenex_fueldepot"){
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("fuel_the_ship_first"), false);
            return;
        }

        if (p.activeSession.tutorialStep >= GameSession.TUTORIAL_STEP.ASCEND_TO_BOARD_THE_BALLOON && p.activeSession.tutorialStep < GameSession.TUTORIAL_STEP.GET_PUFFIN_TASK && islandTile.buildingType != "ixnenex_postoffice") {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("get_the_postoffice_task_first_new"), false);
            return;
        }

        if (p.activeSession.tutorialStep >= GameSession.TUTORIAL_STEP.VISIT_MARKET && p.activeSession.tutorialStep < GameSession.TUTORIAL_STEP.TASK_SELL) {
            if (islandTile.buildingType != "ixnenex_tradepost") {
                ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("purchase_wood_at_the_trade_post"), false);
                return;
            }
        }

        if (islandTile.buildingType == "ixnenex_wisemen") {
            // Here intercepted set to true means no dialogue was shown and the menu opens at once.
            // When the campaign intro runs, the menu opens from its last callback instead, after
            // flag 1 is added. Outside a campaign the menu always opens directly.
            bool intercepted = false;
            if (p.activeSession.isCampaign())
            {
                if (!p.activeSession.hasFlag("1"))
                {
                    LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("wiseman_intro_1"), TranslationHandler.Translate("button_wiseman_thanks"), delegate
                    {
                        LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("wiseman_intro_2"), TranslationHandler.Translate("button_wiseman_i_will"), delegate
                        {
                            p.activeSession.flagList.Add("1");
                            this.ConfirmMenuShow();

                        });
                    });
                    intercepted = false;
                }
                else
                {
                    intercepted = true;
                }
            }
            else
            {
                intercepted = true;
            }

            if (intercepted)
            {
                this.ConfirmMenuShow();
            }
        }else if (islandTile.buildingType == "ixnenex_hugefish"){
            // For the huge fish the default is to open directly, and this intro does not depend on
            // campaign mode. Both dialogue branches clear intercepted and open the menu from their
            // last callback.
            bool intercepted = true;

            if (!p.activeSession.hasFlag("15"))
            {
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("sam", TranslationHandler.Translate("ixnenex_hugefish"), TranslationHandler.Translate("fish_intro_1"), TranslationHandler.Translate("button_what"), delegate
                {
                    LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("sam", TranslationHandler.Translate("ixnenex_hugefish"), TranslationHandler.Translate("fish_intro_2"), TranslationHandler.Translate("button_help_how"), delegate
                    {
                        LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("sam", TranslationHandler.Translate("ixnenex_hugefish"), TranslationHandler.Translate("fish_intro_3"), TranslationHandler.Translate("button_will_do"), delegate
                        {
                            // Closing the intro reveals the FEED_THE_MONSTER condition of the
                            // current map before flag 15 is added and the menu opens.
                            p.activeSession.currentMap.gamemodeSettings.GetCondition(Wincondition.ConditionType.FEED_THE_MONSTER).revealed = true;
                            p.activeSession.flagList.Add("15");
                            this.ConfirmMenuShow();

                        });
                    });

                });
                intercepted = false;
            }else if (!p.activeSession.hasFlag("16")){
                FeedTheMonsterCondition condition = (FeedTheMonsterCondition) p.activeSession.GetMajorGoal(Wincondition.ConditionType.FEED_THE_MONSTER);
                // The clarification shows once progress passes a quarter of the target: a target
                // of 100 gives 100 * 1 / 4 = 25, so 26 triggers it. At or below that, the menu
                // opens directly.
                if (condition.progress > condition.targetProgress * 1/4){
                    intercepted = false;
                    LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("sam", TranslationHandler.Translate("ixnenex_hugefish"), TranslationHandler.Translate("fish_clarification_1"), TranslationHandler.Translate("button_why"), delegate
                    {
                        LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("sam", TranslationHandler.Translate("sam_name"), TranslationHandler.Translate("fish_clarification_2"), TranslationHandler.Translate("button_understood"), delegate
                        {
                            p.activeSession.flagList.Add("16");
                            this.ConfirmMenuShow();

                        });
                    });
                }
            }

            if (intercepted)
            {
                this.ConfirmMenuShow();
            }
        }else if (islandTile.buildingType == "ixnenex_carrot"){
            // The carrot's campaign intro ends by waking the carrot, not by opening the menu. The
            // menu opens on a later press, once flag 12 is set.
            bool intercepted = false;
            if (p.activeSession.isCampaign())
            {

                if (!p.activeSession.hasFlag("12"))
                {
                    LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("sad_carrot", TranslationHandler.Translate("ixnenex_carrot"), TranslationHandler.Translate("carrot_intro_1"), TranslationHandler.Translate("button_whats_wrong"), delegate
                    {
                        LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("sad_carrot", TranslationHandler.Translate("ixnenex_carrot"), TranslationHandler.Translate("carrot_intro_2"), TranslationHandler.Translate("button_i_can_play"), delegate
                        {
                            p.activeSession.flagList.Add("12");
                            LocalMapScene.instance.WakeUpCarrot();

                        });
                    });
                    intercepted = false;
                }
                else
                {
                    intercepted = true;
                }
            }
            else
            {
                intercepted = true;
            }

            if (intercepted)
            {
                this.ConfirmMenuShow();
            }
        }
        else
        {
            this.ConfirmMenuShow();
        }
    }

    private void ConfirmMenuShow() {
        // With a null interactor nothing opens and the press ends here.
        BuildingProcessor.BuildingInteractor activeInteractor = BuildingProcessorFactory.GetTileProcessor(islandTile);

        if (activeInteractor != null) {
            // If the icon lies more than 25 units sideways from the camera, the camera slides to
            // its x over 0.1 seconds and the menu is built in the completion callback, after the
            // move. Closer icons open at once.
            if (Mathf.Abs(Camera.main.transform.position.x - this.transform.position.x) > 25) {
                Camera.main.transform.DOMoveX(this.transform.position.x, 0.1f).OnComplete(()=>{
                    BuildingInteractionMenu.activeMenu.Init(activeInteractor.getBuildingOptions());
                });
            } else {
                BuildingInteractionMenu.activeMenu.Init(activeInteractor.getBuildingOptions());
            }
        }
    }

    public void Update() {
        // Restores the unpressed sprite once the 0.5 seconds from OnMouseDown have run out.
        if (pressedTime > 0) {
            pressedTime -= Time.deltaTime;
            if (pressedTime <= 0)
                GetComponent<SpriteRenderer>().sprite = unpressedSprite;
        }

        // Glow logic
        if (islandTile != null) {
            Profile p = Profile.getInstance();

            // When the tile has a quest list, glowNeeded is skipped entirely. The glow stays on if
            // any quest can be completed, and goes off if none can; with no quest left GetQuest
            // gives null, not an empty list.
            List<QuestGenerator.Quest> quests = p.activeSession.GetQuest(islandTile.islandId, islandTile.tileId);
            if (quests != null) {
                // The loop stops at the first completable quest, with the glow on. A quest before
                // it with status NONE turns the glow off in the same frame, so only the final
                // state matters.
                for (int i = 0; i < quests.Count; i++) {
                    if (quests[i].CanComplete(p) != QuestGenerator.Quest.COMPLETION_STATUS.NONE) {
                        glow.gameObject.SetActive(true);
                        // Alpha pulses between 0.25 and 1 times the icon's alpha. |sin(4t)|
                        // repeats every π/4, about 0.79 seconds of real time, so the pulse ignores
                        // Time.timeScale.
                        glow.color = new Color(1, 1, 1, sr.color.a * (0.25f + 0.75f * Mathf.Abs(Mathf.Sin(Time.realtimeSinceStartup * 4))));
                        break;
                    } else {
                        glow.gameObject.SetActive(false);
                    }
                }
            } else if (glowNeeded(p)) {
                glow.gameObject.SetActive(true);

                glow.color = new Color(1, 1, 1, sr.color.a * (0.25f + 0.75f * Mathf.Abs(Mathf.Sin(Time.realtimeSinceStartup * 4))));
            } else if (glow != null && glow.gameObject.activeInHierarchy) {
                glow.gameObject.SetActive(false);
            }


        }
    }

    private bool glowNeeded(Profile p) {
        // During the tutorial, only the listed pairs of waiting step and building type give true.
        // After the tutorial, each building type has its own test, and unlisted types, or tests
        // that fall through, end at the final false.
        if (p.activeSession.tutorialStep < GameSession.TUTORIAL_STEP.END) {
            if (p.activeSession.tutorialStep == GameSession.TUTORIAL_STEP.GET_GUILD_TASK_WAIT && islandTile.buildingType == "ixnenex_postoffice") {
                return true;
            } else if (p.activeSession.tutorialStep == GameSession.TUTORIAL_STEP.FUEL_THE_SHIP_WAIT && islandTile.buildingType == "ixnenex_fueldepot") {
                return true;
            } else if (p.activeSession.tutorialStep == GameSession.TUTORIAL_STEP.VISIT_MARKET && islandTile.buildingType == "ixnenex_tradepost") {
                return true;
            } else if (p.activeSession.tutorialStep == GameSession.TUTORIAL_STEP.TASK_SELL_WAITING && islandTile.buildingType == "ixnenex_tradepost") {
                return true;
            } else {
                return false;
            }
        } else {

            // The trade guild glows when a quest slot is free and a medicine or supply chain quest
            // is available. Failing that, it glows when the tile has a mailbox and new mail is
            // waiting.
            if (islandTile.buildingType == "ixnenex_tradeguild") {

                if (p.activeSession.CanAddQuest()) {
                    if (TradeGuildProcessor.MedicineQuestAvailable(islandTile, Profile.getInstance())) {
                        return true;
                    }

                    if (TradeGuildProcessor.SupplyChainQuestAvailable(islandTile, Profile.getInstance())) {
                        return true;
                    }
                }

                if ((islandTile as TradeGuildTileStruct).hasMailbox) {
                    Mail mail = Profile.getInstance().activeSession.getNewMail();
                    return mail != null;
                }

            } else if (islandTile.buildingType == "ixnenex_postoffice") {
                // The post office glows when any of the four checks passes, or else when there is
                // new mail.
                if (PostOfficeProcessor.MailQuestAvailable(p) || PostOfficeProcessor.GrietteVisitQuestAvailable(p) || PostOfficeProcessor.NewspaperArticleQuestAvailable(p) || PostOfficeProcessor.SeedAvailable(p)) {
                    return true;
                }

                Mail mail = Profile.getInstance().activeSession.getNewMail();
                return mail != null;

            } else if (islandTile.buildingType == "ixnenex_ship_workshop") {
                return ShipWorkshopProcessor.YvaOraQuestAvailable();
            } else if (islandTile.buildingType == "ixnenex_house") {
                return HouseProcessor.IanQuestAvailable(islandTile);
            } else if (islandTile.buildingType == "ixnenex_carrot") {
                if (!p.activeSession.hasFlag("S4")) {
                    string carrotFactionid = "ixnenex_carrot";
                    FactionRelationship.Faction faction = p.activeSession.currentMap.factions.availableFactions[carrotFactionid];
                    // Until flag S4 is set, this gives true once the relationship level reaches
                    // the number of tiers: 3 tiers and level 3 glow, level 2 does not.
                    return faction.relationshipLevel >= faction.relationshipTiers.Count;
                }
            } else if (islandTile.buildingType == "ixnenex_hands") {
                return (!p.activeSession.hasFlag("HR") && p.activeSession.hasFlag("AD"));
            } else if (islandTile.buildingType == "ixnenex_giants") {
                // The giants glow when the captain has spare points. They also glow in a campaign
                // with flag 10 when one of SA, SB or SC is set without its matching AD, BD or CD.
                return p.activeSession.captain.HasSparePoints() || (p.activeSession.hasFlag("10") && p.activeSession.isCampaign() &&
                ((p.activeSession.hasFlag("SA") && !p.activeSession.hasFlag("AD")) ||
                 (p.activeSession.hasFlag("SB") && !p.activeSession.hasFlag("BD")) ||
                 (p.activeSession.hasFlag("SC") && !p.activeSession.hasFlag("CD"))));
            } else if (islandTile.buildingType == "ixnenex_griette_explorer") {
                // Each Griette building glows in a campaign after flag BD, until its own G flag is
                // set.
                return (p.activeSession.hasFlag("BD") && !p.activeSession.hasFlag("G1") && p.activeSession.isCampaign());
            } else if (islandTile.buildingType == "ixnenex_griette_builder") {
                return (p.activeSession.hasFlag("BD") && !p.activeSession.hasFlag("G3") && p.activeSession.isCampaign());
            } else if (islandTile.buildingType == "ixnenex_griette_merchant") {
                return (p.activeSession.hasFlag("BD") && !p.activeSession.hasFlag("G2") && p.activeSession.isCampaign());
            } else if (islandTile.buildingType == "ixnenex_griette_musician") {
                return (p.activeSession.hasFlag("BD") && !p.activeSession.hasFlag("G4") && p.activeSession.isCampaign());
            } else if (islandTile.buildingType == "ixnenex_shipwreck") {
                return ShipWreckProcessor.isShipwreckQuestAvailable(p.activeSession, islandTile as ShipWreckChickenTileStruct);
            }
        }

        return false;
    }

    public void Receive(ObserverEngine.ObserverMessage message) {
        // Messages with any other key are ignored.
        if (message.key == "ship_docked")
        {
            FadeIn();
        }
    }

    public void FadeIn() {
        // Tweens the icon color to opaque white over 2.5 seconds. The glow brightens with it,
        // because Update scales the glow's alpha by this one.
        sr.DOColor(Color.white, 2.5f);
    }
}
