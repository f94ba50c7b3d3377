/*
 * These xUnit tests drive the world map scene through a test harness. Each test starts a game with
 * TestWorld.NewGame, changes the session while no scene is loaded (fuel, position, addons, parked
 * caravans), then loads NavigationScene and runs a couple of frames. It then steps the engine with
 * EngineLoop.Run, Step or Press and checks the session, the ship data and the UI objects reached
 * through NavigationSceneControls.instance. Profile.getInstance().activeSession and
 * NavigationSceneControls.instance are static entry points shared by every helper, so each helper
 * reads whichever game and scene were loaded last. Helpers such as Sail, SailTo, Spawned,
 * ParkedCaravan and AddStop wrap the multi-step setups that several tests repeat.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>The world map (NavigationScene): sailing, visits, events, caravans, tables, the week and the endings.</summary>
public class WorldMapTests
{
    /// <summary>A new game on the world map with a full tank, the ship out at sea.</summary>
    static MapWindow Sail(Wincondition goal, float x = 40, float y = 40)
    {
        // The fuel and position are written to the session before Scenes.Load. Two frames then run
        // before the map window is read from the scene's static controls. With the defaults, the
        // ship sits at map position (40, 40).
        GameSession s = TestWorld.NewGame(goal);
        s.getPlayerShip().currentFuel = s.getPlayerShip().maxFuel;
        s.getPlayerShip().mapPosition = new Vector2(x, y);
        Scenes.Load("NavigationScene");
        EngineLoop.Run(2);
        return NavigationSceneControls.instance.mapWindow;
    }

    static int Gold()
    {
        // Reads gold from the profile's active session at call time, so a value taken before a
        // change can be compared with one taken after it.
        return Profile.getInstance().activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD);
    }

    [Fact]
    public void GoldGainsReachTheGoldGoalShowTheVictoryOnceThenTheMainMenu()
    {
        // The goal of 1000 is counted from gains only. After +600 and -500, gold is 100, but the
        // progress stays at 600.
        Sail(new GatherGoldWincondition(1000, true));
        GameSession s = Profile.getInstance().activeSession;
        // The listener is attached before any gold changes, so the single GAME_STATE message
        // checked below can only come from the victory.
        TestWorld.Messages states = TestWorld.Listen("GAME_STATE");
        NavigationSceneControls nav = NavigationSceneControls.instance;

        s.resources.ChangeMoneyBy(600);
        s.resources.ChangeMoneyBy(-500);
        Assert.Equal(600, s.currentMap.gamemodeSettings.wincondition.progress);
        Assert.False(nav.victoryMenu.gameObject.activeSelf);
        // +400 brings the counted gains to exactly 1000. The next +100 (1100) shows that going
        // past the goal does not send a second state message.
        s.resources.ChangeMoneyBy(400);
        s.resources.ChangeMoneyBy(100);
        EngineLoop.Run(30);

        Assert.True(nav.victoryMenu.gameObject.activeSelf);
        Assert.Single(states.got);
        Assert.True(s.currentMap.gamemodeSettings.wincondition.triggered);
        // Leaving through the victory menu takes several frames, so 60 are run before the loaded
        // scene is checked.
        nav.victoryMenu.BackToMenu();
        EngineLoop.Run(60);
        Assert.Equal("MainMenuScene", TestWorld.loadedScene);
    }

    [Fact]
    public void TheCampaignsGoldGoalShowsTheCampaignEndingThenTheMainMenu()
    {
        // The campaign holds several conditions. The assertion below shows that index 3 is the one
        // that 15000 gold satisfies.
        Sail(new MultipleConditions(0));
        GameSession s = Profile.getInstance().activeSession;
        MultipleConditions campaign = (MultipleConditions)s.currentMap.gamemodeSettings.wincondition;
        CampaignVictoryMenu ending = NavigationSceneControls.instance.campaignVictoryMenu;
        // Three known quotes and a sprite list of null, null and the original first sprite make
        // the ending's text and position predictable: only the third quote has a picture.
        ending.endingTextQuotes = new[] { "a", "b", "c" };
        ending.endingSprites = new[] { null, null, ending.endingSprites[0] };
        RectTransform text = ending.fillText.transform as RectTransform;
        // The text's starting height is the baseline for the raised and restored positions checked
        // later.
        float y = text.anchoredPosition.y;

        s.resources.ChangeMoneyBy(15000);
        EngineLoop.Run(30);
        Assert.True(NavigationSceneControls.instance.campaignVictoryMenu.gameObject.activeSelf);
        Assert.True(campaign.allConditions[3].triggered);
        // The campaign ending replaces the normal victory menu; it is not shown on top of it.
        Assert.False(NavigationSceneControls.instance.victoryMenu.gameObject.activeSelf);
        // Two quotes without a picture raise the text once; the next, with one, puts it back.
        EngineLoop.Run(30 * 5);
        // After one quote period the second quote shows. The text then sits 240 units above the
        // baseline.
        Assert.Equal(("b", y + 240), (ending.fillText.textDisplay.text, text.anchoredPosition.y));
        EngineLoop.Run(30 * 5);
        Assert.Equal(("c", y), (ending.fillText.textDisplay.text, text.anchoredPosition.y));
        // After the last quote, the ending returns to the main menu by itself. The whole campaign
        // condition is then marked triggered.
        EngineLoop.Run(30 * 10);

        Assert.Equal("MainMenuScene", TestWorld.loadedScene);
        Assert.True(campaign.triggered);
    }

    [Fact]
    public void AWeekChargesCrewUpkeepAndCaravanFuelThenALossShowsTheDefeat()
    {
        Sail(new GatherGoldWincondition(1000, true));
        GameSession s = Profile.getInstance().activeSession;
        NavigationSceneControls nav = NavigationSceneControls.instance;
        // A nonzero caravan fuel total makes the caravan maintenance cost positive, which the
        // assertion after the week checks.
        s.caravanFuelConsumed = 10;
        // The expected charges use the session's own formulas, read before the week ends. Crew and
        // upkeep are truncated by the int casts; caravans are rounded. With a salary of 2.5 and 3
        // crew, for example, crew would be (int)7.5 = 7.
        int crew = (int)(s.getCrewSalary() * s.getPlayerShip().crew);
        int upkeep = (int)(s.getPlayerShip().maintenanceCost * s.sessionSettings.maintenanceCostMultiplier);
        int caravans = Mathf.RoundToInt(s.getCaravanMaintenance());
        int gold = Gold();
        // The clock's position before any day passes. A change in it proves the week clock moved.
        Vector2 clock = FindClock();

        // Only DAYS_IN_WEEK - 1 days pass here, so the week is not over yet. The clock has moved,
        // but no new-week summary is shown.
        for (int day = 0; day < InGameTimer.DAYS_IN_WEEK - 1; day++)
        {
            s.timer.AdvanceByDay();
        }
        EngineLoop.Run(1);
        Assert.NotEqual(clock, FindClock());
        Assert.False(nav.newWeekDisplay.gameObject.activeSelf);
        // The final day completes the week. The summary appears, shows the crew line and the
        // total, deducts all three charges from gold, and resets the caravan fuel counter to 0.
        s.timer.AdvanceByDay();
        EngineLoop.Run(30);

        Assert.True(nav.newWeekDisplay.gameObject.activeSelf);
        Assert.Equal(crew.ToString(), nav.newWeekDisplay.crewSalaryText.text);
        Assert.Equal((crew + upkeep + caravans).ToString(), nav.newWeekDisplay.totalText.text);
        Assert.True(caravans > 0);
        Assert.Equal(gold - crew - upkeep - caravans, Gold());
        Assert.Equal(0, s.caravanFuelConsumed);

        // Changing gold by -(gold + 1) leaves exactly -1. For example, 300 changed by -301 gives
        // -1.
        s.resources.ChangeMoneyBy(-Gold() - 1);
        // The defeat menu is checked only after the week summary is closed, with gold below zero.
        nav.newWeekDisplay.Close();
        EngineLoop.Run(30);
        Assert.True(nav.defeatMenu.gameObject.activeSelf);
        Assert.Equal(TranslationHandler.Translate("defeat_message"), nav.defeatMenu.defeatMessage.text);
        nav.defeatMenu.BackToMenu();
        EngineLoop.Run(60);
        Assert.Equal("MainMenuScene", TestWorld.loadedScene);
        // Returning to the main menu from the defeat clears the session's started flag.
        Assert.False(s.gameStarted);
    }

    [Fact]
    public void AClickOrTheStickSailsTheShipBurningFuelPassingTimeAndLiftingTheFog()
    {
        Sail(new GatherGoldWincondition(1000, true));
        GameSession s = Profile.getInstance().activeSession;
        ShipData ship = s.getPlayerShip();
        // The spyglass is what puts a Revealer on the ship here; the scene's own one is not written.
        ship.InstallAddon(0, ShipData.SHIP_ADDON.SPYGLASS);
        // The scene is reloaded after the addon is installed, and the map window is fetched again
        // from the new scene.
        Scenes.Load("NavigationScene");
        EngineLoop.Run(2);
        MapWindow map = NavigationSceneControls.instance.mapWindow;
        // The revealed cells are counted before moving, so lifting the fog shows up as a larger
        // count.
        int seen = s.currentMap.revealMap.revealed.Count(r => r);

        // Fifteen frames of vertical input move the ship up from y = 40 past 45. x stays at 40, to
        // one decimal place.
        for (int i = 0; i < 15; i++)
        {
            EngineLoop.Press(PlayerInputAxes.GetVMovementAxis());
            EngineLoop.Step();
        }
        Assert.True(ship.mapPosition.y > 45);
        Assert.Equal(40, ship.mapPosition.x, 1);

        Vector2 before = ship.mapPosition;
        // A click's target is taken from pressPosition. Here it is the centre of the screen.
        map.OnPointerClick(new PointerEventData(EventSystem.current) { pressPosition = new Vector2(Screen.width / 2, Screen.height / 2) });
        EngineLoop.Run(90);
        Assert.True(Vector2.Distance(before, ship.mapPosition) > 50);
        // The expected 3.5 is the 15 stepped frames plus 90 run frames, 105 in all, at 30 frames
        // per unit of time. The fuel burned and the time passed must both match that figure.
        Assert.Equal(ship.maxFuel - ship.getFuelConsumptionPerSecond(Profile.getInstance()) * 3.5f, ship.currentFuel, 1);
        // The fraction of the week done, times days per week, times day length, turns back into
        // the elapsed time units.
        Assert.Equal(3.5f, s.timer.WeekPercentageComplete() * InGameTimer.DAYS_IN_WEEK * InGameTimer.DAY_LENGTH, 1);
        Assert.True(s.currentMap.revealMap.revealed.Count(r => r) > seen);
    }

    [Fact]
    public void FastForwardRunsTimeFourTimesAsFastAndAnEmptyTankIsTowedToPortForAFee()
    {
        MapWindow map = Sail(new GatherGoldWincondition(1000, true));
        GameSession s = Profile.getInstance().activeSession;
        ShipData ship = s.getPlayerShip();
        // Thirty fast-forwarded frames count as 4 units of time instead of 1. Fuel is burned for
        // the same 4 units.
        map.FFEnable();
        EngineLoop.Run(30);
        map.FFDisable();
        Assert.Equal(4, s.timer.WeekPercentageComplete() * InGameTimer.DAYS_IN_WEEK * InGameTimer.DAY_LENGTH, 1);
        Assert.Equal(ship.maxFuel - ship.getFuelConsumptionPerSecond(Profile.getInstance()) * 4, ship.currentFuel, 1);

        // Sailing on burns the last fuel; the click that follows goes nowhere and the tow is offered.
        map.OnPointerClick(new PointerEventData(EventSystem.current) { pressPosition = new Vector2(Screen.width, Screen.height) });
        // 450 more frames of sailing empty the tank and bring up the tow button.
        EngineLoop.Run(30 * 15);
        Assert.Equal(0, ship.currentFuel);
        Assert.True(map.towButton.gameObject.activeSelf);
        Vector2 stranded = ship.mapPosition;
        // A click toward the corner opposite the last one, made with an empty tank, leaves the
        // ship where it stopped.
        map.OnPointerClick(new PointerEventData(EventSystem.current) { pressPosition = Vector2.zero });
        EngineLoop.Run(30);
        Assert.Equal(stranded, ship.mapPosition);

        int gold = Gold();
        // The fee is 10 plus a tenth of the gold, with integer division. For 1005 gold, that is 10
        // + 100 = 110, shown in the translated button text.
        Assert.Equal(string.Format(TranslationHandler.Translate("button_tow_back"), 10 + gold / 10), map.towButtonText.text);
        map.TowToPort();
        Assert.Equal(gold - 10 - gold / 10, Gold());
        // The tow may run past the end of a week. Any new-week summary is closed as it appears,
        // for up to 120 batches of 30 frames, until MapScene is loaded.
        for (int i = 0; i < 120 && TestWorld.loadedScene != "MapScene"; i++)
        {
            if (NavigationSceneControls.instance.newWeekDisplay.gameObject.activeSelf)
            {
                NavigationSceneControls.instance.newWeekDisplay.Close();
            }
            EngineLoop.Run(30);
        }
        Assert.Equal("MapScene", TestWorld.loadedScene);
        // The tow ends at island 36.
        Assert.Equal(36, s.islandId);
    }

    static void SailTo(MapWindow map, Vector2 point)
    {
        // After the route is set, single frames are stepped until the ship's icon is within 1 unit
        // of the point, for at most 3000 steps. The point is a UI anchored position, not a
        // mapPosition.
        map.MoveTowardsWithRouteDrawn(point);
        for (int i = 0; i < 3000 && Vector2.Distance(map.shipImage.rectTransform.anchoredPosition, point) > 1; i++)
        {
            EngineLoop.Step();
        }
    }

    /// <summary>The nearest event of that kind and data around the ship, spawned by the factory as sailing does; events
    /// next to it are cleared away so that only it touches the ship there.</summary>
    static T Spawned<T>(MapWindow map, System.Func<T, bool> made) where T : MapRandomEvent
    {
        EventFactory f = map.eventFactory;
        // The prefab objects themselves are excluded from every search below. Only spawned events
        // are candidates.
        GameObject[] prefabs = f.windEventPrefabs.Concat(f.resourceEventPrefabs).Concat(f.scrapEventPrefabs).Append(f.stormEventPrefab).ToArray();
        Vector2 ship = map.shipImage.rectTransform.anchoredPosition;
        Vector2 At(MapRandomEvent e) => (e.transform as RectTransform).anchoredPosition;
        T[] found;
        // The factory spawns 4 events around the ship, again and again, until at least one event
        // of type T meets the predicate within 270 units of the ship.
        while ((found = f.GetComponentsInChildren<T>().Where(e => !prefabs.Contains(e.gameObject) && made(e) && Vector2.Distance(At(e), ship) < 270).ToArray()).Length == 0)
        {
            f.SpawnAround(map, ship, 4);
        }
        // Of the matching events, the one nearest the ship is chosen.
        T chosen = found.OrderBy(e => Vector2.Distance(At(e), ship)).First();
        // Any other spawned event within 100 units of the chosen one is removed, so sailing onto
        // the chosen event meets nothing else.
        foreach (MapRandomEvent other in f.GetComponentsInChildren<MapRandomEvent>().Where(o => o != chosen && !prefabs.Contains(o.gameObject) && Vector2.Distance(At(o), At(chosen)) < 100))
        {
            f.RemoveRequest(other);
        }
        return chosen;
    }

    [Fact]
    public void WindSpeedsUpAStormSlowsAndGivesBatteriesWearingTheModuleGoodsComeOneAtATimeAndScrapRepairs()
    {
        // The ship starts at (300, 300), with a tank set to exactly 100.
        MapWindow map = Sail(new GatherGoldWincondition(1000, true), 300, 300);
        ShipData ship = Profile.getInstance().activeSession.getPlayerShip();
        ship.maxFuel = ship.currentFuel = 100;
        // The scrap magnet goes into slot 0. The storm prefab below names it as its needed addon,
        // so the storm's wear lands on that slot's durability.
        ship.InstallAddon(0, ShipData.SHIP_ADDON.SCRAP_MAGNET);
        // The events' prefab data.
        WindEvent windPrefab = map.eventFactory.windEventPrefabs[0].GetComponent<WindEvent>();
        // The prefabs' ranges are pinned to single values: a wind boost of 0.5, a storm charge of
        // 2 with 0.25 wear per piece, a crate of 2 wood, and 1 piece of scrap. Every event spawned
        // from them gets known numbers.
        windPrefab.minBoost = windPrefab.maxBoost = 0.5f;
        StormEvent stormPrefab = map.eventFactory.stormEventPrefab.GetComponent<StormEvent>();
        stormPrefab.minCharge = stormPrefab.maxCharge = 2;
        stormPrefab.necessaryAddon = ShipData.SHIP_ADDON.SCRAP_MAGNET;
        stormPrefab.module_wearoff_per_piece = 0.25f;
        ResourceGatherEvent cratePrefab = map.eventFactory.resourceEventPrefabs[0].GetComponent<ResourceGatherEvent>();
        cratePrefab.res_key = "res_wood";
        cratePrefab.minCharge = cratePrefab.maxCharge = 2;
        ResourceGatherEvent scrapPrefab = map.eventFactory.scrapEventPrefabs[0].GetComponent<ResourceGatherEvent>();
        scrapPrefab.res_key = "res_scrap";
        scrapPrefab.minCharge = scrapPrefab.maxCharge = 1;
        // Events already on the map were made from the old prefab data, so they are all removed
        // first.
        foreach (MapRandomEvent blank in map.eventFactory.GetComponentsInChildren<MapRandomEvent>())
        {
            map.eventFactory.RemoveRequest(blank);
        }

        // The predicate maxBoost > 0 keeps only winds that carry a usable boost.
        WindEvent wind = Spawned<WindEvent>(map, e => e.maxBoost > 0);
        SailTo(map, (wind.transform as RectTransform).anchoredPosition);
        // The speed bonus equals the pinned boost of 0.5. The wind event is used up on contact.
        Assert.Equal(0.5f, map.bonusShipSpeedIncreasePercentage);
        Assert.False(wind.gameObject.activeSelf);

        StormEvent storm = Spawned<StormEvent>(map, e => e.charge == 2);
        SailTo(map, (storm.transform as RectTransform).anchoredPosition);
        // Inside the storm the speed factor is 0.25, and the interact button is offered.
        Assert.Equal(0.25f, map.speedFactor);
        Assert.True(map.eventInteractButton.gameObject.activeSelf);
        // Each 20 frames of gathering gives one battery and takes 0.25 off slot 0's durability: 1
        // becomes 0.75, then 0.5. After both charges, the storm is gone and the speed factor is
        // back to 1.
        storm.OnMouseDown();
        EngineLoop.Run(20);
        Assert.Equal(1, ship.mainShipContainer.CountAmount("res_battery"));
        Assert.Equal(0.75f, ship.addonSlots[0].durability, 2);
        EngineLoop.Run(20);
        Assert.Equal(2, ship.mainShipContainer.CountAmount("res_battery"));
        Assert.Equal(0.5f, ship.addonSlots[0].durability, 2);
        Assert.Equal(1f, map.speedFactor);
        Assert.False(storm.gameObject.activeSelf);

        ResourceGatherEvent crate = Spawned<ResourceGatherEvent>(map, e => e.res_key == "res_wood");
        SailTo(map, (crate.transform as RectTransform).anchoredPosition);
        // The crate's 2 wood arrive one per 20 frames, and the crate disappears after the last
        // one.
        crate.OnMouseDown();
        EngineLoop.Run(20);
        Assert.Equal(1, ship.mainShipContainer.CountAmount("res_wood"));
        EngineLoop.Run(20);
        Assert.Equal(2, ship.mainShipContainer.CountAmount("res_wood"));
        Assert.False(crate.gameObject.activeSelf);

        ResourceGatherEvent scrap = Spawned<ResourceGatherEvent>(map, e => e.res_key == "res_scrap");
        SailTo(map, (scrap.transform as RectTransform).anchoredPosition);
        // Scrap is not stored. It raises slot 0's durability above the 0.5 the storm left.
        scrap.OnMouseDown();
        EngineLoop.Run(20);
        Assert.True(ship.addonSlots[0].durability > 0.5f);
        Assert.Equal(0, ship.mainShipContainer.CountAmount("res_scrap"));
    }

    /// <summary>The names on a list's rows, top row first.</summary>
    static string[] Rows(Transform list)
    {
        // Only texts that equal an island name count, so header or price texts on a row are
        // skipped.
        string[] islands = Profile.getInstance().activeSession.currentMap.islands.Select(i => i.name).ToArray();
        // Inactive rows are dropped, and the rest are sorted by height, highest first. Each row
        // gives its first island-name text, and rows without one are left out.
        return Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i) as RectTransform).Where(r => r.gameObject.activeSelf)
            .OrderByDescending(r => r.anchoredPosition.y).Select(r => r.GetComponentsInChildren<TMPro.TextMeshProUGUI>().Select(t => t.text).FirstOrDefault(islands.Contains))
            .Where(n => n != null).ToArray();
    }

    [Fact]
    public void HoveringAnIslandListsItsBuildingsAndQuickNavigationFiltersVisitedIslandsAndSetsARoute()
    {
        // The ship starts at (800, 820), away from the home island, so setting a route later has a
        // distance to cover.
        MapWindow map = Sail(new GatherGoldWincondition(1000, true), 800, 820);
        GameSession s = Profile.getInstance().activeSession;
        IslandMapStruct home = s.currentMap.islands[s.islandId];

        // Hovering the home island's icon (with no pointer data) fills the info panel: its name,
        // and one active row per tile of the island.
        map.islands[s.islandId].GetComponent<MapIcon>().OnPointerEnter(null);
        EngineLoop.Run(10);
        Assert.Equal(home.name, map.islandInfoDisplay.islandNameText.text);
        Assert.Equal(home.tiles.Count, Enumerable.Range(0, map.islandInfoDisplay.rowHolder.childCount).Count(i => map.islandInfoDisplay.rowHolder.GetChild(i).gameObject.activeSelf));
        map.islands[s.islandId].GetComponent<MapIcon>().OnPointerExit(null);

        map.ShowQuickNavMenu();
        EngineLoop.Run(15);
        map.mapNavMenu.SelectFilter();
        EngineLoop.Run(15);
        // The "yours" filter lists nothing here and shows the no-visited-islands toast.
        map.mapNavMenu.mapFilter.SelectFilterYours();
        Assert.Empty(Rows(map.mapNavMenu.listContainer));
        Assert.Equal(TranslationHandler.Translate("no_visited_islands_found"), ToastPanel.activeToastPanel.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
        // The cities filter lists only the home island.
        map.mapNavMenu.mapFilter.SelectFilterCities();
        EngineLoop.Run(15);
        Assert.Equal(new[] { home.name }, Rows(map.mapNavMenu.listContainer));

        // Clicking the home island's row draws a route. After 30 frames the ship is nearer home
        // than where it started.
        map.mapNavMenu.listContainer.GetComponentsInChildren<UnityEngine.UI.Button>().First(b => b.GetComponentInChildren<TMPro.TextMeshProUGUI>().text == home.name).onClick.Invoke();
        EngineLoop.Run(30);
        Assert.True(map.playerPathRenderer.gameObject.activeSelf);
        Assert.True(Vector2.Distance(s.getPlayerShip().mapPosition, home.mapPos) < Vector2.Distance(new Vector2(800, 820), home.mapPos));
    }

    [Fact]
    public void ThePriceTableSortsTownsByDistanceOrPriceAndATownChosenThereIsSailedToAndVisited()
    {
        MapWindow map = Sail(new GatherGoldWincondition(1000, true), 800, 820);
        GameSession s = Profile.getInstance().activeSession;
        // These are the three trade-post islands nearest the ship's start, nearest first.
        int[] towns = s.currentMap.getIslandsWithBuilding("ixnenex_tradepost").OrderBy(i => Vector2.Distance(i.mapPos, new Vector2(800, 820))).Take(3).Select(i => i.islandId).ToArray();
        // Prices are discovered farthest first. A table that kept discovery order would read
        // Name(2), Name(1), Name(0), so the distance sort below is really checked.
        foreach (int town in towns.Reverse())
        {
            s.priceDiscovery.Discover(s.currentMap.islands[town].GetFirstTileWithType("ixnenex_tradepost") as TradePostTileStruct);
        }
        string Name(int i) => s.currentMap.islands[towns[i]].name;

        NavigationSceneControls.instance.OpenPriceComparer();
        EngineLoop.Run(15);
        PriceComparer table = NavigationSceneControls.instance.priceComparer;
        // The first distance sort lists the nearest town first.
        table.sortByDistance();
        Assert.Equal(new[] { Name(0), Name(1), Name(2) }, Rows(table.overlay));
        // The gamepad walks the rows as they are shown: one step down from the sort buttons is the top row.
        EngineLoop.Press("-" + PlayerInputAxes.GetVMovementAxis());
        EngineLoop.Run(2);
        // After one gamepad step down, the selection indicator sits on the top row's button, which
        // is the nearest town.
        Assert.Equal(table.overlay.GetComponentsInChildren<UnityEngine.UI.Button>().First(b => b.GetComponentInChildren<TMPro.TextMeshProUGUI>().text == Name(0)).transform.position, table.menu.selectionIndicator.position);
        // Sorting by distance again reverses the order, so the farthest town comes first.
        table.sortByDistance();
        Assert.Equal(new[] { Name(2), Name(1), Name(0) }, Rows(table.overlay));
        string item = s.priceDiscovery.discoveredPrices.Keys.First();
        // Sort button 1 orders the rows by the price index of the first discovered item, highest
        // first.
        table.sortButtons[1].onClick.Invoke();
        int[] prices = Rows(table.overlay).Select(n => (s.currentMap.islands.First(i => i.name == n).GetFirstTileWithType("ixnenex_tradepost") as TradePostTileStruct).GetPriceIndex(item)).ToArray();
        Assert.Equal(prices.OrderByDescending(p => p), prices);

        // Clicking the nearest town's row sets sail there. Frames run in batches of 30, up to 30
        // batches, until the visit button appears.
        table.overlay.GetComponentsInChildren<UnityEngine.UI.Button>().First(b => b.GetComponentInChildren<TMPro.TextMeshProUGUI>().text == Name(0)).onClick.Invoke();
        for (int i = 0; i < 30 && !map.visitButton.gameObject.activeSelf; i++)
        {
            EngineLoop.Run(30);
        }
        // Confirming the visit loads MapScene for that island and marks it visited.
        map.ConfirmVisit();
        EngineLoop.Run(60);
        Assert.Equal("MapScene", TestWorld.loadedScene);
        Assert.Equal(towns[0], s.islandId);
        Assert.True(s.currentMap.islands[towns[0]].visited);
    }

    /// <summary>A tiny caravan ship parked at a caravan office built on the home island.</summary>
    static ShipData ParkedCaravan(GameSession s)
    {
        // The office is created on the home island. The tiny ship is added to its list of
        // available ships, so the map later finds one idle caravan.
        ShipData caravan = ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.TINY);
        ShippingOfficeTileStruct office = (ShippingOfficeTileStruct)BuildingProcessorFactory.CreateTileStruct("ixnenex_caravan_office", 0, s.islandId);
        office.availableShipList.Add(caravan);
        s.currentMap.islands[s.islandId].AddTile(office);
        return caravan;
    }

    [Fact]
    public void TheShipPanelShowsFuelAndConsumptionTheWaterGaugeFollowsTheTankAndTheBadgeCountsIdleCaravans()
    {
        GameSession s = TestWorld.NewGame(new GatherGoldWincondition(1000, true));
        ParkedCaravan(s);
        ShipData ship = s.getPlayerShip();
        ship.currentFuel = 1.5f;
        ship.InstallAddon(0, ShipData.SHIP_ADDON.WATER_BARREL);
        ship.waterStored = 4;
        Scenes.Load("NavigationScene");
        EngineLoop.Run(2);
        // The badge counts the one parked caravan at normal scale.
        UnusedCaravanDisplay badge = UnityEngine.Object.FindObjectsOfType<UnusedCaravanDisplay>()[0];
        Assert.Equal("1", badge.displayText.text);
        Assert.Equal(Vector3.one, badge.transform.localScale);
        // The bar is one 68-wide slot a button: pause, caravan, skills, prices and journal.
        Assert.Equal(68 * 5, (NavigationSceneControls.instance.bottomActionMenu.bottomMenu.transform as RectTransform).sizeDelta.x);

        // The R1 special input opens the ship info panel.
        EngineLoop.Press(PlayerInputAxes.GetR1SpecialName());
        EngineLoop.Run(15);
        ShipInfoMenu panel = NavigationSceneControls.instance.shipInfoMenu;
        Assert.True(panel.isOpen);
        // Both values use one decimal, so the fuel reads as "1.5/" followed by the max.
        Assert.Equal(ship.currentFuel.ToString("F1") + "/" + ship.maxFuel.ToString("F1"), panel.fuelIndicatorExplanation.text);
        Assert.Equal(ship.getFuelConsumptionPerSecond(Profile.getInstance()).ToString("F1"), panel.fuelConsumptionExplanation.text);
        // Storage is closed first if it is open, so the single toggle below always leaves it open.
        if (panel.storage.isActiveAndEnabled)
        {
            panel.ToggleStorage();
        }
        panel.ToggleStorage();
        Assert.True(panel.storage.isActiveAndEnabled);
        Assert.True(panel.waterBarrel.isActiveAndEnabled);
        Assert.Equal("4", panel.waterBarrel.waterStorageText.text);
        float empty = panel.waterBarrel.fill.anchoredPosition.y;
        // Taking 6 water on top of the 4 stored gives 10. The gauge's fill moves above its earlier
        // height.
        EffectDirector.activeDirector.TakeWater(6, Vector3.zero, Vector3.zero, ship);
        EngineLoop.Run(15);
        Assert.Equal("10", panel.waterBarrel.waterStorageText.text);
        Assert.True(panel.waterBarrel.fill.anchoredPosition.y > empty);
    }

    /// <summary>The caravan menu's line of that text.</summary>
    static void ClickCaravanLine(MapWindow map, string text)
    {
        // Single requires exactly one button with that text; no match or two matches make the test
        // fail.
        map.caravanMenu.menu.GetComponentsInChildren<UnityEngine.UI.Button>().Single(b => b.GetComponentInChildren<TMPro.TextMeshProUGUI>().text == text).onClick.Invoke();
    }

    /// <summary>Picks an island on the map for the caravan's next stop, then that stop's action (and its goods: all offered).</summary>
    static void AddStop(MapWindow map, int island, string action)
    {
        // A new action is appended first. The island click then chooses where it goes, and the
        // action line chooses what it does.
        map.caravanMenu.AddNewActionAtTheEnd();
        map.OnIslandClick(island);
        ClickCaravanLine(map, TranslationHandler.Translate(action));
        // All goods the exchange offers are moved from the island side to the ship side, then the
        // exchange panel is closed.
        NavigationSceneControls.instance.containerControls.MoveIfPossibleIslandToShip();
        NavigationSceneControls.instance.containerControls.CloseCaravanExchange();
    }

    [Fact]
    public void AnIdleCaravanIsSelectedGivenARouteOfUpToSixStopsAndBuysThenSellsAsPlanned()
    {
        // A goal of 100000 keeps the caravan's trade profits from ending the game during the test.
        // The 5000 gold pays for the purchases.
        GameSession s = TestWorld.NewGame(new GatherGoldWincondition(100000, true));
        ShipData caravan = ParkedCaravan(s);
        s.resources.ChangeMoneyBy(5000);
        int buyAt = s.islandId;
        TradePostTileStruct post = s.currentMap.islands[buyAt].GetFirstTileWithType("ixnenex_tradepost") as TradePostTileStruct;
        // The item to trade is the first one the home trade post has in stock.
        string item = post.tradeableItems.First(t => post.tileItems.CountAmount(t.key) > 0).key;
        // The sell stop is the nearest other trade post that lists a price for that item (index
        // not -1).
        IslandMapStruct sellIsland = s.currentMap.getIslandsWithBuilding("ixnenex_tradepost")
            .Where(i => i.islandId != buyAt && (i.GetFirstTileWithType("ixnenex_tradepost") as TradePostTileStruct).GetPriceIndex(item) != -1)
            .OrderBy(i => Vector2.Distance(i.mapPos, s.currentMap.islands[buyAt].mapPos)).First();
        Scenes.Load("NavigationScene");
        EngineLoop.Run(2);
        MapWindow map = NavigationSceneControls.instance.mapWindow;

        // Without a trade post no panels open; a good that the other panel has no room for stays where it was.
        ContainerControls cc = NavigationSceneControls.instance.containerControls;
        // With no trade post passed in, no container panels open.
        cc.OpenCaravanExchange(new ResourceContainer(1), new ResourceContainer(1), Vector3.zero, Vector3.zero, "purchase_order", null, null);
        Assert.Empty(Object.FindObjectsOfType<ResourceContainerUI>());
        // Both containers hold one slot. offer holds the item and full holds some other good, so
        // clicking offer's slot finds no room and the item stays.
        ResourceContainer offer = new ResourceContainer(1), full = new ResourceContainer(1);
        offer.Add(item, 1, 1);
        full.Add(post.tradeableItems.First(t => t.key != item).key, 1, 1);
        cc.OpenCaravanExchange(offer, full, Vector3.zero, Vector3.zero, "purchase_order", post, null);
        TestWorld.Panel(offer).GetSlot(0).onClick.Invoke();
        Assert.Equal((1, 0), (offer.CountAmount(item), full.CountAmount(item)));
        cc.CloseCaravanExchange();

        // The parked caravan becomes the selected caravan, and its route menu opens.
        map.StartUnusedCaravan();
        EngineLoop.Run(2);
        Assert.Same(caravan, map.selectedCaravan);
        Assert.True(map.caravanMenu.gameObject.activeSelf);
        AddStop(map, buyAt, "action_buy");
        AddStop(map, sellIsland.islandId, "action_sell");
        Assert.Equal(2, caravan.activeCaravanRoute.routePoints.Count);
        // Four more stops bring the route to six. A seventh is refused with the max-actions toast,
        // and the count stays at 6.
        for (int i = 0; i < 4; i++)
        {
            AddStop(map, buyAt, "action_buy");
        }
        map.caravanMenu.AddNewActionAtTheEnd();
        Assert.Equal(6, caravan.activeCaravanRoute.routePoints.Count);
        Assert.Equal(TranslationHandler.Translate("max_amount_of_actions_reached"), ToastPanel.activeToastPanel.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
        // The route is trimmed back to its buy and sell stops before the menu is closed.
        caravan.activeCaravanRoute.routePoints.RemoveRange(2, 4);
        ClickCaravanLine(map, TranslationHandler.Translate("button_close"));
        map.UpdateCaravanInfo(true);
        // With its route set, the caravan no longer counts as idle.
        Assert.Equal(0, map.CountUnusedCaravans());

        int gold = Gold();
        int stock = post.tileItems.CountAmount(item);
        // A short advance lets the caravan buy at home: it has cargo, gold dropped and the post's
        // stock fell.
        map.AdvanceMoveTime(0.1f);
        Assert.True(caravan.mainShipContainer.CountAmount(item) > 0);
        Assert.True(Gold() < gold);
        Assert.True(post.tileItems.CountAmount(item) < stock);
        int bought = caravan.mainShipContainer.CountAmount(item);
        gold = Gold();
        // Move time advances in half steps, up to 600 times, until the cargo amount changes. That
        // is the sale at the other island, which raises gold and adds to the caravan fuel counter.
        for (int i = 0; i < 600 && caravan.mainShipContainer.CountAmount(item) == bought; i++)
        {
            map.AdvanceMoveTime(0.5f);
        }
        Assert.True(caravan.mainShipContainer.CountAmount(item) < bought);
        Assert.True(Gold() > gold);
        Assert.True(s.caravanFuelConsumed > 0);
    }

    [Fact]
    public void InTheInnsModeACaravanSupplyingTheInnWinsOnceItsTrustIsFull()
    {
        // The caravan is loaded with bread and apple juice, and the inn's island is marked visited
        // before the scene loads.
        GameSession s = TestWorld.NewGame(new SupplyInnsCondition(1, true));
        ShipData caravan = ParkedCaravan(s);
        caravan.mainShipContainer.Add("res_bread", 8, 10);
        caravan.mainShipContainer.Add("res_apple_juice", 4, 10);
        IslandMapStruct innIsland = s.currentMap.getIslandsWithBuilding("ixnenex_inn").First();
        innIsland.visited = true;
        InnTileStruct inn = innIsland.GetFirstTileWithType("ixnenex_inn") as InnTileStruct;
        Scenes.Load("NavigationScene");
        EngineLoop.Run(2);
        MapWindow map = NavigationSceneControls.instance.mapWindow;

        map.StartUnusedCaravan();
        map.caravanMenu.AddNewActionAtTheEnd();
        map.OnIslandClick(innIsland.islandId);
        // The inn-supply action becomes the route's only point, of the bread-and-juice unloading
        // type.
        ClickCaravanLine(map, TranslationHandler.Translate("action_deliver_inn_supplies"));
        Assert.Equal(ShipRoute.PointType.UNLOAD_BREAD_AND_JUICE, caravan.activeCaravanRoute.routePoints.Single().pointType);
        // Move time advances until the bread is gone. The juice is unloaded on the same visit.
        for (int i = 0; i < 600 && caravan.mainShipContainer.CountAmount("res_bread") > 0; i++)
        {
            map.AdvanceMoveTime(0.5f);
        }
        Assert.Equal(0, caravan.mainShipContainer.CountAmount("res_apple_juice"));

        // Days pass one at a time, up to 10, until trust is full. Each day the check runs before
        // the day advances, so the victory must not show while trust is still below the maximum.
        for (int day = 0; day < 10 && inn.trustRating < InnTileStruct.TRUST_RATING_MAX; day++)
        {
            Assert.False(NavigationSceneControls.instance.victoryMenu.gameObject.activeSelf);
            s.timer.AdvanceByDay();
        }
        Assert.Equal(InnTileStruct.TRUST_RATING_MAX, inn.trustRating);
        Assert.True(NavigationSceneControls.instance.victoryMenu.gameObject.activeSelf);
        Assert.True(s.currentMap.gamemodeSettings.wincondition.triggered);
    }

    static Vector2 FindClock()
    {
        // Returns the first week clock's image position, used to compare before and after time
        // passes.
        return UnityEngine.Object.FindObjectsOfType<WeekClockIndicator>()[0].weekClockImage.rectTransform.anchoredPosition;
    }

    [Fact]
    public void ACaravansWaitStopOffersTheWeeksDaysAndKeepsTheChosenOne()
    {
        GameSession s = TestWorld.NewGame(new GatherGoldWincondition(100000, true));
        ShipData caravan = ParkedCaravan(s);
        Scenes.Load("NavigationScene");
        EngineLoop.Run(2);
        MapWindow map = NavigationSceneControls.instance.mapWindow;

        map.StartUnusedCaravan();
        map.caravanMenu.AddNewActionAtTheEnd();
        map.OnIslandClick(s.islandId);
        // Choosing the wait action opens a list of days. Picking day_4 stores 4 as the wait
        // point's day.
        ClickCaravanLine(map, TranslationHandler.Translate("action_wait"));
        ClickCaravanLine(map, TranslationHandler.Translate("day_4"));
        Assert.Equal(4, (caravan.activeCaravanRoute.routePoints.Single() as ShipRoute.WaitPoint).waitDay);
    }
}
