/*
 * Builds the wise men's building menu. In a campaign it offers dialogue and quest options chosen
 * from session flags, and every session ends with a trade option. Each dialogue option closes the
 * building menu, then chains tutorialIntroMenu pages, each shown from the previous page's
 * callback. Each option sets its flag either before the first page or in the last page's callback.
 * Flags are only read while the list is built, so a flag added by a callback changes the offered
 * options the next time it is built.
 */
using UnityEngine;
using TMPro;

public class WisemenProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{

    /// <summary>
    /// Loaded from Resources by the first constructor and reused by all instances.
    /// </summary>
    public static GameObject wisemenDescPrefab = null;

    public WisemenProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        if (wisemenDescPrefab == null)
        {
            wisemenDescPrefab = (GameObject)Resources.Load("buildinginfo/wisemen", (typeof(GameObject)));
        }
    }

    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        BuildingProcessor.BuildingOptionList ol = new BuildingProcessor.BuildingOptionList(TranslationHandler.Translate("ixnenex_wisemen"), this.tile);

        // p is captured by the option callbacks below, which read and add flags on its active
        // session when they run.
        Profile p = Profile.getInstance();
        // Non-campaign sessions skip every dialogue and quest option and get only the trade
        // option.
        if (p.activeSession.isCampaign())
        {
            // Until flag 3 is set, only the duduk question is offered here; the other campaign
            // options wait in the else branch.
            if (!p.activeSession.hasFlag("3"))
            {
                ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.TALK, TranslationHandler.Translate("ask_about_duduk"), new BuildingOption.Callback(()=> {
                    BuildingInteractionMenu.activeMenu.CloseMenu(new MenuManager.OnActionCallback(() => {
                        // Each Show call's callback opens the next page, so pages appear strictly
                        // in order and later steps run only after the earlier button.
                        LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("wisemen_duduk_1"), TranslationHandler.Translate("button_response_i_see"), new MenuManager.OnActionCallback(() => {
                            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("wisemen_duduk_2"), TranslationHandler.Translate("button_wiseman_thanks"), new MenuManager.OnActionCallback(() => {
                                // Flag 3 is added only from the second page's callback, so the
                                // question stays on offer until that page's button runs it.
                                p.activeSession.flagList.Add("3");
                            }));
                        }));
                    }));
                }),new BuildingProcessor.BuildingOption.HoverCallback(ExplainQuestion)));
            } else
            {
                // The final task needs the botanical letter condition from
                // BotanicalGardenProcessor and is offered until flag 17 is set.
                if (BotanicalGardenProcessor.botanicalLetterAvailable(p) && !p.activeSession.hasFlag("17"))
                {
                    ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("the_final_task"), new BuildingOption.Callback(() => {
                        BuildingInteractionMenu.activeMenu.CloseMenu(new MenuManager.OnActionCallback(() => {
                        LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("quest_21_intro_1"), TranslationHandler.Translate("button_wiseman_thanks"), new MenuManager.OnActionCallback(() => {
                        LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("quest_21_intro_2"), TranslationHandler.Translate("button_understood"), new MenuManager.OnActionCallback(() => {
                        LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("quest_21_intro_3"), TranslationHandler.Translate("button_wiseman_i_will"), new MenuManager.OnActionCallback(() => {
                        // After the third page, the PLANT_PLANTS win condition is revealed on the
                        // current map and flag 17 is added.
                        p.activeSession.currentMap.gamemodeSettings.GetCondition(Wincondition.ConditionType.PLANT_PLANTS).revealed = true; p.activeSession.flagList.Add("17"); })); })); })); })); }), new BuildingProcessor.BuildingOption.HoverCallback(ExplainBotanical)));
                }
                // The scroll talk needs flag SA and neither 10 nor AD.
                if (!p.activeSession.hasFlag("10") && p.activeSession.hasFlag("SA") && !p.activeSession.hasFlag("AD"))
                {
                    ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.TALK, TranslationHandler.Translate("ask_about_scrolls"), new BuildingOption.Callback(() => {
                        BuildingInteractionMenu.activeMenu.CloseMenu(new MenuManager.OnActionCallback(() => {
                            // Flag 10 is set as soon as the menu closes, before any page callback,
                            // so the next list drops this option however the pages end.
                            p.activeSession.flagList.Add("10");
                            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("wisemen_scroll_1"), TranslationHandler.Translate("button_response_i_see"), new MenuManager.OnActionCallback(() => {
                                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("wisemen_scroll_2"), TranslationHandler.Translate("button_response_i_see"), new MenuManager.OnActionCallback(() => {
                                    LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("wisemen_scroll_3"), TranslationHandler.Translate("button_response_i_see"), new MenuManager.OnActionCallback(() => {
                                        LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("wisemen_scroll_4"), TranslationHandler.Translate("button_response_i_see"), new MenuManager.OnActionCallback(() => {
                                            // The last page's callback is empty; nothing follows
                                            // the fifth page.
                                            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("wisemen_scroll_5"), TranslationHandler.Translate("button_wiseman_i_will"), new MenuManager.OnActionCallback(() => {
                                            }));
                                        }));
                                    }));
                                }));
                            }));
                        }));
                    }), new BuildingProcessor.BuildingOption.HoverCallback(ExplainScroll)));
                }
                // The reward is offered once flag HR is set and until S2 is set.
                if (p.activeSession.hasFlag("HR") && !p.activeSession.hasFlag("S2"))
                {
                    ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("hand_restoration_reward"), new BuildingOption.Callback(() =>
                    {
                        BuildingInteractionMenu.activeMenu.CloseMenu(new MenuManager.OnActionCallback(() => {
                            // S2 is set before the reward text is shown, so the reward is not
                            // offered again; the seed item display follows the button on that
                            // text.
                            p.activeSession.flagList.Add("S2");
                            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("hand_restoration_reward_details"), TranslationHandler.Translate("button_thank_you_generic"), new MenuManager.OnActionCallback(() => {
                                LocalMapScene.instance.itemMenu.Show(LocalMapScene.instance.itemMenu.seed2Sprite, null);
                            }));
                        }));
                    }), new BuildingProcessor.BuildingOption.HoverCallback(ExplainReward)));
                }
                if (!p.activeSession.hasFlag("11"))
                {
                    // Any one of flags S1 to S6 unlocks the seed question; the reward above sets
                    // S2, and flag 11 from the fourth page hides the question again.
                    if (p.activeSession.hasFlag("S2") || p.activeSession.hasFlag("S1") || p.activeSession.hasFlag("S3") || p.activeSession.hasFlag("S4") || p.activeSession.hasFlag("S5") || p.activeSession.hasFlag("S6"))
                    {
                        ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.TALK, TranslationHandler.Translate("ask_about_seeds"), new BuildingOption.Callback(() =>
                        {
                            BuildingInteractionMenu.activeMenu.CloseMenu(new MenuManager.OnActionCallback(() => {
                                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("wisemen_seeds_1"), TranslationHandler.Translate("button_response_i_see"), new MenuManager.OnActionCallback(() => {
                                    LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("wisemen_seeds_2"), TranslationHandler.Translate("button_wiseman_thanks"), new MenuManager.OnActionCallback(() => {
                                        LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("wisemen_seeds_3"), TranslationHandler.Translate("button_response_i_see"), new MenuManager.OnActionCallback(() => {
                                            // Flag 11 is added only from the fourth page's
                                            // callback, unlike flags 10, 2 and S2, which are set
                                            // before their pages.
                                            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("wisemen_seeds_4"), TranslationHandler.Translate("button_wiseman_thanks"), new MenuManager.OnActionCallback(() => { p.activeSession.flagList.Add("11"); }));
                                        }));
                                    }));
                                }));
                            }));
                        }), new BuildingProcessor.BuildingOption.HoverCallback(ExplainQuestion)));
                    }
                }
            }
            // The giants question sits outside the flag-3 branch, so it can appear alongside the
            // duduk question.
            if (!p.activeSession.hasFlag("2"))
            {
                // Only the first island returned is checked for a visit; indexing [0] needs at
                // least one such island.
                var availGiantTiles = p.activeSession.currentMap.getIslandsWithBuilding("ixnenex_giants", -1);
                if (availGiantTiles[0].visited)
                {
                    ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.TALK, TranslationHandler.Translate("ask_about_giants"), new BuildingOption.Callback(()=> {
                        BuildingInteractionMenu.activeMenu.CloseMenu(new MenuManager.OnActionCallback(() => {
                            // Flag 2 is set before the pages, like flag 10.
                            p.activeSession.flagList.Add("2");
                            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("wisemen_giants_1"), TranslationHandler.Translate("button_response_i_see"), new MenuManager.OnActionCallback(() => {
                                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("wisemen_giants_2"), TranslationHandler.Translate("button_wiseman_thanks"), new MenuManager.OnActionCallback(() => {
                                }));
                            }));
                        }));
                    }), new BuildingProcessor.BuildingOption.HoverCallback(ExplainQuestion)));
                }
            }
        }

        // Trade is added after all campaign options, so it is always the last entry and is offered
        // in non-campaign sessions too.
        ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("start_item_purchase"), new BuildingOption.Callback(StartTrade), new BuildingOption.HoverCallback(ExplainTrade)));

        return ol;
    }

    /// <summary>
    /// The panel only carries the translated building name in its text component.
    /// </summary>
    public GameObject getDescriptor()
    {
        GameObject ob = IxnenexPoolManager.Create(wisemenDescPrefab, Vector3.zero, Quaternion.identity);
        ob.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("ixnenex_wisemen");
        return ob;
    }

    /// <summary>
    /// Opens the purchase screen after the menu closes, with this tile's id, the shared
    /// WisemenTileStruct.COSTS and the tile's own owned items.
    /// </summary>
    private void StartTrade()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(new MenuManager.OnActionCallback(() => {
            LocalMapScene.instance.OpenPurchase(tile.tileId, 0, WisemenTileStruct.COSTS, (this.tile as WisemenTileStruct).ownedItems);
        }));
    }

    /// <summary>
    /// Hover handler for the trade option; the other Explain methods serve the talk and quest
    /// options the same way with their own text keys.
    /// </summary>
    public void ExplainTrade()
    {
        BuildingInteractionMenu.activeMenu.ShowCharacter("wiseman", TranslationHandler.Translate("wiseman_trade_intro"));
    }

    public void ExplainQuestion()
    {
        BuildingInteractionMenu.activeMenu.ShowCharacter("wiseman", TranslationHandler.Translate("wiseman_question_intro"));
    }

    public void ExplainBotanical()
    {
        BuildingInteractionMenu.activeMenu.ShowCharacter("wiseman", TranslationHandler.Translate("botanical_quest_intro"));
    }

    public void ExplainScroll()
    {
        BuildingInteractionMenu.activeMenu.ShowCharacter("wiseman", TranslationHandler.Translate("wiseman_scroll_intro"));
    }

    public void ExplainReward()
    {
        BuildingInteractionMenu.activeMenu.ShowCharacter("wiseman", TranslationHandler.Translate("hand_restoration_reward_intro"));
    }
}
