using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Controller of the island scene: lays out the island's buildings, docks the ship, runs the
/// tutorial's island steps and the island-side actions buildings start (gathering, purchases).
/// </summary>
public class LocalMapScene : MonoBehaviour
{
    /// <summary>
    /// The melodies the game teaches: the hands', the statues' (first and last), the botanical
    /// garden's and the carrots'.
    /// </summary>
    public enum NOTE_SEQUENCE_TYPE
    {
        HANDS,
        STATUE_ONE,
        STATUE_LAST,
        BOTANICAL,
        CARROT
    }

    private static LocalMapScene _instance;

    /// <summary>
    /// The scene's controller; found in the scene when asked before its Awake ran.
    /// </summary>
    public static LocalMapScene instance
    {
        get
        {
            if (_instance == null)
            {
                LocalMapScene[] found = FindObjectsOfType<LocalMapScene>();
                if (found.Length > 0)
                {
                    _instance = found[0];
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Distance the ship sails in from, left of its dock position.
    /// </summary>
    public const float DOCKING_DISTANCE = 300f;
    public const float DOCKING_TIME = 3f;

    public ResourceGatheringSceneControls sceneControls;
    public IslandRenderer islandRenderer;
    public CrewRenderer crewRenderer;
    public ItemGainedMenu itemMenu;
    public SpellPlaying spellPlaying;
    public Sprite carrotSheetSprite;
    public GameObject dockingShip;
    public GameObject sceneCaptain;
    public QuestOfferWindow questOfferWindow;
    public LetterDisplay letterDisplay;

    /// <summary>
    /// True once the ship has docked; the travel menu offers leaving only then.
    /// </summary>
    [HideInInspector]
    public bool canLeave;

    private bool docking;

    void Awake()
    {
        _instance = this;
        LoadingIndicator.Hide();

        GameSession session = Profile.getInstance().activeSession;
        session.currentScreen = GameSession.CURRENT_SCREEN.ISLAND;

        foreach (IslandTileStruct tile in session.currentMap.islands[session.islandId].tiles)
        {
            islandRenderer.AddTile(tile, false);
        }
        sceneControls.rightBorder = islandRenderer.rightBorder;
    }

    void Start()
    {
        if (sceneCaptain != null && islandRenderer.islandList.Count > 0)
        {
            CaptainFigure captain = sceneCaptain.GetComponent<CaptainFigure>();
            if (captain != null)
            {
                captain.Init(islandRenderer, sceneCaptain.transform.position.y);
            }
        }

        GameSession session = Profile.getInstance().activeSession;
        // Docking at an island notes its trade post's prices for the price table.
        TradePostTileStruct post = session.currentMap.islands[session.islandId].GetFirstTileWithType("ixnenex_tradepost") as TradePostTileStruct;
        if (post != null)
        {
            session.priceDiscovery.Discover(post);
        }
        AmbientPlayer.instance.SetLooping(AmbientPlayer.instance.gameObject.GetComponent<DictionaryHolder>().GetRandomClip(session.currentMap.islands[session.islandId].islandType));

        ShipData ship = session.getPlayerShip();
        if (ship.docked)
        {
            FinishDocking();
        }
        else
        {
            // The ship sails in from the left to where it lies and docks there.
            Vector3 dockPosition = dockingShip.transform.position;
            dockingShip.transform.position = dockPosition - new Vector3(DOCKING_DISTANCE, 0);
            docking = true;
            dockingShip.transform.DOMove(dockPosition, DOCKING_TIME).OnComplete(FinishDocking);
        }
    }

    /// <summary>
    /// Ends the docking at once (the player wants to act); does nothing once docked.
    /// </summary>
    public void StopDockingAnimation()
    {
        if (docking)
        {
            dockingShip.transform.DOComplete(true);
        }
    }

    private void FinishDocking()
    {
        docking = false;
        Profile.getInstance().activeSession.getPlayerShip().docked = true;
        canLeave = true;
        sceneControls.RefreshControlsMenu();
        SingletonTemplate<ObserverEngine>.instance.SendGameMessage("ship_info", new ObserverEngine.ObserverMessage("ship_docked"));
        CheckShowTutorial();
    }

    /// <summary>
    /// The tutorial steps the island moves on by itself: each shows the uncle's line for the step
    /// and, once confirmed, goes to the next. Steps that wait for the player stop the chain.
    /// </summary>
    private static readonly Dictionary<GameSession.TUTORIAL_STEP, GameSession.TUTORIAL_STEP> TUTORIAL_NEXT_STEP = new Dictionary<GameSession.TUTORIAL_STEP, GameSession.TUTORIAL_STEP>
    {
        { GameSession.TUTORIAL_STEP.START_SHOW_INTRO, GameSession.TUTORIAL_STEP.GET_ORDER_FROM_UNCLE },
        { GameSession.TUTORIAL_STEP.GET_ORDER_FROM_UNCLE, GameSession.TUTORIAL_STEP.FUEL_THE_SHIP },
        { GameSession.TUTORIAL_STEP.FUEL_THE_SHIP, GameSession.TUTORIAL_STEP.FUEL_THE_SHIP_WAIT },
        { GameSession.TUTORIAL_STEP.GET_GUILD_TASK, GameSession.TUTORIAL_STEP.ASCEND_TO_BOARD_THE_BALLOON },
        { GameSession.TUTORIAL_STEP.ASCEND_TO_BOARD_THE_BALLOON, GameSession.TUTORIAL_STEP.GET_GUILD_TASK_WAIT },
        { GameSession.TUTORIAL_STEP.GOT_GUILD_TASK, GameSession.TUTORIAL_STEP.BUILD_A_MAILBOX },
        { GameSession.TUTORIAL_STEP.BUILD_A_MAILBOX, GameSession.TUTORIAL_STEP.SAIL_CALL },
        { GameSession.TUTORIAL_STEP.SAIL_CALL, GameSession.TUTORIAL_STEP.VISIT_MARKET },
        { GameSession.TUTORIAL_STEP.COMPLETE_QUEST, GameSession.TUTORIAL_STEP.COMPLETE_QUEST_WAITING },
        { GameSession.TUTORIAL_STEP.TASK_SELL, GameSession.TUTORIAL_STEP.TASK_SELL_WAITING },
        { GameSession.TUTORIAL_STEP.TASK_SELL_DONE, GameSession.TUTORIAL_STEP.END }
    };

    /// <summary>
    /// Shows the tutorial line of the current step, if it has one, and moves the step on.
    /// </summary>
    public void CheckShowTutorial()
    {
        GameSession session = Profile.getInstance().activeSession;
        if (session.tutorialStep >= GameSession.TUTORIAL_STEP.END)
        {
            return;
        }

        GameSession.TUTORIAL_STEP step = session.tutorialStep;
        if (TUTORIAL_NEXT_STEP.TryGetValue(step, out GameSession.TUTORIAL_STEP next))
        {
            sceneControls.tutorialIntroMenu.Show("uncle", TranslationHandler.Translate("uncle_name_new"), TranslationHandler.Translate("tutorial_" + step.ToString().ToLower()), TranslationHandler.Translate("button_will_do"), () =>
            {
                session.SetStep(next, true);
                sceneControls.RefreshControlsMenu();
                CheckShowTutorial();
            });
        }
    }

    /// <summary>
    /// A building's daily gathering: minAmount to maxAmount (plus bonus) of resKey go from the
    /// building at tileId to the ship's hold, the captain gains expReward, and the day's action is
    /// used. A module that broke on the way is reported.
    /// </summary>
    public void GatherResources(int tileId, int bonus, string resKey, int minAmount, int maxAmount, int expReward, ShipData.ModuleUseResponse response)
    {
        GameSession session = Profile.getInstance().activeSession;
        session.dailyActionTaken = true;

        int amount = Random.Range(minAmount, maxAmount + 1) + bonus;
        ResourceContainer.AddRecord record = session.getPlayerShip().mainShipContainer.Add(resKey, amount, ResourceLoader.GetMaxStackSize(resKey));
        int gained = amount - record.notAdded;

        EffectDirector.activeDirector.CreateFlyingText("+" + gained, ResourceLoader.activeLoader.GetResource(resKey).icon, islandRenderer.islandList[tileId].transform.position, false, 1f);
        if (record.notAdded > 0)
        {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("dont_have_enough_storage_space"));
        }

        session.captain.captainExp.GainExp(expReward);

        if (response.brokenModule != ShipData.SHIP_ADDON.NONE)
        {
            ToastPanel.activeToastPanel.Show(string.Format(TranslationHandler.Translate("module_broke"), TranslationHandler.Translate(ShipData.MODULE_PURCHASE_REQUIREMENTS[response.brokenModule].name)));
        }
        SingletonTemplate<ObserverEngine>.instance.SendGameMessage("fuel", new ObserverEngine.ObserverMessage("module_used"));
    }

    /// <summary>
    /// Opens the trade panels for buying soldItems from the building at tileId + tileOffset at the
    /// given prices.
    /// </summary>
    public void OpenPurchase(int tileId, int tileOffset, Dictionary<string, ResourceCostHint.ResourceCostRecord[]> costs, ResourceContainer soldItems)
    {
        StopDockingAnimation();
        GameObject seller = islandRenderer.islandList[tileId + tileOffset];
        sceneControls.containerControls.OpenPurchaseExchange(Profile.getInstance().activeSession.getPlayerShip(), new Vector3(150, -200),
            soldItems, costs, seller, new Vector3(432, -200), new Vector3(715, -200),
            (GameObject parentObject, ShipData ship) => CheckShowTutorial(), (GameObject parentObject, ShipData ship) => { });
    }

    /// <summary>
    /// The notes of a melody, each an index of the note buttons.
    /// </summary>
    public static int[] GetNoteSequence(NOTE_SEQUENCE_TYPE type)
    {
        switch (type)
        {
            case NOTE_SEQUENCE_TYPE.HANDS:
                return new int[] { 0, 2, 1, 3, 2, 4, 3, 0 };
            case NOTE_SEQUENCE_TYPE.STATUE_ONE:
                return new int[] { 1, 1, 3, 2, 0, 4, 2, 2, 4, 3, 1, 0, 3, 3, 0, 4, 1, 2 };
            case NOTE_SEQUENCE_TYPE.STATUE_LAST:
                return new int[] { 1, 1, 3, 2, 0, 4, 2, 2, 4, 3, 1, 0, 3, 3, 0, 4, 1, 2, 4, 0, 2, 1, 3, 4 };
            case NOTE_SEQUENCE_TYPE.BOTANICAL:
                return new int[] { 4, 3, 1, 2, 0, 1, 3, 4 };
            default:
                return new int[] { 0, 1, 2, 1, 0 };
        }
    }

    /// <summary>
    /// The captain plays the carrots' melody to cheer them up; once played, the carrot's menu
    /// opens. Cancelled, the music comes back as after the played tune.
    /// </summary>
    public void WakeUpCarrot()
    {
        spellPlaying.StartPlaying(GetNoteSequence(NOTE_SEQUENCE_TYPE.CARROT), carrotSheetSprite, () =>
        {
            foreach (GameObject building in islandRenderer.islandList)
            {
                BuildingInteractionIcon icon = building.GetComponentInChildren<BuildingInteractionIcon>();
                if (icon != null && icon.islandTile != null && icon.islandTile.buildingType == "ixnenex_carrot")
                {
                    icon.ShowMenu();
                    break;
                }
            }
        }, () => MusicHandler.FadeIn(MusicHandler.currentHandler.musicSource, 0f, MusicHandler.currentHandler.activeInterface.getMusicVolume(), 1.5f),
        spellPlaying.sheet.DEFAULT_NOTE_POSITIONS, 0, -1, -1, 8, string.Empty);
    }
}
