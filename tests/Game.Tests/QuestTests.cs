/*
 * Drives QuestGenerator quests through a fresh TestWorld game. Each test generates a fetch,
 * multi-layer or plot quest and registers it through AddQuest. It then fills the player's ship
 * hold or changes the world, and calls CanComplete, CompleteStep, Complete or the session's
 * CheckPlotQuests. Rewards are checked against formulas built from each good's base price.
 * Progress is read back from the session (GetQuest, IsQuestTarget, currentStep) and from messages
 * recorded on QUEST_CHANNEL, with recording started after AddQuest.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>Quests generated, then completed step by step: goods taken, messages sent.</summary>
public class QuestTests
{
    /// <summary>
    /// Reads a good's base price in bronze coins from the active loader; the reward formulas below
    /// are built from it.
    /// </summary>
    static int Price(string key)
    {
        return ResourceLoader.activeLoader.GetResource(key).basePriceBronzeCoins;
    }

    /// <summary>
    /// Turns (key, amount) pairs into the StoredItem array that GenerateFetchQuest takes as the
    /// goods to bring.
    /// </summary>
    static ResourceContainer.StoredItem[] Items(params (string, int)[] items)
    {
        return items.Select(i => new ResourceContainer.StoredItem(i.Item1, i.Item2)).ToArray();
    }

    [Fact]
    public void FetchQuestIsPricedAndTakesTheGoodsFromTheHoldWhenDelivered()
    {
        GameSession s = TestWorld.NewGame(new GatherGoldWincondition(1000, true));
        Profile p = Profile.getInstance();
        IslandMapStruct guild = s.currentMap.getIslandsWithBuilding("ixnenex_tradeguild")[0];
        int guildTile = guild.GetFirstTileWithType("ixnenex_tradeguild").tileId;
        ResourceContainer hold = s.getPlayerShip().mainShipContainer;

        // The quest is given on the player's island at tile 0 and delivered at the guild tile, so
        // later lookups use the guild's island and tile.
        QuestGenerator.Quest q = QuestGenerator.GenerateFetchQuest(s.islandId, 0, guild.islandId, guildTile, QuestGenerator.COMPLEXITY.BASIC, Items(("res_wood", 3), ("res_stone", 2)));
        s.AddQuest(q);
        TestWorld.Messages r = TestWorld.Listen(QuestGenerator.QUEST_CHANNEL);

        // BASIC pays 40 gold plus twice the base price of every unit asked for. With a wood price
        // of 10 and a stone price of 20, that is 40 + 60 + 80 = 180.
        Assert.Equal(40 + Price("res_wood") * 2 * 3 + Price("res_stone") * 2 * 2, q.goldReward);
        Assert.Equal(70 + 5, q.expReward);
        Assert.Equal(1, q.ticketReward);
        Assert.Same(q, s.GetQuest(guild.islandId, guildTile).Single());
        Assert.Contains(guild.name, q.GetName());

        // Wood is over-supplied (4 for 3) but stone is short (1 for 2), so the quest cannot
        // complete; one more stone makes it complete fully.
        hold.Add("res_wood", 4, 100);
        hold.Add("res_stone", 1, 100);
        Assert.Equal(QuestGenerator.Quest.COMPLETION_STATUS.NONE, q.CanComplete(p));
        hold.Add("res_stone", 1, 100);
        Assert.Equal(QuestGenerator.Quest.COMPLETION_STATUS.COMPLETE_FULLY, q.CanComplete(p));

        // Complete takes exactly the asked amounts: 4 - 3 leaves one wood, and 2 - 2 leaves no
        // stone.
        q.Complete(p);

        Assert.Equal(1, hold.CountAmount("res_wood"));
        Assert.Equal(0, hold.CountAmount("res_stone"));
        // Completion sends a part-completed message, then a quest-completed message, in that
        // order.
        Assert.Equal(new[] { QuestGenerator.QUEST_PART_COMPLETED_KEY, QuestGenerator.QUEST_COMPLETED_KEY }, r.got.Select(m => m.key));
        Assert.True(q.wasCompleted());
        // Once completed, the quest is gone from its delivery tile, and GetQuest gives null rather
        // than an empty list.
        Assert.Null(s.GetQuest(guild.islandId, guildTile));
    }

    [Fact]
    public void HarderFetchQuestsPayMoreGoldExperienceAndTickets()
    {
        GameSession s = TestWorld.NewGame(new GatherGoldWincondition(1000, true));
        int wood = Price("res_wood");

        // Both quests ask for the same four wood, so only the complexity differs.
        QuestGenerator.Quest medium = QuestGenerator.GenerateFetchQuest(s.islandId, 0, s.islandId, 0, QuestGenerator.COMPLEXITY.MEDIUM, Items(("res_wood", 4)));
        QuestGenerator.Quest advanced = QuestGenerator.GenerateFetchQuest(s.islandId, 0, s.islandId, 0, QuestGenerator.COMPLEXITY.ADVANCED, Items(("res_wood", 4)));

        // MEDIUM multiplies the price by 2.25 and ADVANCED by 2.5 before rounding. At a wood price
        // of 10, four wood give 20 + 90 = 110 and 20 + 100 = 120 gold.
        Assert.Equal((20 + UnityEngine.Mathf.RoundToInt(wood * 2.25f * 4), 35 + 8, 2), (medium.goldReward, medium.expReward, medium.ticketReward));
        Assert.Equal((20 + UnityEngine.Mathf.RoundToInt(wood * 2.5f * 4), 35 + 12, 3), (advanced.goldReward, advanced.expReward, advanced.ticketReward));
    }

    [Fact]
    public void MultiLayerQuestAdvancesStepByStepToItsDelivery()
    {
        GameSession s = TestWorld.NewGame(new MultipleConditions(4), 10);
        Profile p = Profile.getInstance();
        IslandMapStruct wisemen = s.currentMap.getIslandsWithBuilding("ixnenex_wisemen")[0];
        ResourceContainer hold = s.getPlayerShip().mainShipContainer;

        // The wise men island has not been visited yet, so the medicine quest starts with a visit
        // step there.
        QuestGenerator.MultiLayerQuest q = (QuestGenerator.MultiLayerQuest)QuestGenerator.GenerateAshMedicineQuest(s.islandId, 1, s);
        s.AddQuest(q);
        TestWorld.Messages r = TestWorld.Listen(QuestGenerator.QUEST_CHANNEL);

        Assert.Equal((750, 125, "med"), (q.goldReward, q.expReward, q.specialIndex));
        Assert.Equal(wisemen.islandId, q.GetTargetIslandId());
        Assert.True(s.IsQuestTarget(wisemen.islandId));
        // The visit needs no goods, so CanComplete reports only the current step as ready.
        Assert.Equal(QuestGenerator.Quest.COMPLETION_STATUS.COMPLETE_CURRENT_STEP, q.CanComplete(p));

        QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP visit = q.GetCurrentStep();
        q.CompleteStep(p);

        // The part-completed message carries the finished step object itself as its first datum.
        Assert.Same(visit, r.got.Single(m => m.key == QuestGenerator.QUEST_PART_COMPLETED_KEY).data[0]);
        // After the visit the target returns to the giver's island at tile 1, and the wise men
        // island stops being a quest target.
        Assert.Equal((s.islandId, 1), (q.GetTargetIslandId(), q.GetTargetTileId()));
        Assert.False(s.IsQuestTarget(wisemen.islandId));
        // The description marks the finished first step with an <s> tag and lists the second step
        // on a new line.
        Assert.StartsWith("<s>1) ", q.GetDescription());
        Assert.Contains("\n2) ", q.GetDescription());
        Assert.Equal(QuestGenerator.Quest.COMPLETION_STATUS.NONE, q.CanComplete(p));

        // Two medicine, the delivery, turn the status from NONE to COMPLETE_FULLY.
        hold.Add("res_medicine", 2, ResourceLoader.GetMaxStackSize("res_medicine"));
        Assert.Equal(QuestGenerator.Quest.COMPLETION_STATUS.COMPLETE_FULLY, q.CanComplete(p));
        q.Complete(p);

        Assert.Equal(0, hold.CountAmount("res_medicine"));
        Assert.Null(q.GetCurrentStep());
        Assert.Equal(QuestGenerator.QUEST_COMPLETED_KEY, r.got.Last().key);
        // Three messages in all: the visit's part message and two from Complete, the last being
        // the completion.
        Assert.Equal(3, r.got.Count);

        // Once the wise men are known, the quest is the delivery alone.
        wisemen.visited = true;
        // Without the visit step the new quest is only a delivery to the giver's island; no
        // medicine is held, so it reports NONE.
        QuestGenerator.Quest again = QuestGenerator.GenerateAshMedicineQuest(s.islandId, 1, s);
        Assert.Equal(QuestGenerator.Quest.COMPLETION_STATUS.NONE, again.CanComplete(p));
        Assert.Equal(s.islandId, again.GetTargetIslandId());

        // With no trade guild in the light blue region, Yvo's quest takes Ora to another island there.
        foreach (IslandMapStruct island in s.currentMap.getIslandsWithBuilding("ixnenex_tradeguild", MapGenerator.BIOME_LIGHTBLUE))
        {
            // Removes every guild tile from the light blue islands, so the generator cannot pick a
            // guild in that biome.
            island.tiles.RemoveAll(t => t.buildingType == "ixnenex_tradeguild");
        }
        QuestGenerator.Quest ora = QuestGenerator.GenerateYvoOraQuest(s.islandId, 1, s);
        // The chosen target is checked by the biome of its first tile.
        Assert.Equal(MapGenerator.BIOME_LIGHTBLUE, s.currentMap.islands[ora.GetTargetIslandId()].tiles[0].biome);
    }

    [Fact]
    public void PlotQuestStepsAdvanceOnlyOnTheirOwnEvent()
    {
        GameSession s = TestWorld.NewGame(new GatherGoldWincondition(1000, true));
        IslandMapStruct sand = s.currentMap.getIslandsWithBuilding("ixnenex_sandpit")[0];

        // Step 0 waits for an island purchase and step 1 for a building; each moves on only when
        // CheckPlotQuests gets its own event key and the world meets the condition.
        QuestGenerator.MultiLayerQuest ash = (QuestGenerator.MultiLayerQuest)QuestGenerator.GenerateAshIslandBuyQuest(s.islandId, 0, s);
        s.AddQuest(ash);
        // The event is right, but the sandpit island is not the player's yet, so the step stays at
        // 0.
        s.CheckPlotQuests(QuestGenerator.QUEST_ISLAND_PURCHASED);
        Assert.Equal(0, ash.currentStep);

        sand.ownership = IslandMapStruct.Ownership.ByPlayer;
        // The island is owned now, but the wrong event leaves step 0.
        s.CheckPlotQuests(QuestGenerator.QUEST_BUILDING_BUILT);
        Assert.Equal(0, ash.currentStep);
        s.CheckPlotQuests(QuestGenerator.QUEST_ISLAND_PURCHASED);
        Assert.Equal(1, ash.currentStep);

        // A forge does not satisfy step 1; the sand digging building does.
        sand.AddTile(BuildingProcessorFactory.CreateTileStruct("ixnenex_forge", 1, sand.islandId));
        s.CheckPlotQuests(QuestGenerator.QUEST_BUILDING_BUILT);
        Assert.Equal(1, ash.currentStep);
        sand.AddTile(BuildingProcessorFactory.CreateTileStruct("ixnenex_sand_digging", 1, sand.islandId));
        s.CheckPlotQuests(QuestGenerator.QUEST_BUILDING_BUILT);
        Assert.Equal(2, ash.currentStep);

        // Generated now, the quest asks only for what the owned island still lacks.
        QuestGenerator.MultiLayerQuest later = (QuestGenerator.MultiLayerQuest)QuestGenerator.GenerateAshIslandBuyQuest(s.islandId, 0, s);
        // The island is already owned and digging sand, so the first step left is the tool
        // workshop.
        Assert.Equal("ixnenex_tool_workshop", later.GetCurrentStep().charLine);

        // GenerateMailboxQuest is internal to the game; its step is built the same way here.
        IslandMapStruct guild = s.currentMap.getIslandsWithBuilding("ixnenex_tradeguild").First(i => i.tiles[0].biome != s.currentMap.islands[s.islandId].tiles[0].biome);
        // The step wants 2 mailboxes built in that guild's biome.
        var step = new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP_MAILXBOX_BUILDING("mailbox_redcloud", guild.tiles[0].biome, 2);
        QuestGenerator.MultiLayerQuest mail = new QuestGenerator.MultiLayerQuest("quest_13_name_menu", s.islandId, 0, s.islandId, 0, 4000, 500, 5, QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.VISIT,
            new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP[] { step, new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP("report_back", s.islandId, 0, QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.VISIT) }, "mbx");
        s.AddQuest(mail);
        // While the mailbox step is current, islands of its biome count as quest targets.
        Assert.True(mail.IsQuestTarget(guild.islandId));

        // The player is still on the home island, outside the biome, so the event is not counted.
        s.CheckPlotQuests("mailbox_built");
        Assert.Equal(0, step.mailboxesBuilt);
        s.islandId = guild.islandId;
        // Inside the biome one event is not enough; the second reaches the required 2 and moves on
        // to the report-back step.
        s.CheckPlotQuests("mailbox_built");
        Assert.Equal(0, mail.currentStep);
        s.CheckPlotQuests("mailbox_built");
        Assert.Equal(1, mail.currentStep);
    }
}
