/*
 * Each test opens a screen the way an island building would and checks the session changes that
 * result, such as gold, the player's ship, hold contents, flags, quests, skill levels and mansion
 * tiles. Island loads "MapScene" with a 1,000,000 gold goal and optional extra gold without
 * running any frames. Office appends a caravan office tile to the island. Option feeds a tile's
 * building options into the active BuildingInteractionMenu and clicks the line with the given
 * label. Answer settles the ModalMenu that an action opens. A typical chain is: Option or a menu's
 * Show opens a screen, an action on it opens a dialog, Answer confirms or cancels it, and then the
 * assertions read the session.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestWorld;

/// <summary>The island's screens opened as its buildings open them: ships, modules, the caravan office, quests and the
/// journal, skills, the mansion and the melody minigames.</summary>
public class IslandScreensTests
{
    /// <summary>
    /// No frames are run here, unlike Docked in the scene tests; tests that need time to pass run
    /// frames themselves.
    /// </summary>
    static ResourceGatheringSceneControls Island(out GameSession session, int gold = 0)
    {
        session = TestWorld.NewGame(new GatherGoldWincondition(1000000, true));
        // The default of 0 leaves the starting gold unchanged.
        session.resources.ChangeMoneyBy(gold);
        Scenes.Load("MapScene");
        return ResourceGatheringSceneControls.instance;
    }

    static ShippingOfficeTileStruct Office(GameSession s)
    {
        // The office is created with 0 as its second argument and appended to the player's current
        // island.
        var office = (ShippingOfficeTileStruct)BuildingProcessorFactory.CreateTileStruct("ixnenex_caravan_office", 0, s.islandId);
        s.currentMap.islands[s.islandId].AddTile(office);
        return office;
    }

    /// <summary>Opens the building's menu and clicks its line with that text, then lets the menu close.</summary>
    static void Option(IslandTileStruct tile, string text)
    {
        // Init is given the tile's options directly, so no walking up to the building is needed.
        BuildingInteractionMenu.activeMenu.Init(BuildingProcessorFactory.GetTileProcessor(tile).getBuildingOptions());
        // Single throws if no line, or more than one line, has exactly that label.
        BuildingInteractionMenu.activeMenu.optionHolder.GetComponentsInChildren<Button>().Single(b => b.GetComponentInChildren<TMPro.TextMeshProUGUI>().text == text).onClick.Invoke();
        EngineLoop.Run(30);
    }

    /// <summary>Answers the open dialog yes (or no) once it takes input, then lets its action run.</summary>
    static void Answer(bool yes = true)
    {
        // The dialog takes input only after these frames, and the 30 frames afterwards let the
        // chosen action finish.
        EngineLoop.Run(15);
        if (yes)
        {
            ModalMenu.currentMenu.Confirm();
        }
        else
        {
            ModalMenu.currentMenu.Cancel();
        }
        EngineLoop.Run(30);
    }

    [Fact]
    public void ABoughtShipIsPaidAndTheOldOneSoldForFortyPercentOfItsPrice()
    {
        ResourceGatheringSceneControls rc = Island(out GameSession s, 100000);
        Office(s);
        ShipData old = s.getPlayerShip();
        // The shipyard is already on the island, and its availableShipList is the list the
        // purchase menu pages through.
        var shipyard = (ShipVendorTileStruct)s.currentMap.islands[s.islandId].GetFirstTileWithType("ixnenex_shipshop");
        int gold = Gold(s);

        Option(shipyard, TranslationHandler.Translate("buy_ship"));
        // One step right selects the second ship, index 1.
        rc.shipPurchaseMenu.GoRight();
        ShipData sold = shipyard.availableShipList[1];
        Assert.Equal(TranslationHandler.Translate(ShipData.ShipTypeToSizeString(sold.shipType)), rc.shipPurchaseMenu.shipStatsDisplay.shipSize.text);
        rc.shipPurchaseMenu.ConfirmPurchase();
        Answer();
        ShipPurchasedMenu bought = rc.shipPurchaseMenu.purchasedShipMenu;
        Assert.True(bought.gameObject.activeInHierarchy);
        // The old ship sells for 40% of its price, rounded; for example, 1234 gives 493.6, which
        // rounds to 494.
        Assert.Equal(string.Format(TranslationHandler.Translate("sell_old_ship"), Mathf.RoundToInt(old.shipPrice * 0.4f)), bought.sellOldShipLabel.text);
        bought.SellOldShip();
        EngineLoop.Run(60);

        // Net gold equals the starting gold, minus the new ship's price, plus the rounded sale of
        // the old ship.
        Assert.Equal(gold - sold.shipPrice + Mathf.RoundToInt(old.shipPrice * 0.4f), Gold(s));
        // The new ship is read back through the profile's active session.
        Assert.Equal(sold.shipType, Profile.getInstance().activeSession.getPlayerShip().shipType);
        Assert.Equal("MapScene", TestWorld.loadedScene);
    }

    [Fact]
    public void AShipIsRefusedWithoutTheGoldAndTheNewOrOldOneCanBeParkedAtACaravanOffice()
    {
        ResourceGatheringSceneControls rc = Island(out GameSession s);
        ShipData old = s.getPlayerShip();
        ShipData[] ships = { ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.MEDIUM) };
        rc.shipPurchaseMenu.Show(old, ships);
        // Gold is zeroed after Show, so the refusal comes from ConfirmPurchase's own check.
        s.resources.ChangeMoneyBy(-Gold(s));
        rc.shipPurchaseMenu.ConfirmPurchase();
        Assert.Equal(TranslationHandler.Translate("cant_afford_ship"), Toast());
        // A refused purchase leaves the very same ship instance in use.
        Assert.Same(old, s.getPlayerShip());

        s.resources.ChangeMoneyBy(100000);
        ShippingOfficeTileStruct office = Office(s);
        rc.shipPurchaseMenu.ConfirmPurchase();
        Answer();
        rc.shipPurchaseMenu.purchasedShipMenu.CaravanNewShip();
        // Parking the new ship at the office keeps the old ship in use and places the bought one
        // in the office list.
        Assert.Same(old, s.getPlayerShip());
        Assert.Equal(ShipData.SHIP_TYPE.MEDIUM, office.availableShipList.Single().shipType);
        // Gold had been zeroed, so 100000 minus the price is all that remains.
        Assert.Equal(100000 - ships[0].shipPrice, Gold(s));

        rc.shipPurchaseMenu.Show(old, ships);
        rc.shipPurchaseMenu.ConfirmPurchase();
        Answer();
        rc.shipPurchaseMenu.purchasedShipMenu.CaravanOldShip();
        // Parking the old ship instead makes the bought ship the player's ship and appends the old
        // one as the office's second entry.
        Assert.Equal(ShipData.SHIP_TYPE.MEDIUM, s.getPlayerShip().shipType);
        Assert.Same(old, office.availableShipList[1]);
    }

    static void Install(ShipModuleUpgradeMenu menu, ShipData.SHIP_ADDON addon)
    {
        // Slot (0, 0) is chosen first, then the part button whose upgrade_key matches, then the
        // dialog is confirmed.
        menu.ChooseModule(0, 0);
        menu.moduleMenu.GetComponentsInChildren<UpgradePartButton>().Single(b => b.upgrade_key == addon).OnPress();
        Answer();
    }

    [Fact]
    public void AModuleFittedAtTheWorkshopTakesItsCostFromTheHold()
    {
        ResourceGatheringSceneControls rc = Island(out GameSession s);
        ResourceContainer hold = s.getPlayerShip().mainShipContainer;
        hold.Clear();
        // Ten lumber and two dyes, each in stacks of up to 100.
        hold.Add("res_lumber", 10, 100);
        hold.Add("res_dyes", 2, 100);

        rc.shipInfoMenu.Show(s.getPlayerShip());
        rc.shipUpgradeMenu.Show(s.getPlayerShip(), new List<ShipData.SHIP_ADDON> { ShipData.SHIP_ADDON.NONE, ShipData.SHIP_ADDON.SAILS });
        EngineLoop.Run(15);
        Install(rc.shipUpgradeMenu, ShipData.SHIP_ADDON.SAILS);

        Assert.Equal(ShipData.SHIP_ADDON.SAILS, s.getPlayerShip().addonSlots[0].addon);
        // Sails cost 8 lumber and both dyes here: 10 - 8 leaves 2 lumber, and 2 - 2 leaves no
        // dyes.
        Assert.Equal(2, hold.CountAmount("res_lumber"));
        Assert.Equal(0, hold.CountAmount("res_dyes"));
        Assert.Equal(TranslationHandler.Translate("module_sails"), rc.shipUpgradeMenu.slotMenu.rows[0][0].GetComponent<ExistingPartButton>().partName.text);
        // The open ship panel shows the fitted module.
        Assert.Contains(TranslationHandler.Translate("module_sails"), rc.shipInfoMenu.GetComponentsInChildren<ExistingPartButton>().Select(b => b.partName.text));
    }

    [Fact]
    public void AModuleIsRefusedWithoutItsGoodsOrWhenAUniqueOneIsFittedAndTheFreeModuleFlagPaysOnce()
    {
        ResourceGatheringSceneControls rc = Island(out GameSession s);
        s.getPlayerShip().mainShipContainer.Clear();
        rc.shipUpgradeMenu.Show(s.getPlayerShip(), new List<ShipData.SHIP_ADDON> { ShipData.SHIP_ADDON.SAILS });
        EngineLoop.Run(15);
        Install(rc.shipUpgradeMenu, ShipData.SHIP_ADDON.SAILS);
        // With an empty hold the install is refused and slot 0 stays empty.
        Assert.Equal(TranslationHandler.Translate("cant_afford_upgrades"), Toast());
        Assert.Equal(ShipData.SHIP_ADDON.NONE, s.getPlayerShip().addonSlots[0].addon);

        s.flagList.Add("FM");
        Install(rc.shipUpgradeMenu, ShipData.SHIP_ADDON.SAILS);
        Assert.Equal(ShipData.SHIP_ADDON.SAILS, s.getPlayerShip().addonSlots[0].addon);
        // With the "FM" flag, the install goes through without goods and the flag is removed.
        Assert.False(s.hasFlag("FM"));

        s.flagList.Add("FM");
        Install(rc.shipUpgradeMenu, ShipData.SHIP_ADDON.SAILS);
        // The second install of the same module is refused, and because it is refused the "FM"
        // flag is not used up.
        Assert.Equal(TranslationHandler.Translate("only_one_module_of_that_type_allowed"), Toast());
        Assert.True(s.hasFlag("FM"));
    }

    [Fact]
    public void TheCaravanOfficeSellsAShipForFortyPercentShowsItsStorageAndPlotsItsRoute()
    {
        ResourceGatheringSceneControls rc = Island(out GameSession s);
        ShippingOfficeTileStruct office = Office(s);
        office.AddShip(ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.MEDIUM));
        office.AddShip(ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.SMOL));
        // The SMOL ship at index 1 is the one expected to remain after the sale.
        ShipData kept = office.availableShipList[1];
        int gold = Gold(s);

        rc.shipFleetMenu.Show(office);
        EngineLoop.Run(15);
        ShipFleetMenuButton[] buttons = Object.FindObjectsOfType<ShipFleetMenuButton>();
        Assert.Equal(2, buttons.Length);
        // This assumes buttons[0] belongs to the MEDIUM ship, which the sale amount checked below
        // depends on.
        buttons[0].OnClickSell();
        Answer();
        // The expected gold uses a fresh MEDIUM ship's price, so it relies on ShipGenerator giving
        // that type the same price each time.
        Assert.Equal(gold + Mathf.RoundToInt(ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.MEDIUM).shipPrice * 0.4f), Gold(s));
        Assert.Same(kept, office.availableShipList.Single());
        ShipFleetMenuButton left = Object.FindObjectsOfType<ShipFleetMenuButton>().Single();

        left.OnClickStorage();
        // A storage view now shows the remaining ship's own hold.
        Assert.Contains(Object.FindObjectsOfType<ResourceContainerUI>(), ui => ui.currentContainer == kept.mainShipContainer);
        left.OnClickSetRoutes();
        EngineLoop.Run(30);
        Assert.True(rc.shipFleetMenu.map.gameObject.activeInHierarchy);
    }

    /// <summary>The skill window with one skill's button under it, as the scene holds them.</summary>
    static SkillUpgradeButton SkillButton(CharacterSkillWindow window, string skill)
    {
        var go = new GameObject(skill);
        // The object is built inactive, so in Unity the button's Awake and OnEnable run only on
        // SetActive(true), after skill_id and the parent have been set.
        go.SetActive(false);
        go.AddComponent<SkillUpgradeButton>().skill_id = skill;
        go.transform.SetParent(window.transform);
        go.SetActive(true);
        return go.GetComponent<SkillUpgradeButton>();
    }

    [Fact]
    public void ASparePointLevelsASkillAndTheBadgeCountsTheSparePoints()
    {
        ResourceGatheringSceneControls rc = Island(out GameSession s);
        UnspentSkillpointDisplay badge = Object.FindObjectsOfType<UnspentSkillpointDisplay>().Single();
        // With no spare points the badge is hidden by a zero scale.
        Assert.Equal(Vector3.zero, badge.transform.localScale);
        // 20 experience gives exactly one spare point, which the badge shows as "1" at full scale.
        s.captain.captainExp.GainExp(20);
        Assert.Equal("1", badge.displayText.text);
        Assert.Equal(Vector3.one, badge.transform.localScale);

        rc.characterPerkWindow.gameObject.SetActive(true);
        SkillUpgradeButton button = SkillButton(rc.characterPerkWindow, GameSkills.FARMER_SKILL_ID);
        // Show(true) allows spending points; the refusal test uses Show(false) to get the giants
        // refusal.
        rc.characterPerkWindow.Show(true);
        EngineLoop.Run(15);
        button.OnPress();

        Assert.Equal(1, s.captain.gameSkills.GetSkillLevel(GameSkills.FARMER_SKILL_ID));
        // The button reads level over maximum, "1/3", after one point.
        Assert.Equal("1/3", button.levelIndicator.text);
        Assert.Equal(TranslationHandler.Translate("you_feel_stronger"), Toast());
        Assert.Equal(Vector3.zero, badge.transform.localScale);
        // Spending the only point hides the badge again and the window reports 0 points left.
        Assert.Equal(string.Format(TranslationHandler.Translate("talent_points_remaining"), 0), rc.characterPerkWindow.spareKnwoledgePoints.text);
    }

    [Fact]
    public void ASkillPointIsRefusedWithNoneSpareOrAwayFromTheGiants()
    {
        ResourceGatheringSceneControls rc = Island(out GameSession s);
        rc.characterPerkWindow.gameObject.SetActive(true);
        SkillUpgradeButton button = SkillButton(rc.characterPerkWindow, GameSkills.FARMER_SKILL_ID);
        rc.characterPerkWindow.Show(true);
        button.OnPress();
        // With no spare point, the experience refusal comes first.
        Assert.Equal(TranslationHandler.Translate("get_more_experience"), Toast());

        s.captain.captainExp.GainExp(20);
        rc.characterPerkWindow.Show(false);
        button.OnPress();
        Assert.Equal(TranslationHandler.Translate("seek_knowledge_of_giants"), Toast());
        Assert.Equal(0, s.captain.gameSkills.GetSkillLevel(GameSkills.FARMER_SKILL_ID));
        // The refused press keeps the point spare and leaves the skill at level 0.
        Assert.Equal(1, s.captain.GetSparePoints());
    }

    [Fact]
    public void AQuestOfferTakenJoinsTheQuestsAndSendsItsPassengerToTheShipAndADeclinedOneDoesNot()
    {
        Island(out GameSession s);
        QuestOfferWindow offer = LocalMapScene.instance.questOfferWindow;
        QuestGenerator.Quest declined = QuestGenerator.GenerateLetterQuest(s.islandId, 0, s.islandId, 0);
        offer.Show(declined);
        EngineLoop.Run(15);
        offer.CancelQuest();
        EngineLoop.Run(30);
        // A declined offer is not added to the quest list, and the window closes.
        Assert.DoesNotContain(declined, s.questList);
        Assert.False(offer.gameObject.activeSelf);

        // A passenger's quest: taking it sends the passenger walking from the building to the ship.
        var passenger = QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.TAKE_PASSENGER;
        // The constructor's numeric arguments are passed as they stand; the only step is a
        // passenger step on this island.
        var taken = new QuestGenerator.MultiLayerQuest("letter_delivery_quest_name", s.islandId, 1, s.islandId, 0, 100, 10, 0, passenger,
            new[] { new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP("letter_delivery_quest_text", s.islandId, 0, passenger) }, "");
        offer.Show(taken);
        Assert.Equal(taken.GetName(), offer.questDisplay.questName.text);
        EngineLoop.Run(15);
        offer.TakeQuest();
        // TakeQuest adds the quest, and CancelQuest afterwards closes the window without undoing
        // that.
        offer.CancelQuest();
        EngineLoop.Run(30);
        Assert.Contains(taken, s.questList);
        Assert.False(offer.gameObject.activeSelf);
        // Exactly one walker is made, and it is found under the crew renderer.
        WaypointFollower walker = LocalMapScene.instance.crewRenderer.GetComponentsInChildren<WaypointFollower>().Single();
        EngineLoop.Run(900);
        // Within 900 frames the passenger reaches the docking ship's exact position and is then
        // deactivated.
        Assert.Equal(LocalMapScene.instance.dockingShip.transform.position, walker.transform.position);
        Assert.False(walker.gameObject.activeSelf);
    }

    [Fact]
    public void APassengersVisitHandedInWalksThePassengerToTheBuildingAndBackToTheShip()
    {
        GameSession s = TestWorld.NewGame(new GatherGoldWincondition(1000000, true));
        IslandTileStruct mill = BuildingProcessorFactory.CreateTileStruct("ixnenex_windmill", 0, s.islandId);
        // The mill is added before the load, so the renderer lays it out at
        // islandList[mill.tileId].
        s.currentMap.islands[s.islandId].AddTile(mill);
        Scenes.Load("MapScene");
        var visits = QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.PASSENGER_VISITS;
        var q = new QuestGenerator.MultiLayerQuest("quest_11_name", s.islandId, 0, s.islandId, 0, 100, 10, 0, visits, new[] {
            new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP("statue_visit_quest_step", s.islandId, mill.tileId, visits),
            new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP("statue_visit_quest_step", 0, 0, visits) }, "");
        s.AddQuest(q);
        // Handing in through the mill's option labelled with the quest name completes the first
        // step, moving currentStep to 1.
        Option(mill, q.GetName());
        Assert.Equal(1, q.currentStep);

        WaypointFollower walker = LocalMapScene.instance.crewRenderer.GetComponentsInChildren<WaypointFollower>().Single();
        Vector3 ship = LocalMapScene.instance.dockingShip.transform.position, building = LocalMapScene.instance.islandRenderer.islandList[mill.tileId].transform.position;
        float far = 0;
        // The walk ends when the walker deactivates or after 900 frames; the loop records its
        // farthest x distance from the ship.
        for (int i = 0; i < 900 && walker.gameObject.activeSelf; i++)
        {
            EngineLoop.Step();
            far = Mathf.Max(far, Mathf.Abs(walker.transform.position.x - ship.x));
        }
        // Precision 1 compares both distances rounded to one decimal, so the walker went as far as
        // the building before returning.
        Assert.Equal(Mathf.Abs(building.x - ship.x), far, 1);
        Assert.Equal(ship, walker.transform.position);
        Assert.False(walker.gameObject.activeSelf);
    }

    [Fact]
    public void AStoryQuestHandedInPaysItsRewardAndShowsTheItemGainedAfterTheDialogue()
    {
        Island(out GameSession s);
        IslandTileStruct tile = BuildingProcessorFactory.CreateTileStruct("ixnenex_windmill", 0, s.islandId);
        s.currentMap.islands[s.islandId].AddTile(tile);
        var step = QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.RESOURCE_DELIVERY;
        ResourceContainer wanted = new ResourceContainer(1);
        wanted.Add("res_wood", 3, 100);
        // The quest wants 3 wood and pays 500 gold, as the assertions below check; the other
        // arguments are passed as they stand.
        var q = new QuestGenerator.MultiLayerQuest("quest_5_name", s.islandId, 0, s.islandId, tile.tileId, 500, 10, 0, step, new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP[] {
            new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP_RESOUCE_DELIVERY("quest_5_name", s.islandId, tile.tileId, wanted) }, "sck");
        s.AddQuest(q);
        ResourceContainer hold = s.getPlayerShip().mainShipContainer;
        hold.Add("res_wood", 3, 100);
        int gold = Gold(s);

        Option(tile, q.GetName());

        Assert.True(q.wasCompleted());
        // Handing in takes all 3 wood from the hold.
        Assert.Equal(0, hold.CountAmount("res_wood"));
        Assert.Equal(gold + 500, Gold(s));
        // The test expects the "SB" flag to be set once the quest is handed in.
        Assert.True(s.hasFlag("SB"));
        IntroDialogMenu dialogue = ResourceGatheringSceneControls.instance.tutorialIntroMenu;
        Assert.Equal(TranslationHandler.Translate("quest_5_over"), dialogue.dialogText.text);
        dialogue.Confirm();
        ItemGainedMenu item = LocalMapScene.instance.itemMenu;
        // The item window opens only after the dialogue is confirmed, showing scrollBSprite.
        Assert.Same(item.scrollBSprite, item.gainedItemImage.sprite);
        Assert.True(item.gameObject.activeSelf);
        EngineLoop.Run(45);
        item.Hide();
        EngineLoop.Run(15);
        Assert.False(item.gameObject.activeSelf);
    }

    [Fact]
    public void TheMelodyIsCheckedNoteByNoteThenPlayedBackAndDoneOrCancelled()
    {
        Island(out GameSession s);
        SpellPlaying spell = LocalMapScene.instance.spellPlaying;
        int[] tune = LocalMapScene.GetNoteSequence(LocalMapScene.NOTE_SEQUENCE_TYPE.CARROT);
        int done = 0, cancelled = 0;
        // The done and cancelled counters record which of the two callbacks ran; the other
        // arguments are passed as they stand.
        spell.StartPlaying(tune, LocalMapScene.instance.carrotSheetSprite, () => done++, () => cancelled++, spell.sheet.DEFAULT_NOTE_POSITIONS, 0, -1, -1, 8, string.Empty);
        CarrotMinigameMenu carrot = CarrotMinigameMenu.carrotMenu;
        Assert.True(carrot.gameObject.activeSelf);
        EngineLoop.Run(15);

        // A wrong note starts the tune over: the rest of it then does not finish it (it ends on its first note).
        foreach (int note in new[] { tune[0], tune[1], (tune[2] + 1) % 5, tune[2], tune[3], tune[4] })
        {
            carrot.ButtonPress(note);
        }
        EngineLoop.Run(90);
        Assert.Equal(0, done);
        Assert.True(spell.sheet.gameObject.activeSelf);

        // This finishes the tune only because the last note pressed before it was taken as the
        // tune's opening note, so the remaining notes complete it.
        foreach (int note in tune.Skip(1))
        {
            carrot.ButtonPress(note);
        }
        // Completing the tune hides the sheet at once.
        Assert.False(spell.sheet.gameObject.activeSelf);
        carrot.CancelInput();
        EngineLoop.Run(90);
        Assert.Equal(1, done);
        // A CancelInput after completion ends the minigame with done counted and no cancel
        // callback.
        Assert.Equal(0, cancelled);
        Assert.False(carrot.gameObject.activeSelf);

        spell.StartPlaying(tune, LocalMapScene.instance.carrotSheetSprite, () => done++, () => cancelled++, spell.sheet.DEFAULT_NOTE_POSITIONS, 0, -1, -1, 8, string.Empty);
        // Escape during a new run cancels it, calling the cancel callback once.
        EngineLoop.Press("Escape");
        EngineLoop.Run(30);
        Assert.Equal(1, cancelled);
        Assert.False(carrot.gameObject.activeSelf);

        // The sheet slid away gives its notes back once: a note the pool hands out next is not the sheet's any more.
        spell.sheet.Hide();
        EngineLoop.Run(60);
        // The note lent from the pool after the first Hide must stay active when the sheet is
        // initialised and hidden a second time.
        GameObject lent = IxnenexPoolManager.Create(spell.sheet.noteImagePrefab, Vector3.zero, Quaternion.identity);
        spell.sheet.Init(spell.colorCodes, tune, false, LocalMapScene.instance.carrotSheetSprite, spell.sheet.DEFAULT_NOTE_POSITIONS, 0, 8, string.Empty);
        spell.sheet.Hide();
        EngineLoop.Run(60);
        Assert.True(lent.activeSelf);
    }

    /// <summary>
    /// Lines takes the text in the first cell of each journal row.
    /// </summary>
    static string[] Lines(QuestList journal) => journal.menu.rows.Select(r => r[0].GetComponentInChildren<TMPro.TextMeshProUGUI>().text).ToArray();

    [Fact]
    public void TheJournalListsQuestsGoalsLettersNotesAndItemsAndChoosesTheGoalToTrack()
    {
        GameSession s = TestWorld.NewGame(new MultipleConditions(4), 10);
        Scenes.Load("MapScene");
        QuestGenerator.Quest quest = QuestGenerator.GenerateLetterQuest(s.islandId, 0, s.islandId, 0);
        s.AddQuest(quest);
        // The letter variant is added to the static LETTER_VARIANTS dictionary under
        // "test_letter".
        Mail.LETTER_VARIANTS["test_letter"] = new Mail.LetterVariant("quest_5_over", "ash_name");
        Mail letter = new Mail("test_letter");
        s.playerMail.Add(letter);
        s.flagList.Add("SA");
        var mc = (MultipleConditions)s.currentMap.gamemodeSettings.wincondition;
        mc.allConditions[0].revealed = true;

        LetterDisplay display = LocalMapScene.instance.letterDisplay;
        display.Show(letter);
        Assert.Equal(TranslationHandler.Translate("quest_5_over"), display.letterText.text);
        EngineLoop.Run(15);
        display.Hide();
        // Hiding a shown letter marks it as read.
        Assert.True(letter.wasRead);

        ResourceGatheringSceneControls.instance.OpenQuestList();
        QuestList journal = ResourceGatheringSceneControls.instance.questList;
        // The quest tab lists the one quest, followed by the close line.
        Assert.Equal(new[] { quest.GetName(), TranslationHandler.Translate("cancel_interaction") }, Lines(journal));
        Assert.Equal(quest.GetDescription(), journal.questInfo.description.text);

        journal.SwitchToGoals();
        // Only conditions 0 and 3 appear as goals, then the close line.
        Assert.Equal(new[] { mc.allConditions[0].GetName(), mc.allConditions[3].GetName(), TranslationHandler.Translate("cancel_interaction") }, Lines(journal));
        Assert.Equal(3, journal.questListContainer.GetComponentsInChildren<TMPro.TextMeshProUGUI>().Length);
        journal.OnClickGoal(0, 0);
        // Clicking goal 0 makes it the tracked condition, and its progress text is shown.
        Assert.Equal(0, mc.currentlySelectedConditionIndex);
        Assert.Equal(mc.allConditions[0].getProgress(s), journal.goalDesc.text);

        journal.SwitchToLetters();
        journal.OnClickLetter(0, 0);
        // The letter's header is the translated sender given in its variant.
        Assert.Equal(TranslationHandler.Translate("ash_name"), journal.plainInfoHeader.text);

        journal.SwitchToNotes();
        journal.OnClickLetter(1, 0);
        Assert.Equal(TranslationHandler.Translate("res_sand"), journal.plainInfoHeader.text);

        journal.SwitchToItems();
        // The close button follows the last row's two items, in a cell of its own.
        Assert.Equal(new Vector2(50 + 2 * 96, -40 - 92 * 3), ((RectTransform)journal.menu.rows[3][2].transform).anchoredPosition);
        journal.OnClickLetter(0, 0);
        Assert.Equal(TranslationHandler.Translate("SA"), journal.plainInfoHeader.text);
        // The "SA" item opens its sound sheet with its own header.
        Assert.True(journal.soundSheet.gameObject.activeSelf);
        Assert.Equal(TranslationHandler.Translate("scroll_a_header"), journal.soundSheet.header.text);
        journal.CloseMenu(0, 0);
        EngineLoop.Run(15);
        Assert.False(journal.gameObject.activeSelf);
    }

    /// <summary>Points the mouse (at the screen's centre) at the mansion's bottom-left cell, then clicks there.</summary>
    static void ClickFirstCell(MansionDisplay display)
    {
        Vector3 grid = display.emptyTileUIContainer.transform.position;
        // The camera is placed 1 unit right of and above the first cell's corner, so the screen
        // centre falls inside that cell.
        Camera.main.transform.position = new Vector3(grid.x + display.GetTileZeroX() + 1f, grid.y + display.GetTileZeroY() + 1f, Camera.main.transform.position.z);
        EngineLoop.Press("Mouse0");
        EngineLoop.Run(3);
    }

    [Fact]
    public void TheMansionRedesignPlacesAndRemovesTilesShowsTheCostAndIsPaidOrDiscarded()
    {
        GameSession s = TestWorld.NewGame(new GatherGoldWincondition(1000000, true));
        IslandMapStruct island = s.currentMap.islands[s.islandId];
        // Clearing the tiles makes the mansion tile 0 and islandList[0].
        island.tiles.Clear();
        var mansion = (MansionTileStruct)BuildingProcessorFactory.CreateTileStruct("ixnenex_mansion", 0, s.islandId);
        island.AddTile(mansion);
        ResourceContainer hold = s.getPlayerShip().mainShipContainer;
        hold.Clear();
        // One lumber is exactly what a single placed tile costs here.
        hold.Add("res_lumber", 1, 50);
        Scenes.Load("MapScene");
        MansionTileSelector picker = ResourceGatheringSceneControls.instance.mansionTileSelector;
        void Redesign() => Option(mansion, TranslationHandler.Translate("redesign_mansion"));
        Redesign();
        MansionDisplay display = LocalMapScene.instance.islandRenderer.islandList[0].GetComponent<MansionDisplay>();
        Assert.True(picker.gameObject.activeSelf);

        // The picker's first row selects the tile to place.
        picker.menu.rows[0][0].onClick.Invoke();
        ClickFirstCell(display);
        // One placed tile adds 1 lumber to the redesign cost.
        Assert.Equal(1, display.mansionCosts["res_lumber"].amount);
        Assert.Equal("1 " + TranslationHandler.Translate("res_lumber") + " (1)", picker.mansionCostWindow.costText.text);
        picker.Close();
        // Declining the closing dialog discards the layout, so layer 0 stays empty and the lumber
        // is kept.
        Answer(false);
        Assert.Empty(mansion.layerTiles[0]);
        Assert.Equal(1, hold.CountAmount("res_lumber"));

        Redesign();
        picker.menu.rows[0][0].onClick.Invoke();
        ClickFirstCell(display);
        picker.Close();
        Answer();
        // Accepting stores the tile in cell 0 of layer 0 with value 1 and spends the lumber.
        Assert.Equal(new Dictionary<int, int> { [0] = 1 }, mansion.layerTiles[0]);
        Assert.Equal(0, hold.CountAmount("res_lumber"));

        Redesign();
        // Delete mode makes the same click remove the tile, and after accepting, the picker
        // closes.
        picker.EnableDeleteMode();
        ClickFirstCell(display);
        picker.Close();
        Answer();
        Assert.Empty(mansion.layerTiles[0]);
        Assert.False(picker.gameObject.activeSelf);
    }
}
