/*
 * Drives each island building through the menu that its icon or tile processor opens. It presses
 * lines by their translated text and checks the results: gold, the ship's hold, the tile's own
 * fields, goals, the tutorial step and the screens that open. Docked starts a fresh game and loads
 * MapScene. Place adds a tile both to the island data and to the rendered island, so its icon and
 * panels exist. Open fills the shared BuildingInteractionMenu from the tile's processor, and Press
 * clicks a line and then steps the engine once. Expected texts come from T, so they follow the
 * translation tables rather than fixed strings.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestWorld;

/// <summary>The island's buildings: each one's menu, as its icon opens it, and what its lines do to the session.</summary>
public class BuildingTests
{
    /// <summary>
    /// Loads MapScene only after the new game exists, so that LocalMapScene.instance and the menus
    /// the tests reach through static fields belong to this session.
    /// </summary>
    static GameSession Docked(Wincondition condition)
    {
        GameSession s = TestWorld.NewGame(condition);
        Scenes.Load("MapScene");
        return s;
    }

    /// <summary>The tile, added to the docked island and its scene, and its icon.</summary>
    static BuildingInteractionIcon Place(GameSession s, IslandTileStruct tile)
    {
        // Both adds are needed: processors and goals read the tile from the island's data, while
        // the icon only exists on the rendered island.
        s.currentMap.islands[s.islandId].AddTile(tile);
        LocalMapScene.instance.islandRenderer.AddTile(tile, false);
        // The icon is taken from the last rendered entry, so this relies on the new tile's object
        // being appended to islandList.
        return LocalMapScene.instance.islandRenderer.islandList.Last().GetComponentInChildren<BuildingInteractionIcon>();
    }

    /// <summary>Chooses the line; a line that closes the menu acts in the next frame.</summary>
    static void Press(string text)
    {
        Line(text).onClick.Invoke();
        EngineLoop.Step();
    }

    /// <summary>
    /// A line's text must equal this formatted translation exactly for Line to find it. For
    /// example, T("feed_fish", 12) puts 12 into the translated text's placeholder.
    /// </summary>
    static string T(string key, params object[] values) => string.Format(TranslationHandler.Translate(key), values);

    [Fact]
    public void IconOpensTheBuildingsMenuOnlyPastTheTutorialGateAndAfterTheWiseMensGreeting()
    {
        GameSession s = Docked(new MultipleConditions(4));
        BuildingInteractionIcon icon = Place(s, new WisemenTileStruct("ixnenex_wisemen", 0, s.islandId, new ResourceContainer(6), 0, Vector2.zero, Vector2.one));
        // At START_SHOW_INTRO the icon is expected to answer with a toast and leave the menu
        // closed.
        s.tutorialStep = GameSession.TUTORIAL_STEP.START_SHOW_INTRO;
        icon.ShowMenu();
        Assert.Equal(T("fuel_the_ship_first"), ToastPanel.activeToastPanel.toastText.text);
        Assert.False(BuildingInteractionMenu.activeMenu.gameObject.activeSelf);

        // With the tutorial over, the first ShowMenu shows the wise men's intro dialog instead of
        // the menu. The menu is still closed after one Confirm, and is expected to be open only
        // after the second Confirm and a few frames, with flag "1" set.
        s.tutorialStep = GameSession.TUTORIAL_STEP.END;
        icon.ShowMenu();
        IntroDialogMenu intro = LocalMapScene.instance.sceneControls.tutorialIntroMenu;
        Assert.Equal(T("wiseman_intro_1"), intro.dialogText.text);
        intro.Confirm();
        Assert.False(BuildingInteractionMenu.activeMenu.gameObject.activeSelf);
        intro.Confirm();
        EngineLoop.Run(5);
        Assert.True(s.hasFlag("1"));
        Assert.Equal(T("ixnenex_wisemen"), BuildingInteractionMenu.activeMenu.title.text);
        Assert.NotNull(Line(T("start_item_purchase")));

        // Covers every tile on the map plus one new tile of each buildable type. Each must give a
        // processor with a titled options list and a descriptor, so any type the factory cannot
        // serve fails here.
        foreach (IslandTileStruct tile in s.currentMap.islands.SelectMany(i => i.tiles).Concat(BuildingRequirements.POSSIBLE_BUILDINGS.Keys.Select(k => BuildingProcessorFactory.CreateTileStruct(k, 0, s.islandId))))
        {
            BuildingProcessor.BuildingInteractor processor = BuildingProcessorFactory.GetTileProcessor(tile);
            Assert.False(string.IsNullOrEmpty(processor.getBuildingOptions().title));
            Assert.NotNull(processor.getDescriptor());
        }
    }

    [Fact]
    public void TradePostMenuTradesWithThatPostAndRefusesADealBeyondTheGold()
    {
        GameSession s = Docked(new GatherGoldWincondition(10000, true));
        TradePostTileStruct post = (TradePostTileStruct)s.currentMap.islands[s.islandId].GetFirstTileWithType("ixnenex_tradepost");
        // The first tradeable item is the one the player will buy and the second is the one the
        // player will sell.
        string bought = post.tradeableItems[0].key, sold = post.tradeableItems[1].key;
        // The post's stock is reduced to just 5 of the bought item, so its first slot holds
        // exactly those 5.
        post.tileItems.Clear();
        post.tileItems.Add(bought, 5, ResourceLoader.GetMaxStackSize(bought));
        post.moneyleft = 100000;
        // Setting tradeMoneySpent to GetMoneyToNextLevel puts the post at its level threshold, so
        // the trade below is expected to raise tradePostLevel to 2.
        post.tradeMoneySpent = post.GetMoneyToNextLevel();
        ResourceContainer hold = s.getPlayerShip().mainShipContainer;
        hold.Clear();
        hold.Add(sold, 20, ResourceLoader.GetMaxStackSize(sold));
        // Subtracting the current gold leaves exactly zero, so buying alone cannot be paid for.
        s.resources.ChangeMoneyBy(-Gold(s));
        int exp = s.captain.captainExp.exp;

        LocalMapScene.instance.islandRenderer.islandList[post.tileId].GetComponentInChildren<BuildingInteractionIcon>().ShowMenu();
        EngineLoop.Run(5);
        Press(T("trade"));
        ContainerControls cc = LocalMapScene.instance.sceneControls.containerControls;
        Assert.Same(post, cc.activeStorage.tile);
        // Puts the post's 5 items into the deal and confirms with nothing offered in return. The
        // purchase exceeds zero gold, so the test expects a toast and no change at all: gold 0, 20
        // sold items in the hold and 0 bought items.
        Panel(post.tileItems).GetSlot(0).onClick.Invoke();
        Panel(hold).confirmButton.onClick.Invoke();
        Assert.Equal(T("cant_afford_to_buy_items"), ToastPanel.activeToastPanel.toastText.text);
        Assert.Equal((0, 20, 0), (Gold(s), hold.CountAmount(sold), hold.CountAmount(bought)));

        // The move button offers the whole hold, so the sale now pays for the purchase within the
        // same deal.
        Panel(hold).moveButton.onClick.Invoke();
        Panel(hold).confirmButton.onClick.Invoke();
        // Only the sale is taxed and rounded. For example, with a sold price of 10, a bought price
        // of 8 and a tax ratio of 0.1: round(20 × 10 × 0.9) = 180, minus 5 × 8 = 40, gives 140.
        int earned = Mathf.RoundToInt(20 * post.getPrice(sold) * (1f - post.getTaxRatio(s))) - 5 * post.getPrice(bought);
        Assert.Equal((earned, 0, 5), (Gold(s), hold.CountAmount(sold), hold.CountAmount(bought)));
        Assert.Equal((20, 0), (post.tileItems.CountAmount(sold), post.tileItems.CountAmount(bought)));
        Assert.Equal(2, post.tradePostLevel);
        Assert.True(s.captain.captainExp.exp > exp);
    }

    [Fact]
    public void BazaarStallSellsToTheDaysVisitorsAtTheChosenPrice()
    {
        GameSession s = Docked(new GatherGoldWincondition(10000, true));
        IslandTileStruct bazaar = BuildingProcessorFactory.CreateTileStruct("ixnenex_market", 0, s.islandId);
        Place(s, bazaar);
        ResourceContainer hold = s.getPlayerShip().mainShipContainer;
        hold.Clear();
        hold.Add("res_wood", 10, ResourceLoader.GetMaxStackSize("res_wood"));
        int gold = Gold(s);
        ContainerControls cc = LocalMapScene.instance.sceneControls.containerControls;

        BuildingInteractionMenu.activeMenu.Init(BuildingProcessorFactory.GetTileProcessor(bazaar).getBuildingOptions());
        Press(T("sell_order"));
        Panel(hold).GetSlot(0).onClick.Invoke();
        PriceSetter setter = cc.priceSetter.GetComponent<PriceSetter>();
        // With the slider at 1, the price is expected to be twice the base price times the demand
        // ratio, rounded. For example, a base of 5 and a ratio of 1.2 give round(5 × 2 × 1.2) =
        // 12.
        setter.priceSlider.value = 1f;
        setter.ValueConfirmed();
        int price = Mathf.RoundToInt(ResourceLoader.activeLoader.resourceDictionary["res_wood"].basePriceBronzeCoins * 2 * s.economy.GetDemandRatio("res_wood"));
        // The stall's panel is told apart from the hold's panel only by its header text.
        ResourceContainerUI stall = Object.FindObjectsOfType<ResourceContainerUI>().Single(p => p.headerText.text == T("items_to_sell"));
        stall.confirmButton.onClick.Invoke();
        int left = hold.CountAmount("res_wood");
        // Only some of the wood has to sell, since the stall sells to the day's visitors. Whatever
        // left the hold must have earned exactly price × count.
        Assert.True(left < 10);
        Assert.Equal(gold + (10 - left) * price, Gold(s));
    }

    [Fact]
    public void StorageMenuMovesGoodsBetweenTheHoldAndTheIslandsStorage()
    {
        GameSession s = Docked(new GatherGoldWincondition(10000, true));
        StorageTileStruct storage = (StorageTileStruct)BuildingProcessorFactory.CreateTileStruct("ixnenex_storage", 0, s.islandId);
        Place(s, storage);
        ResourceContainer hold = s.getPlayerShip().mainShipContainer;
        hold.Clear();
        hold.Add("res_stone", 6, ResourceLoader.GetMaxStackSize("res_stone"));
        storage.inventory.Add("res_wood", 4, ResourceLoader.GetMaxStackSize("res_wood"));

        BuildingInteractionMenu.activeMenu.Init(BuildingProcessorFactory.GetTileProcessor(storage).getBuildingOptions());
        Press(T("storage_tooltip"));
        // Clicking a slot moves its stack to the other side: the hold's stone goes to storage,
        // then the storage's wood goes to the hold.
        Panel(hold).GetSlot(0).onClick.Invoke();
        Panel(storage.inventory).GetSlot(0).onClick.Invoke();
        // Cancel is expected to close the menus without undoing the moves, as the counts and the
        // closed menu show.
        Panel(storage.inventory).cancelButton.onClick.Invoke();
        Assert.Equal((0, 4), (hold.CountAmount("res_stone"), hold.CountAmount("res_wood")));
        Assert.Equal((6, 0), (storage.inventory.CountAmount("res_stone"), storage.inventory.CountAmount("res_wood")));
        Assert.False(MenuManager.currentManager.hasMenuOpen());
    }

    /// <summary>
    /// Fills the menu directly from the processor, bypassing the tutorial gate and the greeting
    /// that ShowMenu goes through.
    /// </summary>
    static void Open(IslandTileStruct tile)
    {
        BuildingInteractionMenu.activeMenu.Init(BuildingProcessorFactory.GetTileProcessor(tile).getBuildingOptions());
    }

    [Fact]
    public void WaterTowerAndWheatFieldWorkWithTheShipsModules()
    {
        GameSession s = Docked(new GatherGoldWincondition(10000, true));
        ShipData ship = s.getPlayerShip();
        // A water barrel module with durability 1 goes in slot 0; the tower's lines are tested
        // with it fitted.
        ship.addonSlots[0] = new ShipData.ShipAddonSlot(ShipData.SHIP_ADDON.WATER_BARREL, 1f);
        WaterTowerTileStruct tower = (WaterTowerTileStruct)BuildingProcessorFactory.CreateTileStruct("ixnenex_watertower", 0, s.islandId);
        Place(s, tower);
        tower.waterLeft = 5;
        ship.waterStored = 0;
        Open(tower);
        Press(T("take_water"));
        // Taking moves all 5 water to the ship. Once the tower is empty the take line must be
        // gone, and storing moves the 5 back.
        Assert.Equal((0, 5), (tower.waterLeft, ship.waterStored));
        Open(tower);
        Assert.Null(Line(T("take_water")));
        Press(T("store_water"));
        Assert.Equal((5, 0), (tower.waterLeft, ship.waterStored));

        IslandTileStruct field = BuildingProcessorFactory.CreateTileStruct("ixnenex_wheat_field", 0, s.islandId);
        Place(s, field);
        // Ownership is set to the player before the field is used, and scythes replace the barrel
        // in slot 0.
        s.currentMap.islands[s.islandId].ownership = IslandMapStruct.Ownership.ByPlayer;
        ResourceContainer hold = ship.mainShipContainer;
        hold.Clear();
        ship.addonSlots[0] = new ShipData.ShipAddonSlot(ShipData.SHIP_ADDON.SCYTHES, 1f);
        Open(field);
        Press(T("start_harvesting"));
        // The harvest may yield 3 or 4 wheat, so only that range is checked, along with the
        // scythes losing some durability.
        Assert.InRange(hold.CountAmount("res_wheat"), 3, 4);
        Assert.True(ship.addonSlots[0].durability < 1f);
        Open(field);
        // After one harvest the day's action is spent: the harvest line gives way to
        // daily_action_taken.
        Assert.Null(Line(T("start_harvesting")));
        Assert.NotNull(Line(T("daily_action_taken")));
    }

    [Fact]
    public void FeedingTheFishAndRestoringTheLighthouseWinTheirGoals()
    {
        GameSession s = Docked(new FeedTheMonsterCondition(10, true));
        // Starts listening before the feeding, so the GAME_VICTORY message is recorded.
        TestWorld.Messages state = TestWorld.Listen("GAME_STATE");
        IslandTileStruct fish = BuildingProcessorFactory.CreateTileStruct("ixnenex_hugefish", 0, s.islandId);
        Place(s, fish);
        ResourceContainer hold = s.getPlayerShip().mainShipContainer;
        hold.Clear();
        hold.Add("res_apple", 12, ResourceLoader.GetMaxStackSize("res_apple"));
        Open(fish);
        Press(T("feed_fish", 12));
        // All 12 apples count, even though the goal is 10, and exactly one victory message is
        // expected.
        Assert.Equal((0, 12), (hold.CountAmount("res_apple"), s.GetMajorGoal(Wincondition.ConditionType.FEED_THE_MONSTER).progress));
        Assert.Single(state.got, m => m.key == "GAME_VICTORY");

        // A second, separate game for the lighthouse goal.
        s = Docked(new BuildLighthouseWincondition(2, true));
        state = TestWorld.Listen("GAME_STATE");
        IslandTileStruct lighthouse = BuildingProcessorFactory.CreateTileStruct("ixnenex_lighthouse", 0, s.islandId);
        Place(s, lighthouse);
        hold = s.getPlayerShip().mainShipContainer;
        hold.Clear();
        foreach (ResourceCostHint.ResourceCostRecord cost in LighthouseProcessor.STEP_COSTS)
        {
            // Loads three times each step's cost, one step more than the goal of 2 needs.
            hold.Add(cost.id, cost.amount * 3, ResourceLoader.GetMaxStackSize(cost.id));
        }
        Open(lighthouse);
        Press(T("donate_goods"));
        ResourceContainerUI donation = Object.FindObjectsOfType<ResourceContainerUI>().Single(p => p.headerText.text == T("donate_goods"));
        // Clicks the first non-empty hold slot until the hold is empty, at most 6 times, moving
        // every stack into the donation panel.
        for (int i = 0; i < 6 && !hold.IsEmpty(); i++)
        {
            Panel(hold).GetSlot(hold.currentItems.FindIndex(item => item != null)).onClick.Invoke();
        }
        Assert.True(hold.IsEmpty());
        donation.confirmButton.onClick.Invoke();
        Assert.Equal(2, s.GetMajorGoal(Wincondition.ConditionType.BUILD_A_LIGHTHOUSE).progress);
        Assert.Single(state.got, m => m.key == "GAME_VICTORY");
        // Only two steps are used: with cost amount a, 3a was donated and a is expected back in
        // the hold. For example, 30 wood donated means 10 returned.
        Assert.All(LighthouseProcessor.STEP_COSTS, cost => Assert.Equal(cost.amount, hold.CountAmount(cost.id)));
    }

    [Fact]
    public void WiseMenTradeAndTellTheirTalesAndAnAbandonedPostHasNoTrade()
    {
        GameSession s = Docked(new MultipleConditions(4));
        // Flag "1" is already set, so the wise men skip their greeting and the menu opens at once.
        s.flagList.Add("1");
        WisemenTileStruct wise = new WisemenTileStruct("ixnenex_wisemen", 0, s.islandId, new ResourceContainer(6), 0, Vector2.zero, Vector2.one);
        Place(s, wise);
        Assert.Equal(5, wise.ownedItems.CountAmount("res_gem"));
        Open(wise);
        Press(T("ask_about_duduk"));
        IntroDialogMenu intro = LocalMapScene.instance.sceneControls.tutorialIntroMenu;
        Assert.Equal(T("wisemen_duduk_1"), intro.dialogText.text);
        intro.Confirm();
        // The tale takes two confirms. It sets flag "3", after which the tale's line is gone.
        intro.Confirm();
        Assert.True(s.hasFlag("3"));
        Open(wise);
        Assert.Null(Line(T("ask_about_duduk")));
        Press(T("start_item_purchase"));
        Assert.Same(WisemenTileStruct.COSTS, LocalMapScene.instance.sceneControls.containerControls.activePriceLookup);
        Assert.True(Panel(wise.ownedItems).gameObject.activeInHierarchy);
        // Closes the purchase panel before the trade post part of the test begins.
        LocalMapScene.instance.sceneControls.containerControls.CancelBuy();

        // Needs some abandoned trade post on the map; First throws if there is none.
        TradePostTileStruct post = (TradePostTileStruct)s.currentMap.islands.Select(i => i.GetFirstTileWithType("ixnenex_tradepost", true)).First(t => t != null && (t as TradePostTileStruct).abandoned);
        Open(post);
        Assert.Equal(T("abandoned_tradepost"), BuildingInteractionMenu.activeMenu.title.text);
        Assert.Null(Line(T("trade")));
    }

    [Fact]
    public void HouseHiresItsPeopleForTheUnstaffedBuildingsWhileTheGoldLasts()
    {
        GameSession s = Docked(new GatherGoldWincondition(10000, true));
        s.currentMap.islands[s.islandId].ownership = IslandMapStruct.Ownership.ByPlayer;
        // Fully staffs every existing tile, so the new farm is the only building the house can
        // hire for.
        foreach (IslandTileStruct t in s.currentMap.islands[s.islandId].tiles)
        {
            t.peopleAssigned = t.peopleToOperate;
        }
        IslandTileStruct farm = BuildingProcessorFactory.CreateTileStruct("ixnenex_wheat_farm", 0, s.islandId);
        Place(s, farm);
        HouseTileStruct house = new HouseTileStruct("ixnenex_house", 0, s.islandId, 10, 0, false) { peoplePresent = 8 };
        Place(s, house);
        s.resources.ChangeMoneyBy(30 - Gold(s));

        Open(house);
        Press(T("hire_workers", 8, 10));
        // Hiring costs 10 gold a head here. 30 gold buys 3 of the farm's places, leaving 5 people
        // and 0 gold, and the farm still cannot operate.
        Assert.Equal((3, 5, 0), (farm.peopleAssigned, house.peoplePresent, Gold(s)));
        Assert.False(farm.canOperate());
        s.resources.ChangeMoneyBy(100);
        Press(T("hire_workers", 5, 10));
        // Another 100 gold buys the last 2 places, leaving 80 gold and 3 people. With nothing left
        // unstaffed, the hire line disappears.
        Assert.Equal((5, 3, 80), (farm.peopleAssigned, house.peoplePresent, Gold(s)));
        Assert.True(farm.canOperate());
        Assert.Null(Line(T("hire_workers", 3, 10)));

        // An abandoned house offers no hiring, even though the farm is unstaffed again.
        house.abandoned = true;
        farm.peopleAssigned = 0;
        Open(house);
        Assert.Null(Line(T("hire_workers", 3, 10)));
    }

    [Fact]
    public void FuelDepotFillsTheTankAsFarAsTheGoldGoesAndTheTutorialMovesOnToThePostOfficesTask()
    {
        GameSession s = Docked(new GatherGoldWincondition(10000, true));
        FuelDepotTileStruct depot = new FuelDepotTileStruct("ixnenex_fueldepot", 0, s.islandId, 4);
        Place(s, depot);
        ShipData ship = s.getPlayerShip();
        ship.currentFuel = ship.maxFuel - 10;
        // With zero gold, refuelling must show the toast and leave the tank unchanged.
        s.resources.ChangeMoneyBy(-Gold(s));
        Open(depot);
        Press(T("refuel_ship", 4));
        Assert.Equal(T("cant_afford_to_buy_items"), ToastPanel.activeToastPanel.toastText.text);
        Assert.Equal(ship.maxFuel - 10, ship.currentFuel);

        s.resources.ChangeMoneyBy(22);
        s.tutorialStep = GameSession.TUTORIAL_STEP.FUEL_THE_SHIP_WAIT;
        Open(depot);
        Press(T("refuel_ship", 4));
        // Fuel costs 4 gold a unit, so 22 gold buys 5 of the 10 missing units for 20 gold and
        // leaves 2.
        Assert.Equal((ship.maxFuel - 5, 2), (ship.currentFuel, Gold(s)));
        // Refuelling during FUEL_THE_SHIP_WAIT moves the tutorial on to GET_GUILD_TASK.
        Assert.Equal(GameSession.TUTORIAL_STEP.GET_GUILD_TASK, s.tutorialStep);

        s.tutorialStep = GameSession.TUTORIAL_STEP.GET_GUILD_TASK_WAIT;
        IslandTileStruct office = BuildingProcessorFactory.CreateTileStruct("ixnenex_postoffice", 0, s.islandId);
        Place(s, office);
        Open(office);
        // The tutorial's task is offered on the post office's first line, which is clicked by
        // position, not by text.
        BuildingInteractionMenu.activeMenu.optionHolder.GetChild(0).GetComponent<Button>().onClick.Invoke();
        LocalMapScene.instance.questOfferWindow.TakeQuest();
        EngineLoop.Run(30);
        QuestGenerator.Quest task = s.questList.Single();
        // The only quest must target a trade post, and taking it moves the tutorial to
        // GOT_GUILD_TASK.
        Assert.Equal("ixnenex_tradepost", s.currentMap.islands[task.targetIslandId].tiles[task.targetTileId].buildingType);
        Assert.Equal(GameSession.TUTORIAL_STEP.GOT_GUILD_TASK, s.tutorialStep);
    }

    [Fact]
    public void TheTutorialsTaskGoesToTheNearestPostAFullTankReachesOneTradingWoodFirst()
    {
        GameSession s = Docked(new GatherGoldWincondition(10000, true));
        s.tutorialStep = GameSession.TUTORIAL_STEP.GET_GUILD_TASK_WAIT;
        IslandTileStruct office = BuildingProcessorFactory.CreateTileStruct("ixnenex_postoffice", 0, s.islandId);
        Place(s, office);
        ShipData ship = s.getPlayerShip();
        // How far a full tank carries the ship: seconds of fuel times speed times performance. For
        // example, 100 fuel at 2 a second gives 50 s, times speed 3 and ratio 1, which is 150.
        float reach = ship.maxFuel / ship.getFuelConsumptionPerSecond(Profile.getInstance()) * ship.shipSpeed * ship.getPerformanceRatio();
        Vector2 here = s.currentMap.islands[s.islandId].mapPos;
        // Other islands, nearest first; OfType drops those without a trade post.
        TradePostTileStruct[] posts = s.currentMap.islands.Where(i => i.islandId != s.islandId).OrderBy(i => Vector2.Distance(here, i.mapPos))
            .Select(i => i.GetFirstTileWithType("ixnenex_tradepost")).OfType<TradePostTileStruct>().ToArray();
        // Opens the office, presses its first line, steps once, and returns the island that the
        // offered task targets.
        int Target()
        {
            Open(office);
            BuildingInteractionMenu.activeMenu.optionHolder.GetChild(0).GetComponent<Button>().onClick.Invoke();
            EngineLoop.Step();
            return LocalMapScene.instance.questOfferWindow.proposedQuest.targetIslandId;
        }

        // No post in reach trades wood: the nearest in reach, not a farther one that does.
        foreach (TradePostTileStruct post in posts.Where(p => Vector2.Distance(here, s.currentMap.islands[p.islandId].mapPos) <= reach))
        {
            for (int i = 0; i < post.tradeableItems.Length; i++)
            {
                post.tradeableItems[i].key = post.tradeableItems[i].key == "res_wood" ? "res_stone" : post.tradeableItems[i].key;
            }
        }
        Assert.Equal(posts[0].islandId, Target());

        // A farther post in reach that trades wood comes first.
        IslandMapStruct farther = s.currentMap.islands[posts.Last().islandId];
        // Moves the farthest post's island just beyond the nearest post, at 1.1 times its offset
        // on the same bearing, which the test takes to be still within reach.
        farther.mapPos = here + (s.currentMap.islands[posts[0].islandId].mapPos - here) * 1.1f;
        posts.Last().tradeableItems[0].key = "res_wood";
        Assert.Equal(farther.islandId, Target());
    }

    [Fact]
    public void StoryBuildingsOfferTheirQuestsUntilTakenAndTheGuildPutsUpAMailbox()
    {
        GameSession s = Docked(new MultipleConditions(4));
        IslandTileStruct office = BuildingProcessorFactory.CreateTileStruct("ixnenex_postoffice", 0, s.islandId);
        Place(s, office);
        Open(office);
        // The story quest's line, which must disappear once its quest has been taken.
        string name = T("quest_13_name_menu");
        Press(name);
        QuestOfferWindow offer = LocalMapScene.instance.questOfferWindow;
        Assert.Equal("mbx", (offer.proposedQuest as QuestGenerator.MultiLayerQuest).specialIndex);
        offer.TakeQuest();
        EngineLoop.Run(30);
        QuestGenerator.MultiLayerQuest mbx = s.GetQuest("mbx");
        Assert.NotNull(mbx);
        Open(office);
        Assert.Null(Line(name));

        // The guild is built in the step's target biome, and the island's tile 0 is set to that
        // biome as well.
        var step = (QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP_MAILXBOX_BUILDING)mbx.GetCurrentStep();
        TradeGuildTileStruct guild = new TradeGuildTileStruct("ixnenex_tradeguild", 0, s.islandId, step.targetBiome);
        guild.hasMailbox = false;
        Place(s, guild);
        s.currentMap.islands[s.islandId].tiles[0].biome = step.targetBiome;
        Open(guild);
        Press(T("install_mailbox"));
        Assert.True(guild.hasMailbox);
        // Installing the mailbox is expected to count once towards the step.
        Assert.Equal(1, step.mailboxesBuilt);

        ShipWreckChickenTileStruct wreck = new ShipWreckChickenTileStruct("ixnenex_shipwreck", 0, s.islandId);
        // A new wreck offers its quest, but one whose status is WAITING_FOR_CHICKEN does not.
        Assert.True(ShipWreckProcessor.isShipwreckQuestAvailable(s, wreck));
        wreck.status = ShipWreckChickenTileStruct.ISLAND_STATUS.WAITING_FOR_CHICKEN;
        Assert.False(ShipWreckProcessor.isShipwreckQuestAvailable(s, wreck));
    }

    [Fact]
    public void InnAndChickenTakeDeliveriesFromTheHoldUpToWhatTheyStore()
    {
        GameSession s = Docked(new GatherGoldWincondition(10000, true));
        ResourceContainer hold = s.getPlayerShip().mainShipContainer;
        hold.Clear();
        hold.Add("res_bread", 25, ResourceLoader.GetMaxStackSize("res_bread"));
        hold.Add("res_wheat", 20, ResourceLoader.GetMaxStackSize("res_wheat"));
        InnTileStruct inn = (InnTileStruct)BuildingProcessorFactory.CreateTileStruct("ixnenex_inn", 0, s.islandId);
        Place(s, inn);
        Open(inn);
        // The hold has no juice, so no juice delivery is offered.
        Assert.Null(Line(T("deliver_juice")));
        Press(T("deliver_bread"));
        // The inn takes at most MAX_BREAD. For example, with a MAX_BREAD of 20 the inn holds 20
        // and the hold keeps 5.
        Assert.Equal((InnTileStruct.MAX_BREAD, 25 - InnTileStruct.MAX_BREAD), (inn.breadStored, hold.CountAmount("res_bread")));
        Assert.Null(Line(T("deliver_bread")));
        Assert.NotNull(Line(T("inn_bread_left", InnTileStruct.MAX_BREAD, InnTileStruct.MAX_BREAD, InnTileStruct.BREAD_CONSUMPTION)));

        ShipWreckChickenTileStruct wreck = new ShipWreckChickenTileStruct("ixnenex_shipwreck", 0, s.islandId) { status = ShipWreckChickenTileStruct.ISLAND_STATUS.WAITING_FOR_CHICKEN };
        Place(s, wreck);
        Open(wreck);
        // While the wreck waits for its chicken there is no unload line.
        Assert.Null(Line(T("unload_wheat")));
        wreck.status = ShipWreckChickenTileStruct.ISLAND_STATUS.CHICKEN;
        wreck.wheatStored = 10;
        Open(wreck);
        Press(T("unload_wheat"));
        // The hold drops from 20 to 15 wheat, so this holds only when MAX_WHEAT is 10 + 5 = 15.
        Assert.Equal((ShipWreckChickenTileStruct.MAX_WHEAT, 15), (wreck.wheatStored, hold.CountAmount("res_wheat")));
    }

    [Fact]
    public void BankKeepsTheDepositedGoldWithItsInterestUntilWithdrawn()
    {
        GameSession s = Docked(new GatherGoldWincondition(10000, true));
        BankTileStruct bank = (BankTileStruct)BuildingProcessorFactory.CreateTileStruct("ixnenex_bank", 0, s.islandId);
        Place(s, bank);
        s.resources.ChangeMoneyBy(1000 - Gold(s));
        Open(bank);
        Press(T("bank_deposit", 1000));
        // The whole 1000 is deposited, and the deposit line for 0 gold must then be gone.
        Assert.Equal((0, 1000.0), (Gold(s), bank.investment));
        Assert.Null(Line(T("bank_deposit", 0)));
        bank.NewDay(3);
        // Three days of interest raise the investment above 1000, and only the whole gold can be
        // withdrawn. For example, 1012.7 gives 1012 and leaves 0.7.
        int saved = (int)System.Math.Floor(bank.investment);
        Assert.True(saved > 1000);
        Open(bank);
        Press(T("bank_withdraw", saved));
        Assert.Equal(saved, Gold(s));
        Assert.True(bank.investment < 1);

        // The world map's card of a bank in debt shows the debt in red; the same pooled card then shows a balance in white.
        bank.investment = -250;
        // A debt of -250 is shown as "250" in red.
        GameObject card = BuildingProcessorFactory.GetTileProcessor(bank).getDescriptor();
        TMPro.TextMeshProUGUI value = card.GetComponentInChildren<BankInfoDisplay>().goldValue;
        Assert.Equal(("250", (Color)new Color32(192, 0, 0, 255)), (value.text, value.color));
        // The card goes back to the pool; the next request must reuse the same object and repaint
        // it white for a positive balance.
        IxnenexPoolManager.Return(card);
        bank.investment = 250;
        Assert.Same(card, BuildingProcessorFactory.GetTileProcessor(bank).getDescriptor());
        Assert.Equal(("250", Color.white), (value.text, value.color));
    }

    [Fact]
    public void BuildingsOpenTheirScreensAndLetters()
    {
        GameSession s = Docked(new GatherGoldWincondition(10000, true));
        ResourceGatheringSceneControls rc = LocalMapScene.instance.sceneControls;
        // The workshop is constructed directly, while the ship shop already stands on the island.
        IslandTileStruct workshop = new IslandTileStruct("ixnenex_ship_workshop", 0, s.islandId);
        IslandTileStruct office = BuildingProcessorFactory.CreateTileStruct("ixnenex_caravan_office", 0, s.islandId);
        IslandTileStruct mansion = BuildingProcessorFactory.CreateTileStruct("ixnenex_mansion", 0, s.islandId);
        IslandTileStruct carrot = BuildingProcessorFactory.CreateTileStruct("ixnenex_carrot", 0, s.islandId);
        IslandTileStruct shop = s.currentMap.islands[s.islandId].GetFirstTileWithType("ixnenex_shipshop");
        foreach (IslandTileStruct tile in new[] { workshop, office, mansion, carrot })
        {
            Place(s, tile);
        }
        (string line, IslandTileStruct tile, MonoBehaviour screen)[] screens = {
            ("install_modules", workshop, rc.shipUpgradeMenu), ("buy_ship", shop, rc.shipPurchaseMenu), ("manage_caravans", office, rc.shipFleetMenu),
            ("redesign_mansion", mansion, rc.mansionTileSelector), ("play_for_carrots", carrot, CarrotMinigameMenu.carrotMenu) };
        // Each screen must be closed before its line is pressed and open 3 frames after; the line
        // key labels any failure.
        foreach (var (line, tile, screen) in screens)
        {
            Assert.False(screen.gameObject.activeInHierarchy, line);
            Open(tile);
            Press(T(line));
            EngineLoop.Run(3);
            Assert.True(screen.gameObject.activeInHierarchy, line);
        }
        // Playing for carrots resets the tile's daysLeft to RELOAD_TIME.
        Assert.Equal(CarrotTileStruct.RELOAD_TIME, ((CarrotTileStruct)carrot).daysLeft);

        // Registers a letter variant whose first key is expected to become the letter's text.
        Mail.LETTER_VARIANTS["test_letter"] = new Mail.LetterVariant("ixnenex_bank", "sam_name");
        s.playerMail.Add(new Mail("test_letter"));
        Open(s.currentMap.islands[s.islandId].GetFirstTileWithType("ixnenex_postoffice"));
        Press(T("read_new_letter"));
        Assert.Equal(T("ixnenex_bank"), LocalMapScene.instance.letterDisplay.letterText.text);
        LocalMapScene.instance.letterDisplay.Hide();
        // After the letter is read and hidden, no new mail remains.
        Assert.Null(s.getNewMail());
    }

    [Fact]
    public void CraftingBuildingSwitchesItsGoodsAndMakesOnlyThoseSwitchedOn()
    {
        GameSession s = Docked(new GatherGoldWincondition(10000, true));
        StorageTileStruct storage = (StorageTileStruct)BuildingProcessorFactory.CreateTileStruct("ixnenex_storage", 0, s.islandId);
        OvenTileStruct oven = (OvenTileStruct)BuildingProcessorFactory.CreateTileStruct("ixnenex_oven", 0, s.islandId);
        Place(s, storage);
        Place(s, oven);
        // The oven is fully staffed, and the storage holds flour, stone and sand for the day
        // below.
        oven.peopleAssigned = oven.peopleToOperate;
        storage.inventory.Add("res_flour", 2, ResourceLoader.GetMaxStackSize("res_flour"));
        storage.inventory.Add("res_stone", 1, ResourceLoader.GetMaxStackSize("res_stone"));
        storage.inventory.Add("res_sand", 1, ResourceLoader.GetMaxStackSize("res_sand"));
        Open(oven);
        // Pressing the bread line turns bread off, and the line then reads off.
        Press(T("production_status", T("res_bread"), T("on")));
        Assert.False(oven.breadProductionOn);
        Assert.NotNull(Line(T("production_status", T("res_bread"), T("off"))));
        oven.NewDay(1);
        // One day is expected to make one brick and no bread, leaving both flour untouched.
        Assert.Equal((1, 0, 2), (storage.inventory.CountAmount("res_brick"), storage.inventory.CountAmount("res_bread"), storage.inventory.CountAmount("res_flour")));
    }

    [Fact]
    public void AnIslandTheMapOffersForSaleShowsTheBuyButtonOnTheBottomBar()
    {
        GameSession s = TestWorld.NewGame(new GatherGoldWincondition(10000, true));
        // The session is docked at an island that is for sale before the scene loads, and 100
        // frames let the bottom bar settle.
        s.islandId = s.currentMap.islands.First(i => i.ownership == IslandMapStruct.Ownership.ByAiPurchasable).islandId;
        Scenes.Load("MapScene");
        EngineLoop.Run(100);
        Assert.True(ResourceGatheringSceneControls.instance.bottomActionMenu.manageIslandButton.gameObject.activeSelf);
    }

    [Fact]
    public void WindmillLinesKeepTheirOrderAfterAToggleAndTheTowersWaterUseIsOnALineOfItsOwn()
    {
        GameSession s = Docked(new GatherGoldWincondition(10000, true));
        WindmillTileStruct mill = (WindmillTileStruct)BuildingProcessorFactory.CreateTileStruct("ixnenex_windmill", 0, s.islandId);
        Place(s, mill);
        Open(mill);
        Press(T("flour_production_status", T("on")));
        Transform holder = BuildingInteractionMenu.activeMenu.optionHolder;
        Assert.False(mill.flourProductionTurnedOn);
        // Only active lines are read, and they must keep the order flour then dye after the flour
        // line is toggled.
        Assert.Equal(new[] { T("flour_production_status", T("off")), T("dye_production_status", T("on")) },
            Enumerable.Range(0, holder.childCount).Select(i => holder.GetChild(i)).Where(t => t.gameObject.activeSelf).Select(t => t.GetComponentInChildren<TMPro.TextMeshProUGUI>().text));
        // The water-per-day text starts with a newline, which puts it on a line of its own.
        Assert.StartsWith("\n", T("water_per_day", 1));
    }

    [Fact]
    public void TheSaveSlotsDescribeAFishGameBeforeAnyGameIsActive()
    {
        GameSession s = TestWorld.NewGame(new FeedTheMonsterCondition(400, true));
        Wincondition goal = s.GetMajorGoal(Wincondition.ConditionType.FEED_THE_MONSTER);
        s.currentMap.getIslandsWithBuilding("ixnenex_hugefish")[0].visited = true;
        goal.progress = 10;
        // With no active session, the description is built from the session passed in.
        Profile.getInstance().activeSession = null;
        Assert.Equal(T("fish_goal_progress", 10, 400), goal.getModeDescription(s));
    }

    [Fact]
    public void AStaffedFarmsDayShowsInTheStorageOnTheWorldMapsCardOfItsIsland()
    {
        GameSession s = TestWorld.NewGame(new GatherGoldWincondition(10000, true));
        // Makes an island that was for sale the player's own and visited, and adds a storage and a
        // fully staffed farm to it.
        IslandMapStruct own = s.currentMap.islands.First(i => i.ownership == IslandMapStruct.Ownership.ByAiPurchasable);
        own.ownership = IslandMapStruct.Ownership.ByPlayer;
        own.visited = true;
        StorageTileStruct storage = (StorageTileStruct)BuildingProcessorFactory.CreateTileStruct("ixnenex_storage", 0, own.islandId);
        own.AddTile(storage);
        IslandTileStruct farm = BuildingProcessorFactory.CreateTileStruct("ixnenex_wheat_farm", 0, own.islandId);
        farm.peopleAssigned = farm.peopleToOperate;
        own.AddTile(farm);
        // The ship sits at that island while the navigation scene loads.
        s.getPlayerShip().mapPosition = own.mapPos;
        Scenes.Load("NavigationScene");
        EngineLoop.Run(30);

        s.timer.AdvanceByDay();
        // One day of the farm puts 4 wheat into the island's storage, and the world map's storage
        // card must show that 4.
        Assert.Equal(4, storage.inventory.CountAmount("res_wheat"));
        StorageInfoDisplay card = NavigationSceneControls.instance.mapWindow.islandInfoDisplay.GetComponentsInChildren<StorageInfoDisplay>().Single();
        Assert.Contains("4", card.GetComponentsInChildren<TMPro.TextMeshProUGUI>().Select(t => t.text));
    }
}
