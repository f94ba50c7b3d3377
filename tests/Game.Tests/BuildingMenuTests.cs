/*
 * Opens a building's menu from its tile processor's options, presses the line that bears a quest's
 * name, and checks what handing that quest in does to the session. A fetch quest is expected to be
 * completed, take its goods from the hold, and pay gold, guild tickets and captain experience. A
 * visit step of a multi-step quest is expected only to move the quest on. Each test starts a fresh
 * game with TestWorld.NewGame, loads MapScene so that the menu exists, adds the tile to the docked
 * island and registers the quest before pressing.
 */
using UnityEngine;
using Xunit;
using static TestWorld;

/// <summary>A building's menu, as its icon opens it, with the quests handed in there.</summary>
public class BuildingMenuTests
{
    [Fact]
    public void WindmillMenuHandsInAFetchQuestForItsReward()
    {
        GameSession s = TestWorld.NewGame(new GatherGoldWincondition(1000, true));
        Scenes.Load("MapScene");
        IslandMapStruct island = s.currentMap.islands[s.islandId];
        WindmillTileStruct mill = (WindmillTileStruct)BuildingProcessorFactory.CreateTileStruct("ixnenex_windmill", 0, s.islandId);
        island.AddTile(mill);
        QuestGenerator.Quest q = QuestGenerator.GenerateFetchQuest(s.islandId, 0, s.islandId, mill.tileId, QuestGenerator.COMPLEXITY.BASIC, new[] { new ResourceContainer.StoredItem("res_wood", 2) });
        s.AddQuest(q);
        ResourceContainer hold = s.getPlayerShip().mainShipContainer;
        // Exactly the two wood the quest asks for, so a full hand-in must leave none in the hold.
        hold.Add("res_wood", 2, 100);
        // Gold and experience are read before the press, so the rewards are checked as differences
        // from these values.
        int gold = s.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD);
        int exp = s.captain.captainExp.exp;

        BuildingInteractionMenu.activeMenu.Init(BuildingProcessorFactory.GetTileProcessor(mill).getBuildingOptions());
        Assert.Equal("Windmill (level 1)", BuildingInteractionMenu.activeMenu.title.text);
        Line(q.GetName()).onClick.Invoke();
        // The press closes the menu, and its effects are checked only after one engine step.
        EngineLoop.Step();

        Assert.True(q.wasCompleted());
        Assert.Equal(0, hold.CountAmount("res_wood"));
        Assert.Equal(gold + q.goldReward, s.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
        // This compares against the reward alone, not a difference, so the test expects a new game
        // to start with zero guild tickets.
        Assert.Equal(q.ticketReward, s.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GUILD_TICKET));
        Assert.Equal(exp + q.expReward, s.captain.captainExp.exp);
        Assert.False(BuildingInteractionMenu.activeMenu.gameObject.activeSelf);
    }

    [Fact]
    public void AQuestStepHandedInAtABuildingMovesTheQuestOnWithoutPaying()
    {
        GameSession s = TestWorld.NewGame(new GatherGoldWincondition(1000, true));
        Scenes.Load("MapScene");
        IslandMapStruct island = s.currentMap.islands[s.islandId];
        IslandTileStruct farm = BuildingProcessorFactory.CreateTileStruct("ixnenex_wheat_farm", 0, s.islandId);
        island.AddTile(farm);
        var step = QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.VISIT;
        // Both steps are VISIT steps, the first at the farm and the second at tile 0, so handing
        // in at the farm should move currentStep from 0 to 1.
        var q = new QuestGenerator.MultiLayerQuest("letter_delivery_quest_name", s.islandId, 0, s.islandId, 0, 500, 50, 1, step, new[] {
            new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP("letter_delivery_quest_text", s.islandId, farm.tileId, step),
            new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP("letter_delivery_quest_text", s.islandId, 0, step) }, "");
        s.AddQuest(q);
        int gold = s.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD);

        BuildingInteractionMenu.activeMenu.Init(BuildingProcessorFactory.GetTileProcessor(farm).getBuildingOptions());
        // No engine step follows this press: the asserts below expect the step to take effect at
        // once.
        Line(q.GetName()).onClick.Invoke();

        Assert.Equal(1, q.currentStep);
        Assert.False(q.wasCompleted());
        Assert.Equal(gold, s.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
        // Once the quest has moved past the farm's step, the farm is expected to offer no lines at
        // all.
        Assert.Empty(BuildingProcessorFactory.GetTileProcessor(farm).getBuildingOptions().options);
    }
}
