/*
 * Drives the navigation scene. On wake it marks the session as being on the navigation screen,
 * refreshes the bottom action menu and subscribes to observer channels. On start it fades in,
 * starts music and ambience, connects the map's time events, shows the map window and may advance
 * the timer by a day. Each frame it routes gamepad buttons to the pause, ship info and bottom
 * action menus. Receive handles weekly costs, caravan count changes and game endings, the last
 * through the static ShowEnding, which other code can also call.
 */
using UnityEngine;
using Rewired;

public class NavigationSceneControls : MonoBehaviour, ObserverEngine.ObserverListener
{
    public MapWindow mapWindow;
    public Canvas mainCanvas;
    public ContainerControls containerControls;

    public NewWeekDisplay newWeekDisplay;

    public PauseMenu pauseMenu;

    public BottomActionMenu bottomActionMenu;

    public ShipInfoMenu shipInfoMenu;

    Player inputHandler;

    /// <summary>
    /// Set in Awake, so other code reaches the most recently woken scene controller through it.
    /// </summary>
    public static NavigationSceneControls instance;

    public float hMoveSensitivity = 10f;

    public PriceComparer priceComparer;

    public VictoryMenu victoryMenu;
    public CampaignVictoryMenu campaignVictoryMenu;
    public DefeatMenu defeatMenu;

    void Awake()
    {
        instance = this;

        Debug.Log("Woke up");
        Profile prof = Profile.getInstance();

        prof.activeSession.currentScreen = GameSession.CURRENT_SCREEN.NAVIGATION;
        LoadingIndicator.Hide();
        // The fourth argument is true when the map window has at least one unused caravan; the
        // caravan_amount message later recomputes the same flag from its count.
        bottomActionMenu.Refresh(true, IslandMapStruct.Ownership.ByAiNonPurchasable, true, mapWindow.CountUnusedCaravans() > 0, false);

        SingletonTemplate<ObserverEngine>.instance.AddListener("caravan_info", this);
        SingletonTemplate<ObserverEngine>.instance.AddListener("GAME_STATE", this);
    }


    void Start()
    {
        Debug.Log("Started");
        inputHandler = ReInput.players.GetPlayer(0);

        // The fader color is set first, so the one second fade that follows brings the canvas up
        // out of black.
        SingletonTemplate<Fader>.instance.SetColor(Color.black);
        

        SingletonTemplate<Fader>.instance.Fade(mainCanvas.transform as RectTransform, 1f, 0f, 1f, true);

        MusicHandler.currentHandler.Connect(Profile.getInstance().settings);

        // The int overload of Random.Range excludes its upper bound, so any index from 0 to Length
        // - 1 of the map soundtracks can be picked.
        MusicHandler.currentHandler.PlayMusic(MusicHolder.instance.mapSoundtracks[UnityEngine.Random.Range(0, MusicHolder.instance.mapSoundtracks.Length)], 1f, true, 0.5f);

        // The map's day (production) runs before the map window's refresh of the open island card.
        Profile.getInstance().activeSession.currentMap.ConnectToTimeEvents();
        mapWindow.Show(false, true);
        ConnectToEvents();
        Debug.Log("Start done");

        AmbientPlayer.instance.SetLooping(AmbientPlayer.instance.gameObject.GetComponent<DictionaryHolder>().GetRandomClip(IslandMapStruct.IslandType.None));
    }

    void Update()
    {
        // Scene input is ignored once two or more menus are open, so stacked menus keep their own
        // controls.
        if (MenuManager.currentManager.CountOpen() < 2)
        {
            if (inputHandler.GetButtonDown(PlayerInputAxes.GetPauseButtonName()) && !pauseMenu.isActiveAndEnabled)
            {
                pauseMenu.Show();
            }
            else
            {
                // Reached only when pause was not pressed this frame; R1 opens ship info only
                // while L1 is not held, so pressing R1 while holding L1 does not open it.
                if (inputHandler.GetButtonDown(PlayerInputAxes.GetR1SpecialName()) && !inputHandler.GetButton(PlayerInputAxes.GetL1SpecialName()) && !shipInfoMenu.isOpen)
                {
                    shipInfoMenu.Show(Profile.getInstance().activeSession.getPlayerShip());
                }
            }

            // The Y button reopens the bottom action menu only while its object is active and it
            // is not in the middle of closing.
            if (inputHandler.GetButtonDown(PlayerInputAxes.GetYSpecialButtonName()) && bottomActionMenu.gameObject.activeInHierarchy && !bottomActionMenu.closing)
            {
                bottomActionMenu.Show();
            }

            HandleCheatKeys();
        }

    }

    void ConnectToEvents()
    {
        SingletonTemplate<ObserverEngine>.instance.AddListener("IN_GAME_DAY_TIMER", this);

        // The flag is cleared before the timer advances, so the day is advanced once and a later
        // call does not advance it again.
        if(Profile.getInstance().activeSession.dailyActionTaken)
        {
            Profile.getInstance().activeSession.dailyActionTaken = false;
            Profile.getInstance().activeSession.timer.AdvanceByDay();
        }
    }

