/*
 * Tests drive the start flow and the main menu's screens as a player would: they call a screen's
 * handlers, advance frames with EngineLoop.Run so transitions and delays can finish, and then
 * check the current menu, the loaded scene and the profile. Shared singletons such as
 * MenuManager.currentManager, ModalMenu.currentMenu, MainMenuScene.instance and
 * Profile.preliminaryLanguage carry state between those calls. TestWorld.Fresh resets the world,
 * and TestWorld.NewRun starts the game again from the saved file. That lets a test prove a change
 * was persisted, not just held in memory. MainMenu and StartedSlot build the usual starting
 * states.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The start and the main menu's screens, in their scenes.</summary>
public class MainMenuTests
{
    /// <summary>The scene's screen of that type, shown or hidden.</summary>
    static T Find<T>() where T : Component
    {
        // Passing true includes inactive children, so hidden screens are found too. The search
        // covers every built scene and returns the first match; First throws if no scene has the
        // type.
        return Scenes.built.SelectMany(go => go.GetComponentsInChildren<T>(true)).First();
    }

    /// <summary>A fresh profile whose language is chosen, on the main menu.</summary>
    static Profile MainMenu()
    {
        Profile profile = TestWorld.Fresh();
        // A language set beforehand keeps the new run from opening the language choice, which a
        // first run shows when it has no profile file.
        Profile.preliminaryLanguage = "english";
        profile.Save(false);
        TestWorld.NewRun();
        // The profile is fetched again after NewRun because the run loads its own instance, and
        // callers must work with that one rather than the one from Fresh.
        return Profile.getInstance();
    }

    /// <summary>A started gold-mode game in the slot.</summary>
    static GameSession StartedSlot(Profile profile, int slot)
    {
        // The 150 gold appears later as the slot's gold line in the save-slot list.
        profile.PrepareNewSession(slot, true, new GameSession.SessionSettings(ShipData.SHIP_TYPE.STARTER, 150, true));
        // The 8 by 8 map has a gold goal of 5000.
        profile.activeSession.AssignMap(MapGenerator.Generate(8, 8, new GameMap.MapSettings { wincondition = new GatherGoldWincondition(5000, true) }));
        // Only a started slot counts as a saved game; the slot list shows a delete button just for
        // these.
        profile.activeSession.gameStarted = true;
        return profile.activeSession;
    }

    [Fact]
    public void FirstRunAsksTheLanguageThenTheStartGoesToTheMainMenu()
    {
        TestWorld.Fresh();
        // Removing the saved profile makes the next run behave as a first run, which stays in
        // LoadingScene with the language choice open.
        File.Delete(Path.Combine(Application.persistentDataPath, "profile.sav"));
        TestWorld.NewRun();
        Assert.Equal("LoadingScene", TestWorld.loadedScene);
        Assert.True(MenuManager.currentManager.isOpen(Find<LanguageChoiceMenu>().menu));

        Find<LanguageChoiceMenu>().SelectLanguage("english");
        // Three frames give the scene change time to finish.
        EngineLoop.Run(3);
        Assert.Equal("MainMenuScene", TestWorld.loadedScene);
        Assert.Same(MainMenuScene.instance.menu, MenuManager.currentManager.getCurrentMenu());

        // The choice is kept: the next run goes straight on.
        TestWorld.NewRun();
        // The new run reads the language back from the saved profile.
        Assert.Equal("english", Profile.preliminaryLanguage);
        Assert.Equal("MainMenuScene", TestWorld.loadedScene);
    }

    [Fact]
    public void SaveSlotsShowEachSlotsStateAndDeleteOnlyStartedOnes()
    {
        Profile profile = MainMenu();
        StartedSlot(profile, 1);

        MainMenuScene.instance.OpenSaveSlots();
        // Thirty frames let the menu transition complete before its state is checked.
        EngineLoop.Run(30);
        SessionChoiceMenu slots = MainMenuScene.instance.sessionChoiceMenu;
        Assert.Same(slots.profileSelectionMenu, MenuManager.currentManager.getCurrentMenu());
        Assert.Equal(TranslationHandler.Translate("start_new_game"), slots.profileDataDisplay[0].info.text);
        Assert.EndsWith(string.Format(TranslationHandler.Translate("game_gold"), 150), slots.profileDataDisplay[1].info.text);
        // There are three slots, and only slot 1 was started, so only its delete button is active.
        Assert.Equal(new[] { false, true, false }, slots.deleteProfileButtons.Select(b => b.gameObject.activeSelf));

        slots.BackToMain();
        EngineLoop.Run(30);
        Assert.Same(MainMenuScene.instance.menu, MenuManager.currentManager.getCurrentMenu());
    }

    [Fact]
    public void NewGameInAnEmptySlotChoosesModeLengthAndTutorialWithTextsThatFollow()
    {
        MainMenu();
        SessionChoiceMenu slots = MainMenuScene.instance.sessionChoiceMenu;
        // Picking an empty slot opens mode setup for that slot, with activeGameIndex 2, instead of
        // loading a game.
        slots.SelectGame(2);
        EngineLoop.Run(30);
        ModeSetupMenu mode = slots.modeSelectionMenu;
        Assert.Same(mode.menu, MenuManager.currentManager.getCurrentMenu());
        Assert.Equal(2, mode.activeGameIndex);

        // The campaign shows no length; the gold mode shows its target, which follows the length, both ways round.
        Assert.Equal(TranslationHandler.Translate("objective_campaign_name"), mode.modeTypeText.text);
        Assert.Equal("-", mode.modeLengthText.text);
        // Two backward steps from the campaign reach the gold mode.
        mode.SwapModeBack();
        mode.SwapModeBack();
        Assert.Equal(TranslationHandler.Translate("objective_gold_name"), mode.modeTypeText.text);
        Assert.Equal("5000", mode.modeLengthText.text);
        Assert.Equal(string.Format(TranslationHandler.Translate("objective_gold"), 5000), mode.modeDescription.text);
        // Reducing from the shortest length, 5000, wraps round to the longest, 25000.
        mode.ReduceLength();
        Assert.Equal("25000", mode.modeLengthText.text);
        // Two forward steps from 25000 wrap through the start and land on 10000.
        mode.SwapLength();
        mode.SwapLength();
        Assert.Equal("10000", mode.modeLengthText.text);

        // The length is kept on a mode change, and every mode with lengths has it.
        mode.SwapModeBack();
        Assert.Equal(TranslationHandler.Translate("objective_fish_name"), mode.modeTypeText.text);
        // The fish mode keeps the length step reached in gold mode and shows its own value for it,
        // 800.
        Assert.Equal("800", mode.modeLengthText.text);
        mode.SwapTutorial();
        Assert.Equal(string.Format(TranslationHandler.Translate("game_replay_tutorial"), TranslationHandler.Translate("yes")), mode.tutorialText.text);
    }

    /// <summary>
    /// Each goal index gives its condition type and map width: the campaign uses a 10-wide map and
    /// the other modes use 8.
    /// </summary>
    [Theory]
    [InlineData(0, Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE, 10)]
    [InlineData(1, Wincondition.ConditionType.BUILD_A_LIGHTHOUSE, 8)]
    [InlineData(2, Wincondition.ConditionType.SUPPLY_INNS, 8)]
    [InlineData(3, Wincondition.ConditionType.FEED_THE_MONSTER, 8)]
    [InlineData(4, Wincondition.ConditionType.GET_RICH, 8)]
    public void StartGameMakesASessionWithItsMapGoalAndTutorialStepThenLoadsTheIsland(int index, Wincondition.ConditionType type, int size)
    {
        Profile profile = MainMenu();
        ModeSetupMenu mode = MainMenuScene.instance.sessionChoiceMenu.modeSelectionMenu;
        // Setting the fields directly skips the menu clicks, and slot 1 decides where the new
        // session is stored.
        mode.activeGameIndex = 1;
        mode.conditionIndex = index;
        // The tutorial replay is turned on only for the campaign.
        mode.replayTutorial = index == 0;
        mode.StartGame();

        GameSession session = profile.sessions[1];
        Assert.Same(session, profile.activeSession);
        Assert.True(session.gameStarted);
        Assert.Equal(type, session.currentMap.gamemodeSettings.wincondition.conditionType);
        Assert.Equal(size, session.currentMap.mapTileWidth);
        // The session lacks the "SD" flag exactly when the tutorial replay was chosen.
        Assert.Equal(index == 0, !session.hasFlag("SD"));
        EngineLoop.Run(40);
        Assert.Equal("MapScene", TestWorld.loadedScene);
    }

    [Fact]
    public void SandboxSetupStartsASessionWithTheChosenShipGoldUpkeepAndMapSize()
    {
        Profile profile = MainMenu();
        ModeSetupMenu mode = MainMenuScene.instance.sessionChoiceMenu.modeSelectionMenu;
        // Index 5 does not start a game; StartGame opens the sandbox setup instead.
        mode.conditionIndex = 5;
        mode.SwapLength();
        mode.StartGame();
        EngineLoop.Run(30);
        SandboxSetupMenu sandbox = mode.sandboxMenu;
        Assert.Same(sandbox.menu, MenuManager.currentManager.getCurrentMenu());

        // Starting from the default settings, these steps should give the TINY ship, 1000 gold, an
        // upkeep multiplier of 2, prices that are not stable and free FF, all of which the asserts
        // below check.
        sandbox.NextShip();
        sandbox.SwapGold(-1);
        sandbox.SwapGold(-1);
        sandbox.NextMaintenance();
        sandbox.TogglePrices();
        sandbox.OnStablePricesToggle();
        sandbox.ToggleFF();
        sandbox.OnFFToggle();
        Assert.Equal(string.Format(TranslationHandler.Translate("starting_gold"), 1000), sandbox.goldText.text);
        // Confirming creates the session at once, so it can be checked before the scene loads.
        sandbox.ConfirmStart();

        GameSession session = profile.activeSession;
        Assert.Equal(8, session.currentMap.mapTileWidth);
        Assert.Equal(Wincondition.ConditionType.NONE, session.currentMap.gamemodeSettings.wincondition.conditionType);
        Assert.Equal(ShipData.SHIP_TYPE.TINY, session.getPlayerShip().shipType);
        Assert.Equal(1000, session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
        Assert.Equal((false, 2f, true), (session.sessionSettings.stablePrices, session.sessionSettings.maintenanceCostMultiplier, session.sessionSettings.freeFF));
        EngineLoop.Run(40);
        Assert.Equal("MapScene", TestWorld.loadedScene);
    }

    [Fact]
    public void ASavedSlotContinuesInANewRunAndLoadsItsScreen()
    {
        Profile profile = MainMenu();
        // The saved screen decides which scene loads when the slot is continued, here
        // NavigationScene.
        StartedSlot(profile, 0).currentScreen = GameSession.CURRENT_SCREEN.NAVIGATION;
        // Save is called so NewRun reloads this slot from the file.
        profile.Save();

        profile = TestWorld.NewRun();
        MainMenuScene.instance.sessionChoiceMenu.SelectGame(0);
        EngineLoop.Run(15);
        // Choosing a started slot asks for confirmation first. The dialog is answered only after
        // the 15 frames have passed, because it ignores answers during its delay.
        ModalMenu.currentMenu.Confirm();
        Assert.Same(profile.sessions[0], profile.activeSession);
        EngineLoop.Run(40);
        Assert.Equal("NavigationScene", TestWorld.loadedScene);
    }

    [Fact]
    public void DeletingASlotAsksFirstAndLeavesAFreshSlot()
    {
        Profile profile = MainMenu();
        StartedSlot(profile, 0);
        profile.Save();
        SessionChoiceMenu slots = MainMenuScene.instance.sessionChoiceMenu;

        // "No" keeps it, also on the next start.
        slots.DeleteSlot(0);
        EngineLoop.Run(15);
        ModalMenu.currentMenu.Cancel();
        profile = TestWorld.NewRun();
        // The slot is still started after a reload, so cancelling wrote no deletion.
        Assert.True(profile.sessions[0].gameStarted);

        // The new run replaced the scene, so the menu is fetched again.
        slots = MainMenuScene.instance.sessionChoiceMenu;
        slots.DeleteSlot(0);
        EngineLoop.Run(15);
        ModalMenu.currentMenu.Confirm();
        Assert.False(profile.sessions[0].gameStarted);
        Assert.False(slots.deleteProfileButtons[0].gameObject.activeSelf);
        // The cleared slot stays cleared after another reload from disk.
        Assert.False(TestWorld.NewRun().sessions[0].gameStarted);
    }

    [Fact]
    public void SettingsAreSavedWithTheProfileAndTheFullResetWipesIt()
    {
        Profile profile = MainMenu();
        MainMenuScene.instance.OpenSettings();
        EngineLoop.Run(30);
        SettingsMenu settings = MainMenuScene.instance.settingsMenu;
        Assert.Same(settings.menu, MenuManager.currentManager.getCurrentMenu());
        // Setting a slider's value alone does not store anything, so each change handler is called
        // after it.
        settings.soundSlider.value = 0.25f;
        settings.ChangeSoundVolume();
        settings.musicSlider.value = 0.5f;
        settings.ChangeMusicVolume();
        // A volume of 0.25 is shown as 25.
        Assert.Equal(string.Format(TranslationHandler.Translate("sound_volume"), 25), settings.soundText.text);
        Assert.Equal(0.5f, MusicHandler.currentHandler.musicSource.volume);
        GameSettingsMenu game = Find<GameSettingsMenu>();
        game.Open();
        game.showWeeklySummaryToggle.isOn = false;
        game.ChangeWeeklyStatus();
        game.Close();
        GraphicSettingsMenu graphics = Find<GraphicSettingsMenu>();
        Display[] monitors = Display.displays;
        // A second display is faked so that display index 1 is valid; the real list is restored
        // once the monitor has been applied.
        Display.displays = new[] { monitors[0], new Display() };
        graphics.Open();
        graphics.framerateCapSlider.value = 3;
        graphics.ChangeFramerateCap();
        graphics.displaySlider.value = 1;
        graphics.ChangeDisplay();
        graphics.ApplyMonitor();
        graphics.Close();
        Display.displays = monitors;
        EngineLoop.Run(15);
        settings.Close();
        EngineLoop.Run(30);
        Assert.Same(MainMenuScene.instance.menu, MenuManager.currentManager.getCurrentMenu());

        profile = TestWorld.NewRun();
        // The sound and music volumes, the weekly summary choice, the frame-limit index and the
        // display index all come back from the save in a new run.
        Assert.Equal((0.25f, 0.5f, false, 3, 1), (profile.settings.soundVolume, profile.settings.musicVolume, profile.settings.showWeeklySummary, profile.settings.frameLimitIndex, profile.settings.displayIndex));

        // Two questions first; the second's second answer resets.
        StartedSlot(profile, 2);
        profile.Save();
        MainMenuScene.instance.settingsMenu.ConfirmFullDataReset();
        EngineLoop.Run(15);
        // Cancelling the first question does not abort the reset; it leads on to the second
        // question.
        ModalMenu.currentMenu.Cancel();
        EngineLoop.Run(15);
        ModalMenu.currentMenu.Cancel();
        EngineLoop.Run(3);
        profile = TestWorld.NewRun();
        // A sound volume of 1 and a cleared slot 2 show that both the settings and the slots were
        // wiped.
        Assert.Equal(1f, profile.settings.soundVolume);
        Assert.False(profile.sessions[2].gameStarted);
    }

    [Fact]
    public void CreditsOpenScrollTheirTextAfterTheSlideInAndClose()
    {
        MainMenu();
        CreditsMenu credits = MainMenuScene.instance.credits;
        RectTransform text = credits.creditsText.rectTransform;
        // A height of 600 gives the text room to scroll.
        text.sizeDelta = new Vector2(0, 600);

        MainMenuScene.instance.OpenCredits();
        Assert.True(MenuManager.currentManager.isOpen(credits.creditMenu));
        EngineLoop.Run(10);
        // After 10 frames the text still sits at its start position, -100, because the slide-in is
        // not over.
        Assert.Equal(-100, text.anchoredPosition.y);
        EngineLoop.Run(30);
        // Thirty more frames move it up by 20 to 30 units.
        Assert.InRange(text.anchoredPosition.y, -100 + 20, -100 + 30);

        credits.Close();
        EngineLoop.Run(15);
        Assert.Same(MainMenuScene.instance.menu, MenuManager.currentManager.getCurrentMenu());
        // Closing the credits deactivates their object as well as closing the menu.
        Assert.False(credits.gameObject.activeSelf);
    }

    [Fact]
    public void TheDialogAnswersOnlyAfterItsDelayAndCallsTheChosenCallback()
    {
        MainMenu();
        string answer = null;
        ModalMenu.currentMenu.Show("?", "yes", "no", () => answer = "yes", () => answer = "no");
        Assert.Same(ModalMenu.currentMenu, MenuManager.currentManager.getCurrentMenu());
        ModalMenu.currentMenu.Confirm();
        // A confirm given at once is ignored, so no callback runs.
        Assert.Null(answer);
        EngineLoop.Run(15);
        ModalMenu.currentMenu.Cancel();
        // Cancel runs only the "no" callback and returns to the main menu.
        Assert.Equal("no", answer);
        Assert.Same(MainMenuScene.instance.menu, MenuManager.currentManager.getCurrentMenu());

        // A dialog shown while the game is paused answers after the same delay.
        Time.timeScale = 0;
        ModalMenu.currentMenu.Show("?", "yes", "no", () => answer = "yes", () => answer = "no");
        // The delay still runs out in 15 frames while the time scale is 0.
        EngineLoop.Run(15);
        ModalMenu.currentMenu.Confirm();
        // The time scale is restored before the assert, so a failure does not leave time paused
        // for other tests.
        Time.timeScale = 1;
        Assert.Equal("yes", answer);

        ToastPanel.activeToastPanel.Show("saved");
        // The toast's text is set as soon as it is shown.
        Assert.Equal("saved", ToastPanel.activeToastPanel.toastText.text);
    }
}
