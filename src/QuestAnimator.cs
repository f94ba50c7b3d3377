/*
 * Turns quest events into scene effects: customers walking along waypoint paths, and chains of
 * tutorial dialogs that can end in an item reward. AnimateQuestStart and AnimateQuestStage read a
 * multi-layer quest's start type or current step type and call StartVisit or Repopulate, which
 * queue customer spawns on a DOTween sequence 0.1 s apart. The three processor methods branch on a
 * quest key string, adding entries to the active session's flagList, editing tile structs and
 * opening dialogs whose callbacks open the next dialog or the item menu. Scene and save state come
 * from LocalMapScene.instance and Profile.getInstance(), which must exist when a branch uses them.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Rewired;

/// <summary>
/// Every member is static, so callers use the class name and never need this component placed in a
/// scene.
/// </summary>
public class QuestAnimator : MonoBehaviour
{
    /// <summary>
    /// Only multi-layer quests whose start animation type is TAKE_PASSENGER animate; any other
    /// quest or start type returns without effect. The walk runs from the island-list entry at
    /// originIslandTile to the docking ship, with no circular path and no midway pause.
    /// </summary>
    public static void AnimateQuestStart(QuestGenerator.Quest quest)
    {
        if (quest is QuestGenerator.MultiLayerQuest)
        {
            Debug.Log("Animating quest start");
            QuestGenerator.MultiLayerQuest ml = (QuestGenerator.MultiLayerQuest)quest;
            // The amount is 24 for special index "swq" and 1 otherwise; at 0.1 s spacing the 24
            // spawns fire from 0 s to 2.3 s.
            switch (ml.questStartAnimationType)
            {
                case QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.TAKE_PASSENGER:
                    {
                        //animate receiving passenger ring
                        QuestAnimator.StartVisit(LocalMapScene.instance.islandRenderer.islandList[ml.originIslandTile], LocalMapScene.instance.dockingShip.gameObject, false, false, ml.specialIndex == "swq" ? 24 : 1);
                        break;
                    }

            }
        }        
    }

    /// <summary>
    /// Animates the current step of a multi-layer quest; a non-multi-layer quest, a null current
    /// step or any other step type does nothing. Each case picks its endpoints from the docking
    /// ship and the island-list entry at GetTargetTileId().
    /// </summary>
    public static void AnimateQuestStage(QuestGenerator.Quest quest)
    {
        if (quest is QuestGenerator.MultiLayerQuest)
        {
            QuestGenerator.MultiLayerQuest ml = (QuestGenerator.MultiLayerQuest)quest;
            if (ml.GetCurrentStep() != null)
            {
                switch (ml.GetCurrentStep().stepType)
                {
                    // Walk from the target island to the ship: one customer, no circle, no pause.
                    case QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.TAKE_PASSENGER:
                        {
                            //animate receiving passenger ring
                            QuestAnimator.StartVisit(LocalMapScene.instance.islandRenderer.islandList[ml.GetTargetTileId()], LocalMapScene.instance.dockingShip.gameObject, false, false, 1);                                                        
                            break;
                        }

                    // Walk from the ship to the target island with circular and stopAndContemplate
                    // both true, so a pause callback is set on the path's middle waypoint.
                    case QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.PASSENGER_VISITS:
                        {
                            //animation passenger visits
                            QuestAnimator.StartVisit(LocalMapScene.instance.dockingShip.gameObject, LocalMapScene.instance.islandRenderer.islandList[ml.GetTargetTileId()], true, true, 1);
                            break;
                        }

                    // For "swq" the return step sends customers from the ship to every island
                    // through Repopulate; otherwise one customer walks from the ship to the target
                    // island.
                    case QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.RETURN_PASSENGER:
                        {
                            //animation returning passenger visits
                            if (ml.specialIndex == "swq")
                            {
                                QuestAnimator.Repopulate(LocalMapScene.instance.dockingShip.gameObject, LocalMapScene.instance.islandRenderer);
                            }
                            else
                            {
                                QuestAnimator.StartVisit(LocalMapScene.instance.dockingShip.gameObject, LocalMapScene.instance.islandRenderer.islandList[ml.GetTargetTileId()], false, false, 1);
                            }
                            break;
                        }
                }
            }
        }
    }

    /// <summary>
    /// Builds one waypoint path and queues amount customer spawns on a new DOTween sequence, each
    /// placed at the first waypoint's position and given a callback that returns the walker to the
    /// pool. All customers share the same path list, so a callback set on one of its waypoints
    /// affects each of them.
    /// </summary>
    public static void StartVisit(GameObject from, GameObject to, bool circular, bool stopAndContemplate, int amount = 1)
    {
        // path[0] and path[path.Count / 2] are indexed without checks, so GetPathTo has to return
        // at least one waypoint.
        List<Waypoint> path = LocalMapScene.instance.islandRenderer.waypointConnector.GetPathTo(from, to, circular);
        if (stopAndContemplate)
        {
            // Integer division picks the middle: 5 waypoints give index 2, and 4 waypoints also
            // give index 2. The callback is stored on the shared Waypoint object, replacing any
            // callback already there, and nothing here clears it afterwards.
            path[path.Count / 2].reachWaypointCallback = (GameObject walker) =>
            {
                // HoldUp(3f) is called on the walker's follower and a thinking effect spawns 10
                // units above the walker; after 1.5 s a sound plays and a second effect spawns at
                // the walker's position at that later time.
                walker.GetComponent<WaypointFollower>().HoldUp(3f);
                IxnenexPoolManager.Create(EffectDirector.activeDirector.thinkingPrefab, walker.transform.position + new Vector3(0, 10f), Quaternion.identity);
                Sequence s = DOTween.Sequence();
                s.AppendInterval(1.5f);
                s.AppendCallback(() =>
                {
                    MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.touristHmm, 0.8f, 1.2f);
                    IxnenexPoolManager.Create(EffectDirector.activeDirector.thinkingPrefab, walker.transform.position + new Vector3(0, 10f), Quaternion.identity);
                   
                });
            };
        }
        

        // Each loop pass appends a spawn callback and then a 0.1 s interval, so amount 3 fires
        // spawns at 0, 0.1 and 0.2 s; amount 0 or less leaves the sequence empty and spawns
        // nobody. The sequence is not kept or killed here.
        Sequence seq = DOTween.Sequence();
        for(int i = 0; i < amount; i++)
        {            
            seq.AppendCallback(() =>
            {
                // The spawn position is read from path[0] when the callback runs, not when it is
                // queued.
                LocalMapScene.instance.crewRenderer.CreateCustomer(path, path[0].transform.position, (GameObject walker) =>
                {
                    IxnenexPoolManager.Return(walker);
                });
            });
            seq.AppendInterval(0.1f);
        }


        
    }

    /// <summary>
    /// Queues eight customer spawns per entry in islandRenderer.islandList onto one sequence,
    /// island by island in list order, each walking from the given object to that island. With 3
    /// islands that makes 24 spawns, the last one at 2.3 s.
    /// </summary>
    public static void Repopulate(GameObject from, IslandRenderer islandRenderer)
    {  
        Sequence seq = DOTween.Sequence();
        for (int j = 0; j < islandRenderer.islandList.Count; j++)
        {
            // path is declared inside the outer loop, so each callback captures its own island's
            // path rather than the last one computed. The path comes from the scene's waypoint
            // connector, called without the circular argument.
            List<Waypoint> path = LocalMapScene.instance.islandRenderer.waypointConnector.GetPathTo(from, islandRenderer.islandList[j]);
            for (int i = 0; i < 8; i++)
            {
                seq.AppendCallback(() =>
                {
                    LocalMapScene.instance.crewRenderer.CreateCustomer(path, path[0].transform.position, (GameObject walker) =>
                    {
                        IxnenexPoolManager.Return(walker);
                    });
                });

                // The 0.1 s gap follows every spawn, including the last one for one island and the
                // first for the next, so spacing stays even across islands.
                seq.AppendInterval(0.1f);
            }
        }
        
    }
        


    /// <summary>
    /// Runs start effects keyed by a quest key string: some keys add entries to the session's
    /// flagList, "yv1" and "swq" also change map tile data, and each known key opens a tutorial
    /// dialog. Each follow-up dialog is opened from inside the callback passed to the previous
    /// Show, so the dialogs form a chain; unknown keys do nothing.
    /// </summary>
    public static void OnQuestStartProcessor(string questKey)
    {
        if (questKey == "sck")
        {
            // The flag is added before the dialog is shown, so it is recorded whatever happens to
            // the dialog.
            Profile.getInstance().activeSession.flagList.Add("0");
            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ash", TranslationHandler.Translate("ash_name"), TranslationHandler.Translate("quest_5_intro"), TranslationHandler.Translate("button_will_do"), () =>
             {
                 
             });
        }
        else if (questKey == "med")
        {
            Profile.getInstance().activeSession.flagList.Add("5");

            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ash", TranslationHandler.Translate("ash_name"), TranslationHandler.Translate("quest_4_intro_1"), TranslationHandler.Translate("button_response_i_see"), () =>
            {
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ash", TranslationHandler.Translate("ash_name"), TranslationHandler.Translate("quest_4_intro_2"), TranslationHandler.Translate("button_will_do"), () =>
                {
                   
                });
            });
        }
        else if (questKey == "mbx")
        {
            // Three dialogs chained by callbacks; this key adds no flag on start.
            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("uncle", TranslationHandler.Translate("uncle_name_new"), TranslationHandler.Translate("quest_13_intro_1"), TranslationHandler.Translate("button_response_i_see"), () =>
            {
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("uncle", TranslationHandler.Translate("uncle_name_new"), TranslationHandler.Translate("quest_13_intro_2"), TranslationHandler.Translate("button_will_do"), () =>
                {
                    LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("uncle", TranslationHandler.Translate("uncle_name_new"), TranslationHandler.Translate("quest_13_intro_3"), TranslationHandler.Translate("button_will_do"), () =>
                    {
                    });
                });
            });
        }

        else if (questKey == "yv1")
        {
            Profile p = Profile.getInstance();
            // A new tile struct for building type "ixnenex_ora_workshop" is created with 0 and the
            // quest's target island id, then added to that island in the current map before any
            // dialog shows.
            IslandTileStruct its = BuildingProcessorFactory.CreateTileStruct("ixnenex_ora_workshop", 0, p.activeSession.GetQuest("yv1").targetIslandId);
            p.activeSession.currentMap.islands[p.activeSession.GetQuest("yv1").targetIslandId].AddTile(its);

            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("yvo", TranslationHandler.Translate("yvo_name"), TranslationHandler.Translate("quest_8_intro_1"), TranslationHandler.Translate("button_help_how"), () =>
            {
                // The island name is looked up when the first dialog's callback runs and is
                // inserted with string.Format, so the translated text needs a {0} placeholder.
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("yvo", TranslationHandler.Translate("yvo_name"), string.Format(TranslationHandler.Translate("quest_8_intro_2"), p.activeSession.currentMap.islands[p.activeSession.GetQuest("yv1").targetIslandId].name), TranslationHandler.Translate("button_will_do"), null);
            });
        }

        else if (questKey == "ian")
        {
            Profile.getInstance().activeSession.flagList.Add("13");
            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ian", TranslationHandler.Translate("ian_name"), TranslationHandler.Translate("quest_11_intro"), TranslationHandler.Translate("button_lets_go"), () =>
            {

            });
        }

        else if (questKey == "gr4")
        {
            // This key changes no session data and shows a single dialog.
            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("uncle", TranslationHandler.Translate("uncle_name_new"), TranslationHandler.Translate("new_island_discovery_quest_intro"), TranslationHandler.Translate("button_lets_go"), () =>
            {
               
            });
        }
        else if (questKey == "swq")
        {
            
            // The quest's origin island and origin tile locate a tile that is set to
            // WAITING_FOR_CHICKEN; the 'as' cast requires that tile to be a
            // ShipWreckChickenTileStruct.
            QuestGenerator.MultiLayerQuest q = Profile.getInstance().activeSession.GetQuest(questKey);
            (Profile.getInstance().activeSession.currentMap.islands[q.originIslandId].tiles[q.originIslandTile] as ShipWreckChickenTileStruct).status = ShipWreckChickenTileStruct.ISLAND_STATUS.WAITING_FOR_CHICKEN;

            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("nea", TranslationHandler.Translate("nea_name"), TranslationHandler.Translate("quest_15_intro_1"), TranslationHandler.Translate("button_what_happened"), () =>
            {
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("nea", TranslationHandler.Translate("nea_name"), TranslationHandler.Translate("quest_15_intro_2"), TranslationHandler.Translate("button_lets_go"), () =>
                {

                });
            });
        }
        else if(questKey == "ira")
        {
            QuestGenerator.MultiLayerQuest q = Profile.getInstance().activeSession.GetQuest(questKey);
            // The flag is added first, then two dialogs chain, the first with the "uncle" portrait
            // and the second with "ira".
            Profile.getInstance().activeSession.flagList.Add("14");
            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("uncle", TranslationHandler.Translate("uncle_name_new"), TranslationHandler.Translate("quest_16_intro_1"), TranslationHandler.Translate("button_tell_me_more"), () =>
            {
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ira", TranslationHandler.Translate("ira_name"), TranslationHandler.Translate("quest_16_intro_2"), TranslationHandler.Translate("button_lets_go"), () =>
                {

                });
            });
        }


    }

    /// <summary>
    /// Runs end-of-quest effects for the same eight keys: flags added to the session, closing
    /// dialogs and, for five keys (sck, yv1, ian, swq, ira), the item menu opened with a reward
    /// sprite as the last step of the dialog chain. Unknown keys do nothing.
    /// </summary>
    public static void OnQuestOverProcessor(string questKey)
    {
        if (questKey == "sck")
        {
            // Two flags, SB and 6, are added before the dialog; the item menu with scrollBSprite
            // opens from the dialog's callback.
            Profile.getInstance().activeSession.flagList.Add("SB");
            Profile.getInstance().activeSession.flagList.Add("6");
            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ash", TranslationHandler.Translate("ash_name"), TranslationHandler.Translate("quest_5_over"), TranslationHandler.Translate("button_thanks_ash"), () =>
             {
                 LocalMapScene.instance.itemMenu.Show(LocalMapScene.instance.itemMenu.scrollBSprite);
             });
        }
        else if (questKey == "med")
        {
            // This key only shows a dialog and changes nothing else.
            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ash", TranslationHandler.Translate("ash_name"), TranslationHandler.Translate("quest_4_over"), TranslationHandler.Translate("button_see_you"), () =>
            {
                
            });
        }
        else if (questKey == "mbx")
        {
            Profile.getInstance().activeSession.flagList.Add("8");
            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("uncle", TranslationHandler.Translate("uncle_name_new"), TranslationHandler.Translate("quest_13_over"), TranslationHandler.Translate("button_see_you"), () =>
            {
            });
        }

        else if (questKey == "yv1")
        {
            // Three flags are added up front; the item menu opens only from the second dialog's
            // callback.
            Profile p = Profile.getInstance();
            p.activeSession.flagList.Add("9");
            p.activeSession.flagList.Add("SA");
            p.activeSession.flagList.Add("FM");

            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ora", TranslationHandler.Translate("ora_name"), TranslationHandler.Translate("quest_8_end_1"), TranslationHandler.Translate("button_happy_to_help"), () =>
            {
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ora", TranslationHandler.Translate("ora_name"), TranslationHandler.Translate("quest_8_end_2"), TranslationHandler.Translate("button_thank_you_generic"), () =>
                {
                    LocalMapScene.instance.itemMenu.Show(LocalMapScene.instance.itemMenu.scrollASprite);
                });
            });
        }
        else if(questKey == "ian")
        {
            Profile p = Profile.getInstance();
            p.activeSession.flagList.Add("S3");

            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ian", TranslationHandler.Translate("ian_name"), TranslationHandler.Translate("quest_11_end_1"), TranslationHandler.Translate("button_happy_to_help"), () =>
            {
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ian", TranslationHandler.Translate("ian_name"), TranslationHandler.Translate("quest_11_end_2"), TranslationHandler.Translate("button_thank_you_generic"), () =>
                {
                    LocalMapScene.instance.itemMenu.Show(LocalMapScene.instance.itemMenu.seed3Sprite);
                });
            });
        }
        else if (questKey == "gr4")
        {
            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("uncle", TranslationHandler.Translate("uncle_name_new"), TranslationHandler.Translate("new_island_discovery_quest_exit"), TranslationHandler.Translate("button_surprise"), () =>
            {

            });
        }
        else if (questKey == "swq")
        {
            Profile p = Profile.getInstance();
            p.activeSession.flagList.Add("SE");
            // The abandoned flags of the first house, ship shop and trade post on the session's
            // current island (islandId, not a quest island) are cleared inside the dialog
            // callback, just before the egg sprite is shown. Each 'as' cast expects
            // GetFirstTileWithType to return the matching struct; AbandonedProcessor reads these
            // flags only when it starts.
            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("nea", TranslationHandler.Translate("nea_name"), TranslationHandler.Translate("quest_15_outro"), TranslationHandler.Translate("button_happy_to_help"), () =>
            {
                (p.activeSession.currentMap.islands[p.activeSession.islandId].GetFirstTileWithType("ixnenex_house") as HouseTileStruct).abandoned = false;
                (p.activeSession.currentMap.islands[p.activeSession.islandId].GetFirstTileWithType("ixnenex_shipshop") as ShipVendorTileStruct).abandoned = false;
                (p.activeSession.currentMap.islands[p.activeSession.islandId].GetFirstTileWithType("ixnenex_tradepost") as TradePostTileStruct).abandoned = false;
                LocalMapScene.instance.itemMenu.Show(LocalMapScene.instance.itemMenu.eggSprite, null);
            });
        }
        else if (questKey == "ira")
        {
            // One flag, SC, and a single dialog whose callback opens the item menu.
            Profile p = Profile.getInstance();
            p.activeSession.flagList.Add("SC");

            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ira", TranslationHandler.Translate("ira_name"), TranslationHandler.Translate("quest_16_return_final"), TranslationHandler.Translate("button_happy_to_help"), () =>
            {
                LocalMapScene.instance.itemMenu.Show(LocalMapScene.instance.itemMenu.scrollCSprite);
            });
        }
    }

    /// <summary>
    /// Shows mid-quest dialogs chosen by key and step number: "yv1" ignores the step, "ian" handles
    /// steps 0 to 2 and "ira" handles steps 0 to 8. It changes no session data; each known case
    /// only opens dialogs.
    /// </summary>
    public static void OnQuestStepProcessor(string questKey, int step)
    {
        if (questKey == "yv1")
        {
            // Any step of "yv1" shows this same dialog, since step is not checked.
            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ora", TranslationHandler.Translate("ora_name"), TranslationHandler.Translate("quest_8_ora_arrived"), TranslationHandler.Translate("button_sure"), null);            
        }
        else if(questKey == "ian")
        {
            // Steps 0 and 1 show one dialog each and step 2 chains two; steps above 2 show
            // nothing.
            if(step == 0)
            {
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ian", TranslationHandler.Translate("ian_name"), TranslationHandler.Translate("quest_11_statue_1"), TranslationHandler.Translate("button_response_i_see"), null);
                
            }
            else if(step == 1)
            {
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ian", TranslationHandler.Translate("ian_name"), TranslationHandler.Translate("quest_11_statue_2"), TranslationHandler.Translate("button_response_i_see"), null);
                
            }
            else if (step == 2)
            {
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ian", TranslationHandler.Translate("ian_name"), TranslationHandler.Translate("quest_11_statue_3_1"), TranslationHandler.Translate("button_tell_me_more"), () =>
                {
                    LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ian", TranslationHandler.Translate("ian_name"), TranslationHandler.Translate("quest_11_statue_3_2"), TranslationHandler.Translate("button_response_i_see"), null);
                    
                });
            }
        }
        else if(questKey == "ira")
        {
            // Steps 0, 2, 4 and 6 use the "ira_grumpy" portrait and odd steps use "ira"; steps 1
            // and 3 chain three dialogs each.
            if(step == 0)
            {
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ira_grumpy", TranslationHandler.Translate("ira_name"), TranslationHandler.Translate("quest_16_visit_1"), TranslationHandler.Translate("button_sorry"), () =>
                {
                    
                });
            }
            else if (step == 1)
            {
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ira", TranslationHandler.Translate("ira_name"), TranslationHandler.Translate("quest_16_visit_2_1"), TranslationHandler.Translate("button_understood"), () =>
                {
                    LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ira", TranslationHandler.Translate("ira_name"), TranslationHandler.Translate("quest_16_visit_2_2"), TranslationHandler.Translate("button_response_i_see"), () =>
                    {
                        LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ira", TranslationHandler.Translate("ira_name"), TranslationHandler.Translate("quest_16_visit_2_3"), TranslationHandler.Translate("button_interesting"), () =>
                        {                            
                        });
                    });
                });
            }
            else if (step == 2)
            {
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ira_grumpy", TranslationHandler.Translate("ira_name"), TranslationHandler.Translate("quest_16_visit_3"), TranslationHandler.Translate("button_response_i_see"), () =>
                {
                });
            }
            else if (step == 3)
            {
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ira", TranslationHandler.Translate("ira_name"), TranslationHandler.Translate("quest_16_visit_4_1"), TranslationHandler.Translate("button_interesting"), () =>
                {
                    LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ira", TranslationHandler.Translate("ira_name"), TranslationHandler.Translate("quest_16_visit_4_2"), TranslationHandler.Translate("button_understood"), () =>
                    {
                        LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ira", TranslationHandler.Translate("ira_name"), TranslationHandler.Translate("quest_16_visit_4_3"), TranslationHandler.Translate("button_response_i_see"), () =>
                        {
                        });
                    });
                });
            }
            else if (step == 4)
            {
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ira_grumpy", TranslationHandler.Translate("ira_name"), TranslationHandler.Translate("quest_16_visit_5"), TranslationHandler.Translate("button_sorry"), () =>
                {
                });
            }
            else if (step == 5)
            {
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ira", TranslationHandler.Translate("ira_name"), TranslationHandler.Translate("quest_16_visit_6"), TranslationHandler.Translate("button_interesting"), () =>
                {
                });
            }
            else if (step == 6)
            {
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ira_grumpy", TranslationHandler.Translate("ira_name"), TranslationHandler.Translate("quest_16_visit_7"), TranslationHandler.Translate("button_response_i_see"), () =>
                {
                });
            }
            else if (step == 7)
            {
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("ira", TranslationHandler.Translate("ira_name"), TranslationHandler.Translate("quest_16_visit_8"), TranslationHandler.Translate("button_amazing"), () =>
                {
                });
            }
            else if (step == 8)
            {
                // Step 8 chains five dialogs with the "wiseman" portrait, each opened from the
                // previous one's callback; steps above 8 show nothing.
                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("quest_16_visit_9_1"), TranslationHandler.Translate("button_interesting"), () =>
                {
                    LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("quest_16_visit_9_2"), TranslationHandler.Translate("button_response_i_see"), () =>
                    {
                        LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("quest_16_visit_9_3"), TranslationHandler.Translate("button_understood"), () =>
                        {
                            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("quest_16_visit_9_4"), TranslationHandler.Translate("button_response_i_see"), () =>
                            {
                                LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("wiseman", TranslationHandler.Translate("wiseman_name"), TranslationHandler.Translate("quest_16_visit_9_5"), TranslationHandler.Translate("button_wiseman_thanks"), () =>
                                {
                                });
                            });
                        });
                    });
                });
            }
        }
    }

}
