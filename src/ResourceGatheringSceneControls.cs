/*
 * Runs the island scene's controls. Each frame it reads Rewired player 0 to pan the main camera
 * along the island, tracks which building sits under the camera, and sends button presses to menus
 * such as quick navigation, pause, travel, ship info and fast-forward. It also handles buying the
 * island and placing buildings, charging resources and adding each new tile to the session map and
 * to the renderer. Observer messages about fuel, quests, plot triggers and game end move the
 * tutorial forward or show the ending. Awake sets the static instance and the listeners, and Start
 * fetches the input player that Update reads.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class ResourceGatheringSceneControls : MonoBehaviour, ObserverEngine.ObserverListener
{
    /// <summary>
    /// Set in Awake, so it points at the most recently woken instance of this component.
    /// </summary>
    public static ResourceGatheringSceneControls instance;

    public Dictionary<string, int> sceneFlags = new Dictionary<string, int>();

    public QuestList questList;
    public PriceComparer priceComparer;
    public Button ffButton;
    public MansionTileSelector mansionTileSelector;

    /// <summary>
    /// When true, Update skips all scene input except the fast-forward release check, and
    /// OnPointerUp ignores the pointer. Update's else branch still clears the drag flag.
    /// </summary>
    [HideInInspector]
    public bool disableControls = false;

    public GameObject anchorObject;

    public RectTransform resourcePanel;
    public Canvas mainCanvas;

    public ContainerControls containerControls;
    public ShipInfoMenu shipInfoMenu;

    public ShipPurchaseMenu shipPurchaseMenu;
    public ShipFleetMenu shipFleetMenu;
    public ShipModuleUpgradeMenu shipUpgradeMenu;

    public NavigationMenu navMenu;
    public GameObject quickNavButton;
    public CurrentBuildingInfoDisplay selectedBuildingDisplay;

    public CharacterSkillWindow characterPerkWindow;

    // Inputhandler
    private Rewired.Player inputHandler;
    public MapWindow mapWindow;

    /// <summary>
    /// Index of the building under the camera, or -1 for none. The same index is used in the
    /// renderer's islandList and in the island's tiles list.
    /// </summary>
    private int currentSelectedBuilding = -1;
    /// <summary>
    /// Speed boost for panning. Accelerate raises it up to MAX_ACCELERATION, Update lowers it
    /// toward zero when there is no input, and a mouse wheel turn in GetAcceleration also adds to
    /// it.
    /// </summary>
    public float hAcceleration;
    public float hMoveSensitivity = 10f;
    private const float MAX_ACCELERATION = 400f;

    [HideInInspector]
    public bool inputEnabled;

    public BuildTileMenu buildTileMenu;

    public AndroidControls androidControls;

    /// <summary>
    /// Upper limit for the camera's x is rightBorder + BORDER_TRESHOLD. BuildTile reloads this
    /// value from the renderer after adding a tile.
    /// </summary>
    public float rightBorder = 0;

    public IntroDialogMenu tutorialIntroMenu;
    public PauseMenu pauseMenu;
    public BottomActionMenu bottomActionMenu;
    public VictoryMenu victoryMenu;
    public CampaignVictoryMenu campaignVictoryMenu;
    public DefeatMenu defeatMenu;

    /// <summary>
    /// Cached in Awake. getIslandPrice and the building title lookup in Update read the session
    /// through it.
    /// </summary>
    private Profile p;

    private void Awake()
    {
        p = Profile.getInstance();

        instance = this;

        // Runs during Awake, so bottomActionMenu and the session's current island must already be
        // usable when this object wakes.
        RefreshControlsMenu();

        SingletonTemplate<ObserverEngine>.instance.AddListener("fuel", this);
        // ConfirmIslandPurchase publishes its ISLAND_PURCHASED_KEY message on this empty-string
        // key.
        SingletonTemplate<ObserverEngine>.instance.AddListener(string.Empty, this);
        SingletonTemplate<ObserverEngine>.instance.AddListener("GAME_STATE", this);
        SingletonTemplate<ObserverEngine>.instance.AddListener("mail", this);
    }

    // Start is called before the first frame update
    private void Start()
    {
        // Update and GetAcceleration read this player handle every frame, and Start runs before
        // the first Update.
        inputHandler = inputHandler = ReInput.players.GetPlayer(0);

        SingletonTemplate<Fader>.instance.SetColor(Color.black);
        // Fades the scene in from black. BackToNavigation runs the reverse fade, from 0 to 1,
        // before it loads the next scene.
        SingletonTemplate<Fader>.instance.Fade(mainCanvas.transform as RectTransform, 1, 0, 1, true, null);
    }

    /// <summary>
    /// Drag state saved at press time. Update places the camera from these fixed starting values
    /// instead of adding up changes frame by frame.
    /// </summary>
    private bool isMouseDown;
    private Vector2 mousePressStartPos;
    private float mousePressTimeStart;
    private Vector2 mousePressCameraPos;

    public void OnPointerDown()
    {
        // A press that starts while a menu is open or controls are off does not start a drag.
        if (!disableControls && !MenuManager.currentManager.hasMenuOpen())
        {
            isMouseDown = true;
            mousePressStartPos = Input.mousePosition;
            mousePressTimeStart = Time.realtimeSinceStartup;
            mousePressCameraPos = Camera.main.transform.position;
        }
    }

    public void OnPointerUp()
    {
        if (!disableControls)
        {
            isMouseDown = false;
        }
    }

    /// <summary>
    /// How far, in world units, the camera may move past rightBorder.
    /// </summary>
    public const int BORDER_TRESHOLD = 150;

    // Update is called once per frame
    void Update()
    {
        // A fast-forward release counts even while a menu is open, the controls are off or another
        // button goes down in the same frame, so the game never stays fast-forwarded.
        if (inputHandler.GetButtonUp(PlayerInputAxes.GetCancelButtonName()) && Time.timeScale == 5)
        {
            ONFFUp();
        }
        // The branches below form an else-if chain, so at most one of these buttons is handled per
        // frame, in the order written.
        if (!MenuManager.currentManager.hasMenuOpen() && !disableControls)
        {
            if (inputHandler.GetButtonDown(PlayerInputAxes.GetXSpecialButtonName()))
            {
                ShowQuickNavMenu();
            }
            else if (inputHandler.GetButtonDown(PlayerInputAxes.GetPauseButtonName()))
            {
                pauseMenu.Show();
            }
            else if (inputHandler.GetButtonDown(PlayerInputAxes.GetYSpecialButtonName()))
            {
                // The Y button opens the travel menu only while the bottom action menu is active.
                if (bottomActionMenu.gameObject.activeInHierarchy)
                {
                    ShowTravelMenu();
                }
            }
            else if (inputHandler.GetButtonDown(PlayerInputAxes.GetConfirmButtonName(0)) && currentSelectedBuilding != -1)
            {
                // While the ship is still docking, confirm only stops the docking animation and
                // does not interact with the building.
                if (!Profile.getInstance().activeSession.getPlayerShip().docked)
                {
                    LocalMapScene.instance.StopDockingAnimation();
                }
                else
                {
                    // Assumes the id returned by GetBuildingAt indexes the renderer's islandList
                    // directly.
                    BuildingInteractionIcon icon = LocalMapScene.instance.islandRenderer.islandList[currentSelectedBuilding].GetComponentInChildren<BuildingInteractionIcon>();

                    if (icon != null)
                    {
                        icon.OnMouseDown();
                    }
                }
            }
            else if (inputHandler.GetButtonDown(PlayerInputAxes.GetR1SpecialName()))
            {
                Debug.Log("Showing ship info menu. Current manager menu count?" + MenuManager.currentManager.CountOpen());

                shipInfoMenu.Show(Profile.getInstance().activeSession.getPlayerShip());
            }
            else if (inputHandler.GetButtonDown(PlayerInputAxes.GetCancelButtonName()))
            {
                // Fast-forward can start only while its button is visible. The release check at
                // the top of Update ends it.
                if (ffButton.gameObject.activeInHierarchy)
                {
                    OnFFDown();
                }
            }

            // Gives the pan direction, usually from -1 to 1, with 0 for no input. With the mouse
            // wheel it gives the wheel sensitivity setting and also raises hAcceleration.
            float scrollAcceleration = GetAcceleration();

            // Button or edge panning wins over a mouse drag whenever hAcceleration is above 0.1.
            if (Mathf.Abs(hAcceleration) > 0.1f || isMouseDown)
            {
                if (Mathf.Abs(hAcceleration) > 0.1f)
                {
                    // Example: with hMoveSensitivity 10, hAcceleration 400, a direction of 1,
                    // scroll sensitivity 1 and deltaTime 0.016, the camera moves (10+400)×0.016 ≈
                    // 6.6 units this frame. The sign of scrollAcceleration sets the direction.
                    Camera.main.transform.Translate((hMoveSensitivity + hAcceleration) * Time.deltaTime * scrollAcceleration * Profile.getInstance().settings.islandScrollSensitivity, 0, 0);
                }
                else if (isMouseDown)
                {
                    // The camera x is the press-time x plus the pointer's travel since the press,
                    // times the sensitivity divided by 10. Example: dragging 100 px to the left
                    // with sensitivity 1 moves the camera 10 units to the right.
                    Camera.main.transform.position = new Vector3(mousePressCameraPos.x + (mousePressStartPos.x - Input.mousePosition.x) * Profile.getInstance().settings.islandScrollSensitivity / 10f, Camera.main.transform.position.y, Camera.main.transform.position.z);
                }

                // Keeps the camera x between 0 and rightBorder + BORDER_TRESHOLD after either kind
                // of movement.
                if (Camera.main.transform.position.x < 0)
                {
                    Camera.main.transform.position = new Vector3(0, Camera.main.transform.position.y, Camera.main.transform.position.z);
                }
                else if (Camera.main.transform.position.x > rightBorder + BORDER_TRESHOLD)
                {
                    Camera.main.transform.position = new Vector3(rightBorder + BORDER_TRESHOLD, Camera.main.transform.position.y, Camera.main.transform.position.z);
                }
            }

            // Speeding up, slowing down and mouse-press detection happen only while docked.
            // Undocked, hAcceleration keeps whatever value it had.
            if (Profile.getInstance().activeSession.getPlayerShip().docked)
            {
                // Both directions call Accelerate because hAcceleration holds only the size of the
                // speed. The direction comes from the sign of scrollAcceleration. A value between
                // -0.33 and 0.33, including a small wheel sensitivity setting, counts as no input.
                if (scrollAcceleration > 0.33f)
                {
                    Accelerate();
                }
                else if (scrollAcceleration < -0.33f)
                {
                    Accelerate();
                }
                else
                {
                    // Each frame without input removes the larger of 40 and half the current
                    // value. Example: 400 → 200 → 100 → 50 → 10 → 0, since 10 − 40 is clamped
                    // below, so it stops in five frames.
                    hAcceleration = hAcceleration - Mathf.Max(40f, (hAcceleration / 2f));

                    if (hAcceleration < 0)
                    {
                        hAcceleration = 0;
                    }
                }

                // Calling OnPointerDown here checks again for open menus and disabled controls
                // before a drag can start.
                if (Input.GetMouseButtonDown(0))
                {
                    OnPointerDown();
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    OnPointerUp();
                }
            }

            // Returns -1 when no building is at the camera's x (sampled at height 40). That ends
            // the selection and closes the building display.
            int buildingId = LocalMapScene.instance.islandRenderer.GetBuildingAt(Camera.main.transform.position.x, 40f);

            // The display opens or closes only when the selection changes, not every frame.
            if (buildingId != currentSelectedBuilding)
            {
                if (buildingId == -1)
                {
                    currentSelectedBuilding = buildingId;

                    selectedBuildingDisplay.Close();
                }
                else
                {
                    currentSelectedBuilding = buildingId;

                    // Takes the title from the session tile at the same index as the renderer
                    // entry, so both lists must stay in the same order.
                    string tileString = BuildingProcessor.FormatTitle(p.activeSession.currentMap.islands[p.activeSession.islandId].tiles[currentSelectedBuilding]);

                    selectedBuildingDisplay.Open(tileString);
                }
            }

            // Cheat keys are checked only while no menu is open and controls are enabled.
            HandleCheatKeys();
        }
        else
        {
            // Ends any drag when a menu opens or controls turn off, so the drag does not carry on
            // after the menu closes.
            isMouseDown = false;
        }
    }

    public void ShowTravelMenu()
    {
        LocalMapScene.instance.StopDockingAnimation();
        bottomActionMenu.Show();
    }

    public void HideNavigationMenu()
    {
        bottomActionMenu.Hide();
    }

    /// <summary>
    /// Sources are tried in order, each with a 0.33 dead zone: the movement axis, then the scroll
    /// axis, then, with mouse and keyboard only, the screen-edge bands and the mouse wheel.
    /// </summary>
    float GetAcceleration()
    {
        float retValue = inputHandler.GetAxis(PlayerInputAxes.GetHMovementAxis());

        if (Mathf.Abs(retValue) < 0.33f)
        {
            retValue = inputHandler.GetAxis(PlayerInputAxes.GetHScrollAxis());
        }

        if (Mathf.Abs(retValue) < 0.33f && SingletonTemplate<ControllerEngine>.instance.activeControllerType[0] == ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD)
        {
            if (Application.isFocused)
            {
                Vector2 positionInViewPortSpace = Camera.main.ScreenToViewportPoint(Input.mousePosition);

                // While the window is focused, a pointer outside the viewport stops panning at
                // once by returning 0, even if the fixed-speed setting is on.
                bool outOfRange = positionInViewPortSpace.x < 0f || positionInViewPortSpace.x > 1f || positionInViewPortSpace.y < 0f || positionInViewPortSpace.y > 1f;

                if (outOfRange)
                {
                    return 0;
                }
                else
                {
                    float mousePosOnScreen = inputHandler.controllers.Mouse.screenPosition.x;

                    // The left band is the leftmost twentieth of the screen. Example: at 1920 px
                    // the band is 96 px wide, so a pointer at x=48 gives 48/96 − 1 = −0.5 and one
                    // at x=0 gives −1. Panning is faster nearer the edge.
                    if (mousePosOnScreen < (Screen.width / 20))
                    {
                        if (Profile.getInstance().settings.fixedIslandScrollSpeed)
                        {
                            return -1f;
                        }
                        else
                        {
                            float usedScreenWidth = Screen.width / 20f;
                            return (mousePosOnScreen / usedScreenWidth) - 1f;
                        }
                    }
                    else if (mousePosOnScreen > (Screen.width * 19 / 20f))
                    {
                        if (Profile.getInstance().settings.fixedIslandScrollSpeed)
                        {
                            return 1f;
                        }
                        else
                        {
                            float usedScreenWidth = Screen.width / 20f;
                            float amountToMove = Screen.width - mousePosOnScreen;
                            // Mirror of the left band. Example: at 1920 px wide, a pointer at
                            // x=1872 gives 1 − 48/96 = 0.5.
                            return 1f - (amountToMove / usedScreenWidth);
                        }
                    }
                    else if (Mathf.Abs(Input.mouseScrollDelta.y) > 0.1f)
                    {
                        // The wheel raises hAcceleration directly. Its return value skips the
                        // fixed-speed snapping below.
                        hAcceleration += Mathf.Abs(Input.mouseScrollDelta.y);

                        return Mathf.Sign(Input.mouseScrollDelta.y) * Profile.getInstance().settings.mouseScrollwheelSensitivity;
                    }
                }
            }
        }

        // With fixed speed on, axis input becomes -1, 0 or 1 around the 0.33 dead zone.
        if (Profile.getInstance().settings.fixedIslandScrollSpeed)
        {
            if (Mathf.Abs(retValue) < 0.33f)
            {
                return 0;
            }
            else
            {
                return Mathf.Sign(retValue);
            }
        }

        return retValue;
    }

    /// <summary>
    /// With fixed speed, one call jumps straight to the cap. Otherwise the value grows as (v +
    /// 2·dt) × 1.1. Example: from 0 at 60 fps the first call gives (0 + 0.033) × 1.1 ≈ 0.037, so it
    /// starts slowly and then grows about 10% per frame until it reaches 400.
    /// </summary>
    public void Accelerate()
    {
        if (Profile.getInstance().settings.fixedIslandScrollSpeed)
        {
            hAcceleration = MAX_ACCELERATION;
        }
        else if (hAcceleration < MAX_ACCELERATION)
        {
            hAcceleration += Time.deltaTime * 2;
            hAcceleration *= 1.1f;

            if (hAcceleration > MAX_ACCELERATION)
            {
                hAcceleration = MAX_ACCELERATION;
            }
        }
    }


    /// <summary>
    /// Leaving the island is blocked until the tutorial is past SAIL_CALL. It is then allowed if
    /// the ship has fuel or if this island has no fuel depot tile.
    /// </summary>
    public void BackToNavigation()
    {
        GameSession session = Profile.getInstance().activeSession;

        if (session.tutorialStep > GameSession.TUTORIAL_STEP.SAIL_CALL)
        {
            if (Profile.getInstance().activeSession.getPlayerShip().hasFuel() || !session.currentMap.islands[session.islandId].HasTile("ixnenex_fueldepot"))
            {
                EffectDirector.activeDirector.HideHint();
                SingletonTemplate<Fader>.instance.SetColor(Color.black);

                UnityEngine.Events.UnityEvent e = new UnityEngine.Events.UnityEvent();

                // The scene load waits for the fade's completion event, so the screen is black
                // before NavigationScene starts loading.
                e.AddListener(delegate { SceneManager.LoadSceneAsync("NavigationScene"); });

                MusicHandler.currentHandler.FadeOutMusic(0.5f);
                AmbientPlayer.instance.FadeOutSounds(false);
                SingletonTemplate<Fader>.instance.Fade(mainCanvas.transform as RectTransform, 0, 1, 0.5f, true, e);
            }
            else
            {
                ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("refuel_first"), false, false);
            }
        }
        else
        {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("complete_uncles_task_first"), false, false);
        }
    }

    /// <summary>
    /// The first argument is false during two tutorial windows and otherwise comes from
    /// LocalMapScene.instance.canLeave. The last argument is true unless the island is a Mansion.
    /// </summary>
    public void RefreshControlsMenu()
    {
        Profile profile = Profile.getInstance();

        // The first window is before GET_ORDER_FROM_UNCLE. The second is strictly between
        // GET_GUILD_TASK and BUILD_A_MAILBOX. GET_GUILD_TASK itself falls to the next branch.
        if (profile.activeSession.tutorialStep < GameSession.TUTORIAL_STEP.GET_ORDER_FROM_UNCLE || (profile.activeSession.tutorialStep > GameSession.TUTORIAL_STEP.GET_GUILD_TASK && profile.activeSession.tutorialStep < GameSession.TUTORIAL_STEP.BUILD_A_MAILBOX))
        {
            bottomActionMenu.Refresh(false, profile.activeSession.currentMap.islands[profile.activeSession.islandId].ownership, false, false, profile.activeSession.currentMap.islands[profile.activeSession.islandId].islandType != IslandMapStruct.IslandType.Mansion);
        }
        else if (profile.activeSession.tutorialStep >= GameSession.TUTORIAL_STEP.GET_GUILD_TASK && profile.activeSession.tutorialStep < GameSession.TUTORIAL_STEP.COMPLETE_QUEST_IN_WOODCUTTER_ISLAND_WAITING && profile.activeSession.questList.Count > 0 && profile.activeSession.islandId == profile.activeSession.questList[0].targetIslandId)
        {
            bottomActionMenu.Refresh(false, profile.activeSession.currentMap.islands[profile.activeSession.islandId].ownership, false, false, profile.activeSession.currentMap.islands[profile.activeSession.islandId].islandType != IslandMapStruct.IslandType.Mansion);
        }
        else
        {
            bottomActionMenu.Refresh(LocalMapScene.instance.canLeave, profile.activeSession.currentMap.islands[profile.activeSession.islandId].ownership, false, false, profile.activeSession.currentMap.islands[profile.activeSession.islandId].islandType != IslandMapStruct.IslandType.Mansion);
        }
    }

    public void OpenQuestList()
    {
        questList.Show();
    }

    public void OpenPriceComparer()
    {
        LocalMapScene.instance.StopDockingAnimation();

        // The map window is passed on only while it is active. Otherwise the price comparer gets
        // null.
        if (mapWindow.gameObject.activeInHierarchy)
        {
            priceComparer.Show(Profile.getInstance().activeSession.getPlayerShip().mapPosition, mapWindow);
        }
        else
        {
            priceComparer.Show(Profile.getInstance().activeSession.getPlayerShip().mapPosition, null);
        }
    }

    public void OpenIslandManagement()
    {
        LocalMapScene.instance.StopDockingAnimation();

        Profile profile = Profile.getInstance();

        // If the player does not own the island, a modal shows the price with purchase and cancel
        // callbacks. If the player owns it, the build menu opens with BuildTile as its callback.
        if (profile.activeSession.currentMap.islands[profile.activeSession.islandId].ownership != IslandMapStruct.Ownership.ByPlayer)
        {
            ModalMenu.currentMenu.Show(string.Format(TranslationHandler.Translate("purchase_island_message"), getIslandPrice()), TranslationHandler.Translate("confirm_purchase"), TranslationHandler.Translate("cancel_purchase"), ConfirmIslandPurchase, CancelIslandPurchase, true);
        }
        else
        {
            buildTileMenu.Show(BuildTile);
        }
    }

    public void OnFFDown()
    {
        if (!Profile.getInstance().activeSession.getPlayerShip().docked)
        {
            LocalMapScene.instance.StopDockingAnimation();
        }
        else
        {
            // Fast-forward runs only while docked. The value 5 matches the check at the top of
            // Update that restores normal speed.
            Time.timeScale = 5;
        }
    }

    public void ONFFUp()
    {
        Time.timeScale = 1f;
    }

    /// <summary>
    /// Fixed purchase price for each island type. Any type not listed costs 200.
    /// </summary>
    double getIslandPrice()
    {
        switch (p.activeSession.currentMap.islands[p.activeSession.islandId].islandType)
        {
            case IslandMapStruct.IslandType.Apples:
                return 500.0;
            case IslandMapStruct.IslandType.Forest:
                return 425.0;
            case IslandMapStruct.IslandType.Sand:
                return 250.0;
            case IslandMapStruct.IslandType.Wheat:
                return 725.0;
            case IslandMapStruct.IslandType.Tea:
                return 950.0;
            case IslandMapStruct.IslandType.Spices:
                return 1500.0;
            case IslandMapStruct.IslandType.GemMine:
                return 4250.0;
            case IslandMapStruct.IslandType.IronMine:
                return 1050.0;
            case IslandMapStruct.IslandType.StoneMine:
                return 600.0;
            case IslandMapStruct.IslandType.Mansion:
                return 7500.0;

            default:
                return 200.0;
        }
    }

    public void ConfirmIslandPurchase()
    {
        Profile profile = Profile.getInstance();

        if (profile.activeSession.resources.HasMoney(getIslandPrice()))
        {
            MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.purchaseDoneSound, 1, 1, 0.15f, true, false, false, false, 0.1f);

            // All prices in the table are whole numbers, so the int cast loses nothing.
            profile.activeSession.resources.ChangeMoneyBy((int) -getIslandPrice());

            profile.activeSession.currentMap.islands[profile.activeSession.islandId].ownership = IslandMapStruct.Ownership.ByPlayer;

            // Ownership feeds into the bottom action menu, so the menu is refreshed right after
            // the change.
            RefreshControlsMenu();

            AchievementWrapper.Complete(AchievementWrapper.AType.BOUGHT_AN_ISLAND);

            // Receive's plot-quest branch handles this key.
            SingletonTemplate<ObserverEngine>.instance.SendGameMessage(string.Empty, new ObserverEngine.ObserverMessage("ISLAND_PURCHASED_KEY"));
        }
        else
        {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_afford_to_purchase_this_island"), false, false);
        }

        // The building interaction menu closes whether or not the purchase went through.
        if (BuildingInteractionMenu.activeMenu.gameObject.activeInHierarchy)
        {
            BuildingInteractionMenu.activeMenu.CloseMenuNoCallback();
        }
    }

    /// <summary>
    /// Cancel only closes the interaction menu. Ownership and money stay the same.
    /// </summary>
    public void CancelIslandPurchase()
    {
        if (BuildingInteractionMenu.activeMenu.gameObject.activeInHierarchy)
        {
            BuildingInteractionMenu.activeMenu.CloseMenuNoCallback();
        }
    }

    public void BuildTile(string tileName)
    {
        BuildingRequirements requirementsForTile = BuildingRequirements.POSSIBLE_BUILDINGS[tileName];

        if (requirementsForTile != null)
        {
            Profile profile = Profile.getInstance();

            // Checks costs against both the session's resources and the ship's main container.
            // Purchase is given the same two stores.
            if (ResourceCostHint.CanAfford(requirementsForTile.costs, profile.activeSession.resources, profile.activeSession.getPlayerShip().mainShipContainer))
            {
                ResourceCostHint.Purchase(requirementsForTile.costs, profile.activeSession.resources, profile.activeSession.getPlayerShip().mainShipContainer);

                buildTileMenu.Close();

                IslandTileStruct islandTile = BuildingProcessorFactory.CreateTileStruct(tileName, 0, profile.activeSession.islandId);

                // The tile goes into the session's map first, then into the renderer, so the model
                // and the view hold the same building.
                profile.activeSession.currentMap.islands[profile.activeSession.islandId].AddTile(islandTile);

                LocalMapScene.instance.islandRenderer.AddTile(islandTile, true);
                // Raising rightBorder lets the camera clamp reach the new building. The tween then
                // moves the camera over 0.25 s to the renderer's last entry, which assumes AddTile
                // appends the new tile at the end.
                rightBorder = LocalMapScene.instance.islandRenderer.rightBorder;
                Camera.main.transform.DOMoveX(LocalMapScene.instance.islandRenderer.islandList[LocalMapScene.instance.islandRenderer.islandList.Count - 1].transform.position.x, 0.25f);
            }
            else
            {
                ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_afford_building"), false, false);
            }
        }
    }

    /// <summary>
    /// The fuel and quest messages move the tutorial forward only when it is waiting at the
    /// matching step. The menu refresh and the tutorial check are handed to
    /// MenuManager.ScheduleOpen rather than run at once.
    /// </summary>
    public void Receive(ObserverEngine.ObserverMessage message)
    {
        if (message.key == "fuel")
        {
            if (Profile.getInstance().activeSession.tutorialStep == GameSession.TUTORIAL_STEP.FUEL_THE_SHIP_WAIT)
            {
                Profile.getInstance().activeSession.SetStep(GameSession.TUTORIAL_STEP.GET_GUILD_TASK, true);
            }

            MenuManager.ScheduleOpen(delegate
            {
                RefreshControlsMenu();
                LocalMapScene.instance.CheckShowTutorial();
            });
        }
        else if (message.key == "QUEST_ACCEPTED")
        {
            if (Profile.getInstance().activeSession.tutorialStep == GameSession.TUTORIAL_STEP.GET_GUILD_TASK_WAIT)
            {
                Profile.getInstance().activeSession.SetStep(GameSession.TUTORIAL_STEP.GOT_GUILD_TASK, true);
            }

            MenuManager.ScheduleOpen(delegate
            {
                RefreshControlsMenu();
                LocalMapScene.instance.CheckShowTutorial();
            });
        }
        else if (message.key == "QUEST_COMPLETED")
        {
            if (Profile.getInstance().activeSession.tutorialStep == GameSession.TUTORIAL_STEP.COMPLETE_QUEST_WAITING)
            {
                // Wood still in the hold sends the tutorial to the sell step. Otherwise it goes
                // straight to TASK_SELL_DONE.
                if (Profile.getInstance().activeSession.getPlayerShip().mainShipContainer.CountAmount("res_wood") > 0)
                {
                    Profile.getInstance().activeSession.SetStep(GameSession.TUTORIAL_STEP.TASK_SELL, true);
                }
                else
                {
                    Profile.getInstance().activeSession.SetStep(GameSession.TUTORIAL_STEP.TASK_SELL_DONE, true);
                }
            }

            MenuManager.ScheduleOpen(delegate
            {
                RefreshControlsMenu();
                LocalMapScene.instance.CheckShowTutorial();
            });
        }
        else if (message.key == "QUEST_PART_COMPLETED")
        {
            // The first data item must be an INTERMEDIATE_STEP, or this cast throws.
            QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP step = ((QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP) message.data[0]);

            MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.questDone, 1, 1, 1f, true, false, false, false, 0.1f);

            // The step name is wrapped in <s> rich-text tags before it is shown in the toast.
            ToastPanel.activeToastPanel.Show("<s>" + step.GetName() + "</s>", true, false);
        }
        else if (message.key == "BUILDING_BUILT_KEY" || message.key == "ISLAND_PURCHASED_KEY" || message.key == "mailbox_built")
        {
            // Building, island purchase and mailbox events are all passed on to the session as
            // plot-quest triggers, keyed by message name.
            Profile.getInstance().activeSession.CheckPlotQuests(message.key);
        }
        else if (message.key == "GAME_VICTORY" || message.key == "GAME_DEFEAT")
        {
            // The building display is hidden before NavigationSceneControls shows the victory or
            // defeat menus.
            selectedBuildingDisplay.gameObject.SetActive(false);
            NavigationSceneControls.ShowEnding(message, victoryMenu, campaignVictoryMenu, defeatMenu);
        }
    }

    /// <summary>
    /// Toggle state for the hide-UI cheat. The list holds what was turned off, so the same objects
    /// can be turned back on.
    /// </summary>
    private bool objectsHasbeenDisabled = false;
    private List<GameObject> disabledObjects = new List<GameObject>();

    /// <summary>
    /// Pressing H while holding both Control keys switches between hiding and showing the canvas,
    /// every building icon and the scene captain. The captain is switched on its own, not through
    /// the list.
    /// </summary>
    public void HandleCheatKeys()
    {
        if (inputHandler.controllers.Keyboard.GetKeyDown(KeyCode.H) && inputHandler.controllers.Keyboard.GetKey(KeyCode.LeftControl) && inputHandler.controllers.Keyboard.GetKey(KeyCode.RightControl))
        {
            if (!objectsHasbeenDisabled)
            {
                // GameObject.Find returns only active objects. This runs only on the hide branch,
                // while the canvas is still active.
                GameObject canvas = GameObject.Find("Canvas").gameObject;
                disabledObjects.Add(canvas);
                canvas.SetActive(false);

                BuildingInteractionIcon[] buildings = FindObjectsOfType<BuildingInteractionIcon>();

                for (int i = 0; i < buildings.Length; i++)
                {
                    disabledObjects.Add(buildings[i].gameObject);
                    buildings[i].gameObject.SetActive(false);
                }

                if (LocalMapScene.instance.sceneCaptain != null)
                {
                    LocalMapScene.instance.sceneCaptain.gameObject.SetActive(false);
                }

                objectsHasbeenDisabled = true;
            }
            else
            {
                // Turns back on exactly the objects stored when hiding, then clears the list for
                // the next toggle.
                for (int i = 0; i < disabledObjects.Count; i++)
                {
                    disabledObjects[i].gameObject.SetActive(true);
                }

                disabledObjects.Clear();

                if (LocalMapScene.instance.sceneCaptain != null)
                {
                    LocalMapScene.instance.sceneCaptain.gameObject.SetActive(true);
                }

                objectsHasbeenDisabled = false;
            }
        }
    }

    public void ShowQuickNavMenu()
    {
        LocalMapScene.instance.StopDockingAnimation();
        // The quick-nav button is hidden and then handed to the navigation menu along with the
        // island renderer.
        quickNavButton.SetActive(false);

        navMenu.Show(LocalMapScene.instance.islandRenderer, quickNavButton);
    }

    public void ShowCharacterInfoMenu()
    {
        characterPerkWindow.Show(false);
    }

    public void DisableFFButton()
    {
        // Resets the time scale first, so hiding the button can never leave the game
        // fast-forwarded.
        Time.timeScale = 1;
        ffButton.gameObject.SetActive(false);
    }

    public void EnableFFButton()
    {
        ffButton.gameObject.SetActive(true);
        // Fades the button's image to full opacity over half a second. If its alpha is already 1,
        // nothing visibly changes.
        ffButton.image.DOFade(1, 0.5f);
    }
}
