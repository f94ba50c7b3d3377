using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// One save slot's game: the world map, the player's ships, captain, money, economy, quests,
/// story flags, mail, clock and tutorial progress. Save writes it all and the reader constructor
/// reads it back in the same order.
/// </summary>
public class GameSession
{
    public enum CURRENT_SCREEN { ISLAND, NAVIGATION }

    /// <summary>
    /// Tutorial progress in play order; callers compare steps with &lt; and &gt;, and the value is
    /// saved as an int, so new steps go where they belong only before a save version bump.
    /// </summary>
    public enum TUTORIAL_STEP
    {
        START_SHOW_INTRO,
        GET_ORDER_FROM_UNCLE,
        FUEL_THE_SHIP,
        FUEL_THE_SHIP_WAIT,
        GET_GUILD_TASK,
        ASCEND_TO_BOARD_THE_BALLOON,
        GET_GUILD_TASK_WAIT,
        GET_PUFFIN_TASK,
        GOT_GUILD_TASK,
        BUILD_A_MAILBOX,
        SAIL_CALL,
        VISIT_MARKET,
        COMPLETE_QUEST,
        COMPLETE_QUEST_WAITING,
        COMPLETE_QUEST_IN_WOODCUTTER_ISLAND_WAITING,
        TASK_SELL,
        TASK_SELL_WAITING,
        TASK_SELL_DONE,
        END,
        TUTORIAL_OVER_COMPLETELY
    }

    /// <summary>
    /// Rules chosen when the game was set up: starting ship and gold, price drift, upkeep factor,
    /// free fast forward.
    /// </summary>
    public class SessionSettings
    {
        public ShipData.SHIP_TYPE startingShip;
        public int startingGold;
        public bool stablePrices;
        public float maintenanceCostMultiplier;
        public bool freeFF;

        public SessionSettings(ShipData.SHIP_TYPE _startingShip, int _startingGold, bool _stablePrices) : this(_startingShip, _startingGold, _stablePrices, 1, false)
        {
        }

        public SessionSettings(ShipData.SHIP_TYPE _startingShip, int _startingGold, bool _stablePrices, int _maintenanceCostMultiplier, bool _freeFF)
        {
            startingShip = _startingShip;
            startingGold = _startingGold;
            stablePrices = _stablePrices;
            maintenanceCostMultiplier = _maintenanceCostMultiplier;
            freeFF = _freeFF;
        }

        public SessionSettings(BinaryReader reader, int loadedSaveVer)
        {
            startingShip = (ShipData.SHIP_TYPE)reader.ReadInt32();
            startingGold = reader.ReadInt32();
            stablePrices = reader.ReadBoolean();
            maintenanceCostMultiplier = reader.ReadSingle();
            freeFF = reader.ReadBoolean();
        }

        public void Save(BinaryWriter writer)
        {
            writer.Write((int)startingShip);
            writer.Write(startingGold);
            writer.Write(stablePrices);
            writer.Write(maintenanceCostMultiplier);
            writer.Write(freeFF);
        }
    }

    /// <summary>
    /// Which ship panels were left open, restored when the menus open again.
    /// </summary>
    public class SessionPreferences
    {
        public bool bottomShipMenuOpen;
        public bool bottomShipCrewOpen;
        public bool bottomShipStorageOpen;
    }

    /// <summary>
    /// Quests are offered only while fewer quests than this are running.
    /// </summary>
    public const int MAX_ACTIVE_QUESTS = 5;
    /// <summary>
    /// Weekly pay of one crew member.
    /// </summary>
    public const float CREW_SALARY = 10f;
    /// <summary>
    /// Weekly upkeep of each island the player owns.
    /// </summary>
    public const float ISLAND_MAINTENANCE = 25f;
    /// <summary>
    /// Price of one unit of fuel burnt by caravans, charged with the weekly caravan upkeep.
    /// </summary>
    public const float CARAVAN_FUEL_PRICE = 1f;

    public SessionSettings sessionSettings;
    public SessionPreferences preferences;
    public bool gameStarted;
    public GameMap currentMap;
    public List<ShipData> ships;
    public Captain captain;
    public ResourceHolder resources;
    public Economy economy;
    public PriceDiscovery priceDiscovery;
    public InGameTimer timer;
    public List<QuestGenerator.Quest> questList;
    public List<string> flagList;
    public List<string> markedItems;
    public List<Mail> playerMail;
    public List<ResourceLoader.Resource> playerNotes;
    public CURRENT_SCREEN currentScreen;
    public TUTORIAL_STEP tutorialStep;
    /// <summary>
    /// Index in currentMap.islands of the island the ship is at.
    /// </summary>
    public int islandId;
    public bool dailyActionTaken;
    /// <summary>
    /// Fuel burnt by caravans since the last weekly charge.
    /// </summary>
    public float caravanFuelConsumed;

