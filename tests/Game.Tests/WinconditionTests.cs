/*
 * Starts a game with one win condition through TestWorld.NewGame and listens to GAME_STATE
 * messages. It then drives the goal's progress and checks the returned flags, the progress text
 * and the single GAME_VICTORY message. AddToProgress returns true only on the call that first
 * reaches the target, and exactly one victory message goes out. Goals that point to an unvisited
 * island describe its direction from the capital, and once the island is visited they show counted
 * progress instead. The campaign test selects one goal inside MultipleConditions and checks that
 * the campaign reports that goal's island, text and revealed state.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>Each win condition's progress and text, and GAME_VICTORY sent at its target.</summary>
public class WinconditionTests
{
    static void AssertVictory(TestWorld.Messages r, Wincondition.ConditionType type)
    {
        // Single fails unless exactly one message arrived. Its data holds the condition type as an
        // int under VICTORY_MSG_OBJ_TYPE_KEY.
        ObserverEngine.ObserverMessage m = r.got.Single();
        Assert.Equal("GAME_VICTORY", m.key);
        Assert.Equal((int)type, m.data[Wincondition.VICTORY_MSG_OBJ_TYPE_KEY]);
    }

    /// <summary>Where the island lies seen from the capital, with larger y as north.</summary>
    static string Direction(GameSession s, IslandMapStruct island)
    {
        UnityEngine.Vector2 capital = s.currentMap.capitalIsland.mapPos;
        // The comparisons are strict, so a tie counts as south and as west.
        return (island.mapPos.y > capital.y ? "north" : "south") + "-" + (island.mapPos.x > capital.x ? "east" : "west");
    }

    [Fact]
    public void GoldGoalWinsOnceItsTargetIsReached()
    {
        GameSession s = TestWorld.NewGame(new GatherGoldWincondition(1000, true));
        Wincondition w = s.GetMajorGoal(Wincondition.ConditionType.GET_RICH);
        TestWorld.Messages r = TestWorld.Listen("GAME_STATE");

        // 400 of 1000 returns false and sends nothing. Adding 700 more reaches 1100, which returns
        // true and sends victory.
        Assert.False(w.AddToProgress(400));
        Assert.Empty(r.got);
        Assert.Equal("Gold: 400/1000", w.getProgress(s));
        Assert.Equal(600, w.getRemainingProgress());

        Assert.True(w.AddToProgress(700));
        AssertVictory(r, Wincondition.ConditionType.GET_RICH);
        Assert.Equal(0, w.getRemainingProgress());

        // The victory screen marks the goal won; from then on the game goes on without a goal.
        w.triggered = true;
        // Once the goal is triggered, SetProgress returns false, progress stays at 1100 and no
        // second victory is sent.
        Assert.False(w.SetProgress(5000));
        Assert.Equal(1100, w.progress);
        Assert.Single(r.got);
        Assert.Equal("You gathered 1000 gold!", w.getModeDescription(s));
        // A NONE condition shows Endless as its progress.
        Assert.Equal("Endless", new Wincondition(Wincondition.ConditionType.NONE, 0, true).getProgress(s));
    }

    [Fact]
    public void LighthouseGoalPointsToItsIslandThenCountsBuildSteps()
    {
        GameSession s = TestWorld.NewGame(new BuildLighthouseWincondition(5, true));
        Wincondition w = s.currentMap.gamemodeSettings.wincondition;
        IslandMapStruct lighthouse = s.currentMap.getIslandsWithBuilding("ixnenex_lighthouse").Single();
        TestWorld.Messages r = TestWorld.Listen("GAME_STATE");

        Assert.Equal(lighthouse.islandId, w.GetTargetIslandId(s));
        Assert.True(w.IsGoalIsland(s, lighthouse, true));
        Assert.False(w.IsGoalIsland(s, s.currentMap.capitalIsland, false));
        Assert.Equal("Find the lighthouse island: it lies " + Direction(s, lighthouse) + " of the capital.", w.getProgress(s));

        // After the visit, the text switches from directions to build steps and names the island.
        lighthouse.visited = true;
        Assert.False(w.AddToProgress(4));
        Assert.Equal("Lighthouse on " + lighthouse.name + " restored: 4/5", w.getProgress(s));
        Assert.True(w.AddToProgress(1));
        AssertVictory(r, Wincondition.ConditionType.BUILD_A_LIGHTHOUSE);

        w.triggered = true;
        Assert.Equal("The lighthouse shines again!", w.getProgress(s));
    }

    [Fact]
    public void FishGoalTextFollowsTheVisitAndTheFishsName()
    {
        GameSession s = TestWorld.NewGame(new FeedTheMonsterCondition(50, true));
        Wincondition w = s.GetMajorGoal(Wincondition.ConditionType.FEED_THE_MONSTER);
        IslandMapStruct fish = s.currentMap.getIslandsWithBuilding("ixnenex_hugefish").Single();
        TestWorld.Messages r = TestWorld.Listen("GAME_STATE");

        Assert.Equal(fish.islandId, w.GetTargetIslandId(s));
        Assert.Equal("Find the huge fish: it lies " + Direction(s, fish) + " of the capital.", w.getProgress(s));

        fish.visited = true;
        w.AddToProgress(10);
        Assert.Equal("Huge fish fed: 10/50", w.getProgress(s));
        // With the name-revealed flag in the session, the fish's revealed name replaces "Huge
        // fish" in the text.
        s.flagList.Add(HugeFishProcessor.NAME_REVEALED_FLAG);
        Assert.Equal("Sam fed: 10/50", w.getProgress(s));

        // 10 + 40 reaches the target of 50 and sends victory.
        Assert.True(w.AddToProgress(40));
        AssertVictory(r, Wincondition.ConditionType.FEED_THE_MONSTER);
        w.triggered = true;
        Assert.Equal("The huge fish is full and happy!", w.getProgress(s));
    }

    [Fact]
    public void InnsGoalCountsVisitedInnsAtFullTrustAsDaysPass()
    {
        GameSession s = TestWorld.NewGame(new SupplyInnsCondition(3, true));
        // This hooks the map to the timer, so each AdvanceByDay recounts the inns.
        s.currentMap.ConnectToTimeEvents();
        Wincondition w = s.GetMajorGoal(Wincondition.ConditionType.SUPPLY_INNS);
        List<IslandMapStruct> inns = s.currentMap.getIslandsWithBuilding("ixnenex_inn");
        Assert.Equal(3, inns.Count);
        Assert.Equal(3, w.targetProgress);
        Assert.True(w.IsGoalIsland(s, inns[2], true));
        TestWorld.Messages r = TestWorld.Listen("GAME_STATE");

        foreach (IslandMapStruct island in inns)
        {
            InnTileStruct inn = (InnTileStruct)island.GetFirstTileWithType("ixnenex_inn");
            // Every inn gets full bread and juice, so the days that follow can bring each one to
            // full trust.
            inn.breadStored = InnTileStruct.MAX_BREAD;
            inn.juiceStored = InnTileStruct.MAX_JUICE;
        }
        inns[0].visited = inns[1].visited = true;
        // Before any day passes, the text counts visited inns: 2 of 3.
        Assert.Equal("Inns found: 2/3", w.getProgress(s));

        for (int day = 0; day < 4; day++)
        {
            s.timer.AdvanceByDay();
        }
        // The third inn is at full trust too, but unvisited it does not count.
        Assert.Equal(2, w.progress);
        Assert.Empty(r.got);

        inns[2].visited = true;
        // Visiting the third inn and letting one more day pass makes the count 3, sends victory
        // and changes the text to supplied.
        s.timer.AdvanceByDay();
        Assert.Equal(3, w.progress);
        AssertVictory(r, Wincondition.ConditionType.SUPPLY_INNS);
        Assert.Equal("Inns supplied: 3/3", w.getProgress(s));

        // An inn that runs out of bread loses trust, and the count drops again.
        ((InnTileStruct)inns[0].GetFirstTileWithType("ixnenex_inn")).breadStored = 0;
        s.timer.AdvanceByDay();
        Assert.Equal(2, w.progress);
        // The count falls, but no second victory message is sent.
        Assert.Single(r.got);
    }

    [Fact]
    public void CampaignShowsItsSelectedGoalAndCountsTheGoalsWon()
    {
        GameSession s = TestWorld.NewGame(new MultipleConditions(4), 10);
        MultipleConditions campaign = (MultipleConditions)s.currentMap.gamemodeSettings.wincondition;
        TestWorld.Messages r = TestWorld.Listen("GAME_STATE");

        Assert.Equal(5, s.GetWinconditionList().Count);
        // At the start the campaign shows the gold goal's text, and its target island id is -1.
        Assert.Equal("Gold: 0/15000", campaign.getProgress(s));
        Assert.Equal(-1, campaign.GetTargetIslandId(s));
        Assert.Equal("Story campaign (0/5)", campaign.getModeDescription(s));

        Wincondition garden = s.GetMajorGoal(Wincondition.ConditionType.PLANT_PLANTS);
        IslandMapStruct gardenIsland = s.currentMap.getIslandsWithBuilding("ixnenex_botanical").Single();
        // Selecting the garden goal by index makes the campaign answer with that goal's island and
        // text.
        campaign.currentlySelectedConditionIndex = campaign.allConditions.IndexOf(garden);

        Assert.Equal(gardenIsland.islandId, campaign.GetTargetIslandId(s));
        // The garden island counts as a goal island only after the goal is revealed.
        Assert.False(campaign.IsGoalIsland(s, gardenIsland, true));
        garden.revealed = true;
        Assert.True(campaign.IsGoalIsland(s, gardenIsland, true));
        Assert.Equal("Find the lighthouse island: it lies " + Direction(s, gardenIsland) + " of the capital.", campaign.getProgress(s));
        gardenIsland.visited = true;
        Assert.Equal("Garden restored: 0/1", campaign.getProgress(s));

        // Winning the garden goal sends victory, and once it is triggered the campaign description
        // counts 1 of 5.
        Assert.True(garden.AddToProgress(1));
        AssertVictory(r, Wincondition.ConditionType.PLANT_PLANTS);
        garden.triggered = true;
        Assert.Equal("The botanical garden blooms again!", campaign.getProgress(s));
        Assert.Equal("Story campaign (1/5)", campaign.getModeDescription(s));
    }
}
