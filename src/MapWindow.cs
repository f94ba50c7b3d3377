/*
 * Drives the world-map screen, where the player's ship sails between islands and the caravan
 * routes of caravan offices are shown and edited. Show builds the island icons, markers and
 * pointers from the active session's map. After that, Update runs input handling, camera panning
 * and ship movement every frame. Each unit of travel time goes through AdvanceMoveTime, which also
 * moves caravans, runs their route actions and advances the in-game timer. Three kinds of state
 * are shared between methods: the map mode, the selected caravan and the island indexes held in
 * activeSelection, activeMapPoints and the hover fields. Confirming a visit fades the screen out
 * and loads the island scene.
 */
using System;
using System.Collections.Generic;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.Assertions.Must;

/// <summary>
/// Menu component for the map window, registered with MenuManager for opening and closing and with
/// ObserverEngine for game messages; every pooled object it spawns is parented under one of the
/// serialized containers.
/// </summary>
public class MapWindow : MonoBehaviour, MenuManager.Menu, ObserverEngine.ObserverListener
{
    /// <summary>
    /// Window that slides between hiddenMapPos and basePos when the map is shown or hidden.
    /// </summary>
    public RectTransform mapWindow;
    /// <summary>
    /// Pooled prefab for one island icon; Show creates one per listed island and passes it the
    /// hover, leave, select, deselect and click callbacks.
    /// </summary>
    public GameObject mapPoint;
    public GameObject starMarkPrefab;
    /// <summary>
    /// Variant of the quest star that is handed the island's map point object at creation; Show
    /// uses it for Wisemen and HugeFish islands.
    /// </summary>
    public GameObject starMarkPrefabFollowing;
    public GameObject ownedIslandPrefab;
    public GameObject mainObjectiveIslandPrefab;
    public GameObject bankTargetPrefab;
    public GameObject notVisitedYetPrefab;
    /// <summary>
    /// Prefabs for caravan route lines and caravan ship icons, spawned under
    /// caravanOverlayContainer by RefreshCaravanPoints and createCaravanShip.
    /// </summary>
    public GameObject caravanLineRendererPrefab;
    public GameObject caravanPointPrefab;
    public GameObject caravanShipPrefab;

    public GameObject mapPointContainer;
    /// <summary>
    /// Overlay layers. Owned-island and goal markers go in mapPointOverlayContainer, quest stars,
    /// bank markers and flying texts in fogOverlayContainer, and caravan lines and ships in
    /// caravanOverlayContainer; Show and RefreshCaravanPoints empty them before they rebuild.
    /// </summary>
    public RectTransform mapPointOverlayContainer;
    public RectTransform fogOverlayContainer;
    public RectTransform caravanOverlayContainer;

    public GameObject quickNavButton;
    public MapQuickNavMenu mapNavMenu;

    /// <summary>
    /// Fast-forward button, shown only while the ship is not moving (see HandleMovementControls).
    /// </summary>
    public GameObject ffButton;

    /// <summary>
    /// Highlight drawn over the island whose info panel is open; DisplayIslandInfo places it and
    /// DisableIslandInfo fades it out.
    /// </summary>
    public Image islandSelector;
    public Image caravanSelector;

    public GameObject objectivePointerPrefab;
    public Color objectivePointerColor;

    /// <summary>
    /// Dotted path from the ship to its click target; its first point is dragged along with the
    /// ship while auto-moving.
    /// </summary>
    public AnimatedLineRenderer playerPathRenderer;
    public RectTransform uiEffectHolder;
    /// <summary>
    /// Pointer aimed at the player's ship; Update moves it to the mouse or the screen centre each
    /// frame.
    /// </summary>
    private GameObject toShipPointer;

    public Image shipImage;
    /// <summary>
    /// Cross marking the island chosen for a caravan action; it is visible in CaravanIslandChoice
    /// and Locked modes and placed by MarkIsland.
    /// </summary>
    public Image targetCross;
    public FogOfWar fogOfWar;
    public Canvas mainCanvas;
    public Button eventInteractButton;

    private bool isInteractable = false;

    /// <summary>
    /// True while the ship is being towed to a fuel depot; it blocks manual visits and island hover
    /// tracking, and it suppresses fuel use until arrival.
    /// </summary>
    private bool towing = false;
    public ShipInfoMenu infomenu;

    /// <summary>
    /// Caravan office tiles of the current map, rebuilt by UpdateCaravanInfo; the position of each
    /// office in this list is the office part of caravanLookupId.
    /// </summary>
    public List<ShippingOfficeTileStruct> caravanOffices = null;

    public EventFactory eventFactory;

    /// <summary>
    /// A hovered island counts as selected only after the mouse has rested on it this long, so that
    /// sweeping across icons does not flicker the info panel.
    /// </summary>
    private const float MOUSE_SELECTION_DELAY = 0.15f;
    /// <summary>
    /// Minimum seconds between two stick-driven island jumps in caravan island choice mode.
    /// </summary>
    private const float GAMEPAD_SELECTION_DELAY = 0.33f;

    /// <summary>
    /// Real time of the last hover start or gamepad jump, which both selection delays are measured
    /// from.
    /// </summary>
    private float lastSelectionTime = 0;
    /// <summary>
    /// Navigation moves the player ship. CaravanOverview shows one caravan's menu.
    /// CaravanIslandChoice picks an island for a route point. Locked shows the target cross but
    /// takes no click or movement branch of its own.
    /// </summary>
    public enum MapMode
    {
        Navigation, CaravanOverview, CaravanIslandChoice, Locked,
    }

    /// <summary>
    /// Inspector pairing of an island type with the icon used for it; getIcon searches these
    /// linearly.
    /// </summary>
    [Serializable]
    public struct MapPointImage
    {
        public IslandMapStruct.IslandType islandType;
        public Sprite uiIcon;
    }

    public MapPointImage[] islandIcons;
    private bool initialized = false;
    private bool closing = false;

    private MapMode currentMapMode = MapMode.Navigation;
    /// <summary>
    /// Multiplier applied to the ship speed in getShipSpeed, together with
    /// bonusShipSpeedIncreasePercentage.
    /// </summary>
    [HideInInspector]
    public float speedFactor = 1.0f;

    /// <summary>
    /// Island index under the mouse as reported by the map point callbacks, or -1; read through
    /// getCurrentMouseSelection so the hover delay applies.
    /// </summary>
    private int currentAnticipatedIslandSelectionWithMouse = -1;
    /// <summary>
    /// Island picked with the gamepad in caravan island choice mode, or -1; SetMapMode clears it on
    /// each mode change.
    /// </summary>
    private int caravanSelectedIslandIndex = -1;
    /// <summary>
    /// Island icon objects in the order Show created them; many methods index this list with island
    /// map indexes.
    /// </summary>
    public List<GameObject> islands = new List<GameObject>();

    /// <summary>
    /// Island the visit button currently targets, or -1; ConfirmVisit visits it and TowToPort sets
    /// it to the tow destination.
    /// </summary>
    private int activeSelection = -1;

    /// <summary>
    /// Indexes of island icons the ship currently overlaps, filled by OnMapPointEntry and emptied
    /// by OnMapPointLeave; duplicates are kept, and each leave removes one entry.
    /// </summary>
    private List<int> activeMapPoints = new List<int>();

    /// <summary>
    /// Island whose info is on screen, or -1, so DisplayIslandInfo can skip rebuilding the same
    /// panel.
    /// </summary>
    private int lastInfoDisplayed = -1;

    public IslandDescriptor islandInfoDisplay = null;
    public CaravanMenu caravanMenu;

    /// <summary>
    /// Target and flag for automatic sailing started by a click, a gamepad island pick or a tow.
    /// </summary>
    private Vector2 moveTowards;
    private bool isMovingTo = false;

    /// <summary>
    /// Route line and ship icon of each routed caravan, keyed by caravanLookupId(officeIndex,
    /// shipIndex).
    /// </summary>
    private Dictionary<int, AnimatedLineRenderer> lineRenderers = new Dictionary<int, AnimatedLineRenderer>();
    private Dictionary<int, GameObject> caravanShips = new Dictionary<int, GameObject>();

    private Profile profile;
    private Player inputHandler;

    /// <summary>
    /// Countdown that pauses the fast-forward block in HandleMovementControls; NavigateMap sets it
    /// to BUTTON_PRESS_DELAY.
    /// </summary>
    private float lastButtonPress;
    private const float BUTTON_PRESS_DELAY = 0.25f;

    public Button visitButton;
    public TextMeshProUGUI visitText;

    public Button towButton;
    public TextMeshProUGUI towButtonText;
    public Vector2 basePos;
    private Vector2 visitButtonBasePos;

    /// <summary>
    /// Off-screen position the window slides in from; Hide later replaces its x with the window's
    /// current x.
    /// </summary>
    private Vector3 hiddenMapPos = new Vector3(-115, -2048);

    /// <summary>
    /// Tile prefabs indexed by the map's tileTypes values; FillTiles lays them out on a 198-unit
    /// grid.
    /// </summary>
    public GameObject[] tilePrefabs;
    public GameObject[] borderTiles;

    public RectTransform tileContainer;
    public GameObject leftBorderPrefab;
    public GameObject bottomBorderPrefab;
    public GameObject cornerPrefab;
    /// <summary>
    /// Gap between the map edge and the border and corner pieces placed around it.
    /// </summary>
    private const float BORDER_DIST = 30;

    public RectTransform mapDisplay;

    private bool isMouseDown = false;

    private Vector2 mousePressStartPos;
    private Vector2 mousePressMapPos;
    private float mousePressTimeStart;

    private const float MAP_APPEAR_TIME = 0.75f;

    /// <summary>
    /// When true, the map was opened from a caravan office. The background is dimmed, the player
    /// ship is hidden, and closing the caravan menu closes the whole map.
    /// </summary>
    public bool caravanOfficeModeHideEnabled = false;
    public ShipData selectedCaravan = null;

    private bool scaling = false;
    private Vector3 lastPos;

    /// <summary>
    /// Used only for its reference resolution, from which FillTiles computes the four camera
    /// limits.
    /// </summary>
    private CanvasScaler uiScaler;

    /// <summary>
    /// Base pan speed in canvas units per second; edge scrolling adds the accumulated
    /// x/yScrollRatio on top.
    /// </summary>
    private const float SCROLLING_PER_SEC = 300f;

    /// <summary>
    /// Camera clamp values for mapDisplay.anchoredPosition, computed once in FillTiles and applied
    /// in FocusMap.
    /// </summary>
    private float leftBorder;
    private float rightBorder;
    private float topBorder;
    private float bottomBorder;

    /// <summary>
    /// Extra pan speed built up while an edge or stick scroll is held, reset to zero when the input
    /// stops.
    /// </summary>
    private float yScrollRatio;
    private float xScrollRatio;
    private const float CAMERA_SPEED = 100.0f;

    /// <summary>
    /// Position that HandleCameraControls eases mapDisplay toward at SCROLLING_PER_SEC; non-instant
    /// FocusMap calls only set this.
    /// </summary>
    private Vector2 targetCameraFocus;

    private const float FOCUS_TIME = 1.0f;

    /// <summary>
    /// Set by FFEnable and cleared by FFDisable; while set, HandleMovementControls fast-forwards
    /// every frame the ship is stationary.
    /// </summary>
    private bool ffEnabled = false;

    public GameObject indicator;
    /// <summary>
    /// Island index that NavigateMap moves between and RefreshIndicator places the indicator on.
    /// </summary>
    public int pointIndex;

    /// <summary>
    /// Temporary speed bonus added to speedFactor; it is cleared once shipIcreasePercentageTime has
    /// run out.
    /// </summary>
    [HideInInspector]
    public float bonusShipSpeedIncreasePercentage = 0;
    /// <summary>
    /// Seconds left on the speed bonus, counted down by every getShipSpeed call.
    /// </summary>
    [HideInInspector]
    public float shipIcreasePercentageTime = 0;

    private const float allowedClickTime = 0.5f;
    private const float allowedClickDist = 5;

    /// <summary>
    /// Set by ConfirmVisit once the scene fade starts, so that movement, clicks and further visits
    /// are ignored until the scene changes.
    /// </summary>
    private bool loading = false;
    /// <summary>
    /// Per-island stack counter for flying texts, so messages on one island rise in rows instead of
    /// overlapping; reset when floatMsgTimer runs out.
    /// </summary>
    public int[] messageYIndex;
    /// <summary>
    /// Countdown started by RESOURCE_PRODUCED messages; once it drops below zero, Update resets
    /// every messageYIndex entry to 0.
    /// </summary>
    public float floatMsgTimer = 0;