    /// <summary>
    /// A fresh, not yet started session: starting ship and gold from the settings, no map.
    /// </summary>
    public GameSession(SessionSettings _sessionSettings)
    {
        sessionSettings = _sessionSettings;
        preferences = new SessionPreferences();
        gameStarted = false;
        currentMap = null;
        ships = new List<ShipData>();
        ships.Add(ShipGenerator.GenerateShip(sessionSettings.startingShip));
        captain = new Captain();
        resources = new ResourceHolder(sessionSettings.startingGold);
        economy = new Economy();
        priceDiscovery = new PriceDiscovery();
        timer = new InGameTimer();
        questList = new List<QuestGenerator.Quest>();
        flagList = new List<string>();
        markedItems = new List<string>();
        playerMail = new List<Mail>();
        playerNotes = new List<ResourceLoader.Resource>();
        currentScreen = CURRENT_SCREEN.ISLAND;
        tutorialStep = TUTORIAL_STEP.START_SHOW_INTRO;
        islandId = 0;
        dailyActionTaken = false;
        caravanFuelConsumed = 0;
    }

    /// <summary>
    /// Reads a session in exactly the order Save writes it. A slot that was never started holds
    /// only its settings and loads as a fresh session.
    /// </summary>
    public GameSession(BinaryReader reader, int loadedSaveVer) : this(new SessionSettings(reader, loadedSaveVer))
    {
        gameStarted = reader.ReadBoolean();
        if (!gameStarted)
        {
            return;
        }

        currentMap = new GameMap(reader, loadedSaveVer);

        ships.Clear();
        int shipCount = reader.ReadInt32();
        for (int i = 0; i < shipCount; i++)
        {
            ships.Add(new ShipData(reader, loadedSaveVer));
        }

        captain = new Captain(reader, loadedSaveVer);
        resources = new ResourceHolder(reader, loadedSaveVer);
        economy = new Economy(reader, loadedSaveVer);
        priceDiscovery = new PriceDiscovery(reader, loadedSaveVer);
        timer = new InGameTimer(reader, loadedSaveVer);

        int questCount = reader.ReadInt32();
        for (int i = 0; i < questCount; i++)
        {
            // The quest type comes first so the right subclass reads the rest.
            QuestGenerator.QUEST_TYPE qType = (QuestGenerator.QUEST_TYPE)reader.ReadInt32();
            QuestGenerator.Quest q;
            switch (qType)
            {
                case QuestGenerator.QUEST_TYPE.TRAVEL:
                    q = new QuestGenerator.TravelQuest();
                    break;
                case QuestGenerator.QUEST_TYPE.FETCH:
                    q = new QuestGenerator.FetchQuest();
                    break;
                case QuestGenerator.QUEST_TYPE.MULTILAYER:
                    q = new QuestGenerator.MultiLayerQuest();
                    break;
                default:
                    q = new QuestGenerator.Quest();
                    break;
            }
            q.Load(reader, loadedSaveVer);
            questList.Add(q);
        }

        ReadStrings(reader, flagList);
        ReadStrings(reader, markedItems);

        int mailCount = reader.ReadInt32();
        for (int i = 0; i < mailCount; i++)
        {
            playerMail.Add(new Mail(reader, loadedSaveVer));
        }

        List<string> noteNames = new List<string>();
        ReadStrings(reader, noteNames);
        foreach (string note in noteNames)
        {
            playerNotes.Add(ResourceLoader.activeLoader.GetResource(note));
        }

        currentScreen = (CURRENT_SCREEN)reader.ReadInt32();
        tutorialStep = (TUTORIAL_STEP)reader.ReadInt32();
        islandId = reader.ReadInt32();
        dailyActionTaken = reader.ReadBoolean();
        caravanFuelConsumed = reader.ReadSingle();
        preferences.bottomShipMenuOpen = reader.ReadBoolean();
        preferences.bottomShipCrewOpen = reader.ReadBoolean();
        preferences.bottomShipStorageOpen = reader.ReadBoolean();
    }

