/*
 * Each test builds a fresh gold-mode session with TestWorld.NewGame, loads "MapScene" and then
 * drives it frame by frame through EngineLoop.Run, Step and Press. It reaches the scene through
 * the ResourceGatheringSceneControls and LocalMapScene singletons. Assertions compare what the UI
 * shows (active flags, plate and toast texts, camera position) with session data such as gold,
 * ownership, tiles, fuel, tutorial step and the loaded scene name. Docked runs 100 frames so that
 * docking has finished, and Island reads the session's current island again on every call. Logged
 * captures console output so a test can check what frames logged.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestWorld;

/// <summary>The island scene itself: docking, scrolling, buying the island, building, pause, leaving, fast-forward,
/// ship info and the bottom bar, through ResourceGatheringSceneControls and LocalMapScene.</summary>
public class IslandSceneTests
{
    /// <summary>MapScene for a new gold-mode game, run until the ship has docked.</summary>
    static ResourceGatheringSceneControls Docked(out GameSession session)
    {
        session = TestWorld.NewGame(new GatherGoldWincondition(10000, true));
        Scenes.Load("MapScene");
        // 100 frames is the budget the tests use for docking to complete; tests that start
        // undocked assert docked only after the same count.
        EngineLoop.Run(100);
        return ResourceGatheringSceneControls.instance;
    }

    /// <summary>
    /// The island is looked up on every call by islandId, so later changes such as AddTile or
    /// ownership writes show up in the next read.
    /// </summary>
    static IslandMapStruct Island(GameSession session) => session.currentMap.islands[session.islandId];

    /// <summary>What the game logs (and the errors it throws in its frames) while running.</summary>
    static string Logged(Action run)
    {
        var log = new StringWriter();
        TextWriter console = Console.Out;
        // Everything the game writes to Console while run executes goes into the StringWriter,
        // including errors thrown in frames.
        Console.SetOut(log);
        try
        {
            run();
        }
        finally
        {
            // The restore sits in finally, so a failed assertion inside run still puts the real
            // console back before the exception leaves, and later output is not captured.
            Console.SetOut(console);
        }
        return log.ToString();
    }

    [Fact]
    public void DockingLaysOutTheSessionsIslandAndScrollingNamesTheBuildingInFront()
    {
        GameSession s = TestWorld.NewGame(new GatherGoldWincondition(10000, true));
        // Undocking before the load makes the scene start with the docking still in progress,
        // which the bottom-bar check below depends on.
        s.getPlayerShip().docked = false;
        ResourceGatheringSceneControls rg = null;
        IslandRenderer island = null;
        string log = Logged(() =>
        {
            Scenes.Load("MapScene");
            rg = ResourceGatheringSceneControls.instance;
            island = LocalMapScene.instance.islandRenderer;
            // Before any frame runs, the renderer has already laid out one object per tile, named
            // by its building type, in tile order.
            Assert.Equal(Island(s).tiles.Select(t => t.buildingType), island.islandList.Select(b => b.name));
            Assert.False(rg.bottomActionMenu.gameObject.activeSelf);
            EngineLoop.Run(100);
        });
        // A frame that threw would have logged its exception text, so a clean log means the 100
        // frames ran without errors.
        Assert.DoesNotContain("Exception", log);
        Assert.True(s.getPlayerShip().docked);
        Assert.True(rg.bottomActionMenu.gameObject.activeSelf);
        Assert.True(rg.bottomActionMenu.travelButton.gameObject.activeSelf);
        // The home island is not for sale.
        Assert.False(rg.bottomActionMenu.manageIslandButton.gameObject.activeSelf);
        // Right after docking the plate names tiles[0], the building the camera starts in front
        // of.
        Assert.Equal(BuildingProcessor.FormatTitle(Island(s).tiles[0]), rg.selectedBuildingDisplay.titleText.text);

        // Holding right scrolls, faster the longer it is held, up to the island's end.
        float x = Camera.main.transform.position.x;
        for (int i = 0; i < 20; i++)
        {
            // A press lasts one step, so the axis is pressed again on every frame to hold it.
            EngineLoop.Press(PlayerInputAxes.GetHMovementAxis());
            EngineLoop.Step();
        }
        Assert.True(Camera.main.transform.position.x > x);
        for (int i = 0; i < 200; i++)
        {
            EngineLoop.Press(PlayerInputAxes.GetHMovementAxis());
            EngineLoop.Step();
        }
        // After 220 held frames the camera is clamped exactly at rightBorder plus BORDER_TRESHOLD;
        // the float comparison is exact.
        Assert.Equal(rg.rightBorder + ResourceGatheringSceneControls.BORDER_TRESHOLD, Camera.main.transform.position.x);
        // Past the last building nothing is in front, so the plate is hidden.
        Assert.False(rg.selectedBuildingDisplay.gameObject.activeSelf);
        Assert.True(LocalMapScene.instance.sceneCaptain.transform.position.x > island.islandList[0].transform.position.x);

        // Quick navigation goes back to the last building, which the plate then names.
        rg.ShowQuickNavMenu();
        // The quick-nav options are in islandList order, so child Count - 1 is the last building.
        rg.navMenu.optionHolder.GetChild(island.islandList.Count - 1).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        EngineLoop.Run(30);
        Assert.Equal(BuildingProcessor.FormatTitle(Island(s).tiles.Last()), rg.selectedBuildingDisplay.titleText.text);
        Assert.True(rg.quickNavButton.activeSelf);
    }

    [Fact]
    public void EachBuildingsInfoCardIsFilledFromItsTile()
    {
        Docked(out GameSession s);
        foreach (string name in new[] { "ixnenex_inn", "ixnenex_watertower", "ixnenex_windmill", "ixnenex_storage" })
        {
            // Each of the four buildings is appended to the island after docking; its card is
            // built from the tile alone, without the scene laying it out.
            Island(s).AddTile(BuildingProcessorFactory.CreateTileStruct(name, 1, s.islandId));
        }
        // GetFirstTileWithType returns the base tile type; the cast throws if the first tile with
        // that name has another class.
        InnTileStruct inn = (InnTileStruct)Island(s).GetFirstTileWithType("ixnenex_inn");
        inn.breadStored = 3;
        WaterTowerTileStruct tower = (WaterTowerTileStruct)Island(s).GetFirstTileWithType("ixnenex_watertower");
        tower.waterLeft = 4;
        WindmillTileStruct mill = (WindmillTileStruct)Island(s).GetFirstTileWithType("ixnenex_windmill");
        // Fully staffing the mill with flour on gives it a positive flour output on the first line
        // of getGoodsProduced, and dyes off puts the translated "off" on its card.
        mill.peopleAssigned = mill.peopleToOperate;
        mill.flourProductionTurnedOn = true;
        mill.dyeProductionTurnedOn = false;

        foreach (IslandTileStruct tile in Island(s).tiles)
        {
            // getDescriptor builds the card; passing true to GetComponentsInChildren also collects
            // texts on inactive children.
            string[] texts = BuildingProcessorFactory.GetTileProcessor(tile).getDescriptor().GetComponentsInChildren<TMPro.TMP_Text>(true).Select(t => t.text).ToArray();
            // Every tile on the island is checked here, including those it started with, so every
            // card must open with its translated building name.
            Assert.Contains(texts, t => t.StartsWith(TranslationHandler.Translate(tile.buildingType)));
            // Only four tile types have extra lines to check; any other tile is covered by the
            // title check alone.
            switch (tile)
            {
                case InnTileStruct i:
                    // The first format argument is the breadStored of 3 set above.
                    Assert.Contains(string.Format(TranslationHandler.Translate("inn_bread_left"), 3, 20, 2), texts);
                    break;
                case WaterTowerTileStruct w:
                    // The water tower line reads waterLeft over capacity, for example "4/"
                    // followed by getMaxWater().
                    Assert.Contains(texts, t => t.StartsWith("4/" + w.getMaxWater()));
                    break;
                case FuelDepotTileStruct f:
                    Assert.Contains(f.costPerFuel.ToString(), texts);
                    break;
                case WindmillTileStruct m:
                    Assert.Contains(texts, t => t.StartsWith(BuildingProcessor.FormatTitle(m)));
                    Assert.True(m.getGoodsProduced()[0].amount > 0);
                    Assert.Contains(string.Format(TranslationHandler.Translate("per_day_counter"), m.getGoodsProduced()[0].amount), texts);
                    Assert.Contains(TranslationHandler.Translate("off"), texts);
                    break;
            }
        }

        // A trade post's card, pooled after a post with fewer goods, shows every good of the next.
        TradePostTileStruct[] posts = s.currentMap.islands.Select(i => i.GetFirstTileWithType("ixnenex_tradepost")).OfType<TradePostTileStruct>().OrderBy(p => p.tradeableItems.Length).ToArray();
        // The pooling check needs at least two posts whose goods counts differ.
        Assert.True(posts[0].tradeableItems.Length < posts[^1].tradeableItems.Length);
        GameObject few = BuildingProcessorFactory.GetTileProcessor(posts[0]).getDescriptor();
        // Returning the smaller card to the pool lets the next getDescriptor reuse the same
        // object, which Assert.Same confirms.
        IxnenexPoolManager.Return(few);
        GameObject more = BuildingProcessorFactory.GetTileProcessor(posts[^1]).getDescriptor();
        Assert.Same(few, more);
        // The reused card has exactly one InfoDayDisplay per good of the larger post, so it has no
        // rows missing.
        Assert.Equal(posts[^1].tradeableItems.Length, more.GetComponentsInChildren<InfoDayDisplay>().Length);
    }

    [Fact]
    public void BuyingTheIslandPaysItsPriceOwnsItAndReportsTheAchievement()
    {
        ResourceGatheringSceneControls rg = Docked(out GameSession s);
        // The extra 1000 gold covers the 200 price shown in the dialog.
        s.resources.ChangeMoneyBy(1000);
        int gold = Gold(s);
        TestWorld.Messages messages = TestWorld.Listen(string.Empty);
        string log = Logged(() =>
        {
            // On an island the player does not own, this button opens the purchase dialog rather
            // than the building list.
            rg.OpenIslandManagement();
            EngineLoop.Run(30);
            // The price is passed as the double 200.0, so it is formatted as the dialog formats
            // it.
            Assert.Equal(string.Format(TranslationHandler.Translate("purchase_island_message"), 200.0), ModalMenu.currentMenu.desc.text);
            ModalMenu.currentMenu.Confirm();
            EngineLoop.Run(30);
        });
        // Exactly the 200 price is taken.
        Assert.Equal(gold - 200, Gold(s));
        Assert.Equal(IslandMapStruct.Ownership.ByPlayer, Island(s).ownership);
        // The achievement is reported through console output, which Logged captured.
        Assert.Contains("Achievement completed: BOUGHT_AN_ISLAND", log);
        Assert.Contains(messages.got, m => m.key == "ISLAND_PURCHASED_KEY");
        Assert.True(rg.bottomActionMenu.manageIslandButton.gameObject.activeSelf);

        // Owned, the same button opens the building list.
        rg.OpenIslandManagement();
        Assert.True(rg.buildTileMenu.gameObject.activeSelf);
        // The build menu has one option for each POSSIBLE_BUILDINGS entry.
        Assert.Equal(BuildingRequirements.POSSIBLE_BUILDINGS.Count, rg.buildTileMenu.optionHolder.childCount);
    }

    [Fact]
    public void BuildingOnAnOwnedIslandPaysTheCostAndAddsTheTileAtTheEnd()
    {
        ResourceGatheringSceneControls rg = Docked(out GameSession s);
        // Ownership is set directly, so this test skips the purchase.
        Island(s).ownership = IslandMapStruct.Ownership.ByPlayer;
        // Takes the first building with more than one cost; below, every cost that is not an item
        // is treated as gold.
        string name = BuildingRequirements.POSSIBLE_BUILDINGS.Keys.First(k => BuildingRequirements.POSSIBLE_BUILDINGS[k].costs.Length > 1);
        ResourceCostHint.ResourceCostRecord[] costs = BuildingRequirements.POSSIBLE_BUILDINGS[name].costs;
        ResourceContainer hold = s.getPlayerShip().mainShipContainer;
        // The hold is emptied so that only the goods granted here can pay.
        hold.Clear();
        s.resources.ChangeMoneyBy(10000);
        foreach (ResourceCostHint.ResourceCostRecord cost in costs.Where(c => c.rType == ResourceCostHint.ResourceCostRecord.resType.item))
        {
            // Each item cost is stocked with one extra unit, so exactly 1 of each should remain
            // after paying; for example, a cost of 5 lumber stocks 6.
            hold.Add(cost.id, cost.amount + 1, ResourceLoader.GetMaxStackSize(cost.id));
        }
        int gold = Gold(s), tiles = Island(s).tiles.Count;

        rg.OpenIslandManagement();
        // The option's index is the building's position in POSSIBLE_BUILDINGS.Keys, which relies
        // on the menu listing buildings in the dictionary's order.
        rg.buildTileMenu.optionHolder.GetChild(BuildingRequirements.POSSIBLE_BUILDINGS.Keys.ToList().IndexOf(name)).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        EngineLoop.Run(30);

        Assert.Equal(tiles + 1, Island(s).tiles.Count);
        Assert.Equal(name, Island(s).tiles.Last().buildingType);
        // The renderer appends the new building's object last, named by its type.
        Assert.Equal(name, LocalMapScene.instance.islandRenderer.islandList.Last().name);
        Assert.False(rg.buildTileMenu.gameObject.activeSelf);
        foreach (ResourceCostHint.ResourceCostRecord cost in costs)
        {
            bool item = cost.rType == ResourceCostHint.ResourceCostRecord.resType.item;
            Assert.Equal(item ? 1 : gold - cost.amount, item ? hold.CountAmount(cost.id) : Gold(s));
        }
        Assert.Equal(BuildingProcessor.FormatTitle(Island(s).tiles.Last()), rg.selectedBuildingDisplay.titleText.text);
    }

    [Fact]
    public void PauseStopsTimeOpensSettingsAndQuitsToTheMainMenu()
    {
        ResourceGatheringSceneControls rg = Docked(out GameSession s);
        EngineLoop.Press(PlayerInputAxes.GetPauseButtonName());
        EngineLoop.Run(30);
        // Pausing freezes time completely, and the pause menu becomes the menu on top.
        Assert.Equal(0f, Time.timeScale);
        Assert.Same(rg.pauseMenu.menu, MenuManager.currentManager.getCurrentMenu());

        rg.pauseMenu.OpenSettings();
        EngineLoop.Run(30);
        Assert.Same(rg.pauseMenu.settingsMenu.menu, MenuManager.currentManager.getCurrentMenu());
        rg.pauseMenu.settingsMenu.Close();
        EngineLoop.Run(30);
        // Closing settings returns to the pause menu rather than closing every menu.
        Assert.Same(rg.pauseMenu.menu, MenuManager.currentManager.getCurrentMenu());

        rg.pauseMenu.Continue();
        EngineLoop.Run(30);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(MenuManager.currentManager.hasMenuOpen());

        rg.pauseMenu.Show();
        EngineLoop.Run(30);
        // Quit is tested from a fresh Show after Continue, and the main menu must come back with
        // timeScale restored to 1.
        rg.pauseMenu.Quit();
        EngineLoop.Run(40);
        Assert.Equal("MainMenuScene", TestWorld.loadedScene);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void LeavingWithFuelFadesOutAndLoadsTheWorldMap()
    {
        ResourceGatheringSceneControls rg = Docked(out GameSession s);
        // A full tank avoids the refuel refusal that the refusal test triggers with an empty tank.
        s.getPlayerShip().currentFuel = s.getPlayerShip().maxFuel;
        rg.BackToNavigation();
        EngineLoop.Run(30);
        Assert.Equal("NavigationScene", TestWorld.loadedScene);
    }

    [Fact]
    public void FastForwardWhileDockedShipInfoAndBottomBarHints()
    {
        ResourceGatheringSceneControls rg = Docked(out GameSession s);
        // While the cancel button is pressed the game runs at 5x; the next step, with no press,
        // drops back to 1.
        EngineLoop.Press(PlayerInputAxes.GetCancelButtonName());
        EngineLoop.Step();
        Assert.Equal(5f, Time.timeScale);
        EngineLoop.Step();
        Assert.Equal(1f, Time.timeScale);

        rg.shipInfoMenu.Toggle();
        EngineLoop.Run(30);
        Assert.True(rg.shipInfoMenu.isOpen);
        // Opening the ship panel is also written to the session's preferences.
        Assert.True(s.preferences.bottomShipMenuOpen);
        // Fuel is shown as current over max with one decimal each, for example "12.5/40.0".
        Assert.Equal(s.getPlayerShip().currentFuel.ToString("F1") + "/" + s.getPlayerShip().maxFuel.ToString("F1"), rg.shipInfoMenu.fuelIndicatorExplanation.text);
        Assert.False(rg.shipInfoMenu.storage.gameObject.activeSelf);
        rg.shipInfoMenu.ToggleStorage();
        Assert.Same(s.getPlayerShip().mainShipContainer, rg.shipInfoMenu.storage.currentContainer);
        Assert.True(rg.shipInfoMenu.storage.gameObject.activeSelf);
        // Closing the ship panel also hides its storage view.
        rg.shipInfoMenu.Toggle();
        EngineLoop.Run(30);
        Assert.False(rg.shipInfoMenu.isOpen);
        Assert.False(rg.shipInfoMenu.storage.gameObject.activeSelf);

        rg.bottomActionMenu.ShowPurchaseManageHint();
        // The hint text can be on an inactive child, hence the true passed to
        // GetComponentsInChildren.
        Assert.Contains(rg.bottomActionMenu.manageIslandButton.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true), t => t.text == TranslationHandler.Translate("purchase_island_desc"));
    }

    [Fact]
    public void ArrivingHidesTheLoadingTextAndFastForwardWhileStillDockingOnlyEndsTheDocking()
    {
        GameSession s = TestWorld.NewGame(new GatherGoldWincondition(10000, true));
        s.getPlayerShip().docked = false;
        Scenes.Load("MapScene");
        // The loading indicator is shown just before a second load of the scene; one step later it
        // must be gone.
        LoadingIndicator.Show(TranslationHandler.Translate("loading"));
        UnityEngine.SceneManagement.SceneManager.LoadScene("MapScene");
        EngineLoop.Step();
        Assert.Null(GameObject.Find("LoadingIndicator"));
        EngineLoop.Step();
        // After two steps the ship is still docking.
        Assert.False(s.getPlayerShip().docked);
        // Fast-forward while docking finishes the docking at once instead of raising timeScale,
        // unlike the 5x seen when already docked.
        ResourceGatheringSceneControls.instance.OnFFDown();
        Assert.True(s.getPlayerShip().docked);
        Assert.True(LocalMapScene.instance.canLeave);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void BuyingOrBuildingWithoutTheCostAndLeavingWithAnEmptyTankAreRefusedWithTheirToast()
    {
        ResourceGatheringSceneControls rg = Docked(out GameSession s);
        // Subtracting the whole balance leaves exactly zero gold.
        s.resources.ChangeMoneyBy(-Gold(s));
        // Calling the confirm step directly skips the dialog, so only the affordability check
        // runs.
        rg.ConfirmIslandPurchase();
        Assert.Equal(TranslationHandler.Translate("cant_afford_to_purchase_this_island"), Toast());
        Assert.NotEqual(IslandMapStruct.Ownership.ByPlayer, Island(s).ownership);

        int tiles = Island(s).tiles.Count;
        // With zero gold the first possible building is refused and no tile is added.
        rg.BuildTile(BuildingRequirements.POSSIBLE_BUILDINGS.Keys.First());
        Assert.Equal(TranslationHandler.Translate("cant_afford_building"), Toast());
        Assert.Equal(tiles, Island(s).tiles.Count);

        s.getPlayerShip().currentFuel = 0;
        // The island has a fuel depot, so an empty tank gets the "refuel first" refusal and the
        // scene stays loaded.
        Assert.True(Island(s).HasTile("ixnenex_fueldepot"));
        rg.BackToNavigation();
        EngineLoop.Run(30);
        Assert.Equal(TranslationHandler.Translate("refuel_first"), Toast());
        Assert.Equal("MapScene", TestWorld.loadedScene);
    }

    [Fact]
    public void OneConfirmPressChoosesTheMenusLineAndOpensNothingElse()
    {
        ResourceGatheringSceneControls rg = Docked(out GameSession s);
        GameObject depot = LocalMapScene.instance.islandRenderer.islandList.First(b => b.name == "ixnenex_fueldepot");
        // The camera is moved to the depot's x so the depot is the building in front; the Step
        // below lets the scene see the new position.
        Camera.main.transform.position = new Vector3(depot.transform.position.x, 0, Camera.main.transform.position.z);
        s.getPlayerShip().currentFuel = 0;
        EngineLoop.Step();
        EngineLoop.Press(PlayerInputAxes.GetConfirmButtonName(0));
        EngineLoop.Run(5);
        // One confirm press opens the interaction menu titled after the depot.
        Assert.Equal(BuildingProcessor.FormatTitle(Island(s).GetFirstTileWithType("ixnenex_fueldepot")), BuildingInteractionMenu.activeMenu.title.text);

        // Refuel closes the menu; the same press does not open it again.
        EngineLoop.Press(PlayerInputAxes.GetConfirmButtonName(0));
        EngineLoop.Run(5);
        Assert.True(s.getPlayerShip().currentFuel > 0);
        Assert.False(BuildingInteractionMenu.activeMenu.gameObject.activeSelf);
        Assert.False(MenuManager.currentManager.hasMenuOpen());

        // A press on a menu over the uncle's line leaves the line unanswered.
        rg.tutorialIntroMenu.Show("uncle", "Uncle", "line", "ok", null);
        EngineLoop.Run(15);
        rg.ShowQuickNavMenu();
        EngineLoop.Press(PlayerInputAxes.GetConfirmButtonName(0));
        EngineLoop.Run(5);
        // The press acted on the quick-nav menu on top and closed it, leaving the dialog below
        // open.
        Assert.False(rg.navMenu.gameObject.activeSelf);
        Assert.True(rg.tutorialIntroMenu.gameObject.activeSelf);
    }

    [Fact]
    public void TheTutorialShowsTheUnclesLinesOnDockingUntilTheShipMustBeFuelledAndKeepsTheShipHere()
    {
        // Not only in the campaign: a gold-mode game with the tutorial on plays it too.
        GameSession s = TestWorld.NewGame(new GatherGoldWincondition(10000, true));
        // The tutorial step is set before the load, so the dialog appears on docking and the
        // bottom bar stays hidden.
        s.SetStep(GameSession.TUTORIAL_STEP.START_SHOW_INTRO);
        Scenes.Load("MapScene");
        EngineLoop.Run(100);
        ResourceGatheringSceneControls rg = ResourceGatheringSceneControls.instance;
        Assert.False(rg.bottomActionMenu.gameObject.activeSelf);
        foreach (string line in new[] { "start_show_intro", "get_order_from_uncle", "fuel_the_ship" })
        {
            Assert.Equal(TranslationHandler.Translate("tutorial_" + line), rg.tutorialIntroMenu.dialogText.text);
            // Each Confirm moves to the next line; three confirms reach the fuel step and close
            // the dialog.
            rg.tutorialIntroMenu.Confirm();
        }
        Assert.False(rg.tutorialIntroMenu.gameObject.activeSelf);
        Assert.Equal(GameSession.TUTORIAL_STEP.FUEL_THE_SHIP_WAIT, s.tutorialStep);
        Assert.True(rg.bottomActionMenu.gameObject.activeSelf);

        s.getPlayerShip().currentFuel = s.getPlayerShip().maxFuel;
        rg.BackToNavigation();
        EngineLoop.Run(30);
        // Even with a full tank, leaving is refused while the uncle's task is pending.
        Assert.Equal(TranslationHandler.Translate("complete_uncles_task_first"), Toast());
        Assert.Equal("MapScene", TestWorld.loadedScene);

        // Once the post office's task is taken, the sail call lets the ship leave.
        s.SetStep(GameSession.TUTORIAL_STEP.BUILD_A_MAILBOX);
        // CheckShowTutorial shows the dialog for the new step; the first Confirm passes one line
        // and the second answers the sail call.
        LocalMapScene.instance.CheckShowTutorial();
        rg.tutorialIntroMenu.Confirm();
        Assert.Equal(TranslationHandler.Translate("tutorial_sail_call"), rg.tutorialIntroMenu.dialogText.text);
        rg.tutorialIntroMenu.Confirm();
        rg.BackToNavigation();
        EngineLoop.Run(60);
        Assert.Equal("NavigationScene", TestWorld.loadedScene);
    }

    [Fact]
    public void DockingNotesTheTradePostsPricesForThePriceTable()
    {
        Docked(out GameSession s);
        // Docking has recorded this island, and only this island, as a discovered town.
        Assert.Equal(new[] { s.islandId }, s.priceDiscovery.discoveredTowns);
        Assert.NotEmpty(s.priceDiscovery.discoveredPrices);

        // The table was shown over the map before (as the caravan menu shows it); the island's own one has no map.
        PriceComparer table = ResourceGatheringSceneControls.instance.priceComparer;
        // Showing the table over the map and closing it leaves the table's last map set, so the
        // check below shows that the island's own table clears it.
        table.Show(s.getPlayerShip().mapPosition, ResourceGatheringSceneControls.instance.mapWindow);
        table.Close();
        EngineLoop.Run(15);

        // The island's price table lists the town; hovering it focuses no map.
        ResourceGatheringSceneControls.instance.OpenPriceComparer();
        Assert.True(ResourceGatheringSceneControls.instance.priceComparer.gameObject.activeSelf);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<TMPro.TextMeshProUGUI>(), t => t.text == s.currentMap.islands[s.islandId].name);
        // Hovering the overlay row with null event data must not open the map window.
        table.overlay.GetComponentInChildren<UnityEngine.EventSystems.EventTrigger>().OnPointerEnter(null);
        Assert.False(ResourceGatheringSceneControls.instance.mapWindow.gameObject.activeSelf);
    }
}
