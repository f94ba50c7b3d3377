/*
 * Round-trips game state through the binary save format. The first test fills one session with
 * island ownership, buildings, a passing month, ship modules and cargo, a caravan route, quests,
 * campaign goals, money, mail, faction standing, fog and discovered prices. It writes the session
 * with GameSession.Save, saves the profile and restarts. It then checks that the loaded session
 * writes identical bytes and that chosen values read back as set. The second test writes a map
 * record by hand and reads it with GameMap's version-6 constructor, checking what that layout's
 * missing parts come back as.
 */
using System.IO;
using System.Linq;
using Xunit;
using static TestWorld;

/// <summary>A saved game loads back equal through the profile's own loading.</summary>
public class SaveLoadTests
{
    /// <summary>
    /// Saves into memory. Disposing the writer closes the stream, and MemoryStream.ToArray still
    /// returns the written bytes after that.
    /// </summary>
    static byte[] Bytes(GameSession session)
    {
        MemoryStream stream = new MemoryStream();
        using (BinaryWriter writer = new BinaryWriter(stream))
        {
            session.Save(writer);
        }
        return stream.ToArray();
    }

    /// <summary>The buildings a player can put up that a new campaign map has none of.</summary>
    static readonly string[] PLAYER_BUILDINGS = { "ixnenex_storage", "ixnenex_lumbermill", "ixnenex_windmill", "ixnenex_lumberjack",
        "ixnenex_apple_garden", "ixnenex_oven", "ixnenex_forge", "ixnenex_alchemist", "ixnenex_tool_workshop", "ixnenex_iron_quarry",
        "ixnenex_stone_quarry", "ixnenex_gem_quarry", "ixnenex_sand_digging", "ixnenex_wheat_farm", "ixnenex_tea_gatherer",
        "ixnenex_spice_gatherer", "ixnenex_caravan_office", "ixnenex_mansion", "ixnenex_ora_workshop", "ixnenex_watertower", "ixnenex_lighthouse" };

    [Fact]
    public void SavedGameLoadsBackEqual()
    {
        GameSession session = TestWorld.NewGame(new MultipleConditions(4), 10);
        Profile profile = Profile.getInstance();
        GameMap map = session.currentMap;
        // The capital's index in the island list serves as the island id for the quest giver and
        // the caravan's buy point.
        int capital = map.islands.IndexOf(map.capitalIsland);

        // The player owns an island with every kind of building, and a month passes.
        IslandMapStruct owned = map.islands.First(i => i.ownership == IslandMapStruct.Ownership.ByAiPurchasable);
        owned.ownership = IslandMapStruct.Ownership.ByPlayer;
        foreach (string building in PLAYER_BUILDINGS)
        {
            owned.AddTile(BuildingProcessorFactory.CreateTileStruct(building, 1, owned.islandId));
        }
        // Hooks the map to the timer, so the 22 days below run its daily processing with all those
        // buildings in place.
        map.ConnectToTimeEvents();
        for (int d = 0; d < 22; d++)
        {
            session.timer.AdvanceByDay();
        }

        // Ships: a module and cargo on the player's, a caravan on a route in the office.
        ShipData ship = session.getPlayerShip();
        ship.InstallAddon(0, ShipData.SHIP_ADDON.SAILS);
        // Taking 0.3 durability leaves the sails at 0.7, which is checked after loading.
        ship.takeModuleDurability(ShipData.SHIP_ADDON.SAILS, 0.3f);
        ship.mainShipContainer.Add("res_wood", 5, ResourceLoader.GetMaxStackSize("res_wood"));
        ShipData caravan = ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.SMOL);
        ResourceContainer toBuy = new ResourceContainer(2);
        toBuy.Add("res_apple", 3, ResourceLoader.GetMaxStackSize("res_apple"));
        // The route is saved mid-way: heading for point 1 and set to repeat.
        caravan.activeCaravanRoute = new ShipRoute { currentPointTarget = 1, repeating = true };
        // The route has one of each point kind: a buy at the capital with its own goods list, a
        // wait, and an unload.
        caravan.activeCaravanRoute.routePoints.Add(new ShipRoute.TradeRoutePoint(capital, ShipRoute.PointType.BUY, toBuy) { lastDayChecked = 7 });
        caravan.activeCaravanRoute.routePoints.Add(new ShipRoute.WaitPoint(owned.islandId, 3));
        caravan.activeCaravanRoute.routePoints.Add(new ShipRoute.RoutePoint(owned.islandId, ShipRoute.PointType.UNLOAD));
        ((ShippingOfficeTileStruct)owned.GetFirstTileWithType("ixnenex_caravan_office")).availableShipList.Add(caravan);