    public void Save(BinaryWriter writer)
    {
        sessionSettings.Save(writer);
        writer.Write(gameStarted);
        if (!gameStarted)
        {
            return;
        }

        currentMap.Save(writer);

        writer.Write(ships.Count);
        for (int i = 0; i < ships.Count; i++)
        {
            ships[i].Save(writer);
        }

        captain.Save(writer);
        resources.Save(writer);
        economy.Save(writer);
        priceDiscovery.Save(writer);
        timer.Save(writer);

        DropCompletedQuests();
        writer.Write(questList.Count);
        for (int i = 0; i < questList.Count; i++)
        {
            writer.Write((int)questList[i].qType);
            questList[i].Save(writer);
        }

        WriteStrings(writer, flagList);
        WriteStrings(writer, markedItems);

        writer.Write(playerMail.Count);
        for (int i = 0; i < playerMail.Count; i++)
        {
            playerMail[i].Save(writer);
        }

        List<string> noteNames = new List<string>();
        foreach (ResourceLoader.Resource note in playerNotes)
        {
            noteNames.Add(note.resourceName);
        }
        WriteStrings(writer, noteNames);

        writer.Write((int)currentScreen);
        writer.Write((int)tutorialStep);
        writer.Write(islandId);
        writer.Write(dailyActionTaken);
        writer.Write(caravanFuelConsumed);
        writer.Write(preferences.bottomShipMenuOpen);
        writer.Write(preferences.bottomShipCrewOpen);
        writer.Write(preferences.bottomShipStorageOpen);
    }

    private static void WriteStrings(BinaryWriter writer, List<string> list)
    {
        writer.Write(list.Count);
        for (int i = 0; i < list.Count; i++)
        {
            writer.Write(list[i]);
        }
    }