    /// <summary>
    /// Jumps the gamepad caravan selection to island idx. It hides the caravan menu so the island
    /// info panel can show, marks and centres the island (eased, not instant), and restarts the
    /// gamepad delay timer.
    /// </summary>
    public void FocusIslandWithGamepad(int idx)
    {
        caravanMenu.gameObject.SetActive(false);

        caravanSelectedIslandIndex = idx;
        MarkIsland(caravanSelectedIslandIndex);
        FocusMap((islands[caravanSelectedIslandIndex].transform as RectTransform).anchoredPosition, true, false);
        DisplayIslandInfo(caravanSelectedIslandIndex);
        lastSelectionTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Returns the icon configured for iType. If none matches, it searches again for the None icon,
    /// so islandIcons is expected to contain a None entry.
    /// </summary>
    public Sprite getIcon(IslandMapStruct.IslandType iType)
    {
        for (int i = 0; i < islandIcons.Length; i++)
        {
            if (islandIcons[i].islandType == iType)
            {
                return islandIcons[i].uiIcon;
            }
        }
        return getIcon(IslandMapStruct.IslandType.None);
    }

    /// <summary>
    /// Hovered island index, but only for mouse and keyboard and only once the mouse has rested
    /// 0.15 s on it. Otherwise -1. Example: a hover that began 0.1 s ago still yields -1.
    /// </summary>
    public int getCurrentMouseSelection()
    {
        if (Time.realtimeSinceStartup - lastSelectionTime > MOUSE_SELECTION_DELAY && ControllerEngine.instance.activeControllerType[0] == ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD)
        {
            return currentAnticipatedIslandSelectionWithMouse;
        }
        return -1;
    }

    /// <summary>
    /// Builds the map background once: one pooled tile per grid cell, border strips outside the
    /// edges, four corner pieces, and the camera limits.
    /// </summary>
    private void FillTiles()
    {
        GameMap map = Profile.getInstance().activeSession.currentMap;
        for (int x = 0; x < map.mapTileWidth; x++)
        {
            for (int y = 0; y < map.mapTileHeight; y++)
            {
                // The tile prefab is chosen by the map's tile type for this cell. Each cell spans
                // 198 units, so cell (2,3) sits at (396,594).
                GameObject obj = IxnenexPoolManager.Create(tilePrefabs[map.tileTypes[x][y]], Vector3.one, Quaternion.identity);
                RectTransform rect = obj.transform as RectTransform;
                rect.SetParent(tileContainer);
                obj.transform.localScale = Vector3.one;
                rect.anchoredPosition = new Vector2(x * 198, y * 198);
                obj.GetComponent<UIMapTile>().Init(x, y);
                // Left and right columns get a vertical border strip for every row but the last.
                // The right strip is mirrored with x scale -1 and placed BORDER_DIST beyond the
                // map width.
                if (x == 0 || x == map.mapTileWidth - 1)
                {
                    if (y < map.mapTileHeight - 1)
                    {
                        obj = IxnenexPoolManager.Create(leftBorderPrefab, Vector3.one, Quaternion.identity);
                        rect = obj.transform as RectTransform;
                        rect.SetParent(tileContainer);
                        obj.transform.localScale = new Vector3(x == 0 ? 1 : -1, 1);
                        rect.anchoredPosition = new Vector2(x == 0 ? -BORDER_DIST : (map.GetMapW() + BORDER_DIST), y * 198);
                    }
                }

                // Bottom and top rows get a horizontal strip for every column but the last. The
                // top strip is mirrored with y scale -1 and placed BORDER_DIST above the map
                // height.
                if (y == 0 || y == map.mapTileHeight - 1)
                {
                    if (x < map.mapTileWidth - 1)
                    {
                        obj = IxnenexPoolManager.Create(bottomBorderPrefab, Vector3.one, Quaternion.identity);
                        rect = obj.transform as RectTransform;
                        rect.SetParent(tileContainer);
                        obj.transform.localScale = new Vector3(1, y == 0 ? 1 : -1);
                        rect.anchoredPosition = new Vector2(x * 198, y == 0 ? -BORDER_DIST : (map.GetMapH() + BORDER_DIST));
                    }
                }

            }

            // Corners are added once per side, in the first and last column iterations; the same
            // prefab is mirrored by scale signs to fit each corner.
            if (x == 0)
            {
                GameObject obj = IxnenexPoolManager.Create(cornerPrefab, Vector3.one, Quaternion.identity);
                RectTransform rect = obj.transform as RectTransform;
                rect.SetParent(tileContainer);
                obj.transform.localScale = Vector3.one;
                rect.anchoredPosition = new Vector2(-BORDER_DIST, -BORDER_DIST);


                obj = IxnenexPoolManager.Create(cornerPrefab, Vector3.one, Quaternion.identity);
                rect = obj.transform as RectTransform;
                rect.SetParent(tileContainer);
                rect.anchoredPosition = new Vector2(-BORDER_DIST, map.GetMapH() + BORDER_DIST);
                obj.transform.localScale = new Vector3(1, -1);
            }

            if (x == map.mapTileWidth - 1)
            {
                GameObject obj = IxnenexPoolManager.Create(cornerPrefab, Vector3.one, Quaternion.identity);
                RectTransform rect = obj.transform as RectTransform;
                rect.SetParent(tileContainer);
                obj.transform.localScale = new Vector3(-1, 1);
                rect.anchoredPosition = new Vector2(map.GetMapW() + BORDER_DIST, -BORDER_DIST);


                obj = IxnenexPoolManager.Create(cornerPrefab, Vector3.one, Quaternion.identity);
                rect = obj.transform as RectTransform;
                rect.SetParent(tileContainer);
                rect.anchoredPosition = new Vector2(map.GetMapW() + BORDER_DIST, map.GetMapH() + BORDER_DIST);
                obj.transform.localScale = new Vector3(-1, -1);
            }
        }
        // mapDisplay takes the full map size so the borders below can be computed from it.
        mapDisplay.sizeDelta = new Vector2(map.GetMapW(), map.GetMapH());

        uiScaler = mainCanvas.GetComponent<CanvasScaler>();

        // Camera clamp limits in anchored units, derived from the reference resolution and the map
        // size. Example: a reference width of 1920 gives leftBorder 230, and with a 4000-wide map
        // rightBorder is -4000+1320 = -2680.
        leftBorder = (uiScaler.referenceResolution.x / 8) - 10;
        rightBorder = -(mapDisplay.sizeDelta.x) + (uiScaler.referenceResolution.x * 11 / 16);
        topBorder = -(mapDisplay.sizeDelta.y) + (uiScaler.referenceResolution.y * 15 / 16);
        bottomBorder = (uiScaler.referenceResolution.y / 6);
    }

    /// <summary>
    /// One-time setup. It captures the on-screen positions before any tween moves them, deactivates
    /// the window until MenuManager enables it, and builds the tiles.
    /// </summary>
    void Awake()
    {
        visitButtonBasePos = (visitButton.transform as RectTransform).anchoredPosition;
        basePos = mapWindow.anchoredPosition;
        profile = Profile.getInstance();
        gameObject.SetActive(false);
        visitButton.gameObject.SetActive(false);
        if (!initialized)
        {
            FillTiles();
            initialized = true;
        }
        // A spyglass enlarges the ship's fog reveal radius by half again, e.g. sight 10 becomes
        // 15.
        if(Profile.getInstance().activeSession.getPlayerShip().hasAddon(ShipData.SHIP_ADDON.SPYGLASS))
        {
            shipImage.GetComponent<Revealer>().sight = (shipImage.GetComponent<Revealer>().sight * 3 / 2);
        }
        ShipData player = Profile.getInstance().activeSession.getPlayerShip();

        // A ship loaded without fuel is offered a tow at once, since it cannot move.
        if (!player.hasFuel())
        {
            TowToPortOffer();
        }
    }

    /// <summary>
    /// Opens the map and rebuilds every island icon and overlay from the session. _hideEnabled
    /// selects caravan office mode, instant skips the slide-in, and _caravan with its colour index
    /// opens straight into that caravan's overview. connectToResourceProduction is not read here.
    /// </summary>
    public void Show(bool _hideEnabled, bool instant, bool connectToResourceProduction = false, int selectedCaravanColorIdx = -1, ShipData _caravan = null)
    {
        closing = false;
        caravanOfficeModeHideEnabled = _hideEnabled;

        MenuManager.AttemptOpen(this, true);

        selectedCaravan = _caravan;

        // Non-instant opening starts the window at hiddenMapPos and eases it to basePos over
        // MAP_APPEAR_TIME.
        if (!instant)
        {
            mapWindow.anchoredPosition = hiddenMapPos;
            mapWindow.DOAnchorPos(basePos, MAP_APPEAR_TIME).SetEase(Ease.OutQuad);
        }
        else
        {
            mapWindow.anchoredPosition = basePos;
            SingletonTemplate<ObserverEngine>.instance.AddListener("ISLAND_DATA", this);
        }
        SingletonTemplate<ObserverEngine>.instance.AddListener("IN_GAME_DAY_TIMER", this);

        // The ship icon is placed from the saved session position and the camera snaps to it
        // before the icons are rebuilt.
        shipImage.rectTransform.anchoredPosition = Profile.getInstance().activeSession.getPlayerShip().mapPosition;

        FocusMap(shipImage.rectTransform.anchoredPosition, true, true);
        // Icons and overlays from a previous opening are returned to the pool first, so reopening
        // does not duplicate them.
        Util.ReturnAllChildren(mapPointContainer.transform);
        Util.ReturnAllChildren(mapPointOverlayContainer);
        Util.ReturnAllChildren(fogOverlayContainer);
   
        Profile profile = Profile.getInstance();
        fogOfWar.LoadRevealMap(ref profile.activeSession.currentMap.revealMap);

        islands.Clear();

        for (int i = 0; i < profile.activeSession.currentMap.islands.Count; i++)
        {
            // Hidden treasure islands get no icon until the session has all three flags G1, G2 and
            // G3.
            if (profile.activeSession.currentMap.islands[i].islandType == IslandMapStruct.IslandType.HiddenTreasure &&
            ((!profile.activeSession.hasFlag("G1") || !profile.activeSession.hasFlag("G2") || !profile.activeSession.hasFlag("G3"))))
            {
                continue;
            }

            GameObject mapPointObj = IxnenexPoolManager.Create(mapPoint, Vector3.zero, Quaternion.identity);

            mapPointObj.transform.SetParent(mapPointContainer.transform);
            (mapPointObj.transform as RectTransform).anchoredPosition = new Vector2(profile.activeSession.currentMap.islands[i].mapPos.x, profile.activeSession.currentMap.islands[i].mapPos.y);
            // Unvisited islands show the None icon so their type stays unknown; the icon receives
            // the island index and the five callbacks of this class.
            mapPointObj.GetComponent<MapIcon>().Init(i, profile.activeSession.currentMap.islands[i].name, getIcon(profile.activeSession.currentMap.islands[i].visited ?
            profile.activeSession.currentMap.islands[i].islandType : IslandMapStruct.IslandType.None)
            , OnMapPointEntry, OnMapPointLeave, OnMapPointSelected, OnMapPointDeselected, OnIslandClick);

            islands.Add(mapPointObj);

            // Quest target islands get a star 21 units below their map position. The following
            // variant is used for Wisemen and HugeFish islands and is given the island's icon
            // object.
            if (profile.activeSession.IsQuestTarget(i))
            {
                GameObject starMark = null;
                if(profile.activeSession.currentMap.islands[i].islandType == IslandMapStruct.IslandType.Wisemen ||
                   profile.activeSession.currentMap.islands[i].islandType == IslandMapStruct.IslandType.HugeFish)
                {
                    starMark = IxnenexPoolManager.Create(starMarkPrefabFollowing, Vector3.zero, Quaternion.identity);
                    starMark.GetComponent<ObjectFollower>().Init(mapPointObj);
                }
                else  starMark = IxnenexPoolManager.Create(starMarkPrefab, Vector3.zero, Quaternion.identity);
                starMark.transform.SetParent(fogOverlayContainer);
                starMark.transform.localScale = Vector3.one;
                (starMark.transform as RectTransform).anchoredPosition = new Vector2(profile.activeSession.currentMap.islands[i].mapPos.x, profile.activeSession.currentMap.islands[i].mapPos.y - 21);
            }

            // Player-owned islands get a marker shifted down by the icon height.
            if (profile.activeSession.currentMap.islands[i].ownership == IslandMapStruct.Ownership.ByPlayer)
            {
                GameObject ownedIsland = IxnenexPoolManager.Create(ownedIslandPrefab, Vector3.zero, Quaternion.identity);
                ownedIsland.transform.SetParent(mapPointOverlayContainer);
                ownedIsland.transform.localScale = Vector3.one;
                (ownedIsland.transform as RectTransform).anchoredPosition = new Vector2(profile.activeSession.currentMap.islands[i].mapPos.x, profile.activeSession.currentMap.islands[i].mapPos.y - (mapPointObj.transform as RectTransform).sizeDelta.y);
            }

            // Islands that the game mode's win condition treats as a goal get a marker at the same
            // offset as the ownership marker.
            if (profile.activeSession.currentMap.gamemodeSettings.wincondition != null && profile.activeSession.currentMap.gamemodeSettings.wincondition.IsGoalIsland(profile.activeSession, profile.activeSession.currentMap.islands[i], true))
            {
                GameObject mainObjectiveIslandInfo = IxnenexPoolManager.Create(mainObjectiveIslandPrefab, Vector3.zero, Quaternion.identity);
                mainObjectiveIslandInfo.transform.SetParent(mapPointOverlayContainer);
                mainObjectiveIslandInfo.transform.localScale = Vector3.one;
                (mainObjectiveIslandInfo.transform as RectTransform).anchoredPosition = new Vector2(profile.activeSession.currentMap.islands[i].mapPos.x, profile.activeSession.currentMap.islands[i].mapPos.y - (mapPointObj.transform as RectTransform).sizeDelta.y);
            }

            // A bank whose first tile holds a negative investment, below a small tolerance so that
            // rounding near zero does not count, gets a marker.
            if (profile.activeSession.currentMap.islands[i].islandType == IslandMapStruct.IslandType.Bank &&
                (profile.activeSession.currentMap.islands[i].tiles[0] as BankTileStruct).investment < -0.00001f)
            {

                GameObject bankTarget = IxnenexPoolManager.Create(bankTargetPrefab, Vector3.zero, Quaternion.identity);
                bankTarget.transform.SetParent(fogOverlayContainer);
                bankTarget.transform.localScale = Vector3.one;
                (bankTarget.transform as RectTransform).anchoredPosition = new Vector2(profile.activeSession.currentMap.islands[i].mapPos.x, profile.activeSession.currentMap.islands[i].mapPos.y - 21);
            }
            // HugeFish islands in the rightmost tenth of the map keep their icon object but are
            // scaled to zero, so they are invisible.
            if (profile.activeSession.currentMap.islands[i].islandType == IslandMapStruct.IslandType.HugeFish &&
                profile.activeSession.currentMap.islands[i].mapPos.x >= profile.activeSession.currentMap.GetMapW() * 0.9f)
            {
                mapPointObj.transform.localScale = Vector3.zero;
            }
        }
        // One stack counter per map island for the flying text messages received later.
        messageYIndex = new int[profile.activeSession.currentMap.islands.Count];
        pointIndex = 0;
        RefreshIndicator();

        UpdateCaravanInfo(true);

        // Caravan office mode dims the background and hides the player ship and its pointer;
        // normal mode announces the current count of unused caravans.
        if (caravanOfficeModeHideEnabled)
        {
           Util.FadeColor(gameObject.GetComponent<Image>(), 0.25f, new Color(0, 0, 0, 0), new Color(0, 0, 0, 0.5f), true);
            
            shipImage.gameObject.SetActive(false);
            if (toShipPointer != null)
            {
                toShipPointer.gameObject.SetActive(false);
            }
        }
        else
        {
            SendCaravanStatusMessage();
        }

        if (selectedCaravan != null)
        {
            // With a caravan given, SetCaravanData takes over the mode choice and the selector; no
            // quest pointers or ship pointer are created in that case.
            SetCaravanData(selectedCaravan, selectedCaravanColorIdx); //this handles the mapmode too
        }
        else
        {
            // Objective pointers hang under the ship icon, so old ones are cleared and one is made
            // for each quest that has a target island.
            Util.ReturnAllChildren(shipImage.transform);
            foreach (QuestGenerator.Quest q in Profile.getInstance().activeSession.questList)
            {
                if (q.GetTargetIslandId() != -1)
                {
                    GameObject pointerObject = IxnenexPoolManager.Create(objectivePointerPrefab, Vector3.zero, Quaternion.identity);
                    pointerObject.transform.SetParent(shipImage.transform);
                    (pointerObject.transform as RectTransform).anchoredPosition = Vector2.zero;
                    pointerObject.GetComponent<ObjectivePointer>().Init(getIslandWithid(q.GetTargetIslandId()), false, 0.75f, 500);
                }
            }
            SetMapMode(MapMode.Navigation);

            // A bank with a negative investment also gets a pointer from the ship. Only the first
            // island with a bank building is checked.
            if (Profile.getInstance().activeSession.currentMap.getIslandsWithBuilding("ixnenex_bank").Count > 0 &&
                (Profile.getInstance().activeSession.currentMap.getIslandsWithBuilding("ixnenex_bank")[0].tiles[0] as BankTileStruct).investment < -0.00001f)
            {

                GameObject pointerObject = IxnenexPoolManager.Create(objectivePointerPrefab, Vector3.zero, Quaternion.identity);
                pointerObject.transform.SetParent(shipImage.transform);
                (pointerObject.transform as RectTransform).anchoredPosition = Vector2.zero;
                pointerObject.GetComponent<ObjectivePointer>().Init(getIslandWithid(Profile.getInstance().activeSession.currentMap.getIslandsWithBuilding("ixnenex_bank")[0].islandId), false, 0.75f, 500);
            }

            // A fresh pointer aimed at the ship icon is created on each opening; Update then moves
            // it with the mouse or the screen centre.
            toShipPointer = IxnenexPoolManager.Create(objectivePointerPrefab, Vector3.zero, Quaternion.identity);
            toShipPointer.transform.SetParent(fogOverlayContainer);
            toShipPointer.gameObject.SetActive(true);
            toShipPointer.GetComponent<ObjectivePointer>().Init(shipImage.gameObject, true, 2, 1000);
        }
    }

    /// <summary>
    /// Selects a caravan for the overview, or clears the selection with null. A colour index other
    /// than -1 recolours the target cross from UILookup's caravan colours.
    /// </summary>
    public void SetCaravanData(ShipData _caravan, int selectedCaravanColorIdx = -1)
    {
        if (selectedCaravanColorIdx != -1)
        {
            targetCross.gameObject.SetActive(true);
            targetCross.color = UILookup.instance.caravanColors[selectedCaravanColorIdx];
            targetCross.gameObject.SetActive(false);
        }

        selectedCaravan = _caravan;

        // Clearing fades the caravan selector out and disables it only when the fade completes,
        // then returns to navigation.
        if (selectedCaravan == null)
        {
            caravanSelector.DOComplete();
            caravanSelector.DOFade(0, 0.25f).OnComplete(() =>
            {
                caravanSelector.gameObject.SetActive(false);
            });

            SetMapMode(MapMode.Navigation);
        }
        else
        {
            // The caravan menu is opened with reset=true before the ship icon is located.
            SetMapMode(MapMode.CaravanOverview);
            PopulateCaravanMenu(selectedCaravan, true);
            GameObject selectedShip = null;
            if (caravanOffices != null)
            {
                // Linear search for the caravan's office and its index inside that office, since
                // the index is both the colour and the key of its ship icon.
                for (int i = 0; i < caravanOffices.Count && selectedShip == null; i++)
                {
                    int ship = 0;
                    foreach (ShipData data in caravanOffices[i].availableShipList)
                    {
                        if (data == selectedCaravan)
                        {
                            // A caravan without a route point is snapped to its office's island,
                            // so its icon appears at home.
                            if (selectedCaravan.activeCaravanRoute == null || selectedCaravan.activeCaravanRoute.routePoints.Count < 1)
                            {
                                selectedCaravan.mapPosition = Profile.getInstance().activeSession.currentMap.islands[caravanOffices[i].islandId].mapPos;
                            }
                            // The existing icon is reused when one is registered; otherwise one is
                            // created and registered, so a later rebuild in RefreshCaravanPoints
                            // can find it.
                            if (caravanShips.ContainsKey(caravanLookupId(i, ship)))
                            {
                                selectedShip = caravanShips[caravanLookupId(i, ship)];
                            }
                            else
                            {
                                selectedShip = createCaravanShip(selectedCaravan, ship);
                                caravanShips.Add(caravanLookupId(i, ship), selectedShip);
                            }
                            break;
                        }
                        ship++;
                    }
                }
            }
            // The selector is only shown when the caravan was found in an office.
            if (selectedShip != null)
            {
                ShowSelector(caravanSelector);
                caravanSelector.gameObject.transform.position = selectedShip.transform.position;
            }
        }
    }

    /// <summary>
    /// Refreshes the caravan overlay. Pass true after routes or offices changed: the office list
    /// and all lines and ships are rebuilt and the unused-caravan count is re-sent. Pass false for
    /// a position-only update.
    /// </summary>
    public void UpdateCaravanInfo(bool addedRemovedPoints)
    {
        if (addedRemovedPoints || caravanOffices == null)
        {
            List<IslandTileStruct> caravanOfficeTiles = Profile.getInstance().activeSession.currentMap.getAllBuildingsOfType("ixnenex_caravan_office");
            caravanOffices = new List<ShippingOfficeTileStruct>();
            for (int i = 0; i < caravanOfficeTiles.Count; i++)
            {
                caravanOffices.Add(caravanOfficeTiles[i] as ShippingOfficeTileStruct);
            }
        }

        RefreshCaravanPoints(caravanOffices, addedRemovedPoints);

        if (addedRemovedPoints)
        {
            SendCaravanStatusMessage();
        }
    }

    /// <summary>
    /// Packs office and ship index into one dictionary key. Example: office 2, ship 3 gives 203.
    /// </summary>
    private int caravanLookupId(int officeIndex, int caravanindex)
    {
        return (officeIndex * 100) + caravanindex;
    }

    /// <summary>
    /// Makes a pooled caravan icon. colorShipIdx picks the sprite, the icon is sized at twice the
    /// sprite texture's pixel size, and it starts at the caravan's map position.
    /// </summary>
    private GameObject createCaravanShip(ShipData ship, int colorShipIdx)
    {
        GameObject caravanShip = IxnenexPoolManager.CreateAndRescale(caravanShipPrefab, Vector3.zero, Quaternion.identity);
        caravanShip.GetComponent<Image>().sprite = UILookup.instance.caravanSprites[colorShipIdx];
        caravanShip.transform.SetParent(caravanOverlayContainer);
        caravanShip.GetComponent<Image>().rectTransform.sizeDelta = new Vector2(UILookup.instance.caravanSprites[colorShipIdx].texture.width * 2, UILookup.instance.caravanSprites[colorShipIdx].texture.height * 2);
        caravanShip.transform.localScale = Vector3.one;
        caravanShip.GetComponent<CaravanMapShip>().Init(ship, this, colorShipIdx);
        (caravanShip.transform as RectTransform).anchoredPosition = ship.mapPosition;
        return caravanShip;
    }

    /// <summary>
    /// With addedRemovedPoints true, all route lines and ship icons are recreated for routed
    /// caravans. With false, the existing icons are only moved, so each routed caravan must already
    /// be in caravanShips from an earlier rebuild.
    /// </summary>
    public void RefreshCaravanPoints(List<ShippingOfficeTileStruct> shippingOfficeList, bool addedRemovedPoints)
    {
        if (addedRemovedPoints)
        {
            // The dictionaries are cleared together with the container so no key refers to a
            // returned pool object.
            Util.ReturnAllChildren(caravanOverlayContainer);
            caravanShips.Clear();
            lineRenderers.Clear();
        }
        for (int i = 0; i < shippingOfficeList.Count; i++)
        {
            int ship = 0;
            foreach (ShipData data in shippingOfficeList[i].availableShipList)
            {
                
                // Caravans without a route get no line or icon here, but the ship index still
                // advances below so keys and colours stay aligned with list positions.
                if (data.HasRoute())
                {
                    GameObject caravanShip = null;
                    if (addedRemovedPoints)
                    {
                        GameObject newCaravanLine = IxnenexPoolManager.CreateAndRescale(caravanLineRendererPrefab, Vector3.zero, Quaternion.identity);
                        newCaravanLine.transform.SetParent(caravanOverlayContainer);
                        newCaravanLine.transform.localScale = Vector3.one;
                        (newCaravanLine.transform as RectTransform).offsetMax = Vector2.zero;
                        (newCaravanLine.transform as RectTransform).offsetMin = Vector2.zero;

                        AnimatedLineRenderer renderer = newCaravanLine.GetComponent<AnimatedLineRenderer>();
                        // The line colour uses the ship's index within its office, the same index
                        // that picks its sprite.
                        renderer.color = UILookup.instance.caravanColors[ship];

                        List<Vector2> points = new List<Vector2>();
                        // Each route point becomes a line vertex at the bottom edge of its island
                        // icon: the icon's anchored position minus its height.
                        foreach (ShipRoute.RoutePoint point in data.activeCaravanRoute.routePoints)
                        {
                            RectTransform rectT = getIslandWithid(point.targetIslandId).transform as RectTransform;
                            points.Add(rectT.anchoredPosition + new Vector2(0, -rectT.sizeDelta.y));
                        }
                        renderer.points = points;
                        renderer.Refresh();

                        lineRenderers.Add(caravanLookupId(i, ship), renderer);

                        caravanShip = createCaravanShip(data, ship);
                        caravanShips.Add(caravanLookupId(i, ship), caravanShip);
                    }
                    else
                    {
                        caravanShip = caravanShips[caravanLookupId(i, ship)];
                    }
                    (caravanShip.transform as RectTransform).anchoredPosition = data.mapPosition;
                }
                ship++;
            }
        }
    }

    /// <summary>
    /// Returns the icon object for an island id, comparing each map island's islandId with the
    /// index into islands, or null if no entry matches.
    /// </summary>
    public GameObject getIslandWithid(int id)
    {
        GameSession session = Profile.getInstance().activeSession;
        for(int i = 0; i < islands.Count; i++)
        {
            if (session.currentMap.islands[i].islandId == id)
            {
                return islands[i];
            }
        }
        return null;
    }

    public void RenderCaravanPoint()
    {

    }

    public MapMode GetMapMode()
    {
        return currentMapMode;
    }
    /// <summary>
    /// Switches the map mode. The visit button is hidden on every call, while the rest runs only on
    /// a real change: the gamepad caravan pick is cleared and the target cross is shown only for
    /// CaravanIslandChoice and Locked.
    /// </summary>
    public void SetMapMode(MapMode newMapMode)
    {
        visitButton.gameObject.SetActive(false);
        if (currentMapMode != newMapMode)
        {
            currentMapMode = newMapMode;
            Debug.Log("Set map mode to " + newMapMode);
            caravanSelectedIslandIndex = -1;
            switch (currentMapMode)
            {
                case MapMode.CaravanIslandChoice:
                    // Entering island choice asks MenuManager to open this menu again.
                    MenuManager.AttemptOpen(this, true);
                    targetCross.gameObject.SetActive(true);                    
                    break;
                case MapMode.Locked:     
                    targetCross.gameObject.SetActive(true);
                    break;
                default:
                    targetCross.gameObject.SetActive(false);
                    break;
            }
        }
    }

    /// <summary>
    /// Closes the map. closing is set first so DisableIslandInfo and the caravan input handlers
    /// stop while the window slides down.
    /// </summary>
    public void Hide()
    {
        closing = true;
        targetCross.gameObject.SetActive(false);

        Util.FadeColor(gameObject.GetComponent<Image>(), MAP_APPEAR_TIME, new Color(0, 0, 0, 0),
        new Color(0, 0, 0, 0.5f), true);

        // Only y moves to the hidden height; x is kept, and the completion callback stores it in
        // hiddenMapPos before MenuManager closes this menu.
        mapWindow.DOAnchorPos(new Vector2(mapWindow.anchoredPosition.x, hiddenMapPos.y), MAP_APPEAR_TIME).SetEase(Ease.InQuad).OnComplete(() =>
        {
            hiddenMapPos = new Vector2(mapWindow.anchoredPosition.x, hiddenMapPos.y);
            MenuManager.AttemptClose(this);
        });
    }

    private void Start()
    {
        inputHandler = ReInput.players.GetPlayer(0);
    }


    /// <summary>
    /// Zooms the map parent to half size around a pivot taken from the ship's relative position.
    /// The pivot is clamped to x 0.45–0.75 and y 0.25–0.75, e.g. a ship at 30% of the width gives
    /// 0.45. Downscale must follow, since it restores the position saved here.
    /// </summary>
    private void Upscale()
    {
        float x = (shipImage.transform as RectTransform).anchoredPosition.x / mapWindow.sizeDelta.x ;
        if(x < 0.45f)
        {
            x = 0.45f;
        }
        else if(x > 0.75f)
        {
            x = 0.75f;
        }
        float y = (shipImage.transform as RectTransform).anchoredPosition.y / mapWindow.sizeDelta.y ;
        if(y < 0.25f)
        {
            y = 0.25f;
        }
        else if(y > 0.75f)
        {
            y = 0.75f;
        }
        lastPos = (mapPointContainer.transform.parent as RectTransform).anchoredPosition;
        (mapPointContainer.transform.parent as RectTransform).pivot = new Vector2(x, y);
        (mapPointContainer.transform.parent as RectTransform).anchorMin = new Vector2(0.5f, 0.5f);
        (mapPointContainer.transform.parent as RectTransform).anchorMax = new Vector2(0.5f, 0.5f);
        (mapPointContainer.transform.parent as RectTransform).anchoredPosition = new Vector2(0, 0);
        mapPointContainer.transform.parent.DOScale(Vector3.one * 0.5f, 0.15f);
        
    }

    /// <summary>
    /// Undoes Upscale. It restores the bottom-left pivot and anchors and the anchored position
    /// saved in lastPos, then scales back to 1 over 0.15 s.
    /// </summary>
    private void Downscale()
    {
        (mapPointContainer.transform.parent as RectTransform).pivot = Vector2.zero;
        (mapPointContainer.transform.parent as RectTransform).anchorMin = Vector2.zero;
        (mapPointContainer.transform.parent as RectTransform).anchorMax = Vector2.zero;
        (mapPointContainer.transform.parent as RectTransform).anchoredPosition = lastPos;
        mapPointContainer.transform.parent.DOScale(Vector3.one, 0.15f);
    }

    /// <summary>
    /// Per-frame driver. It runs the flying-text counter, then either caravan input or ship
    /// movement depending on whether a caravan is selected, then camera control, and last the event
    /// spawn check in navigation mode.
    /// </summary>
    private void Update()
    {
        if (floatMsgTimer >= 0)
        {
            floatMsgTimer -= Time.deltaTime;

            // Once the timer passes zero, the stack counters restart so new messages begin at the
            // island again.
            if (floatMsgTimer < 0)
            {
                for (int i = 0; i < messageYIndex.Length; i++)
                {
                    messageYIndex[i] = 0;
                }
            }
        }
        if (selectedCaravan != null){

            HandleCaravanControls();
        }
        else{

            if (toShipPointer != null)
            {
                // The ship pointer is anchored at the mouse for mouse users and at the screen
                // centre for gamepad users.
                if (ControllerEngine.instance.activeControllerType[0] == ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD)
                {
                    toShipPointer.transform.position = Input.mousePosition;
                }
                else
                {
                    toShipPointer.transform.position = Camera.main.ViewportToScreenPoint(new Vector3(0.5f, 0.5f));
                }
            }

            HandleMovementControls();
        }
        HandleCameraControls();
        if(currentMapMode == MapMode.Navigation){
            eventFactory.EvaluateSpawnNecessity(this, shipImage.rectTransform);
        }
        
    }

    /// <summary>
    /// Input for caravan modes. In CaravanOverview, a hovered island's info replaces the caravan
    /// menu and the menu returns when the hover ends. In CaravanIslandChoice, the stick or mouse
    /// picks an island for a route point.
    /// </summary>
    public void HandleCaravanControls()
    {
        if (currentMapMode == MapMode.CaravanOverview)
        {
            if (closing == false)
            {
                // Cancel closes the map only in caravan office mode and only when this menu is on
                // top.
                if (MenuManager.currentManager.getCurrentMenu() == this && caravanOfficeModeHideEnabled && inputHandler.GetButtonDown(PlayerInputAxes.GetCancelButtonName()))
                {
                    Hide();
                }

                if (getCurrentMouseSelection() != -1)
                {
                    caravanMenu.gameObject.SetActive(false);
                    DisplayIslandInfo(getCurrentMouseSelection());
                }
                else if (!caravanMenu.gameObject.activeInHierarchy)
                {
                    caravanMenu.gameObject.SetActive(true);
                    PopulateCaravanMenu(selectedCaravan, false);
                }
            }
        }
        else if (currentMapMode == MapMode.CaravanIslandChoice)
        {
            if (closing == false)
            {
                // Input is taken only while the caravan menu or the map itself is the current
                // menu.
                if (MenuManager.currentManager.getCurrentMenu() == caravanMenu.menu || MenuManager.currentManager.getCurrentMenu() == this)
                {
                    if (ControllerEngine.instance.activeControllerType[0] == ControllerEngine.CONTROL_TYPE.GAMEPAD)
                    {
                        float vertical = inputHandler.GetAxis(PlayerInputAxes.GetVMovementAxis());
                        float horizontal = inputHandler.GetAxis(PlayerInputAxes.GetHMovementAxis());
                        // Stick input past 0.33, limited to one jump per 0.33 s, looks for the
                        // nearest island within 45 degrees of the stick direction, measured from
                        // the target cross. Example: stick right is angle 0, so an island at 30
                        // degrees qualifies and one at 60 does not.
                        if ((Mathf.Abs(horizontal) > 0.33f || Mathf.Abs(vertical) > 0.33f))
                        {
                            if (Time.realtimeSinceStartup - lastSelectionTime > GAMEPAD_SELECTION_DELAY)
                            {
                                targetCross.gameObject.SetActive(true);
                                float angle = Mathf.Atan2(vertical, horizontal) * Mathf.Rad2Deg;

                                int closest = -1;

                                for (int i = 0; i < islands.Count; i++)
                                {
                                    float compareA = Mathf.Atan2(islands[i].transform.position.y - targetCross.transform.position.y, islands[i].transform.position.x - targetCross.transform.position.x) * Mathf.Rad2Deg;
                                    if (closest == -1 || Vector2.Distance(islands[i].transform.position, targetCross.transform.position) < Vector2.Distance(islands[closest].transform.position, targetCross.transform.position))
                                    {
                                        // The currently picked island is excluded so each jump
                                        // moves to a different island.
                                        if (Mathf.Abs(Mathf.DeltaAngle(compareA, angle)) < 45 && i != caravanSelectedIslandIndex)
                                        {
                                            closest = i;
                                        }
                                    }
                                }
                                if (closest != -1 && closest != caravanSelectedIslandIndex)
                                {
                                    FocusIslandWithGamepad(closest);
                                }
                            }
                        }
                        // Confirm assigns the picked island in the caravan menu; nothing happens
                        // if no island is picked.
                        if (inputHandler.GetButtonDown(PlayerInputAxes.GetConfirmButtonName(0)) && caravanSelectedIslandIndex != -1)
                        {
                            caravanMenu.SetActiveIsland(caravanSelectedIslandIndex);
                        }
                        if (inputHandler.GetButtonDown(PlayerInputAxes.GetXSpecialButtonName()))
                        {
                            ShowQuickNavMenu();
                        }
                        else if (inputHandler.GetButtonDown(PlayerInputAxes.GetL1SpecialName()))
                        {
                            caravanMenu.priceComparer.Show(selectedCaravan.mapPosition, this);
                        }
                        // With no island picked, the caravan menu is brought back, reusing its
                        // state since reset is false.
                        if (caravanSelectedIslandIndex == -1 && !caravanMenu.gameObject.activeInHierarchy)
                        {
                            caravanMenu.gameObject.SetActive(true);
                            PopulateCaravanMenu(selectedCaravan, false);
                        }
                    }
                    else if (ControllerEngine.instance.activeControllerType[0] == ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD)
                    {
                        // Mouse users mark and inspect the hovered island after the hover delay;
                        // leaving all islands brings the caravan menu back.
                        if (getCurrentMouseSelection() != -1)
                        {
                            caravanMenu.gameObject.SetActive(false);
                            DisplayIslandInfo(getCurrentMouseSelection());
                            MarkIsland(getCurrentMouseSelection());
                        }
                        else if (!caravanMenu.gameObject.activeInHierarchy)
                        {
                            caravanMenu.gameObject.SetActive(true);
                            PopulateCaravanMenu(selectedCaravan, false);
                        }
                    }
                    // Cancel repopulates the caravan menu with reset, for mouse and gamepad alike.
                    if (inputHandler.GetButtonDown(PlayerInputAxes.GetCancelButtonName()))
                    {
                        PopulateCaravanMenu(selectedCaravan, true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Pans the camera by a direction (dx, dy) in -1..1. With accumulateRatio, each held axis gains
    /// 300 units/s of extra speed per second, e.g. after one second of holding the pan runs at 600
    /// units/s. The move is applied instantly through FocusMap, so the borders still clamp it.
    /// </summary>
    private void ScrollCameraBy(bool accumulateRatio, float dx, float dy)
    {
        if (accumulateRatio)
        {
            if (Mathf.Abs(dx) > 0.1f)
            {
                xScrollRatio += SCROLLING_PER_SEC * Time.deltaTime;
            }
            else
            {
                xScrollRatio = 0;
            }

            if (Mathf.Abs(dy) > 0.1f)
            {
                yScrollRatio += SCROLLING_PER_SEC * Time.deltaTime;
            }
            else
            {
                yScrollRatio = 0;
            }
        }

        
        
        FocusMap(mapDisplay.anchoredPosition + new Vector2(dx * (SCROLLING_PER_SEC + xScrollRatio) * Time.deltaTime, dy * (SCROLLING_PER_SEC + yScrollRatio) * Time.deltaTime), false, true);
    }

    /// <summary>
    /// Camera control per frame. Mouse users pan by dragging or by resting the pointer near the
    /// screen edges; gamepad users pan with the scroll stick. Afterwards the map eases toward
    /// targetCameraFocus when it is more than 1 unit away.
    /// </summary>
    public void HandleCameraControls()
    {
        if(ControllerEngine.instance.activeControllerType[0] == ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD){
            if (isMouseDown)
            {
                // Dragging moves the map by half the pointer's travel since the press, e.g. 200
                // pixels right moves it 100 units right from where it was at press time.
                FocusMap(mousePressMapPos + (((Vector2)Input.mousePosition - mousePressStartPos) / 2), false, true);
            }
            else
            {
                Vector2 pointerPos = Input.mousePosition;
                float x = pointerPos.x / Screen.width;
                float y = pointerPos.y / Screen.height;

                PointerEventData pointerData = new PointerEventData(EventSystem.current);
                pointerData.pointerId = -1;
                pointerData.position = (Vector2)Input.mousePosition;
                bool outsideCameraView = false;
                // No edge scrolling while the pointer is outside the camera viewport.
                if (Camera.main.ScreenToViewportPoint(Input.mousePosition).x < 0 || Camera.main.ScreenToViewportPoint(Input.mousePosition).x > 1 || Camera.main.ScreenToViewportPoint(Input.mousePosition).y < 0 || Camera.main.ScreenToViewportPoint(Input.mousePosition).y > 1)
                {
                    outsideCameraView = true;
                }
                if (!outsideCameraView)
                {
                    List<RaycastResult> results = new List<RaycastResult>();

                    EventSystem.current.RaycastAll(pointerData, results);
                    if (results.Count > 0)
                    {
                        // Edge scrolling applies only when the topmost UI element under the
                        // pointer is tagged map_part, so hovering a panel at the edge does not
                        // scroll.
                        if (results[0].gameObject.tag == "map_part")
                        {
                            // Edge zones as screen fractions: top above 0.92, bottom below 0.08,
                            // or below 0.22 when the bottom ship menu is open.
                            if (y > 0.92f)
                            {
                                ScrollCameraBy(true, 0, -1);
                            }
                            else if (y < (Profile.getInstance().activeSession.preferences.bottomShipMenuOpen ? 0.22f : 0.08f))
                            {
                                ScrollCameraBy(true, 0, 1);
                            }
                            else
                            {
                                yScrollRatio = 0;
                            }

                            // The right edge zone widens to 0.7 while the island info panel is
                            // visible.
                            if (x > (islandInfoDisplay.gameObject.activeInHierarchy ? 0.7f : 0.92f))
                            {
                                ScrollCameraBy(true, -1, 0);
                            }
                            else if (x < 0.04f)
                            {
                                ScrollCameraBy(true, 1, 0);
                            }
                            else
                            {
                                xScrollRatio = 0;
                            }

                            // When neither edge is scrolling, the gamepad scroll stick is still
                            // read, so mixed input works.
                            if (xScrollRatio < Mathf.Epsilon && yScrollRatio < Mathf.Epsilon)
                            {
                                ScrollWithGamepad();

                            }
                        }
                    }

                }
            }
        }
        else 
        {
            ScrollWithGamepad();
        }

        if (Vector2.Distance(targetCameraFocus, mapDisplay.anchoredPosition) > 1)
        {
            mapDisplay.anchoredPosition = Vector2.MoveTowards(mapDisplay.anchoredPosition, targetCameraFocus, SCROLLING_PER_SEC * Time.deltaTime);
        }
    }

    /// <summary>
    /// Reads the scroll stick with a 0.33 dead zone, resetting the speed build-up on any idle axis,
    /// and pans opposite to the stick. Cancel, while this menu is current, eases the camera back to
    /// the ship.
    /// </summary>
    public void ScrollWithGamepad()
    {
        float vertical = inputHandler.GetAxis(PlayerInputAxes.GetVScrollAxis());
        float horizontal = inputHandler.GetAxis(PlayerInputAxes.GetHScrollAxis());

        if (Mathf.Abs(vertical) < 0.33f)
        {
            vertical = 0;
            yScrollRatio = 0;
        }

        if (Mathf.Abs(horizontal) < 0.33f)
        {
            horizontal = 0;
            xScrollRatio = 0;
        }

        if (Mathf.Abs(vertical) > 0.33f || Mathf.Abs(horizontal) > 0.33f)
        {
            ScrollCameraBy(true, -horizontal, -vertical);
        }

        if (MenuManager.currentManager.getCurrentMenu() == this && inputHandler.GetButtonDown(PlayerInputAxes.GetCancelButtonName()))
        {
            FocusMap((shipImage.transform as RectTransform).anchoredPosition, true, false);
        }
    }

    /// <summary>
    /// Ship-side input. It shows the visit button for the nearest overlapped island, handles
    /// confirm, tow, quick nav and recentre buttons, and runs movement and fast forward.
    /// </summary>
    public void HandleMovementControls()
    {
        if (visitButton.isActiveAndEnabled){
            // Holding either Control key hides the visit button by scaling it to zero while it
            // stays active.
            if (inputHandler.controllers.Keyboard.GetKey(KeyCode.LeftControl) || inputHandler.controllers.Keyboard.GetKey(KeyCode.RightControl))
            {
                visitButton.transform.localScale = Vector3.zero;
            }
            else
            {
                visitButton.transform.localScale = Vector3.one;
            }
        }
        if (MenuManager.currentManager.getCurrentMenu() == this)
        {
            // The first ship's saved map position follows the icon every frame while this menu is
            // current.
            Profile.getInstance().activeSession.ships[0].mapPosition = shipImage.rectTransform.anchoredPosition;
            if (!loading && !towing)
            {
                //Goto island control
                if (activeMapPoints.Count > 0 || getCurrentMouseSelection() != -1)
                {
                    Profile profile = Profile.getInstance();

                    int close = -1;
                    // Among the overlapped islands the nearest to the ship wins, e.g. islands 40
                    // and 90 units away give the first.
                    if (activeMapPoints.Count > 0)
                    {
                        close = activeMapPoints[0];
                        for (int i = 1; i < activeMapPoints.Count; i++)
                        {
                            if (Vector2.Distance(profile.activeSession.currentMap.islands[activeMapPoints[i]].mapPos, shipImage.rectTransform.anchoredPosition) < Vector2.Distance(profile.activeSession.currentMap.islands[close].mapPos, shipImage.rectTransform.anchoredPosition))
                            {
                                close = activeMapPoints[i];
                            }
                        }
                    }


                    // The visit button targets the nearest island unless the mouse hovers a
                    // different one; then only the hovered island's info is shown and no visit
                    // target is set.
                    if (getCurrentMouseSelection() == -1 || getCurrentMouseSelection() == close)
                    {
                        visitButton.gameObject.SetActive(true);
                        visitButton.transform.position = islands[close].transform.position;
                        (visitButton.transform as RectTransform).anchoredPosition -= new Vector2(-(islands[close].transform as RectTransform).sizeDelta.x / 2, visitButton.image.rectTransform.sizeDelta.y * 2);
                        activeSelection = close;
                    }
                    else
                    {
                        visitButton.gameObject.SetActive(false);
                        activeSelection = -1;
                        close = getCurrentMouseSelection();
                    }
                    DisplayIslandInfo(close);
                }
            }

            // Confirm visits the targeted island except during a tow, which visits on arrival
            // itself.
            if (inputHandler.GetButtonDown(PlayerInputAxes.GetConfirmButtonName(0)) && activeSelection != -1)
            {
                if(!towing)
                {
                    ConfirmVisit();
                }
            }
            else if (inputHandler.GetButtonDown(PlayerInputAxes.GetXSpecialButtonName()))
            {
                // The X button is shared: it accepts the tow offer when the tow button is visible,
                // otherwise it opens quick navigation.
                if (towButton.gameObject.activeInHierarchy)
                {
                    TowToPort();
                }
                else
                {
                    ShowQuickNavMenu();
                }
            }

            if(inputHandler.GetButton(PlayerInputAxes.GetL2SpecialName()))
            {
                FocusMap((shipImage.transform as RectTransform).anchoredPosition, true, false);
            }
        }

        // Movement and fast forward run when the map is on top and no NavigateMap delay is
        // pending. Fast forward is only offered while MoveThroughMap reports no movement this
        // frame.
        if(ffButton != null && !loading){
            if (lastButtonPress <= 0.01f && MenuManager.currentManager.getCurrentMenu() == this){
                if(!MoveThroughMap())
                {  
                    ffButton.gameObject.SetActive(true);
                    // Fast forward is held with L1 and R1 together or through the ffEnabled flag.
                    if((inputHandler.GetButton(PlayerInputAxes.GetL1SpecialName()) && inputHandler.GetButton(PlayerInputAxes.GetR1SpecialName())) || ffEnabled)
                    {
                        TryFastForward();
                    }
                }
                else
                {
                    ffButton.gameObject.SetActive(false);
                }
            }
            else {
                lastButtonPress -= Time.deltaTime;
            }
        }

    }

    public void FFEnable()
    {
        ffEnabled = true;
    }

    public void FFDisable()
    {
        ffEnabled = false;
    }

    /// <summary>
    /// Runs time four times faster for one frame. Fuel is charged at four times the rate unless the
    /// session has free fast forward. Running dry triggers the emergency fuel path, which stops
    /// auto-sailing.
    /// </summary>
    public void TryFastForward()
    {
        ShipData player = Profile.getInstance().activeSession.getPlayerShip();

        float fuelUsed = player.getFuelConsumptionPerSecond(Profile.getInstance());
        if (player.hasFuel() && !towing)
        {
        if(!Profile.getInstance().activeSession.sessionSettings.freeFF)
            {
            player.RemoveFuel(fuelUsed * Time.deltaTime * 4);
            }AdvanceMoveTime(Time.deltaTime * 4);
            if (!player.hasFuel())
            {
                EmergencyFuel(true);
            }
        }
    }

    public string GetId()
    {
        return gameObject.name;
    }

    /// <summary>
    /// Menu hooks: enabling activates the window, and disabling leaves it active when only
    /// minimizing.
    /// </summary>
    public void MenuEnable(bool maximizing)
    {
        gameObject.SetActive(true);
    }

    public void MenuDisable(bool minimizing)
    {

        if (!minimizing)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Places the indicator on island pointIndex, with the map y negated to fit the indicator's
    /// coordinate direction.
    /// </summary>
    public void RefreshIndicator()
    {
        (indicator.transform as RectTransform).anchoredPosition = new Vector2(profile.activeSession.currentMap.islands[pointIndex].mapPos.x, -profile.activeSession.currentMap.islands[pointIndex].mapPos.y);
    }

    /// <summary>
    /// Moves the ship for this frame and returns true if movement time was spent (auto-sail or
    /// stick input). Auto-sailing continues only while the stick is idle, or while out of fuel so a
    /// tow can finish; otherwise stick input steers directly.
    /// </summary>
    public bool MoveThroughMap()
    {
        bool movementEventBased = false;
        float vertical = inputHandler.GetAxis(PlayerInputAxes.GetVMovementAxis());
        float horizontal = inputHandler.GetAxis(PlayerInputAxes.GetHMovementAxis());
        Vector2 movement = new Vector2(horizontal, vertical);
        movement.Normalize();

        float start = shipImage.transform.position.x;

        ShipData player = Profile.getInstance().activeSession.getPlayerShip();

        bool didMove = false;

        // Stick movement over 0.33 on either axis cancels auto-sailing through the else branch
        // below, since the ship then has fuel.
        if (isMovingTo && ((Mathf.Abs(movement.x) < 0.33f && Mathf.Abs(movement.y) < 0.33f) || !player.hasFuel()))
        {
            player.docked = false;
            // Step length is speed × frame time × canvas scale, so the ship covers the same screen
            // distance at any UI scale.
            shipImage.rectTransform.anchoredPosition = Vector2.MoveTowards(shipImage.rectTransform.anchoredPosition, moveTowards, getShipSpeed() * Time.deltaTime * (mainCanvas.transform as RectTransform).transform.localScale.x);
            AdvanceMoveTime(Time.deltaTime);
            movementEventBased = true;
            // Arrival within 1 unit ends auto-sailing and hides the path. A tow ends with a visit
            // to the depot island that TowToPort put in activeSelection.
            if (Vector2.Distance(shipImage.rectTransform.anchoredPosition, moveTowards) < 1)
            {
                playerPathRenderer.gameObject.SetActive(false);
                isMovingTo = false;
                if(towing)
                {
                    towing = false;
                    ConfirmVisit();
                }
            }
            else
            {
                // Fuel is only used while not arrived and not towing; using the last of it tries
                // reserve fuel and stops the ship if none is left.
                float fuelUsed = player.getFuelConsumptionPerSecond(Profile.getInstance());
                if (player.hasFuel() && !towing)
                {
                    player.RemoveFuel(fuelUsed * Time.deltaTime);
                    if (!player.hasFuel())
                    {
                        EmergencyFuel(true);
                    }
                }
            }
            if (playerPathRenderer.gameObject.activeInHierarchy)
            {
                // The path's first point follows the ship so the drawn line shrinks as it sails.
                playerPathRenderer.ChangePointIndex(0, shipImage.rectTransform.anchoredPosition.x, shipImage.rectTransform.anchoredPosition.y);
            }

            if(towing)
            {
                FocusMap((shipImage.transform as RectTransform).anchoredPosition, true, false);
            }
        }
        else if (player.hasFuel())
        {
            isMovingTo = false;

            // Direct steering uses the normalized stick direction, so diagonals are not faster.
            // Time advances even if the step below is refused at the map edge.
            if (Mathf.Abs(vertical) > 0.33f || Mathf.Abs(horizontal) > 0.33f)
            {
                float fuelUsed = player.getFuelConsumptionPerSecond(Profile.getInstance());
                player.docked = false;
                playerPathRenderer.gameObject.SetActive(false);
                AdvanceMoveTime(Time.deltaTime);
                movementEventBased = true;
                Vector2 destination = shipImage.rectTransform.anchoredPosition + (movement * getShipSpeed() * Time.deltaTime);
                GameSession session = Profile.getInstance().activeSession;

                // The step is allowed only inside x and y from 32 to the map width and height;
                // fuel is charged only when it is taken.
                if (destination.x >= 32 && destination.y >= 32 && destination.x <= session.currentMap.GetMapW() && destination.y <= session.currentMap.GetMapH())
                {
                    player.RemoveFuel(fuelUsed * Time.deltaTime);
                    didMove = true;

                    shipImage.rectTransform.anchoredPosition += (movement * getShipSpeed() * Time.deltaTime * (mainCanvas.transform as RectTransform).transform.localScale.x);
                }
            }

            if (!player.hasFuel())
            {
                EmergencyFuel(false);
            }
        }

        // The icon faces the direction of horizontal travel: scale x 2 for right, -2 for left. A
        // stationary ship turns back to face right.
        if (start + 0.001f < shipImage.transform.position.x) {
            shipImage.transform.localScale = Vector2.one * 2;
        }
        else if (start - 0.001f > shipImage.transform.position.x) {
            shipImage.transform.localScale = new Vector2(-2, 2);
        }
        else if (shipImage.transform.localScale.x < 2){
            shipImage.transform.localScale = Vector2.one * 2;
        }
        // Manual steering eases the camera after the ship each frame.
        if(didMove)
        {
            FocusMap((shipImage.transform as RectTransform).anchoredPosition, true, false);
        }
        return movementEventBased;

    }

    /// <summary>
    /// Called when fuel runs out. It takes fuel from storage when there is any and reports the
    /// amount in a toast. With none, it offers a tow and, when stopMove is set, cancels
    /// auto-sailing.
    /// </summary>
    private void EmergencyFuel(bool stopMove)
    {
        int consumed = Profile.getInstance().activeSession.getPlayerShip().TryTakeFuelFromStorage();
        if (consumed == 0)
        {
            if (stopMove)
            {
                isMovingTo = false;
            }

            TowToPortOffer();
        }
        else
        {
            ToastPanel.activeToastPanel.Show(string.Format(TranslationHandler.Translate("took_fuel_from_storage"), consumed), false, false);
        }
    }

    /// <summary>
    /// Tow price: 10 plus a tenth of current gold, e.g. 255 gold costs 10 + 25 = 35.
    /// </summary>
    private int getTowCost()
    {
        return 10 + (Profile.getInstance().activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD) / 10);
    }

    private void TowToPortOffer()
    {
        towButton.gameObject.SetActive(true);
        towButtonText.text = string.Format(TranslationHandler.Translate("button_tow_back"), getTowCost());
    }

    /// <summary>
    /// Tows the ship to the nearest visited island with a fuel depot. The cost is deducted, which
    /// may trigger defeat, and the ship sails to the island's right edge with towing set, so
    /// arrival visits that island.
    /// </summary>
    public void TowToPort()
    {
        towButton.gameObject.SetActive(false);
        GameMap map = Profile.getInstance().activeSession.currentMap;
        IslandMapStruct island = null;
        towing = true;

        for (int i = 0; i < map.islands.Count; i++)
        {
            if (map.islands[i].visited && map.islands[i].HasTile("ixnenex_fueldepot"))
            {
                if(island == null || Vector2.Distance(island.mapPos, shipImage.rectTransform.anchoredPosition) > Vector2.Distance(shipImage.rectTransform.anchoredPosition, map.islands[i].mapPos)){
                    island = map.islands[i];
                }
            }
        }

        Profile.getInstance().activeSession.resources.ChangeMoneyBy(-getTowCost());
        CheckForLoss();

        DisableIslandInfo();

        // The island icon is looked up by islandId, and activeSelection is set to it for the visit
        // on arrival.
        RectTransform rect = islands[island.islandId].transform as RectTransform;
        MoveTowardsWithRouteDrawn(new Vector2(rect.anchoredPosition.x + rect.sizeDelta.x, rect.anchoredPosition.y));
        activeSelection = island.islandId;
    }

    /// <summary>
    /// Any negative gold balance sends the defeat message.
    /// </summary>
    public void CheckForLoss()
    {
        if (Profile.getInstance().activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD) < 0)
        {
            SingletonTemplate<ObserverEngine>.instance.SendGameMessage("GAME_STATE", new ObserverEngine.ObserverMessage("GAME_DEFEAT"));
        }
    }

    /// <summary>
    /// Current sailing speed. A 1.0 base gains 0.1 per ship speed skill level and 0.25 for each
    /// sails addon, e.g. level 2 with one sails addon gives 1.45. That is then multiplied by hull
    /// speed, performance ratio and speedFactor plus the timed bonus. Each call also counts down
    /// the bonus timer.
    /// </summary>
    private float getShipSpeed()
    {
        float bonusSpeed = 1;
        int skillLevel = Profile.getInstance().activeSession.captain.gameSkills.GetSkillLevel(GameSkills.SHIP_SPEED_ID);
        if (skillLevel > 0)
        {
            bonusSpeed += 0.1f * skillLevel;
        }
        if(Profile.getInstance().activeSession.getPlayerShip().hasAddon(ShipData.SHIP_ADDON.SAILS))
        {
            bonusSpeed += 0.25f;
        }
        if(Profile.getInstance().activeSession.getPlayerShip().hasAddon(ShipData.SHIP_ADDON.SAILS_2))
        {
            bonusSpeed += 0.25f;
        }

        if(shipIcreasePercentageTime > 0)
        {
            shipIcreasePercentageTime -= Time.deltaTime;
        }
        else
        {
            bonusShipSpeedIncreasePercentage = 0;
        }

        return Profile.getInstance().activeSession.getPlayerShip().shipSpeed * Profile.getInstance().activeSession.getPlayerShip().getPerformanceRatio() * bonusSpeed * (speedFactor + bonusShipSpeedIncreasePercentage);
    }

    /// <summary>
    /// Moves pointIndex to the nearest other island strictly on the side the stick points to, then
    /// sets the button delay. Stick up picks islands with a smaller map y, matching the negated y
    /// in RefreshIndicator. If no island lies on that side, the index stays.
    /// </summary>
    public void NavigateMap()
    {
        float vertical = inputHandler.GetAxis(PlayerInputAxes.GetVMovementAxis());
        float horizontal = inputHandler.GetAxis(PlayerInputAxes.GetHMovementAxis());
        if (vertical > 0.33f)
        {
            IslandMapStruct sample = profile.activeSession.currentMap.islands[pointIndex];

            IslandMapStruct newTarget = null;
            int newTargetIndex = -1;
            for (int i = 0; i < profile.activeSession.currentMap.islands.Count; i++)
            {
                if (i == pointIndex)
                {
                    continue;
                }
                IslandMapStruct test = profile.activeSession.currentMap.islands[i];
                if (test.mapPos.y < sample.mapPos.y)
                {
                    if (newTarget == null || Vector2.Distance(test.mapPos, sample.mapPos) < Vector2.Distance(newTarget.mapPos, sample.mapPos))
                    {
                        newTarget = test;
                        newTargetIndex = i;
                    }
                }
            }
            if (newTargetIndex != -1)
            {
                pointIndex = newTargetIndex;
                RefreshIndicator();
            }

            lastButtonPress = BUTTON_PRESS_DELAY;
        }
        else if (vertical < -0.33f)
        {
            lastButtonPress = BUTTON_PRESS_DELAY;
            IslandMapStruct sample = profile.activeSession.currentMap.islands[pointIndex];

            IslandMapStruct newTarget = null;
            int newTargetIndex = -1;
            for (int i = 0; i < profile.activeSession.currentMap.islands.Count; i++)
            {
                if (i == pointIndex)
                {
                    continue;
                }
                IslandMapStruct test = profile.activeSession.currentMap.islands[i];
                if (test.mapPos.y > sample.mapPos.y)
                {
                    if (newTarget == null || Vector2.Distance(test.mapPos, sample.mapPos) < Vector2.Distance(newTarget.mapPos, sample.mapPos))
                    {
                        newTarget = test;
                        newTargetIndex = i;
                    }
                }
            }
            if (newTargetIndex != -1)
            {
                pointIndex = newTargetIndex;
                RefreshIndicator();
            }
            lastButtonPress = BUTTON_PRESS_DELAY;
        }
        else if (horizontal > 0.33f)
        {
            lastButtonPress = BUTTON_PRESS_DELAY;
            IslandMapStruct sample = profile.activeSession.currentMap.islands[pointIndex];

            IslandMapStruct newTarget = null;
            int newTargetIndex = -1;
            for (int i = 0; i < profile.activeSession.currentMap.islands.Count; i++)
            {
                if (i == pointIndex)
                {
                    continue;
                }
                IslandMapStruct test = profile.activeSession.currentMap.islands[i];
                if (test.mapPos.x > sample.mapPos.x)
                {
                    if (newTarget == null || Vector2.Distance(test.mapPos, sample.mapPos) < Vector2.Distance(newTarget.mapPos, sample.mapPos))
                    {
                        newTarget = test;
                        newTargetIndex = i;
                    }
                }
            }
            if (newTargetIndex != -1)
            {
                pointIndex = newTargetIndex;
                RefreshIndicator();
            }
        }
        else if (horizontal < -0.33f)
        {
            lastButtonPress = BUTTON_PRESS_DELAY;
            IslandMapStruct sample = profile.activeSession.currentMap.islands[pointIndex];

            IslandMapStruct newTarget = null;
            int newTargetIndex = -1;
            for (int i = 0; i < profile.activeSession.currentMap.islands.Count; i++)
            {
                if (i == pointIndex)
                {
                    continue;
                }
                IslandMapStruct test = profile.activeSession.currentMap.islands[i];
                if (test.mapPos.x < sample.mapPos.x)
                {
                    if (newTarget == null || Vector2.Distance(test.mapPos, sample.mapPos) < Vector2.Distance(newTarget.mapPos, sample.mapPos))
                    {
                        newTarget = test;
                        newTargetIndex = i;
                    }
                }
            }
            if (newTargetIndex != -1)
            {
                pointIndex = newTargetIndex;
                RefreshIndicator();
            }

            lastButtonPress = BUTTON_PRESS_DELAY;
            lastButtonPress = BUTTON_PRESS_DELAY;
        }
    }

    /// <summary>
    /// Records where and when a press began and the map position then, for drag panning and click
    /// detection.
    /// </summary>
    public void OnPointerDown(BaseEventData eventData)
    {
        isMouseDown = true;
        mousePressStartPos = Input.mousePosition;
        mousePressTimeStart = Time.realtimeSinceStartup;
        mousePressMapPos = mapDisplay.anchoredPosition;
    }

    /// <summary>
    /// A release within 5 pixels of the press position counts as a click on the map.
    /// </summary>
    public void OnPointerUp(BaseEventData eventData)
    {
        isMouseDown = false;
        if (Vector2.Distance(mousePressStartPos, Input.mousePosition) < allowedClickDist)
        {
            OnPointerClick(eventData);
        }
    }

    /// <summary>
    /// Starts auto-sailing toward newPos and draws a two-point path from the ship to it.
    /// </summary>
    public void MoveTowardsWithRouteDrawn(Vector2 newPos)
    {
        playerPathRenderer.gameObject.SetActive(true);
        isMovingTo = true;
        moveTowards = newPos;
        playerPathRenderer.ClearPoints();
        playerPathRenderer.points = new List<Vector2>{ shipImage.rectTransform.anchoredPosition, newPos };
        playerPathRenderer.Refresh();
    }

    /// <summary>
    /// In navigation mode, with fuel and no pending visit, sends the ship to the clicked spot. The
    /// screen press position is scaled to canvas units and the map offset removed, e.g. a 960-pixel
    /// press on a 1920-wide screen and canvas with the map at x -500 gives x 1460.
    /// </summary>
    public void OnPointerClick(BaseEventData eventData)
    {
        if (currentMapMode == MapMode.Navigation)
        {
            if (!loading)
            {
                if (Profile.getInstance().activeSession.getPlayerShip().hasFuel())
                {
                    MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.confirmSound, 1, 1, 1, true, false, false, false, 0.1f);
                    MoveTowardsWithRouteDrawn(-mapDisplay.anchoredPosition + new Vector2((((PointerEventData)eventData).pressPosition.x) / Screen.width * (mainCanvas.transform as RectTransform).sizeDelta.x,
                    (((PointerEventData)eventData).pressPosition.y) / Screen.height * (mainCanvas.transform as RectTransform).sizeDelta.y));
                }
            }
        }
    }

    /// <summary>
    /// Island icon click. In caravan island choice it assigns the island; in navigation mouse users
    /// sail to the exact pointer spot, and gamepad users sail to the island's right edge.
    /// </summary>
    public void OnIslandClick(int idx)
    {
        MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.confirmSound, 1, 1, 1, true, false, false, false, 0.1f);
        if (currentMapMode == MapMode.CaravanIslandChoice)
        {
            PopulateCaravanMenu(selectedCaravan, false);
            caravanMenu.SetActiveIsland(idx);
        }
        else if (currentMapMode == MapMode.Navigation)
        {
            if (!loading)
            {
                if (Profile.getInstance().activeSession.getPlayerShip().hasFuel())
                {
                    if (ControllerEngine.instance.activeControllerType[0] == ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD)
                    {
                        MoveTowardsWithRouteDrawn(-mapDisplay.anchoredPosition + new Vector2((((Vector2)Input.mousePosition).x) / Screen.width * (mainCanvas.transform as RectTransform).sizeDelta.x,
                       ((Vector2)Input.mousePosition).y / Screen.height * (mainCanvas.transform as RectTransform).sizeDelta.y));
                    }
                    else
                    {
                        RectTransform rect = islands[idx].transform as RectTransform;
                        MoveTowardsWithRouteDrawn(new Vector2(rect.anchoredPosition.x + rect.sizeDelta.x, rect.anchoredPosition.y));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Overlap tracking for the visit button is frozen while towing, so passing islands during a
    /// tow do not change the target.
    /// </summary>
    public void OnMapPointEntry(int id)
    {
        if(!towing)
        {
            activeMapPoints.Add(id);
        }
    }

    /// <summary>
    /// Island contents are revealed for visited islands, or for all islands with a spyglass.
    /// </summary>
    public bool canSeeIslandInfo(int islandId)
    {
        GameSession session = Profile.getInstance().activeSession;
        return session.getPlayerShip().hasAddon(ShipData.SHIP_ADDON.SPYGLASS) || session.currentMap.islands[islandId].visited;
    }

    /// <summary>
    /// Restarts a selector's fade-in from transparent, finishing any running fade first so two
    /// tweens do not compete.
    /// </summary>
    private void ShowSelector(Image selector)
    {
        selector.gameObject.SetActive(true);
        selector.DOComplete();
        selector.color = new Color(1, 1, 1, 0);
        selector.DOFade(1, 0.25f);
    }
    /// <summary>
    /// Shows the info panel for island id. It returns early if that island is already shown, unless
    /// forced. Otherwise the panel is rebuilt with one entry per tile, or a not-visited notice,
    /// plus a row for each quest targeting the island.
    /// </summary>
    public void DisplayIslandInfo(int id, bool forced = false, bool instant = false)
    {
        if (id == lastInfoDisplayed && !forced && islandInfoDisplay.gameObject.activeInHierarchy)
        {
            return;
        }
        lastInfoDisplayed = id;
        Profile profile = Profile.getInstance();
        islandInfoDisplay.DOComplete();
        islandInfoDisplay.gameObject.SetActive(true);
        islandInfoDisplay.GetComponent<Image>().DOFade(1, 0.25f);

        islandInfoDisplay.Reset(!canSeeIslandInfo(id), profile.activeSession.currentMap.islands[id].name, instant);
        ShowSelector(islandSelector);
        islandSelector.gameObject.transform.position = getIslandWithid(id).transform.position;
        RectTransform rect = islandSelector.rectTransform;
        // The selector is centred horizontally on the icon and moved down by half the combined
        // heights minus 10, placing it around the icon's lower part.
        rect.anchoredPosition -= new Vector2((islandSelector.rectTransform.sizeDelta.x - (getIslandWithid(id).transform as RectTransform).sizeDelta.x) / 2, (islandSelector.rectTransform.sizeDelta.y + (getIslandWithid(id).transform as RectTransform).sizeDelta.y) / 2 - 10);
        if (canSeeIslandInfo(id))
        {
            for (int i = 0; i < profile.activeSession.currentMap.islands[id].tiles.Count; i++)
            {
                islandInfoDisplay.Add(BuildingProcessorFactory.GetTileProcessor(profile.activeSession.currentMap.islands[id].tiles[i]).getDescriptor(), instant);
                IslandTileStruct tile = profile.activeSession.currentMap.islands[id].tiles[i];
                // Upgrade cost rows appear only for player-owned islands with the setting on, for
                // known buildings below max level. The cost is for the next level with the upgrade
                // efficiency skill applied.
                if (profile.activeSession.currentMap.islands[id].ownership == IslandMapStruct.Ownership.ByPlayer && profile.settings.showUpgradeCosts &&
                 BuildingRequirements.POSSIBLE_BUILDINGS.ContainsKey(tile.buildingType)
                  && tile.buildingLevel < BuildingRequirements.POSSIBLE_BUILDINGS[tile.buildingType].maxLevel)
                {
                    GameObject costDisplay = IxnenexPoolManager.Create(islandInfoDisplay.resourceCostPrefab, Vector3.zero, Quaternion.identity);
                    float efficiencyMultiplier = profile.activeSession.captain.gameSkills.availableSkills[GameSkills.UPGRADE_EFFICIENCY_SKILL_ID].getPercentageBasedOnLevelEffects();
                    costDisplay.GetComponent<ResourceCostDisplays>().Init(TranslationHandler.Translate("upgrade_cost"),
                    BuildingRequirements.POSSIBLE_BUILDINGS[tile.buildingType].getUpgradeCost(tile.buildingLevel + 1, efficiencyMultiplier));
                    islandInfoDisplay.Add(costDisplay, instant);
                }
            }
        }
        else
        {
            GameObject notVisitedYet = IxnenexPoolManager.Create(notVisitedYetPrefab, Vector3.zero, Quaternion.identity);
            islandInfoDisplay.Add(notVisitedYet, instant);
        }

        foreach(QuestGenerator.Quest q in profile.activeSession.questList)
        {
             if(q.IsQuestTarget(id))
            {
                GameObject questdisplay = IxnenexPoolManager.Create(islandInfoDisplay.questDisplayPrefab, Vector3.zero, Quaternion.identity);
                // Multi-step quests show their current step name instead of the quest description.
                if(q is QuestGenerator.MultiLayerQuest)
                {
                    questdisplay.GetComponent<QuestDataDisplay>().Init(q.GetName(), (q as QuestGenerator.MultiLayerQuest).GetCurrentStepName(), q.goldReward, q.ticketReward);
                }else
                {
                    questdisplay.GetComponent<QuestDataDisplay>().Init(q.GetName(), q.GetDescription(), q.goldReward, q.ticketReward);
                }
                
                islandInfoDisplay.Add(questdisplay, instant);
            }
        }  
    }

    /// <summary>
    /// Opens the caravan menu for a caravan. Its close callback hides the whole map in caravan
    /// office mode and returns to navigation otherwise.
    /// </summary>
    private void PopulateCaravanMenu(ShipData caravan, bool reset)
    {
        caravanMenu.gameObject.SetActive(true);
        if (caravanOfficeModeHideEnabled)
        {
            caravanMenu.Show(caravan, HideWithCaravanOverlayMode, this, reset);
        }
        else
        {
            caravanMenu.Show(caravan, ReturnToNavigationMode, this, reset);
        }
    }

    public void ReturnToNavigationMode()
    {
        SetCaravanData(null);
    }

    public void HideWithCaravanOverlayMode()
    {
        SetMapMode(MapMode.CaravanOverview);
        Hide();
    }

    /// <summary>
    /// Starts the visit to the island in activeSelection. loading blocks further input, the music
    /// and ambience fade, and the screen fades to black; after the fade the session records the
    /// island as current and visited and loads MapScene.
    /// </summary>
    public void ConfirmVisit()
    {
        if (activeSelection != -1)
        {
            if (!loading)
            {
                // The index is copied because the fade callback runs later, when activeSelection
                // may have changed.
                int confirmedSelection = activeSelection;
                Debug.Log("Confirming visit to " + Profile.getInstance().activeSession.currentMap.islands[confirmedSelection].name);
                isMovingTo = false;
                loading = true;
                SingletonTemplate<Fader>.instance.SetColor(Color.black);
                UnityEngine.Events.UnityEvent onFade = new UnityEngine.Events.UnityEvent();
                onFade.AddListener(new UnityEngine.Events.UnityAction(() =>
                {
                    GameSession session = Profile.getInstance().activeSession;
                    session.islandId = confirmedSelection;
                    session.currentMap.islands[confirmedSelection].visited = true;
                    // Reaching a Giants island completes its achievement before the scene loads.
                    if (Profile.getInstance().activeSession.currentMap.islands[confirmedSelection].islandType == IslandMapStruct.IslandType.Giants)
                    {
                        AchievementWrapper.Complete(AchievementWrapper.AType.FIND_GIANT_ISLAND);
                    }
                    SceneManager.LoadScene("MapScene");
                }));
                MusicHandler.currentHandler.FadeOutMusic(0.5f);
                AmbientPlayer.instance.FadeOutSounds(false);
                SingletonTemplate<Fader>.instance.Fade(mainCanvas.transform as RectTransform, 0, 1, 1, true, onFade);
            }
        }
    }

    /// <summary>
    /// Starts the hover delay for an island, but only for islands whose info can be seen.
    /// Re-entering the same island keeps the original start time.
    /// </summary>
    public void OnMapPointSelected(int id)
    {
        if (id != currentAnticipatedIslandSelectionWithMouse)
        {
            if (Profile.getInstance().activeSession.currentMap.islands[id].visited || Profile.getInstance().activeSession.getPlayerShip().hasAddon(ShipData.SHIP_ADDON.SPYGLASS))
            {
                lastSelectionTime = Time.realtimeSinceStartup;
                currentAnticipatedIslandSelectionWithMouse = id;
            }
        }
    }

    public void OnMapPointDeselected(int id)
    {
        currentAnticipatedIslandSelectionWithMouse = -1;
    }

    /// <summary>
    /// When the ship leaves its last overlapped island, the visit button and info panel are
    /// dismissed.
    /// </summary>
    public void OnMapPointLeave(int id)
    {
        if(!towing)
        {
            activeMapPoints.Remove(id);
            if (activeMapPoints.Count == 0)
            {
                DisableIslandInfo();
            }
        }
    }

    /// <summary>
    /// Hides the visit button, info panel and selector with 0.25 s fades, disabling each only after
    /// its fade, and clears the shown-island record. It does nothing while the map is closing.
    /// </summary>
    public void DisableIslandInfo()
    {
        if (closing == false)
        {
            visitButton.gameObject.SetActive(false);
            activeSelection = -1;
            islandInfoDisplay.HideAll(false);
            islandInfoDisplay.DOComplete();
            islandInfoDisplay.GetComponent<Image>().DOFade(0, 0.25f).OnComplete(() =>
            {
                islandInfoDisplay.gameObject.SetActive(false);
            });
            lastInfoDisplayed = -1;
            islandSelector.DOComplete();
            islandSelector.DOFade(0, 0.25f).OnComplete(() =>
            {
                islandSelector.gameObject.SetActive(false);
            });
        }
    }

    public void SetInteractable(bool _isInteractable)
    {
        isInteractable = _isInteractable;
    }

    /// <summary>
    /// Handles observer messages. Resource and money messages raise flying texts stacked per island
    /// (data[0] resource name, data[1] amount, data[2] island index). Island messages show text
    /// from data[5], reposition messages tween an icon to its new position, and new-day messages
    /// refresh the visit target's info.
    /// </summary>
    public void Receive(ObserverEngine.ObserverMessage message)
    {
        GameMap map = Profile.getInstance().activeSession.currentMap;
        if (message.key == "RESOURCE_PRODUCED")
        {
            // Only resource messages restart the stack timer, so stacking resets 0.1 s after the
            // last such message.
            floatMsgTimer = 0.1f;
            int idx = (int)message.data[2];

            // Each queued text starts 48 × canvas scale higher than the previous one on that
            // island, e.g. the third text at scale 0.5 starts 48 units up.
            EffectDirector.activeDirector.CreateFlyingText("+" + (int)message.data[1], ResourceLoader.activeLoader.GetResource((string)message.data[0]).icon,
            islands[idx].transform.position - new Vector3(0, -48 * mainCanvas.transform.localScale.y * messageYIndex[idx]), true, 2, null, fogOverlayContainer);

            messageYIndex[idx]++;
        }
        else if (message.key == "MONEY_MADE")
        {
            int idx = (int)message.data[2];
            EffectDirector.activeDirector.CreateFlyingText("+" + (int)message.data[1], EffectDirector.activeDirector.coinResourceIcon,
            islands[idx].transform.position - new Vector3(0, -48 * mainCanvas.transform.localScale.y * messageYIndex[idx]), true, 2, null, fogOverlayContainer);

            messageYIndex[idx]++;
        }
        else
        if (message.key == "MAP_ISLAND_MESSAGE")
        {
            int idx = (int)message.data[2];
            bool visited = map.islands[idx].visited;
            // Texts on unvisited islands go to the effect holder instead of the fog overlay.
            EffectDirector.activeDirector.CreateFlyingText((string)message.data[5], null, islands[idx].transform.position - new Vector3(0, -48 * mainCanvas.transform.localScale.y * messageYIndex[idx]), true, 2, null, visited ? fogOverlayContainer : uiEffectHolder);

            messageYIndex[idx]++;
        }
        else if (message.key == "MAP_REPOSITION_MESSAGE")
        {
            int idx = (int)message.data[2];

            (islands[idx].transform as RectTransform).DOAnchorPos(Profile.getInstance().activeSession.currentMap.islands[idx].mapPos, 0.5f);
        }
        else if (message.key == "IN_GAME_TIMER_NEW_DAY")
        {
            if (activeSelection != -1)
            {
                // A new day refreshes the visit target's panel instantly with forced=true, because
                // the early return would skip it otherwise.
                DisplayIslandInfo(activeSelection, true, true);
            }
        }

    }

    /// <summary>
    /// Spends t seconds of travel time. Every routed caravan moves toward its current route point
    /// or performs the point's action on arrival, the caravan icons are repositioned, and the
    /// session timer advances last. Expects caravanOffices to be filled, as Show does through
    /// UpdateCaravanInfo.
    /// </summary>
    public void AdvanceMoveTime(float t)
    {
        GameSession session = Profile.getInstance().activeSession;
        bool sendStatusMessage = false;
        for (int i = 0; i < caravanOffices.Count; i++)
        {
            int routedShip = 0;
            foreach (ShipData data in caravanOffices[i].availableShipList)
            {
                if (data.HasRoute())
                {
                    Vector2 pos = session.currentMap.islands[data.activeCaravanRoute.routePoints[data.activeCaravanRoute.currentPointTarget].targetIslandId].mapPos;
                    // A caravan within 2 units of its target island counts as arrived.
                    if (Vector2.Distance(data.mapPosition, pos) < 2)
                    {
                        //Arrived at destination;
                        int targetIdx = data.activeCaravanRoute.currentPointTarget;
                        // A wait point holds the caravan until the session day equals its waitDay;
                        // then the route marker pings and the target advances, wrapping to 0 on
                        // repeating routes.
                        if (data.activeCaravanRoute.routePoints[targetIdx].pointType == ShipRoute.PointType.WAIT)
                        {
                            //Just wait
                            if ((data.activeCaravanRoute.routePoints[targetIdx] as ShipRoute.WaitPoint).waitDay == session.timer.day)
                            {
                                lineRenderers[caravanLookupId(i, routedShip)].pointObjectList[data.activeCaravanRoute.currentPointTarget].GetComponent<ScalePing>().Ping(0.5f, 1.5f);
                                data.activeCaravanRoute.currentPointTarget++;
                                if (data.activeCaravanRoute.repeating && data.activeCaravanRoute.currentPointTarget >= data.activeCaravanRoute.routePoints.Count)
                                {
                                    data.activeCaravanRoute.currentPointTarget = 0;
                                }
                            }
                        }
                        else
                        {
                            // Sell and bazaar sell return whether they succeeded; on failure the
                            // caravan stays on the point and retries on the next call.
                            bool actionTaken = true;
                            switch (data.activeCaravanRoute.routePoints[targetIdx].pointType)
                            {
                                case ShipRoute.PointType.BUY:

                                    CaravanActions.CaravanBuy(data, data.activeCaravanRoute.routePoints[targetIdx] as ShipRoute.TradeRoutePoint);
                                    break;
                                case ShipRoute.PointType.SELL:

                                    actionTaken = CaravanActions.CaravanSell(Profile.getInstance().activeSession.timer.day, data, data.activeCaravanRoute.routePoints[targetIdx] as ShipRoute.TradeRoutePoint);
                                    break;
                                case ShipRoute.PointType.UNLOAD:

                                    CaravanActions.CaravanStore(data, data.activeCaravanRoute.routePoints[targetIdx]);
                                    break;
                                case ShipRoute.PointType.LOAD:

                                    CaravanActions.CaravanTake(data, data.activeCaravanRoute.routePoints[targetIdx] as ShipRoute.TradeRoutePoint);
                                    break;
                                case ShipRoute.PointType.UNLOAD_BREAD_AND_JUICE:

                                    CaravanActions.CaravanSupplyInn(data, data.activeCaravanRoute.routePoints[targetIdx]);
                                    break;
                                case ShipRoute.PointType.BAZAAR_SELL:

                                    actionTaken = CaravanActions.CaravanBazaarSell(Profile.getInstance().activeSession.timer.day, data, data.activeCaravanRoute.routePoints[targetIdx]);
                                    break;
                                case ShipRoute.PointType.UNLOAD_WHEAT:

                                    CaravanActions.CaravanSupplyChicken(data, data.activeCaravanRoute.routePoints[targetIdx]);
                                    break;
                                case ShipRoute.PointType.TAKE_WATER:

                                    CaravanActions.CaravanTakeWater(data, data.activeCaravanRoute.routePoints[targetIdx]);
                                    break;
                                case ShipRoute.PointType.DELIVER_WATER:

                                    CaravanActions.CaravanDeliverWater(data, data.activeCaravanRoute.routePoints[targetIdx]);
                                    break;
                            }
                            if (actionTaken)
                            {
                                // After a completed action the route marker pings and the next
                                // point becomes the target. A non-repeating route that passes its
                                // last point triggers a status message about unused caravans.
                                lineRenderers[caravanLookupId(i, routedShip)].pointObjectList[data.activeCaravanRoute.currentPointTarget].GetComponent<ScalePing>().Ping(0.5f, 1.5f);
                                data.activeCaravanRoute.currentPointTarget++;
                                if (data.activeCaravanRoute.currentPointTarget >= data.activeCaravanRoute.routePoints.Count)
                                {
                                    if (data.activeCaravanRoute.repeating)
                                    {
                                        data.activeCaravanRoute.currentPointTarget = 0;
                                    }
                                    else
                                    {
                                        sendStatusMessage = true; //All routes are completed.
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Caravans move at their own ship speed with no canvas scaling, and their
                        // fuel use is added to the session's running total.
                        data.mapPosition = Vector2.MoveTowards(data.mapPosition, pos, data.shipSpeed * t);
                        session.caravanFuelConsumed += data.getFuelConsumptionPerSecond(Profile.getInstance()) * t;
                    }
                }
                routedShip++;
            }
        }

        // Positions only; line and icon objects are reused, not rebuilt.
        UpdateCaravanInfo(false);

        if (sendStatusMessage)
        {
            SendCaravanStatusMessage();
        }
        session.timer.Advance(t);
    }

    /// <summary>
    /// Broadcasts the number of caravans without a route on the caravan_info channel.
    /// </summary>
    private void SendCaravanStatusMessage()
    {
        ObserverEngine.ObserverMessage message = new ObserverEngine.ObserverMessage("caravan_amount");
        message.data[0] = CountUnusedCaravans();
        SingletonTemplate<ObserverEngine>.instance.SendGameMessage("caravan_info", message);
    }

    /// <summary>
    /// Places the target cross on an island's icon, offset right by half its width and down by half
    /// its height.
    /// </summary>
    public void MarkIsland(int proposedIndex)
    {
        //whenever we hover an island with the mouse, mark it. A caravan mission must be carried out at this islnad
        targetCross.gameObject.SetActive(true);
        RectTransform rect = islands[proposedIndex].transform as RectTransform;
        targetCross.transform.position = islands[proposedIndex].transform.position;
        (targetCross.transform as RectTransform).anchoredPosition += new Vector2(rect.sizeDelta.x / 2, -rect.sizeDelta.y / 2);
    }

    /// <summary>
    /// Opens quick navigation around the selected caravan, or around the player ship when no
    /// caravan is selected.
    /// </summary>
    public void ShowQuickNavMenu()
    {
        quickNavButton.SetActive(false);
        mapNavMenu.Show(this, quickNavButton, selectedCaravan == null ? shipImage.rectTransform.anchoredPosition : selectedCaravan.mapPosition);
    }

    /// <summary>
    /// Aims the camera at point. With centerOnPoint the point is converted to the offset that puts
    /// it mid-window, e.g. x 300 in a 1920-wide window gives 660. The result is clamped to the
    /// FillTiles limits, with the right limit winning over the left when both apply. instant
    /// applies it now; otherwise HandleCameraControls eases toward it.
    /// </summary>
    public void FocusMap(Vector2 point, bool centerOnPoint, bool instant = false, float focusTime = 0, float scale = 1)
    {
        Vector2 newPos = point;
        if (centerOnPoint)
        {
            newPos = new Vector2((-point.x + (transform as RectTransform).rect.width / 2) * scale, (-point.y + (transform as RectTransform).rect.height / 2) * scale);
        }

        if (newPos.x > leftBorder)
        {
            newPos = new Vector2(leftBorder, newPos.y);
        }
        if (newPos.y > bottomBorder)
        {
            newPos = new Vector2(newPos.x, bottomBorder);
        }
        if (newPos.y < topBorder)
        {
            newPos = new Vector2(newPos.x, topBorder);
        }
        if (newPos.x < rightBorder)
        {
            newPos = new Vector2(rightBorder, newPos.y);
        }

        targetCameraFocus = newPos;
        if (instant)
        {
            mapDisplay.anchoredPosition = newPos;
        }
    }

    /// <summary>
    /// Counts caravans without a route across all offices; 0 when the office list has not been
    /// built.
    /// </summary>
    public int CountUnusedCaravans()
    {
        int unoccupiedCaravans = 0;
        if (caravanOffices != null)
        {
            for (int i = 0; i < caravanOffices.Count; i++)
            {
                foreach (ShipData data in caravanOffices[i].availableShipList)
                {
                    if (!data.HasRoute())
                    {
                        unoccupiedCaravans++;
                    }
                }
            }
        }
        return unoccupiedCaravans;
    }

    /// <summary>
    /// Selects the first caravan without a route, in office order, for the player to plan. It first
    /// closes the bottom menu if that is on top, then centres the map on the caravan's office and
    /// opens it with its index as colour.
    /// </summary>
    public void StartUnusedCaravan()
    {
        if (MenuManager.currentManager.getCurrentMenu().GetId() == "BottomMenu")
        {
            MenuManager.AttemptClose(MenuManager.currentManager.getCurrentMenu());
        }
        bool found = false;
        ShipData data = null;
        GameObject officeIsland = null;
        int ship = 0;
        if (caravanOffices != null)
        {
            for (int i = 0; i < caravanOffices.Count && !found; i++)
            {
                ship = 0;
                foreach (ShipData checkData in caravanOffices[i].availableShipList)
                {
                    if (!checkData.HasRoute())
                    {
                        officeIsland = getIslandWithid(caravanOffices[i].islandId);
                        data = checkData;
                        found = true;
                        break;
                    }
                    ship++;
                }
            }
        }
        if (found)
        {
            FocusMap((officeIsland.transform as RectTransform).anchoredPosition, true, false);
            SetCaravanData(data, ship);
        }
    }
}
