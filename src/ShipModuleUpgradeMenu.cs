/*
 * Runs an overlay for installing modules into a ship's add-on slots. Show stores the ship and the
 * offered add-ons, builds a row of slot buttons through Refresh, and opens the overlay through
 * MenuManager. Choosing a slot opens a second menu that lists the add-ons; choosing one asks for
 * confirmation, checks cost and uniqueness, installs the add-on into the chosen slot and notifies
 * observers. An extra button after the last slot closes the overlay, and so does the Y button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using Rewired;

public class ShipModuleUpgradeMenu : MonoBehaviour
{
   
    public GamepadMultiRowMenu slotMenu;
    public Image shipImage;
    public GamepadMultiRowMenu moduleMenu;

    private static readonly Vector2 HiddenPos = new Vector2(0f, -1024f);
    Player inputHandler;
    ShipData activeShip;
    /// <summary>
    /// Pairs a ship type with its sprite; Refresh uses the first entry whose type matches the ship.
    /// </summary>
    [System.Serializable]
    public struct ShipSpriteData
    {
        public ShipData.SHIP_TYPE shipType;
        public Sprite sprite;
    }

    public ShipSpriteData[] shipSprites;
    public GameObject slotPrefab;
    public GameObject modulePrefab;
    public List<ShipData.SHIP_ADDON> availableAddons;
    bool actionTaken;
    public Canvas canvas;


    /// <summary>
    /// Slot index set by ChooseModule and read when an install is confirmed; it stays -1 until a
    /// slot is chosen.
    /// </summary>
    int currentModuleSlot = -1;



    public void Refresh()
    {

        for (int i = 0; i < shipSprites.Length; i++)
        {
            if (shipSprites[i].shipType == activeShip.shipType)
            {
                shipImage.sprite = shipSprites[i].sprite;

                // Starts at double the sprite's pixel size and halves both sides until neither is
                // above 364, keeping the aspect ratio. For example, a 300x120 sprite becomes
                // 600x240, then 300x120.
                float ratioX = shipSprites[i].sprite.rect.width*2;
                float ratioY = shipSprites[i].sprite.rect.height*2;
                while (ratioX > 364 || ratioY > 364)
                {
                    ratioX = ratioX / 2;
                    ratioY = ratioY / 2;
                }


                shipImage.rectTransform.sizeDelta = new Vector2(ratioX, ratioY);

                break;
            }
        }

        Debug.Log("Addon slot amount: " + activeShip.addonSlotAmount);
        slotMenu.ClearButtons(true, true);

        // Creates one button more than the slot count; that extra button closes the menu when
        // chosen.
        for (int i = 0; i < activeShip.addonSlotAmount+1; i++)
        {
            GameObject tr = IxnenexPoolManager.Create(slotPrefab, Vector3.zero, Quaternion.identity);
            tr.transform.SetParent(slotMenu.transform);
            (tr.transform as RectTransform).anchoredPosition = new Vector2(64+86*i, 64f);
            tr.transform.localScale = Vector3.one;

            if(i < activeShip.addonSlotAmount)
            {
                if (activeShip.addonSlots[i].addon != ShipData.SHIP_ADDON.NONE)
                {
                    tr.GetComponent<ExistingPartButton>().Init(UILookup.instance.GetModuleIcon(activeShip.addonSlots[i].addon), activeShip, i, ExistingPartButton.OPERATION_MODE.UPGRADE_PANEL, activeShip.addonSlots[i].durability); ;
                }
                else
                {
                    tr.GetComponent<ExistingPartButton>().Init(null, activeShip, i, ExistingPartButton.OPERATION_MODE.UPGRADE_PANEL,-1f); ;
                }
            }
            else
            {
                // The extra button shows the icon looked up for NONE.
                tr.GetComponent<ExistingPartButton>().Init(UILookup.instance.GetModuleIcon(ShipData.SHIP_ADDON.NONE), activeShip, i, ExistingPartButton.OPERATION_MODE.UPGRADE_PANEL, -1f); ;
            }
            

            // ChooseModule receives the button's position and reads x as the slot index.
            tr.GetComponent<MultirowMenuButton>().buttonPressed = ChooseModule;
            slotMenu.Add(tr.GetComponent<Button>(), 0);
       }
    }

    public void Show(ShipData _ship, List<ShipData.SHIP_ADDON> _availableAddons)
    {
        gameObject.SetActive(true);
        availableAddons = _availableAddons;
        activeShip = _ship;
        inputHandler = ReInput.players.GetPlayer(0);

        // Reset here so Update and Close work again after an earlier close.
        actionTaken = false;

        // The selection indicator stays hidden at zero scale until the open transition's callback
        // restores it.
        slotMenu.selectionIndicator.transform.localScale = Vector3.zero;
        Refresh();
        MenuManager.OpenWithOverlay(gameObject, slotMenu.gameObject, slotMenu, HiddenPos, ()=> {

            slotMenu.selectionIndicator.transform.localScale = Vector3.one;
        });
    }

    // Update is called once per frame
    void Update()
    {
        if (!actionTaken)
        {
            if (inputHandler.GetButtonDown(PlayerInputAxes.GetYSpecialButtonName()))
            {
                Close();
            }

        }

    }

    


    public void Close()
    {
        if (!actionTaken)
        {
            // Interaction is cut off and actionTaken is set first, so further Y presses or calls
            // do nothing until Show runs again.
            slotMenu.interactable = false;

            actionTaken = true;

            if (moduleMenu.gameObject.activeInHierarchy)
            {
                MenuManager.AttemptClose(moduleMenu);
            }

            slotMenu.selectionIndicator.transform.localScale = Vector3.zero;
            MenuManager.CloseWithOverlay(gameObject, slotMenu.gameObject, slotMenu, HiddenPos, null, 0.33f, true, true);
        }
    }

    public void ChooseModule(int x, int y)
    {
        // Any x at or past the slot count belongs to the extra button and closes the overlay.
        if(x < activeShip.addonSlotAmount)
        {
            currentModuleSlot = x;
            ShowUpgradeableModules();
        }
        else
        {
            Close();
        }
    }

    public void ShowUpgradeableModules()
    {
        HideUpgradeableModules();

        MenuManager.AttemptOpen(moduleMenu,true);

        // Buttons are created only while the menu has fewer than two children, so later openings
        // reuse the buttons already built.
        if(moduleMenu.transform.childCount < 2)
        {
            int count = 0;


            foreach (var item in availableAddons)
            {
                GameObject tr = IxnenexPoolManager.Create(modulePrefab, Vector3.zero, Quaternion.identity);
                tr.transform.SetParent(moduleMenu.transform);
                (tr.transform as RectTransform).anchoredPosition = new Vector2(16, -36*(count+1));
                tr.transform.localScale = Vector3.one;

                moduleMenu.Add(tr.GetComponent<Button>(), count);
                tr.GetComponent<UpgradePartButton>().Init(item,OnUpgradeRequest, UILookup.instance.GetModuleIcon(item));

                count++;
            }

        }

    }

    public void HideUpgradeableModules()
    {
        MenuManager.AttemptClose(moduleMenu);
    }

    public void OnUpgradeRequest(ShipData.SHIP_ADDON addonType)
    {
        // NONE works as a cancel: it closes the list and rebuilds the slots without buying
        // anything.
        if(addonType == ShipData.SHIP_ADDON.NONE)
        {
            HideUpgradeableModules();
            Refresh();
        }
        else
        {
            Profile pr = Profile.getInstance();


            ModalMenu.currentMenu.Show(string.Format(TranslationHandler.Translate("install_ship_module_confirm"),
                TranslationHandler.Translate(ShipData.MODULE_PURCHASE_REQUIREMENTS[addonType].name)),
                TranslationHandler.Translate("yes"), TranslationHandler.Translate("no"), 
                ()=> {

                    // The session flag "FM" lets the install go ahead without the cost check, and
                    // the flag is removed instead of the cost being paid.
                    if (pr.activeSession.flagList.Contains("FM")|| ResourceCostHint.CanAfford(ShipData.MODULE_PURCHASE_REQUIREMENTS[addonType].costs,pr.activeSession.resources, pr.activeSession.getPlayerShip().mainShipContainer))
                    {
                        bool pass = true;

                        // A unique module is refused with a toast, and nothing is paid, when the
                        // ship already has one.
                        if (ShipData.MODULE_PURCHASE_REQUIREMENTS[addonType].unique)
                        {
                            if (pr.activeSession.getPlayerShip().hasAddon(addonType, true))
                            {
                                pass = false;
                                ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("only_one_module_of_that_type_allowed"), false, false);
                            }
                        }


                        if (pass)
                        {
                            if (pr.activeSession.flagList.Contains("FM"))
                            {
                                pr.activeSession.flagList.Remove("FM");
                            }
                            else
                            {
                                ResourceCostHint.Purchase(ShipData.MODULE_PURCHASE_REQUIREMENTS[addonType].costs, pr.activeSession.resources, pr.activeSession.getPlayerShip().mainShipContainer);
                            }

                            MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.purchaseDoneSound, 1f, 1f, 0.15f, true);

                            // The install happens after payment; the message on the "fuel" key
                            // makes listeners such as the bottom ship panel rebuild.
                            pr.activeSession.getPlayerShip().InstallAddon(currentModuleSlot, addonType);
                            SingletonTemplate<ObserverEngine>.instance.SendGameMessage("fuel", new ObserverEngine.ObserverMessage("module_purchased"));
                            HideUpgradeableModules();
                            Refresh();
                        }


                    }
                    else
                    {
                        // Shown when neither the flag nor the player's resources cover the cost.
                        ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_afford_upgrades"), false, false);
                    }



                }, null, true);

        }
    }
}