        // Quests (one a step on, one finished, which is not kept), goals, flags, money, mail, factions, fog.
        session.AddQuest(QuestGenerator.GenerateFetchQuest(capital, 0, owned.islandId, 0, QuestGenerator.COMPLEXITY.MEDIUM, new[] { new ResourceContainer.StoredItem("res_wood", 4) }));
        QuestGenerator.MultiLayerQuest carrot = (QuestGenerator.MultiLayerQuest)QuestGenerator.GenerateCarrotVisitQuest(capital, 0, session);
        session.AddQuest(carrot);
        // The carrot quest is moved one step on before saving.
        carrot.CompleteStep(profile);
        session.AddQuest(QuestGenerator.GenerateAshMedicineQuest(capital, 0, session));
        QuestGenerator.Quest letter = QuestGenerator.GenerateLetterQuest(capital, 0, owned.islandId, 0);
        session.AddQuest(letter);
        // The letter quest is completed, so it is expected to be absent after loading.
        letter.Complete(profile);
        MultipleConditions campaign = (MultipleConditions)map.gamemodeSettings.wincondition;
        campaign.currentlySelectedConditionIndex = 1;
        // Goal 3 gets 700 progress here, and its loaded progress also includes the 1234 gold
        // gained below.
        campaign.allConditions[3].AddToProgress(700);
        campaign.allConditions[0].revealed = true;
        session.flagList.Add("SD");
        session.resources.ChangeMoneyBy(1234);
        session.resources.ChangeResourceBy(ResourceHolder.RESOURCE_TYPE.GUILD_TICKET, -3);
        session.playerMail.Add(new Mail("letter_test") { wasRead = true });
        session.tutorialStep = GameSession.TUTORIAL_STEP.TASK_SELL;
        session.islandId = owned.islandId;
        map.factions.availableFactions["ixnenex_tradeguild_2"].relationshipLevel = 420;
        // A 10 by 10 fog grid with one revealed cell, 37.
        map.revealMap = new FogOfWar.RevealMap(10, 10);
        map.revealMap.revealed[37] = true;
        session.priceDiscovery.Discover((TradePostTileStruct)map.capitalIsland.GetFirstTileWithType("ixnenex_tradepost"));
        profile.settings.musicVolume = 0.25f;
        // The bytes are taken here, so the comparison below is against the session exactly as
        // built.
        byte[] saved = Bytes(session);

        profile.Save();
        // Restart reloads the profile from what Save wrote; slot 0 is the played session.
        Profile loaded = Restart();
        GameSession back = loaded.sessions[0];

        // Everything the session writes comes back to the byte.
        Assert.Equal(saved, Bytes(back));

