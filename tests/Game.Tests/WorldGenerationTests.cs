/*
 * Creates a session for each mode through TestWorld.NewGame and checks the generated map against
 * the rules a playable world keeps: island and tile ids, the capital in the centre cell, goods
 * islands inside their biome regions, factions, resource origins and each goal's target island.
 * The theory runs the campaign on a 10-by-10 map and three single-goal modes on 8 by 8. Before
 * each non-campaign mode a campaign map is generated first, so the final check also shows that no
 * abandoned buildings carry over from it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>A new session in each mode gets a whole world from MapGenerator.Generate.</summary>
public class WorldGenerationTests
{
    /// <summary>The win condition ModeSetupMenu.StartGame (or the sandbox menu) sets for the mode.</summary>
    static Wincondition ConditionFor(Wincondition.ConditionType type)
    {
        switch (type)
        {
            case Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE: return new MultipleConditions(4);
            case Wincondition.ConditionType.BUILD_A_LIGHTHOUSE: return new BuildLighthouseWincondition(5, true);
            case Wincondition.ConditionType.SUPPLY_INNS: return new SupplyInnsCondition(4, true);
            // Of the modes the theory passes, only FEED_THE_MONSTER reaches this default.
            default: return new FeedTheMonsterCondition(800, true);
        }
    }

    static int CellBiome(int code)
    {
        // Maps a cell code from map.tileTypes to the biome a city on that cell should build in: 1
        // gives red, 4 yellow, 7 light blue, and any other code central.
        return code == 1 ? MapGenerator.BIOME_RED : code == 4 ? MapGenerator.BIOME_YELLOW : code == 7 ? MapGenerator.BIOME_LIGHTBLUE : MapGenerator.BIOME_CENTRAL;
    }

    [Theory]
    [InlineData(Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE, 10)]
    [InlineData(Wincondition.ConditionType.BUILD_A_LIGHTHOUSE, 8)]
    [InlineData(Wincondition.ConditionType.SUPPLY_INNS, 8)]
    [InlineData(Wincondition.ConditionType.FEED_THE_MONSTER, 8)]
    public void NewSessionGetsAWholeWorldForItsMode(Wincondition.ConditionType mode, int size)
    {
        Wincondition condition = ConditionFor(mode);
        bool campaign = mode == Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE;
        if (!campaign)
        {
            // A campaign map made before leaves its abandoned city off this one.
            MapGenerator.Generate(size, size, new GameMap.MapSettings { wincondition = new MultipleConditions(4) });
        }
        GameSession session = TestWorld.NewGame(condition, size);
        GameMap map = session.currentMap;

        // One island per cell (x-major), the campaign adds the wise men and the hidden treasure.
        Assert.Equal(size, map.mapTileWidth);
        // Example: an 8 map has 64 islands and the 10 campaign map has 102.
        Assert.Equal(size * size + (campaign ? 2 : 0), map.islands.Count);
        // Island names must all differ.
        Assert.Equal(map.islands.Count, map.islands.Select(i => i.name).Distinct().Count());
        for (int i = 0; i < map.islands.Count; i++)
        {
            IslandMapStruct island = map.islands[i];
            Assert.Equal(i, island.islandId);
            Assert.False(string.IsNullOrEmpty(island.name));
            // Only magic islands and goose mafia areas may have no tiles.
            Assert.True(island.tiles.Count > 0 || island.islandType == IslandMapStruct.IslandType.MagicIsland || island.islandType == IslandMapStruct.IslandType.GooseMafiaArea, island.islandType + " without buildings");
            for (int t = 0; t < island.tiles.Count; t++)
            {
                // Tile ids equal their list index, and each tile carries its island's id.
                Assert.Equal(t, island.tiles[t].tileId);
                Assert.Equal(i, island.tiles[t].islandId);
            }
        }
        Assert.Equal(IslandMapStruct.IslandType.Giants, map.islands[0].islandType);

        // The capital: the centre cell, visited, trading, with the post office and the starter ship shop;
        // the player's ship lies docked there.
        int capitalIndex = size / 2 * size + size / 2;
        Assert.Same(map.islands[capitalIndex], map.capitalIsland);
        Assert.True(map.capitalIsland.visited);
        Assert.True(map.capitalIsland.HasTile("ixnenex_tradepost"));
        Assert.True(map.capitalIsland.HasTile("ixnenex_postoffice"));
        Assert.True(map.capitalIsland.HasTile("ixnenex_shipshop"));
        Assert.Equal(capitalIndex, session.islandId);
        Assert.Equal(map.capitalIsland.mapPos, session.getPlayerShip().mapPosition);
        Assert.True(session.getPlayerShip().docked);

        // Biomes: the goods islands lie in their regions; a city inside a region builds in its biome.
        for (int i = 0; i < size * size; i++)
        {
            IslandMapStruct island = map.islands[i];
            // Island i lies in cell tileTypes[i / size][i % size]. For example, island 13 on an 8
            // map is cell [1][5].
            int code = map.tileTypes[i / size][i % size];
            if (island.islandType == IslandMapStruct.IslandType.Wheat) Assert.True(GameMap.TileIsRedZone(code), "wheat outside red");
            if (island.islandType == IslandMapStruct.IslandType.Tea) Assert.True(GameMap.TileIsYellowZone(code), "tea outside yellow");
            if (island.islandType == IslandMapStruct.IslandType.Spices) Assert.True(GameMap.TileIsLightblueZone(code), "spices outside light blue");
            // Cities on cells whose code mod 3 is 2 are not checked against a biome.
            if (island.islandType == IslandMapStruct.IslandType.City && code % 3 != 2)
            {
                Assert.All(island.tiles, t => Assert.Equal(CellBiome(code), t.biome));
            }
        }
        foreach (IslandMapStruct.IslandType type in new[] { IslandMapStruct.IslandType.Wheat, IslandMapStruct.IslandType.Tea, IslandMapStruct.IslandType.Spices,
            IslandMapStruct.IslandType.Carrot, IslandMapStruct.IslandType.GiantHands, IslandMapStruct.IslandType.TradeHub, IslandMapStruct.IslandType.Bank })
        {
            Assert.Contains(map.islands, i => i.islandType == type);
        }
        // Exactly two markets are expected.
        Assert.Equal(2, map.islands.Count(i => i.islandType == IslandMapStruct.IslandType.Market));
        Assert.NotEmpty(map.getAllBuildingsOfType("ixnenex_tradeguild"));
        Assert.NotEmpty(map.getAllBuildingsOfType("ixnenex_house"));

        // Factions: four guilds, the shipwrights and the carrot.
        Assert.Equal(new[] { "ixnenex_carrot", "ixnenex_shipshop", "ixnenex_tradeguild_0", "ixnenex_tradeguild_1", "ixnenex_tradeguild_2", "ixnenex_tradeguild_3" },
            map.factions.availableFactions.Keys.OrderBy(k => k, System.StringComparer.Ordinal));

        // Every traded good has an origin cell on the map; wheat's is fixed.
        Assert.Equal(TradePostTileStruct.possible_resource_ids.OrderBy(k => k), map.resourceOriginDictionary.Keys.OrderBy(k => k));
        Assert.All(map.resourceOriginDictionary.Values, v => Assert.True(v.x >= 0 && v.x < size && v.y >= 0 && v.y < size));
        // On an 8 map wheat's origin is (7, 0).
        Assert.Equal(new Vector2(size - 1, 0), map.resourceOriginDictionary["res_wheat"]);

        // The mode's win condition, and the islands its goals point at.
        Assert.Same(condition, map.gamemodeSettings.wincondition);
        Assert.Equal(campaign, session.isCampaign());
        List<Wincondition> goals = session.GetWinconditionList();
        // The campaign holds five goals, and every other mode has one.
        Assert.Equal(campaign ? 5 : 1, goals.Count);
        foreach (Wincondition goal in goals)
        {
            switch (goal.conditionType)
            {
                case Wincondition.ConditionType.BUILD_A_LIGHTHOUSE:
                    Assert.True(map.islands[goal.GetTargetIslandId(session)].HasTile("ixnenex_lighthouse"));
                    break;
                case Wincondition.ConditionType.FEED_THE_MONSTER:
                    // id / size < 2 holds for ids below 2·size, for example 0 to 15 on an 8 map.
                    Assert.True(goal.GetTargetIslandId(session) / size < 2, "the huge fish is not in the two left columns");
                    break;
                case Wincondition.ConditionType.PLANT_PLANTS:
                    Assert.Equal(IslandMapStruct.IslandType.Botanical, map.islands[goal.GetTargetIslandId(session)].islandType);
                    break;
                case Wincondition.ConditionType.SUPPLY_INNS:
                    Assert.InRange(goal.targetProgress, 1, 4);
                    // The inn goal's target is between 1 and 4 and equals the number of inns
                    // built.
                    Assert.Equal(goal.targetProgress, map.getAllBuildingsOfType("ixnenex_inn").Count);
                    break;
            }
        }
        if (campaign)
        {
            // The campaign also places the wise men, the hidden treasure and a shipwreck.
            Assert.Contains(map.islands, i => i.islandType == IslandMapStruct.IslandType.Wisemen);
            Assert.Contains(map.islands, i => i.islandType == IslandMapStruct.IslandType.HiddenTreasure);
            Assert.Contains(map.islands, i => i.islandType == IslandMapStruct.IslandType.Shipwreck);
            // The story's abandoned city, which the player may buy.
            Assert.Single(map.getAllBuildingsOfType("ixnenex_tradepost"), t => (t as TradePostTileStruct).abandoned);
        }
        else
        {
            // Nothing is abandoned outside the campaign.
            Assert.DoesNotContain(map.islands.SelectMany(i => i.tiles), t => (t as TradePostTileStruct)?.abandoned == true
                || (t as HouseTileStruct)?.abandoned == true || (t as ShipVendorTileStruct)?.abandoned == true);
        }
    }
}
