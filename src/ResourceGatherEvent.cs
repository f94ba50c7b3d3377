/*
 * A map event whose resource is gathered one unit at a time while the player holds the interaction
 * button. InteractStart checks the preconditions and sets interacting; Update then calls Interact
 * every frame while interacting and eventEnabled are both true. Each completed GATHER_TIME tick
 * either repairs a ship module (scrap) or adds one unit to the ship's main container, and wears
 * down necessaryAddon if one is set. When charge reaches zero the event is finished and reports
 * itself through the delete callback given to Init.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ResourceGatherEvent : MapRandomEvent
{

    public int minCharge;
    public int maxCharge;

    public int charge;
    
    public string res_key;
    private const string MODULE_REPAIR_RESOUCE = "res_scrap";

    public ShipData.SHIP_ADDON necessaryAddon;
    private int lastModuleIdx;

    public float GATHER_TIME = 0.5f;
    private float lastInteract;

    public float module_wearoff_per_piece = 0.03f;
    private bool interacting;

    EventInteractionButton activeBtn;

    public void OnEnable()
    {
        // The integer Random.Range excludes its max, hence the +1: min 2 and max 4 give 2, 3 or 4
        // units, rerolled on every enable.
        charge = UnityEngine.Random.Range(minCharge, maxCharge + 1);
        base.OnEnable();
    }

    // init
    public void Init(MapWindow _window, MapRandomEvent.EventInteraction _deleteRequest)
    {
        // Both resource and scrap prefabs from EventFactory use this, so both register as
        // ResourceCrate.
        Init(_window, MapRandomEvent.RandomEventType.ResourceCrate, _deleteRequest);
    }

    public override string GetInteractionName()
    {
        return "event_resource_crate";
    }

    public override void Interact()
    {
        if (!finished)
        {
            // Progress builds from frame time and is not reset by InteractStop, so a released
            // button keeps its partial tick; at 60 fps a 0.5 s tick takes about 30 frames.
            lastInteract += Time.deltaTime;
            activeBtn.SetProgress(lastInteract / GATHER_TIME);
            if (lastInteract >= GATHER_TIME)
            {
                // A ship that filled up during the gather stops it before the unit is taken.
                if (res_key != MODULE_REPAIR_RESOUCE && !Profile.getInstance().activeSession.getPlayerShip().mainShipContainer.CanAddItem(res_key, 1, ResourceLoader.GetMaxStackSize(res_key)))
                {
                    ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_gather_ship_storage_full"));
                    interacting = false;
                    return;
                }
                // Charge drops by one on every completed tick, whichever branch below runs.
                charge -= 1;
                lastInteract = 0;
                ShipData player_ship = Profile.getInstance().activeSession.getPlayerShip();
                if (res_key == MODULE_REPAIR_RESOUCE)
                {
                    // One repair point per scrap unit, doubled to 2 when the ship has
                    // SCRAP_MAGNET.
                    int repair_points_per_scrap = 1;

                    if (player_ship.ModuleNeedsRepairs())
                    {
                        if (player_ship.hasAddon(ShipData.SHIP_ADDON.SCRAP_MAGNET, false))
                        {
                            repair_points_per_scrap *= 2;
                        }
                        MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.chargeUpParticleCollisionSound, 1.0f, 1.0f, 1.0f, true);
                        EffectDirector.activeDirector.LoadToShip(EffectDirector.activeDirector.gainedResourcePrefab, window.mainCanvas.transform as RectTransform, this.gameObject, window.shipImage.gameObject, ResourceLoader.activeLoader.GetResource(res_key).icon, 1);
                        // On success a module_used message goes out; otherwise the toast shows and
                        // gathering stops.
                        if (player_ship.RestoreMostDamagedAddon(repair_points_per_scrap))
                        {
                            SingletonTemplate<ObserverEngine>.instance.SendGameMessage("fuel", new ObserverEngine.ObserverMessage("module_used"));
                        }
                        else
                        {
                            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_gather_scrap_all_modules_fully_repaired"), true);
                            interacting = false;
                        }
                    } else
                    {
                        // No module needs repair, so gathering stops after this tick.
                        ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_gather_scrap_all_modules_fully_repaired"), true);
                        interacting = false;
                    }
                    
                }
                else
                {
                    MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.chargeUpParticleCollisionSound, 1.0f, 1.0f, 1.0f, true);
                    EffectDirector.activeDirector.LoadToShip(EffectDirector.activeDirector.gainedResourcePrefab, window.mainCanvas.transform as RectTransform, this.gameObject, window.shipImage.gameObject, ResourceLoader.activeLoader.GetResource(res_key).icon, 1);

                    // The same stack limit is used here as in the CanAddItem checks, so the checks
                    // and the add agree.
                    Profile.getInstance().activeSession.getPlayerShip().mainShipContainer.Add(res_key, 1, ResourceLoader.GetMaxStackSize(res_key));
                }



                // Wear is applied per unit in both branches; with the default 0.03 per piece,
                // about 33 units use up a full point of durability.
                if (necessaryAddon != ShipData.SHIP_ADDON.NONE)
                {
                    ShipData ship = Profile.getInstance().activeSession.getPlayerShip();
                    ShipData.BrokenModuleObj brokenObj = ship.takeModuleDurability(necessaryAddon, module_wearoff_per_piece);
                    // A broken module stops gathering, but the rest of this tick still runs,
                    // including the charge check.
                    if (brokenObj.brokenModule != ShipData.SHIP_ADDON.NONE)
                    {
                        ToastPanel.activeToastPanel.Show(
                            String.Format(TranslationHandler.Translate("module_broke"), TranslationHandler.Translate(ShipData.MODULE_PURCHASE_REQUIREMENTS[necessaryAddon].name)));
                        interacting = false;
                    }
                    SingletonTemplate<ObserverEngine>.instance.SendGameMessage("fuel", new ObserverEngine.ObserverMessage("module_used"));
                }


                // Finishing hides the button before the delete callback runs, and finished blocks
                // any later Interact call.
                if (charge <= 0)
                {
                    
                    finished = true;
                    activeBtn.gameObject.SetActive(false);
                    removalRequest(this);
                    interacting = false;
                }
            }
        }
        
    }

    protected override void Update()
    {
        // Interact runs only while the button is held and the event is enabled, one step per
        // frame.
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
        ShipData ship = Profile.getInstance().activeSession.getPlayerShip();
        // Scrap needs a damaged module, and other resources need the required addon (or none) plus
        // room for one unit; a failed check shows a toast and hides the button.
        if (res_key == MODULE_REPAIR_RESOUCE)
        {
            if (ship.ModuleNeedsRepairs())
            {
                interacting = true;
                base.InteractStart();
            } else
            {
                ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_gather_scrap_all_modules_fully_repaired"));
                HideInteractionButton();
            }
        }
        else if (necessaryAddon == ShipData.SHIP_ADDON.NONE || ship.hasAddon(necessaryAddon, false))
        {
            if (ship.mainShipContainer.CanAddItem(res_key, 1, ResourceLoader.GetMaxStackSize(res_key)))
            {
                interacting = true;
                base.InteractStart();
            } else
            {
                ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_gather_ship_storage_full"));
                HideInteractionButton();
            }
        } else
        {
            // The module name is translated, inserted into the module_missing text, and the result
            // is translated again.
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate(String.Format(TranslationHandler.Translate("module_missing"), TranslationHandler.Translate(ShipData.MODULE_PURCHASE_REQUIREMENTS[necessaryAddon].name))));
            HideInteractionButton();
        }
    }

    public override void OnEventEnabled()
    {
        if (!finished)
        {

            window.eventInteractButton.gameObject.SetActive(true);
            RectTransform eventInteractPos = window.eventInteractButton.transform as RectTransform;
            // The button lands half an icon width to the right and 40 plus the icon height below;
            // a 80x60 icon gives an offset of (+40, -100).
            eventInteractPos.anchoredPosition = icon.rectTransform.anchoredPosition - new Vector2(-(icon.rectTransform.sizeDelta.x - icon.rectTransform.sizeDelta.x / 2f), 40 + icon.rectTransform.sizeDelta.y);
            activeBtn = window.eventInteractButton.gameObject.GetComponent<EventInteractionButton>();
            activeBtn.Init(this, true);
            // Restores any partial tick, so the bar resumes where it stopped.
            activeBtn.SetProgress(lastInteract / GATHER_TIME);
        }
    }

    public override void OnEventDisabled()
    {
        // Leaving the event stops gathering; lastInteract is kept for next time.
        interacting = false;
        HideInteractionButton();
    }
}
