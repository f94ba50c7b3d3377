using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>The world map (NavigationScene): sailing, visits, events, caravans, tables, the week and the endings.</summary>
public class WorldMapTests
{
    /// <summary>A new game on the world map with a full tank, the ship out at sea or at its home island.</summary>
    static MapWindow Sail(Wincondition goal, bool atSea = true)
    {
        GameSession s = TestWorld.NewGame(goal);
        s.getPlayerShip().currentFuel = s.getPlayerShip().maxFuel;
        if (atSea)
        {
            s.getPlayerShip().mapPosition = new Vector2(40, 40);
        }
        Scenes.Load("NavigationScene");
        EngineLoop.Run(2);
        return NavigationSceneControls.instance.mapWindow;
    }

    static int Gold()
    {
        return Profile.getInstance().activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD);
    }

    [Fact]
    public void GoldGainsReachTheGoldGoalShowTheVictoryOnceThenTheMainMenu()
    {
        Sail(new GatherGoldWincondition(1000, true));
        GameSession s = Profile.getInstance().activeSession;
        TestWorld.Messages states = TestWorld.Listen("GAME_STATE");
        NavigationSceneControls nav = NavigationSceneControls.instance;

        s.resources.ChangeMoneyBy(600);
        s.resources.ChangeMoneyBy(-500);
        Assert.Equal(600, s.currentMap.gamemodeSettings.wincondition.progress);
        Assert.False(nav.victoryMenu.gameObject.activeSelf);
        s.resources.ChangeMoneyBy(400);
        s.resources.ChangeMoneyBy(100);
        EngineLoop.Run(30);

        Assert.True(nav.victoryMenu.gameObject.activeSelf);
        Assert.Single(states.got);
        Assert.True(s.currentMap.gamemodeSettings.wincondition.triggered);
        nav.victoryMenu.BackToMenu();
        EngineLoop.Run(60);
        Assert.Equal("MainMenuScene", TestWorld.loadedScene);
    }

    [Fact]
    public void TheCampaignsGoldGoalShowsTheCampaignEndingThenTheMainMenu()
    {
        Sail(new MultipleConditions(0));
        GameSession s = Profile.getInstance().activeSession;
        MultipleConditions campaign = (MultipleConditions)s.currentMap.gamemodeSettings.wincondition;

        s.resources.ChangeMoneyBy(15000);
        EngineLoop.Run(30);
        Assert.True(NavigationSceneControls.instance.campaignVictoryMenu.gameObject.activeSelf);
        Assert.True(campaign.allConditions[3].triggered);
        Assert.False(NavigationSceneControls.instance.victoryMenu.gameObject.activeSelf);
        EngineLoop.Run(30 * 20);

        Assert.Equal("MainMenuScene", TestWorld.loadedScene);
        Assert.True(campaign.triggered);
    }

    [Fact]
    public void AWeekChargesCrewUpkeepAndCaravanFuelThenALossShowsTheDefeat()
    {
        Sail(new GatherGoldWincondition(1000, true));
        GameSession s = Profile.getInstance().activeSession;
        NavigationSceneControls nav = NavigationSceneControls.instance;
        s.caravanFuelConsumed = 10;
        int crew = (int)(s.getCrewSalary() * s.getPlayerShip().crew);
        int upkeep = (int)(s.getPlayerShip().maintenanceCost * s.sessionSettings.maintenanceCostMultiplier);
        int caravans = Mathf.RoundToInt(s.getCaravanMaintenance());
        int gold = Gold();
        Vector2 clock = FindClock();

        for (int day = 0; day < InGameTimer.DAYS_IN_WEEK - 1; day++)
        {
            s.timer.AdvanceByDay();
        }
        EngineLoop.Run(1);
        Assert.NotEqual(clock, FindClock());
        Assert.False(nav.newWeekDisplay.gameObject.activeSelf);
        s.timer.AdvanceByDay();
        EngineLoop.Run(30);

        Assert.True(nav.newWeekDisplay.gameObject.activeSelf);
        Assert.Equal(crew.ToString(), nav.newWeekDisplay.crewSalaryText.text);
        Assert.Equal((crew + upkeep + caravans).ToString(), nav.newWeekDisplay.totalText.text);
        Assert.True(caravans > 0);
        Assert.Equal(gold - crew - upkeep - caravans, Gold());
        Assert.Equal(0, s.caravanFuelConsumed);

        s.resources.ChangeMoneyBy(-Gold() - 1);
        nav.newWeekDisplay.Close();
        EngineLoop.Run(30);
        Assert.True(nav.defeatMenu.gameObject.activeSelf);
        Assert.Equal(TranslationHandler.Translate("defeat_message"), nav.defeatMenu.defeatMessage.text);
        nav.defeatMenu.BackToMenu();
        EngineLoop.Run(60);
        Assert.Equal("MainMenuScene", TestWorld.loadedScene);
        Assert.False(s.gameStarted);
    }

    [Fact]
    public void AClickOrTheStickSailsTheShipBurningFuelPassingTimeAndLiftingTheFog()
    {
        MapWindow map = Sail(new GatherGoldWincondition(1000, true));
        GameSession s = Profile.getInstance().activeSession;
        ShipData ship = s.getPlayerShip();
        map.shipImage.GetComponent<Revealer>();
        Assert.DoesNotContain(true, s.currentMap.revealMap.revealed);

        for (int i = 0; i < 15; i++)
        {
            EngineLoop.Press(PlayerInputAxes.GetVMovementAxis());
            EngineLoop.Step();
        }
        Assert.True(ship.mapPosition.y > 45);
        Assert.Equal(40, ship.mapPosition.x, 1);

        Vector2 before = ship.mapPosition;
        map.OnPointerClick(new PointerEventData(EventSystem.current) { pressPosition = new Vector2(Screen.width / 2, Screen.height / 2) });
        EngineLoop.Run(90);
        Assert.True(Vector2.Distance(before, ship.mapPosition) > 50);
        Assert.Equal(ship.maxFuel - ship.getFuelConsumptionPerSecond(Profile.getInstance()) * 3.5f, ship.currentFuel, 1);
        Assert.Equal(3.5f, s.timer.WeekPercentageComplete() * InGameTimer.DAYS_IN_WEEK * InGameTimer.DAY_LENGTH, 1);
        Assert.Contains(true, s.currentMap.revealMap.revealed);
    }

    [Fact]
    public void FastForwardRunsTimeFourTimesAsFastAndAnEmptyTankIsTowedToPortForAFee()
    {
        MapWindow map = Sail(new GatherGoldWincondition(1000, true));
        GameSession s = Profile.getInstance().activeSession;
        ShipData ship = s.getPlayerShip();
        map.FFEnable();
        EngineLoop.Run(30);
        map.FFDisable();
        Assert.Equal(4, s.timer.WeekPercentageComplete() * InGameTimer.DAYS_IN_WEEK * InGameTimer.DAY_LENGTH, 1);
        Assert.Equal(ship.maxFuel - ship.getFuelConsumptionPerSecond(Profile.getInstance()) * 4, ship.currentFuel, 1);

        // Sailing on burns the last fuel; the click that follows goes nowhere and the tow is offered.
        map.OnPointerClick(new PointerEventData(EventSystem.current) { pressPosition = new Vector2(Screen.width, Screen.height) });
        EngineLoop.Run(30 * 15);
        Assert.Equal(0, ship.currentFuel);
        Assert.True(map.towButton.gameObject.activeSelf);
        Vector2 stranded = ship.mapPosition;
        map.OnPointerClick(new PointerEventData(EventSystem.current) { pressPosition = Vector2.zero });
        EngineLoop.Run(30);
        Assert.Equal(stranded, ship.mapPosition);

        int gold = Gold();
        Assert.Equal(string.Format(TranslationHandler.Translate("button_tow_back"), 10 + gold / 10), map.towButtonText.text);
        map.TowToPort();
        Assert.Equal(gold - 10 - gold / 10, Gold());
        for (int i = 0; i < 120 && TestWorld.loadedScene != "MapScene"; i++)
        {
            EngineLoop.Run(30);
        }
        Assert.Equal("MapScene", TestWorld.loadedScene);
        Assert.Equal(36, s.islandId);
    }

    static Vector2 FindClock()
    {
        return UnityEngine.Object.FindObjectsOfType<WeekClockIndicator>()[0].weekClockImage.rectTransform.anchoredPosition;
    }
}