        // And reads as the same game.
        Assert.True(back.gameStarted);
        Assert.Equal(map.islands.Select(i => (i.name, i.islandType, i.ownership, i.mapPos)), back.currentMap.islands.Select(i => (i.name, i.islandType, i.ownership, i.mapPos)));
        Assert.Equal(owned.tiles.Select(t => t.GetType()), back.currentMap.islands[owned.islandId].tiles.Select(t => t.GetType()));
        // The capital must be one of the loaded islands, not a separate object.
        Assert.Same(back.currentMap.islands[capital], back.currentMap.capitalIsland);
        // 1 - 0.3 = 0.7.
        Assert.Equal(0.7f, back.getPlayerShip().addonSlots[0].durability, 3);
        Assert.Equal(5, back.getPlayerShip().mainShipContainer.CountAmount("res_wood"));
        ShipRoute route = ((ShippingOfficeTileStruct)back.currentMap.islands[owned.islandId].GetFirstTileWithType("ixnenex_caravan_office")).availableShipList[0].activeCaravanRoute;
        Assert.Equal((1, true), (route.currentPointTarget, route.repeating));
        Assert.Equal(3, ((ShipRoute.TradeRoutePoint)route.routePoints[0]).resourcesInvolved.CountAmount("res_apple"));
        Assert.Equal(7, route.routePoints[0].lastDayChecked);
        Assert.Equal(3, ((ShipRoute.WaitPoint)route.routePoints[1]).waitDay);
        Assert.Equal(ShipRoute.PointType.UNLOAD, route.routePoints[2].pointType);
        // The three kept quests come back in order as MultiLayerQuest, with steps 0, 1 and 0; the
        // completed letter is not among them.
        Assert.Equal(new[] { typeof(QuestGenerator.MultiLayerQuest) }, back.questList.Select(q => q.GetType()).Distinct());
        Assert.Equal(new[] { 0, 1, 0 }, back.questList.Select(q => ((QuestGenerator.MultiLayerQuest)q).currentStep));
        Assert.Equal("med", back.GetQuest("med").specialIndex);
        MultipleConditions backCampaign = Assert.IsType<MultipleConditions>(back.currentMap.gamemodeSettings.wincondition);
        Assert.Equal(1, backCampaign.currentlySelectedConditionIndex);
        // 700 + 1234 = 1934.
        Assert.Equal(700 + 1234, backCampaign.allConditions[3].progress);
        Assert.Equal(campaign.allConditions.Select(c => (c.GetType(), c.targetProgress, c.revealed)), backCampaign.allConditions.Select(c => (c.GetType(), c.targetProgress, c.revealed)));
        Assert.Equal(new[] { "SD" }, back.flagList);
        Assert.Equal(session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD), back.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
        // Guards against a ticket count of 0, which would make the next equality hold trivially.
        Assert.NotEqual(0, back.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GUILD_TICKET));
        Assert.Equal(session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GUILD_TICKET), back.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GUILD_TICKET));
        // The 22 days advanced, the tutorial step and the island the player was on.
        Assert.Equal((22, GameSession.TUTORIAL_STEP.TASK_SELL, owned.islandId), (back.timer.totalDays, back.tutorialStep, back.islandId));
        Assert.True(back.currentMap.revealMap.revealed[37]);
        Assert.Equal(0.25f, loaded.settings.musicVolume);
        Assert.True(loaded.startedFirstGame);
        // The slots never played load as fresh ones.
        Assert.All(loaded.sessions.Skip(1), s => Assert.False(s.gameStarted));
        Assert.All(loaded.sessions.Skip(1), s => Assert.Null(s.currentMap));
    }

    [Fact]
    public void OldSaveVersionsLoadWithTheirMissingParts()
    {
        // Resets the world, since this test builds its map without NewGame.
        TestWorld.Fresh();
        // A map record as version 6 wrote it: no tile zones, no resource origins, a mansion island.
        MemoryStream stream = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(stream);
        writer.Write(12);
        writer.Write(12);
        writer.Write(true);
        writer.Write((int)Wincondition.ConditionType.GET_RICH);
        writer.Write((int)Wincondition.ConditionType.GET_RICH);
        writer.Write(300);
        writer.Write(5000);
        writer.Write(true);
        writer.Write(1);
        writer.Write(0);
        writer.Write(123f);
        writer.Write(45f);
        writer.Write(true);
        writer.Write(0);
        writer.Write((int)IslandMapStruct.IslandType.Mansion);
        writer.Write((int)IslandMapStruct.Ownership.ByPlayer);
        writer.Write("Oldhaven");
        writer.Write(0);
        writer.Write(0);
        writer.Write(false);
        // Flush pushes the buffered bytes into the stream before it is rewound for reading.
        writer.Flush();
        stream.Position = 0;
        BinaryReader reader = new BinaryReader(stream);

        // Reads the record with the version-6 layout.
        GameMap map = new GameMap(reader, 6);

        // The reader must stop exactly at the end; reading one field too many or too few shows up
        // here.
        Assert.Equal(stream.Length, stream.Position);
        Assert.Equal((4, 4), (map.mapTileWidth, map.mapTileHeight));
        // With no tile zones in this layout, every tile comes out BASIC.
        Assert.All(map.tileTypes.SelectMany(c => c), t => Assert.Equal(GameMap.TileType.BASIC, t));
        // Version 6 kept the goal's won flag but not its shown flag: old goals all show.
        Wincondition goal = Assert.IsType<GatherGoldWincondition>(map.gamemodeSettings.wincondition);
        // The goal's won flag is read back as written, and its shown flag is set to true.
        Assert.Equal((300, 5000, true, true), (goal.progress, goal.targetProgress, goal.triggered, goal.revealed));
        // The mansion island type that was written is read back as GemMine, and the island as
        // visited.
        Assert.Equal(("Oldhaven", IslandMapStruct.IslandType.GemMine, true), (map.capitalIsland.name, map.capitalIsland.islandType, map.capitalIsland.visited));
        // Fresh resource origins on the 4 by 4 map.
        Assert.Equal(TradePostTileStruct.possible_resource_ids.Length, map.resourceOriginDictionary.Count);
        Assert.All(map.resourceOriginDictionary.Values, v => Assert.True(v.x < 4 && v.y < 4));
        // This layout has no fog grid, so none is made.
        Assert.Null(map.revealMap);
    }
}
