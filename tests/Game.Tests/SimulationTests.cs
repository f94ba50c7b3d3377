/*
 * Builds a new game with no win condition, hooks its map to the timer, and adds player islands
 * whose buildings are made by BuildingProcessorFactory. Each test then advances the session timer
 * day by day and reads tile fields, storage counts and the session's gold. Time reaches a tile
 * only through the timer and the map, so the map is connected in the constructor before any test
 * advances it. xUnit builds a new instance for every test, so each test runs on its own fresh
 * profile and game.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Days and months pass through the timer and GameMap.Receive to every building, which
/// produces, crafts, grows, pays or consumes as its file says.
/// </summary>
public class SimulationTests
{
    /// <summary>
    /// Set once per test instance; every helper below works on this session and its current map.
    /// </summary>
    private readonly GameSession session;
    private readonly GameMap map;

    public SimulationTests()
    {
        // A null win condition is passed straight to the map settings; these tests never end the
        // game.
        session = TestWorld.NewGame(null);
        map = session.currentMap;
        // Must run before any Advance or AdvanceByDay call, or the days below would be expected to
        // reach the map's tiles without it having been connected to the timer.
        map.ConnectToTimeEvents();
    }

    /// <summary>
    /// Records the weekdays and months the map hands to its tiles.
    /// </summary>
    private class CalendarTile : IslandTileStruct
    {
        /// <summary>
        /// Every call is appended in arrival order, so a repeated weekday shows up again rather
        /// than being merged.
        /// </summary>
        public List<int> days = new List<int>();
        public List<int> months = new List<int>();

        public override void NewDay(int dayNum) => days.Add(dayNum);

        public override void NewMonth(int monthNum) => months.Add(monthNum);
    }

    /// <summary>
    /// A new player island with these buildings at the level, staffed as hiring leaves them; its
    /// storage is upgraded to 12 slots.
    /// </summary>
    private IslandMapStruct PlayerIsland(int level, params string[] buildings)
    {
        // The new island's id is the island count before it is added, so it matches the index it
        // gets in map.islands.
        IslandMapStruct island = new IslandMapStruct(Vector2.zero, map.islands.Count, IslandMapStruct.IslandType.None, IslandMapStruct.Ownership.ByPlayer);
        map.AddIsland(island);
        foreach (string type in buildings)
        {
            // Storage is always built at level 0 and levelled by the loop below; the level
            // argument only applies to the other buildings.
            IslandTileStruct tile = BuildingProcessorFactory.CreateTileStruct(type, type == "ixnenex_storage" ? 0 : level, island.islandId);
            // Full staffing; tests that want a short crew lower peopleAssigned afterwards.
            tile.peopleAssigned = tile.peopleToOperate;
            // The type check is part of the loop condition, so non-storage tiles skip it; a
            // storage tile gets four upgrades, giving the 12 slots named above.
            for (int i = 0; i < 4 && tile is StorageTileStruct; i++)
            {
                tile.Upgrade();
            }
            // Tiles are appended in argument order, so tiles[i] is the i-th name given, which the
            // tests rely on with tiles[1] and tiles[10].
            island.AddTile(tile);
        }
        return island;
    }

    /// <summary>
    /// Reads the first storage tile of that type, so a second storage on the island is never
    /// returned here.
    /// </summary>
    private static ResourceContainer Storage(IslandMapStruct island) => ((StorageTileStruct)island.GetFirstTileWithType("ixnenex_storage")).inventory;

    /// <summary>
    /// The first tile of type T; List.Find yields null when there is none.
    /// </summary>
    private static T Tile<T>(IslandMapStruct island) where T : IslandTileStruct => (T)island.tiles.Find(t => t is T);

    /// <summary>
    /// Read fresh on every access, so a value saved earlier can be compared with the current one.
    /// </summary>
    private int Gold => session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD);

    private void Days(int n)
    {
        for (int i = 0; i < n; i++)
        {
            // Each call passes exactly one in-game day, firing that day's events once.
            session.timer.AdvanceByDay();
        }
    }

    [Fact]
    public void SailingTimeRunsDaysAndMonthsIntoStorageAndGold()
    {
        IslandMapStruct island = PlayerIsland(0, "ixnenex_storage", "ixnenex_lumberjack", "ixnenex_inn");
        CalendarTile calendar = new CalendarTile();
        island.AddTile(calendar);
        InnTileStruct inn = Tile<InnTileStruct>(island);
        inn.breadStored = 20;
        inn.juiceStored = 20;
        int gold = Gold;

        // Half a day fires nothing; the second half completes the day and delivers weekday 1.
        session.timer.Advance(InGameTimer.DAY_LENGTH * 0.5f);
        Assert.Empty(calendar.days);
        session.timer.Advance(InGameTimer.DAY_LENGTH * 0.5f);
        Assert.Equal(new[] { 1 }, calendar.days);
        Assert.Equal(1, Storage(island).CountAmount("res_wood"));
        Assert.Equal(gold + 75, Gold);

        session.timer.Advance(InGameTimer.DAY_LENGTH * 19);

        // Weekdays run 1 to 4 and then 0, so the week has five days; twenty days bring exactly one
        // month, numbered 1.
        Assert.Equal(new[] { 1, 2, 3, 4, 0, 1, 2, 3, 4, 0, 1, 2, 3, 4, 0, 1, 2, 3, 4, 0 }, calendar.days);
        Assert.Equal(new[] { 1 }, calendar.months);
        Assert.Equal(20, Storage(island).CountAmount("res_wood"));
        // Bread lasts 10 days (trust 1..4 pays 75, 125, 175, then 225), then trust falls back to 0.
        Assert.Equal(gold + 75 + 125 + 175 + 7 * 225, Gold);
        Assert.Equal(0, inn.trustRating);
        // Juice falls by 10 over the ten paid days, one a day, leaving 10 of the 20.
        Assert.Equal(10, inn.juiceStored);
    }

    [Fact]
    public void ProducersFillTheFirstStorageOnlyWhenStaffed()
    {
        IslandMapStruct island = PlayerIsland(1, "ixnenex_storage", "ixnenex_lumberjack", "ixnenex_apple_garden", "ixnenex_spice_gatherer",
            "ixnenex_tea_gatherer", "ixnenex_wheat_farm", "ixnenex_iron_quarry", "ixnenex_stone_quarry", "ixnenex_sand_digging", "ixnenex_gem_quarry", "ixnenex_storage");
        IslandMapStruct understaffed = PlayerIsland(0, "ixnenex_storage", "ixnenex_lumberjack");
        // One worker is too few for this lumberjack, so the storage checked below stays empty.
        understaffed.tiles[1].peopleAssigned = 1;
        // A lumberjack with no storage on its island; the day only has to pass with it present.
        PlayerIsland(0, "ixnenex_lumberjack");
        // Tea and wheat at level 1 make 6 and 8 alone, so the 12 and 16 expected here show the
        // tower's bonus of 2.
        IslandMapStruct watered = PlayerIsland(1, "ixnenex_storage", "ixnenex_watertower", "ixnenex_tea_gatherer", "ixnenex_wheat_farm");
        Tile<WaterTowerTileStruct>(watered).waterLeft = 10;
        // This tower has no gatherer or wheat farm to water, so its 10 water stays untouched.
        IslandMapStruct dry = PlayerIsland(0, "ixnenex_watertower", "ixnenex_lumberjack");
        Tile<WaterTowerTileStruct>(dry).waterLeft = 10;
        // Wheat alone still draws the full 4 water, from 10 down to 6.
        IslandMapStruct wheat = PlayerIsland(1, "ixnenex_storage", "ixnenex_watertower", "ixnenex_wheat_farm");
        Tile<WaterTowerTileStruct>(wheat).waterLeft = 10;

        Days(1);

        var expected = new Dictionary<string, int>
        {
            { "res_wood", 2 }, { "res_apple", 4 }, { "res_spices", 4 }, { "res_tea", 6 }, { "res_wheat", 8 },
            { "res_iron", 2 }, { "res_stone", 2 }, { "res_sand", 6 }, { "res_gem", 2 },
        };
        foreach (var good in expected)
        {
            Assert.True(good.Value == Storage(island).CountAmount(good.Key), good.Key);
        }
        // The second storage, the last argument, gets nothing while the first has room.
        Assert.True(((StorageTileStruct)island.tiles[10]).inventory.IsEmpty());
        Assert.True(Storage(understaffed).IsEmpty());
        // Level 1 tower: bonus 2 for gatherers and wheat, 4 water a day, also for wheat alone; none used without either.
        Assert.Equal(12, Storage(watered).CountAmount("res_tea"));
        Assert.Equal(16, Storage(watered).CountAmount("res_wheat"));
        Assert.Equal(6, Tile<WaterTowerTileStruct>(watered).waterLeft);
        Assert.Equal(10, Tile<WaterTowerTileStruct>(dry).waterLeft);
        Assert.Equal(6, Tile<WaterTowerTileStruct>(wheat).waterLeft);
    }

    [Fact]
    public void FullPlayerStorageWarnsOnTheMap()
    {
        IslandMapStruct island = PlayerIsland(0, "ixnenex_storage");
        ResourceContainer storage = Storage(island);
        // Every slot gets a full stack of 100 stone, leaving no room at all.
        for (int i = 0; i < storage.storageCapacity; i++)
        {
            storage.Add("res_stone", 100, 100);
        }
        // Listening starts after filling, so only messages sent during the day are recorded.
        TestWorld.Messages messages = TestWorld.Listen("ISLAND_DATA");

        Days(1);

        // Index 2 of the message data carries the island id and index 5 the shown text.
        ObserverEngine.ObserverMessage warning = messages.got.Find(m => m.key == "MAP_ISLAND_MESSAGE" && (int)m.data[2] == island.islandId);
        Assert.Equal(TranslationHandler.Translate("storage_full_map_warning"), warning.data[5]);
    }

    [Fact]
    public void CraftersTurnStoredGoodsIntoWhatTheyPreview()
    {
        var inputs = new Dictionary<string, string[]>
        {
            { "ixnenex_lumbermill", new[] { "res_wood" } },
            { "ixnenex_windmill", new[] { "res_wheat", "res_spices" } },
            { "ixnenex_oven", new[] { "res_stone", "res_sand", "res_flour" } },
            { "ixnenex_forge", new[] { "res_iron", "res_sand" } },
            { "ixnenex_tool_workshop", new[] { "res_glass", "res_iron_ingot" } },
            { "ixnenex_alchemist", new[] { "res_tea", "res_spices", "res_apple", "res_bottle" } },
        };
        var crafters = new List<IslandMapStruct>();
        foreach (var crafter in inputs)
        {
            IslandMapStruct island = PlayerIsland(1, "ixnenex_storage", crafter.Key);
            foreach (string input in crafter.Value)
            {
                // Twenty of each input, so any input that was used reads below 20 afterwards.
                Storage(island).Add(input, 20, 100);
            }
            crafters.Add(island);
        }
        IslandMapStruct toggled = PlayerIsland(1, "ixnenex_storage", "ixnenex_forge");
        // With glass switched off the forge uses no sand, as checked below.
        Tile<ForgeTileStruct>(toggled).glassProductionOn = false;
        Storage(toggled).Add("res_sand", 20, 100);
        IslandMapStruct scarce = PlayerIsland(1, "ixnenex_storage", "ixnenex_lumbermill");
        Storage(scarce).Add("res_wood", 3, 100);
        // A crafter with no storage on its island; the day only has to pass with it present.
        PlayerIsland(1, "ixnenex_lumbermill");
        IslandMapStruct full = PlayerIsland(1, "ixnenex_storage", "ixnenex_lumbermill");
        // 1200 wood in stacks of 100 fills all 12 slots.
        Storage(full).Add("res_wood", 1200, 100);

        Days(1);

        foreach (IslandMapStruct island in crafters)
        {
            // Storage started without any output, so the amount in storage must equal exactly what
            // the tile's preview reports.
            foreach (ResourceCostHint.ResourceCostRecord made in island.tiles[1].getGoodsProduced())
            {
                Assert.True(made.amount > 0 && made.amount == Storage(island).CountAmount(made.id), made.id);
            }
            foreach (string input in inputs[island.tiles[1].buildingType])
            {
                Assert.True(Storage(island).CountAmount(input) < 20, input);
            }
        }
        Assert.Equal(0, Storage(toggled).CountAmount("res_glass"));
        Assert.Equal(20, Storage(toggled).CountAmount("res_sand"));
        // Level 1 crafts twice, but 3 wood only makes one lumber (2 wood each).
        Assert.Equal(1, Storage(scarce).CountAmount("res_lumber"));
        Assert.Equal(1, Storage(scarce).CountAmount("res_wood"));
        // No room for the lumber: the wood stays.
        Assert.Equal(1200, Storage(full).CountAmount("res_wood"));
    }

    [Fact]
    public void HousesAndBanksGrowOnTheirDays()
    {
        IslandMapStruct island = PlayerIsland(0, "ixnenex_bank", "ixnenex_bank", "ixnenex_bank");
        island.AddTile(new HouseTileStruct("ixnenex_house", 0, island.islandId, 5, 2, false));
        HouseTileStruct house = Tile<HouseTileStruct>(island);
        // The three banks are tiles 0 to 2 in argument order; the house added above is tile 3.
        BankTileStruct saving = (BankTileStruct)island.tiles[0], debt = (BankTileStruct)island.tiles[1], rich = (BankTileStruct)island.tiles[2];
        saving.investment = 1000;
        saving.interestRate = 1.05f;
        debt.investment = -500;
        rich.investment = BankTileStruct.MAX_INVESTMENT;

        Days(1);
        Assert.Equal(0, house.peoplePresent);
        // 1000 grows to 1010 in one day, while the negative and maxed investments stay where they
        // were.
        Assert.Equal(1010, saving.investment, 3);
        Assert.Equal(-500, debt.investment);
        Assert.Equal(BankTileStruct.MAX_INVESTMENT, rich.investment);

        Days(1);
        // The house is still empty after one day and holds one or two people after the second.
        Assert.InRange(house.peoplePresent, 1, 2);
        house.peoplePresent = 9;
        saving.interestRate = 2f;
        // Starting from 9 people, five more days are enough to reach MAX_PEOPLE.
        Days(5);
        Assert.Equal(HouseTileStruct.MAX_PEOPLE, house.peoplePresent);
        // Weekday 0 has passed: a new weekly rate was drawn.
        Assert.InRange(saving.interestRate, BankTileStruct.MIN_RATE, BankTileStruct.MAX_RATE);
    }

    [Fact]
    public void ChickensGrowAndLayWhileTimersCountDown()
    {
        IslandMapStruct island = PlayerIsland(0, "ixnenex_shipwreck", "ixnenex_carrot", "ixnenex_hands");
        ShipWreckChickenTileStruct chicken = Tile<ShipWreckChickenTileStruct>(island);
        chicken.status = ShipWreckChickenTileStruct.ISLAND_STATUS.WAITING_FOR_CHICKEN;
        chicken.chickenStage = ShipWreckChickenTileStruct.CHICKEN_STAGE.GROWING;
        Tile<CarrotTileStruct>(island).daysLeft = 2;
        Tile<GiantHandsTileStruct>(island).daysLeft = 2;

        // Both countdowns start at 2 and stop at 0 instead of going negative; the growing chicken
        // needs a fifteenth day to hatch.
        Days(14);
        Assert.Equal(ShipWreckChickenTileStruct.ISLAND_STATUS.WAITING_FOR_CHICKEN, chicken.status);
        Assert.Equal(0, Tile<CarrotTileStruct>(island).daysLeft);
        Assert.Equal(0, Tile<GiantHandsTileStruct>(island).daysLeft);
        Days(1);
        Assert.Equal(ShipWreckChickenTileStruct.ISLAND_STATUS.CHICKEN, chicken.status);

        // Fed, an egg takes 5 days; unfed, 10.
        chicken.wheatStored = 5;
        // Five wheat over five days is one wheat a day, and gives the first egg.
        Days(5);
        Assert.Equal(1, chicken.eggsStored);
        Assert.Equal(0, chicken.wheatStored);
        // Without wheat the second egg needs ten days: nine are not enough.
        Days(9);
        Assert.Equal(1, chicken.eggsStored);
        Days(1);
        Assert.Equal(2, chicken.eggsStored);
        // Forty more days would give several more eggs, but the store stops at MAX_EGGS_STORED.
        Days(40);
        Assert.Equal(ShipWreckChickenTileStruct.MAX_EGGS_STORED, chicken.eggsStored);
    }

    [Fact]
    public void InnsPayOnlyWhileBothGoodsLastAndTheWiseMenRestockOnTheirDay()
    {
        IslandMapStruct island = PlayerIsland(0, "ixnenex_inn");
        InnTileStruct inn = Tile<InnTileStruct>(island);
        inn.breadStored = 20;
        inn.trustRating = 2;
        int gold = Gold;
        // The wise men start with their stock cleared, so any item seen later comes from a
        // restock.
        WisemenTileStruct wisemen = new WisemenTileStruct("ixnenex_wisemen", 0, island.islandId, new ResourceContainer(6), 2, Vector2.zero, Vector2.one);
        island.AddTile(wisemen);
        wisemen.ownedItems.Clear();

        // Bread without juice pays nothing, uses no bread and lowers trust from 2 to 1.
        Days(1);
        Assert.Equal(gold, Gold);
        Assert.Equal(1, inn.trustRating);
        Assert.Equal(20, inn.breadStored);
        Assert.True(wisemen.ownedItems.IsEmpty());

        // The restock comes on the second day passed, not the first.
        Days(1);
        Assert.Equal(new[] { 5, 5, 6, 20 }, System.Array.ConvertAll(new[] { "res_medicine", "res_gem", "res_brick", "res_lumber" }, k => wisemen.ownedItems.CountAmount(k)));
    }
}