    private static void ReadStrings(BinaryReader reader, List<string> list)
    {
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            list.Add(reader.ReadString());
        }
    }

    //#############
    // MAP & SHIP //
    //#############

    /// <summary>
    /// Puts the session on a newly generated map: the ship starts docked at the capital.
    /// </summary>
    public void AssignMap(GameMap map)
    {
        currentMap = map;
        islandId = map.islands.IndexOf(map.capitalIsland);
        getPlayerShip().mapPosition = map.capitalIsland.mapPos;
        getPlayerShip().docked = true;
    }

    public ShipData getPlayerShip()
    {
        return ships[0];
    }

    /// <summary>
    /// The new ship replaces the player's ship where the old one lies.
    /// </summary>
    public void SetPlayerShip(ShipData ship)
    {
        ship.mapPosition = ships[0].mapPosition;
        ship.docked = ships[0].docked;
        ships[0] = ship;
    }

    public bool isCampaign()
    {
        return currentMap != null && currentMap.gamemodeSettings.wincondition != null
            && currentMap.gamemodeSettings.wincondition.conditionType == Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE;
    }

    public Wincondition GetMajorGoal(Wincondition.ConditionType condType)
    {
        return currentMap.gamemodeSettings.GetCondition(condType);
    }

    /// <summary>
    /// Every goal of the game: the campaign's parts, or the single condition, or none.
    /// </summary>
    public List<Wincondition> GetWinconditionList()
    {
        Wincondition w = currentMap.gamemodeSettings.wincondition;
        if (w == null)
        {
            return new List<Wincondition>();
        }
        if (w is MultipleConditions)
        {
            return (w as MultipleConditions).allConditions;
        }
        return new List<Wincondition> { w };
    }

    //########
    // FLAGS //
    //########

    public bool hasFlag(string flag)
    {
        return flagList.Contains(flag);
    }

    /// <summary>
    /// Moves the tutorial on; save writes the profile at once so the step survives a quit.
    /// </summary>
    public void SetStep(TUTORIAL_STEP step, bool save = false)
    {
        tutorialStep = step;
        if (save)
        {
            Profile.getInstance().Save();
        }
    }

    //#########
    // QUESTS //
    //#########

    public void AddQuest(QuestGenerator.Quest quest)
    {
        DropCompletedQuests();
        questList.Add(quest);
    }

    public bool CanAddQuest()
    {
        DropCompletedQuests();
        return questList.Count < MAX_ACTIVE_QUESTS;
    }

    /// <summary>
    /// Quests whose current target is this tile, or null when there is none.
    /// </summary>
    public List<QuestGenerator.Quest> GetQuest(int targetIsland, int targetTile)
    {
        DropCompletedQuests();
        List<QuestGenerator.Quest> result = null;
        foreach (QuestGenerator.Quest q in questList)
        {
            if (q.GetTargetIslandId() == targetIsland && q.GetTargetTileId() == targetTile)
            {
                if (result == null)
                {
                    result = new List<QuestGenerator.Quest>();
                }
                result.Add(q);
            }
        }
        return result;
    }

    /// <summary>
    /// The running multi-step quest with this special index (e.g. "yv1"), or null.
    /// </summary>
    public QuestGenerator.MultiLayerQuest GetQuest(string specialIndex)
    {
        foreach (QuestGenerator.Quest q in questList)
        {
            QuestGenerator.MultiLayerQuest ml = q as QuestGenerator.MultiLayerQuest;
            if (ml != null && ml.specialIndex == specialIndex)
            {
                return ml;
            }
        }
        return null;
    }

    public bool IsQuestTarget(int island)
    {
        DropCompletedQuests();
        foreach (QuestGenerator.Quest q in questList)
        {
            if (q.IsQuestTarget(island))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Advances multi-step quests whose current step the event just fulfilled: a building built,
    /// an island bought, or a mailbox installed on this island.
    /// </summary>
    public void CheckPlotQuests(string key)
    {
        Profile p = Profile.getInstance();
        foreach (QuestGenerator.Quest q in questList.ToArray())
        {
            QuestGenerator.MultiLayerQuest ml = q as QuestGenerator.MultiLayerQuest;
            if (ml == null || ml.wasCompleted())
            {
                continue;
            }
            QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP step = ml.GetCurrentStep();
            if (step == null)
            {
                continue;
            }

            bool done = false;
            switch (step.stepType)
            {
                case QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.BUILD_BUILDING:
                    // charLine holds the building type to build.
                    done = key == QuestGenerator.QUEST_BUILDING_BUILT && (step.targetIsland >= 0
                        ? currentMap.islands[step.targetIsland].HasTile(step.charLine)
                        : PlayerOwnsIslandWith(step.charLine));
                    break;
                case QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.BUY_ISLAND:
                    done = key == QuestGenerator.QUEST_ISLAND_PURCHASED && PlayerOwnsIslandWith(step.charLine);
                    break;
                case QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.MAILBOX_BUILDING:
                    QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP_MAILXBOX_BUILDING mailStep = step as QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP_MAILXBOX_BUILDING;
                    if (key == "mailbox_built" && currentMap.islands[islandId].tiles[0].biome == mailStep.targetBiome)
                    {
                        mailStep.mailboxesBuilt++;
                        done = mailStep.mailboxesBuilt >= mailStep.mailboxesNeeded;
                    }
                    break;
            }

            if (done && step.canComplete(p))
            {
                ml.CompleteStep(p);
            }
        }
    }

    private bool PlayerOwnsIslandWith(string buildingType)
    {
        foreach (IslandMapStruct island in currentMap.islands)
        {
            if (island.ownership == IslandMapStruct.Ownership.ByPlayer && island.HasTile(buildingType))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Completed quests leave the list; they count no more toward the limit or the targets.
    /// </summary>
    private void DropCompletedQuests()
    {
        questList.RemoveAll(q => q.wasCompleted());
    }

    //#######
    // MAIL //
    //#######

    /// <summary>
    /// The oldest letter not yet read, or null.
    /// </summary>
    public Mail getNewMail()
    {
        foreach (Mail mail in playerMail)
        {
            if (!mail.wasRead)
            {
                return mail;
            }
        }
        return null;
    }

    public void ReadMail(Mail mail)
    {
        mail.wasRead = true;
    }

    //#################
    // WEEKLY UPKEEP //
    //#################

    /// <summary>
    /// Pay of one crew member a week; the caller multiplies by the crew.
    /// </summary>
    public float getCrewSalary()
    {
        return CREW_SALARY;
    }

    /// <summary>
    /// Weekly upkeep of the islands the player owns.
    /// </summary>
    public float getBaseMaintenance()
    {
        int owned = 0;
        foreach (IslandMapStruct island in currentMap.islands)
        {
            if (island.ownership == IslandMapStruct.Ownership.ByPlayer)
            {
                owned++;
            }
        }
        return owned * ISLAND_MAINTENANCE * sessionSettings.maintenanceCostMultiplier;
    }

    /// <summary>
    /// Weekly upkeep of the caravan ships in the caravan offices plus the fuel caravans burnt.
    /// </summary>
    public float getCaravanMaintenance()
    {
        float sum = 0;
        foreach (IslandTileStruct tile in currentMap.getAllBuildingsOfType("ixnenex_caravan_office"))
        {
            foreach (ShipData ship in (tile as ShippingOfficeTileStruct).availableShipList)
            {
                sum += ship.maintenanceCost * sessionSettings.maintenanceCostMultiplier;
            }
        }
        return sum + caravanFuelConsumed * CARAVAN_FUEL_PRICE;
    }
}
