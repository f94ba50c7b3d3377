/*
 * A storm event that slows the map window by multiplying speedFactor by 0.25 while the event is
 * enabled. With the required addon, holding the interaction button gathers one res_battery every
 * 0.5 s until charge runs out. speedApplied makes sure the slowdown is applied once and undone
 * once, either on finishing or on disabling. The static lastStormSound limits the storm sound to
 * one play per 10 real seconds across all storms.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class StormEvent : MapRandomEvent
{

    public int minCharge;
    public int maxCharge;
    public int charge;

    private bool speedApplied = false;

    public ShipData.SHIP_ADDON necessaryAddon;

    public float module_wearoff_per_piece;

    private float lastInteract;
    private const float GATHER_TIME = 0.5f;
    private bool interacting;

    private float SLOW_FACTOR = 0.25f;

    EventInteractionButton activeBtn;

    public static float lastStormSound = 0;


    public void OnEnable()
    {
        // The integer range excludes the max, so +1 makes maxCharge reachable; it is rerolled on
        // every enable.
        charge = UnityEngine.Random.Range(minCharge, maxCharge + 1);
        base.OnEnable();
    }


    // init
    public void Init(MapWindow _window, MapRandomEvent.EventInteraction _deleteRequest)
    {
        Init(_window, MapRandomEvent.RandomEventType.Storm, _deleteRequest);
    }

    public override string GetInteractionName()
    {
        return "event_storm";
    }

    public override void Interact()
    {
        if (!finished)
        {
            // Partial progress survives InteractStop, since only a completed tick resets
            // lastInteract.
            lastInteract += Time.deltaTime;
            activeBtn.SetProgress(lastInteract / GATHER_TIME);
            if (lastInteract >= GATHER_TIME)
            {
                // Each tick uses one charge and adds one res_battery, with no storage-capacity
                // check on this path.
                charge -= 1;
                lastInteract = 0;
                
                MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.chargeUpParticleCollisionSound, 1.0f, 1.0f, 1.0f, true);
                EffectDirector.activeDirector.LoadToShip(EffectDirector.activeDirector.gainedResourcePrefab, window.mainCanvas.transform as RectTransform, this.gameObject, window.shipImage.gameObject, ResourceLoader.activeLoader.GetResource("res_battery").icon, 1);


               
                // When we have loaded the battery, add it..
                Profile.getInstance().activeSession.getPlayerShip().mainShipContainer.Add("res_battery", 1, ResourceLoader.GetMaxStackSize("res_battery"));

                // Wear is applied to necessaryAddon per battery gathered.
                if (necessaryAddon != ShipData.SHIP_ADDON.NONE)
                {
                    ShipData ship = Profile.getInstance().activeSession.getPlayerShip();
                    ShipData.BrokenModuleObj brokenObj = ship.takeModuleDurability(necessaryAddon, module_wearoff_per_piece);
                    // A broken module stops gathering, but the current tick still completes.
                    if (brokenObj.brokenModule != ShipData.SHIP_ADDON.NONE)
                    {
                        ToastPanel.activeToastPanel.Show(
                            String.Format(TranslationHandler.Translate("module_broke"), TranslationHandler.Translate(ShipData.MODULE_PURCHASE_REQUIREMENTS[necessaryAddon].name)));
                        interacting = false;
                    }
                    SingletonTemplate<ObserverEngine>.instance.SendGameMessage("fuel", new ObserverEngine.ObserverMessage("module_used"));
                }

                if (charge <= 0)
                {
                    finished = true;
                    activeBtn.gameObject.SetActive(false);
                    // Dividing by 0.25 multiplies by 4, so 1.0 → 0.25 → 1.0; the flag stops a
                    // second division.
                    if (speedApplied)
                    {
                        // OnEventDisabled skips the restore once finished is set, so this is the
                        // only restore for an exhausted storm.
                        window.speedFactor /= SLOW_FACTOR;
                        speedApplied = false;
                    }
                    removalRequest(this);
                    interacting = false;
                }
            }
        }
    }

    protected override void Update()
    {
        if (interacting && eventEnabled)
        {
            Interact();
        }
        base.Update();
    }

    public override void InteractStop()
    {
        interacting = false;
        base.InteractStop();
    }

    public override void InteractStart()
    {
        // Gathering only proceeds if the ship has the addon, though base.InteractStart runs either
        // way.
        interacting = Profile.getInstance().activeSession.getPlayerShip().hasAddon(necessaryAddon, false);
        base.InteractStart();
    }

    public override void OnEventEnabled()
    {
        if (!finished)
        {
            // Without this guard, enabling the event twice would compound the slowdown to 0.0625.
            if (!speedApplied)
            {
                window.speedFactor *= SLOW_FACTOR;
                speedApplied = true;
            }

            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("storm_slowed_down"));

            // realtimeSinceStartup ignores time scale, so the 10-second gap holds even while the
            // game is paused or slowed.
            if (Time.realtimeSinceStartup - lastStormSound > 10)
            {
                lastStormSound = Time.realtimeSinceStartup;
                MusicHandler.currentHandler.PlayRandomizedAudio(MusicHolder.instance.mapEventStorm, 1.0f, 1.0f, 1.0f);
            }

            // Without the addon the storm only slows the ship, and no button is shown.
            if (Profile.getInstance().activeSession.getPlayerShip().hasAddon(necessaryAddon, false))
            {
                window.eventInteractButton.gameObject.SetActive(true);
                RectTransform eventInteractPos = window.eventInteractButton.transform as RectTransform;
                eventInteractPos.anchoredPosition = icon.rectTransform.anchoredPosition - new Vector2(-(icon.rectTransform.sizeDelta.x - icon.rectTransform.sizeDelta.x / 2f), 40 + icon.rectTransform.sizeDelta.y);
                activeBtn = window.eventInteractButton.gameObject.GetComponent<EventInteractionButton>();
                activeBtn.Init(this, true);
                activeBtn.SetProgress(lastInteract / GATHER_TIME);
            }
        }
    }

    public override void OnEventDisabled()
    {
        interacting = false;
        // A finished storm has already restored the speed in Interact.
        if (!finished)
        {
            
            if (speedApplied)
            {
                Debug.Log("Event disabled, increasing speed");
                window.speedFactor /= SLOW_FACTOR;
                speedApplied = false;
            }
        }
        HideInteractionButton();
    }
}
