/*
 * Drives a bottom ship panel that slides in to show the player ship's fuel, fuel use and add-on
 * slots, with optional storage and crew sub-panels. Show and Close tween the panel and save its
 * open state, and the sub-panel states, in the session preferences, so that Start and ReopenMenus
 * can restore them. Update maps shoulder buttons to closing the panel and toggling the sub-panels.
 * Observer messages trigger either Refresh, which restacks the sub-panels and rebuilds the pooled
 * slot buttons, or RefreshModules, which only updates durability fills.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Rewired;
using DG.Tweening;

public class ShipInfoMenu : MonoBehaviour, ObserverEngine.ObserverListener
{

    /// <summary>
    /// Changed only in the tween completion callbacks, so it stays false while sliding in and stays
    /// true while sliding out; Update ignores input until it is true.
    /// </summary>
    public bool isOpen { get; private set; }
    public TextMeshProUGUI fuelIndicatorExplanation;
    public TextMeshProUGUI fuelConsumptionExplanation;
    Player inputHandler;
    ShipData activeShip;

    private static readonly Vector2 HiddenPos = new Vector2(0f, -1024f);
    /// <summary>
    /// Anchored Y the panel slides to when it closes; Show slides it back to 0.
    /// </summary>
    private const float HIDDEN_POS_Y = -100f;

    public Button toggleButtonImage;
    public Sprite openMenuSprite;
    public Sprite closeMenuSprite;

    public ResourceContainerUI storage;
    public WaterDisplayUI waterBarrel;
    public HumanDisplayUI humanDisplay;

    public GameObject slotPrefab;

    /// <summary>
    /// Buttons from the last Refresh, held in slot order so RefreshModules can match each one to
    /// addonSlots by index.
    /// </summary>
    private List<ExistingPartButton> shipSlots = new List<ExistingPartButton>();

    bool actionTaken;

    /// <summary>
    /// Storage and crew can be toggled by button only while the MenuManager open count is at most
    /// this value.
    /// </summary>
    public int maxOpenedWindowAmount;

    private void Awake()
    {
        isOpen = false;
    }

    void Start()
    {

        SingletonTemplate<ObserverEngine>.instance.AddListener("fuel", this);
        Profile pr = Profile.getInstance();


        if (pr.activeSession.preferences.bottomShipMenuOpen)
        {
            Show(pr.activeSession.getPlayerShip());
        }
    }

    /// <summary>
    /// Runs after the slide-in finishes. If a sub-panel is already active, its toggle closes it
    /// instead of opening it, and the assignment that follows still leaves the preference true.
    /// </summary>
    void ReopenMenus()
    {
        Profile pr = Profile.getInstance();
        
        if (pr.activeSession.preferences.bottomShipCrewOpen)
        {
            ToggleHumanDisplay();
            pr.activeSession.preferences.bottomShipCrewOpen = true;
        }

        
        if (pr.activeSession.preferences.bottomShipStorageOpen)
        {
            ToggleStorage();
            pr.activeSession.preferences.bottomShipStorageOpen = true;
        }
    }

    public void Receive(ObserverEngine.ObserverMessage message)
    {
        // Both keys need a full rebuild because the slot contents or fuel values change, while a
        // module use only changes durability bars.
        if(message.key == "fuel" || message.key == "module_purchased")
        {
            Refresh();
        }
        else if (message.key == "module_used")
        {
            RefreshModules();
        }
    }

    bool canOpenStorage = true;
    bool canOpenCrew = true;

    /// <summary>
    /// These flags are checked only by Update before the L1 and L2 toggles; the toggle methods
    /// themselves do not check them.
    /// </summary>
    public void SetMode(bool _canOpenStorage, bool _canOpenCrew)
    {
        canOpenCrew = _canOpenCrew;
        canOpenStorage = _canOpenStorage;
    }

    public void Show(ShipData _ship)
    {
        // Ignored once the panel is open; during the slide-in isOpen is still false, so a second
        // call starts the tween again.
        if (!isOpen)
        {

            gameObject.SetActive(true);

            inputHandler = ReInput.players.GetPlayer(0);
            activeShip = _ship;


            actionTaken = true;

            // Refresh runs before the tween, so the text and slots are already filled while the
            // panel slides into view.
            Refresh();
            (transform as RectTransform).DOAnchorPosY(0f, 0.25f).SetEase(Ease.InSine).OnComplete(()=>{
                actionTaken = false;
                isOpen = true;
                Profile.getInstance().activeSession.preferences.bottomShipMenuOpen = true;
                toggleButtonImage.image.sprite = closeMenuSprite;
                ReopenMenus();

            });
            
        }
    }

    public void Refresh()
    {
        if (activeShip != null)
        {
            // F1 gives one decimal place, so 12.345 of 50 shows as "12.3/50.0".
            fuelIndicatorExplanation.text = activeShip.currentFuel.ToString("F1")+"/"+activeShip.maxFuel.ToString("F1");
            fuelConsumptionExplanation.text = activeShip.getFuelConsumptionPerSecond(Profile.getInstance()).ToString("F1");
            // Storage is placed its own height plus 300 up. The crew panel then stacks its height
            // on top of storage's Y, or on top of 300 when storage is hidden. For example, a
            // storage height of 200 puts storage at 500, and a crew height of 150 then puts the
            // crew panel at 650.
            float offset = 300f;
            if (storage.isActiveAndEnabled)
            {
                RectTransform tr = storage.transform as RectTransform;
                tr.anchoredPosition = new Vector2(tr.anchoredPosition.x, tr.sizeDelta.y + 300f);
                offset = tr.anchoredPosition.y;
            }

            if (humanDisplay.isActiveAndEnabled)
            {
                RectTransform tr = humanDisplay.transform as RectTransform;
                tr.anchoredPosition = new Vector2(tr.anchoredPosition.x, tr.sizeDelta.y + offset);
            }

            // The list and the pooled children are both cleared before the rebuild, so
            // shipSlots[i] is always the button for slot i.
            shipSlots.Clear();

            Util.ReturnAllChildrenOfType<ExistingPartButton>(transform);

            for (int i = 0; i < activeShip.addonSlotAmount; i++)
            {
                GameObject tr = IxnenexPoolManager.Create(slotPrefab, Vector3.zero, Quaternion.identity);
                shipSlots.Add(tr.GetComponent<ExistingPartButton>());
                tr.transform.SetParent(transform);
                (tr.transform as RectTransform).anchoredPosition = new Vector2(340+(68*i), -9f);
                tr.transform.localScale = Vector3.one;
                if (activeShip.addonSlots[i].addon != ShipData.SHIP_ADDON.NONE)
                {
                    tr.GetComponent<ExistingPartButton>().Init(UILookup.instance.GetModuleIcon(activeShip.addonSlots[i].addon), activeShip, i, ExistingPartButton.OPERATION_MODE.SHIP_INFO_PANEL, activeShip.addonSlots[i].durability); ;
                }
                else
                {
                    // An empty slot gets no icon and a durability of -1.
                    tr.GetComponent<ExistingPartButton>().Init(null, activeShip, i, ExistingPartButton.OPERATION_MODE.SHIP_INFO_PANEL, -1f); ;
                }
            }

            
        }
    }

    public void RefreshModules()
    {
        if (activeShip != null)
        {
            for (int i = 0; i < activeShip.addonSlotAmount; i++)
            {
                // The bounds check skips slots that have no button yet, for example if the slot
                // count grew after the last Refresh. A fill is changed only when it differs from
                // the durability by more than Epsilon.
                if (i < shipSlots.Count && Mathf.Abs(activeShip.addonSlots[i].durability - shipSlots[i].barFill.fillAmount) > Mathf.Epsilon)
                {
                    shipSlots[i].ChangeFill(activeShip.addonSlots[i].durability);
                }
            }
        }
    }

    bool shipStorageOpenable()
    {
        // Opening is refused once more windows are open than maxOpenedWindowAmount allows.
        return canOpenStorage && !(MenuManager.currentManager.CountOpen() > maxOpenedWindowAmount);
    }

    bool crewPanelOpenable()
    {
        return canOpenCrew && !(MenuManager.currentManager.CountOpen() > maxOpenedWindowAmount);
    }

    // Update is called once per frame
    void Update()
    {
        if (isOpen)
        {
            // R1 closes the panel only when L1 is not held, and L1 toggles storage only when R1 is
            // not held, so pressing both together does neither.
            if (inputHandler.GetButtonDown(PlayerInputAxes.GetR1SpecialName()) && !inputHandler.GetButton(PlayerInputAxes.GetL1SpecialName()))
            {
                Close();

            }
            else if (shipStorageOpenable() && inputHandler.GetButtonDown(PlayerInputAxes.GetL1SpecialName()) && !inputHandler.GetButton(PlayerInputAxes.GetR1SpecialName()))
            {

                ToggleStorage();

            }
            else if(crewPanelOpenable() && inputHandler.GetButtonDown(PlayerInputAxes.GetL2SpecialName()))
            {
                ToggleHumanDisplay();
            }
        }


    }

    public void Toggle()
    {
        if (isOpen)
        {
            Close();
            // Setting the sprite here changes the button at once instead of waiting for the tween
            // callback.
            toggleButtonImage.image.sprite = openMenuSprite;
        }
        else
        {
            Show(Profile.getInstance().activeSession.getPlayerShip());
            toggleButtonImage.image.sprite = closeMenuSprite;
        }
    }

    public void ToggleStorage()
    {
        // Closing saves false. Opening saves true, reinitialises the view from the ship's main
        // container, and shows the water barrel only when the player ship has that add-on.
        if (storage.isActiveAndEnabled)
        {
            Profile.getInstance().activeSession.preferences.bottomShipStorageOpen = false;
            storage.gameObject.SetActive(false);
        }
        else
        {
            Profile.getInstance().activeSession.preferences.bottomShipStorageOpen = true;
            storage.gameObject.SetActive(true);
            storage.Init(TranslationHandler.Translate("ship_storage_alternative"), activeShip.mainShipContainer, ResourceLoader.activeLoader, Profile.getInstance().activeSession.markedItems, -1,
                null, ContainerControls.OnRightClick, null, null, null
                , null, false, false, false);

            if (Profile.getInstance().activeSession.getPlayerShip().hasAddon(ShipData.SHIP_ADDON.WATER_BARREL, false))
            {
                waterBarrel.gameObject.SetActive(true);
            }
            else
            {
                waterBarrel.gameObject.SetActive(false);
            }

        }

        // Refresh restacks the sub-panels after one has appeared or disappeared.
        Refresh();
    }

    public void ToggleHumanDisplay()
    {
        if (humanDisplay.isActiveAndEnabled)
        {
            Profile.getInstance().activeSession.preferences.bottomShipCrewOpen = false;
            humanDisplay.gameObject.SetActive(false);
        }
        else
        {
            Profile.getInstance().activeSession.preferences.bottomShipCrewOpen = true;
            // Opening calls humanDisplay.Init without setting its GameObject active here.
            humanDisplay.Init(activeShip);
        }

        Refresh();
    }

    public void Close()
    {
        if (isOpen)
        {
            toggleButtonImage.image.sprite = openMenuSprite;

            // Sub-panels close together with the main panel, but their preferences are set back to
            // true so ReopenMenus restores them on the next Show.
            if (storage.isActiveAndEnabled)
            {
                ToggleStorage();
                Profile.getInstance().activeSession.preferences.bottomShipStorageOpen = true;
            }

            if (humanDisplay.isActiveAndEnabled)
            {
                ToggleHumanDisplay();
                Profile.getInstance().activeSession.preferences.bottomShipCrewOpen = true;
            }

            (transform as RectTransform).DOAnchorPosY(HIDDEN_POS_Y, 0.25f).SetEase(Ease.OutSine).OnComplete(()=> {
                isOpen = false;
                Profile.getInstance().activeSession.preferences.bottomShipMenuOpen = false;
            } );

        }
    }
}