    /// <summary>
    /// Receive the specified message.
    /// key = "IN_GAME_TIMER_NEW_DAY"
    /// data[0] = (int)  => 0: New Weak = 1: New Day
    /// </summary>
    /// <param name="message">Message.</param>
    public void Receive(ObserverEngine.ObserverMessage message)
    {
        if (message.key == "IN_GAME_TIMER_NEW_DAY")
        {
            // A data[0] of 0 marks a new week; other values, the new days, are ignored here.
            if (((int)message.data[0]) == 0)
            {
                Profile prof = Profile.getInstance();
                GameSession sess = prof.activeSession;

                // Each weekly cost below is scaled by (1 - this percentage); e.g. 0.2 with a crew
                // salary of 10 and a crew of 5 gives (int)(10 * 5 * 0.8) = 40.
                float economicalSkillPerc = sess.captain.gameSkills.availableSkills[GameSkills.ECONOMICAL_SKILL_ID].getPercentageBasedOnLevelEffects();

                if (prof.settings.showWeeklySummary)
                {
                    // With the summary enabled, the four costs go to the display separately, along
                    // with mapWindow.CheckForLoss; the first three are truncated by the int casts
                    // while the caravan cost is rounded, e.g. 12.7 gives 12 and 13 respectively.
                    newWeekDisplay.Show(mapWindow.CheckForLoss, (int)(sess.getCrewSalary() * sess.getPlayerShip().crew * (1f - economicalSkillPerc)), 
                                        (int)((sess.getPlayerShip().maintenanceCost * sess.sessionSettings.maintenanceCostMultiplier) * (1f - economicalSkillPerc)),
                                        (int)((sess.getBaseMaintenance()) * (1f - economicalSkillPerc)), Mathf.RoundToInt((sess.getCaravanMaintenance()) * (1f - economicalSkillPerc)));
                }
                else
                {
                    // Without the summary, the same four amounts, computed the same way, are
                    // summed and charged at once.
                    NewWeekDisplay.ConsumeCosts(
                        (int)(sess.getCrewSalary() * sess.getPlayerShip().crew * (1f - economicalSkillPerc))
                        + (int)((sess.getPlayerShip().maintenanceCost * sess.sessionSettings.maintenanceCostMultiplier) * (1f - economicalSkillPerc))
                        + (int)((sess.getBaseMaintenance()) * (1f - economicalSkillPerc))
                        + Mathf.RoundToInt((sess.getCaravanMaintenance()) * (1f - economicalSkillPerc)));
                }
                // Runs in both branches after the week's costs, resetting caravan fuel and pushing
                // demand up once per week.
                sess.caravanFuelConsumed = 0;
                sess.economy.DriveDemandUp();

            }
        } else if(message.key == "caravan_amount")
		{
            int amount = (int)message.data[0];
            // Uses the count carried by the message instead of asking the map window, so the
            // caravan flag follows each change message.
            bottomActionMenu.Refresh(true, IslandMapStruct.Ownership.ByAiNonPurchasable, true, amount > 0, false);
		}
        else if (message.key == "GAME_VICTORY" || message.key == "GAME_DEFEAT")
        {
            ShowEnding(message, victoryMenu, campaignVictoryMenu, defeatMenu);
        }

    }

    /// <summary>
    /// Shows the victory (the campaign's ending in the campaign) or the defeat. The goal that was
    /// reached is marked triggered here, so its victory shows once.
    /// </summary>
    public static void ShowEnding(ObserverEngine.ObserverMessage message, VictoryMenu victoryMenu, CampaignVictoryMenu campaignVictoryMenu, DefeatMenu defeatMenu)
    {
        GameMap.MapSettings settings = Profile.getInstance().activeSession.currentMap.gamemodeSettings;
        if (message.key == "GAME_DEFEAT")
        {
            // A defeat ignores the message data and shows the defeat menu directly.
            defeatMenu.Show(true, 0);
        }
        else
        {
            // The cast expects the value stored under VICTORY_MSG_OBJ_TYPE_KEY to be a
            // Wincondition.ConditionType.
            settings.GetCondition((Wincondition.ConditionType)message.data[Wincondition.VICTORY_MSG_OBJ_TYPE_KEY]).triggered = true;
            // Which menu shows depends on the map's main win condition, not on the condition that
            // was just reached.
            if (settings.wincondition.conditionType == Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE)
            {
                campaignVictoryMenu.Show();
            }
            else
            {
                // Activating the object is enough here, because VictoryMenu spawns fireworks from
                // its Update once active.
                victoryMenu.gameObject.SetActive(true);
            }
        }
    }

    public void OnDestroy()
    {
        // Saving on destroy keeps session changes, such as the current screen and the timer, when
        // the scene is torn down.
        Profile.getInstance().Save();
    }

    public void HandleCheatKeys()
    {
        // Cheats exist only in development builds; there the M key marks every island visited and
        // discovers prices at each island's first trade post tile.
        if (Debug.isDebugBuild)
        {
            if (inputHandler.controllers.Keyboard.GetKeyDown(KeyCode.M))
            {
                for (int i = 0; i < Profile.getInstance().activeSession.currentMap.islands.Count; i++)
                {
                    Profile.getInstance().activeSession.currentMap.islands[i].visited = true;

                    GameSession sess = Profile.getInstance().activeSession;

                    IslandTileStruct tpTile = sess.currentMap.islands[i].GetFirstTileWithType("ixnenex_tradepost");

                    // Islands without a trade post tile are still marked visited but add no price
                    // data.
                    if (tpTile != null)
                    {
                        Profile.getInstance().activeSession.priceDiscovery.Discover(tpTile as TradePostTileStruct);
                    }
                }
            }
        }

    }

    public void OpenPriceComparer()
    {
        bottomActionMenu.Hide();

        // The comparer is placed at the selected caravan if there is one, otherwise at the
        // player's ship.
        if (mapWindow.selectedCaravan != null)
            priceComparer.Show(mapWindow.selectedCaravan.mapPosition, mapWindow);
        else
            priceComparer.Show(Profile.getInstance().activeSession.getPlayerShip().mapPosition, mapWindow);
    }


}
