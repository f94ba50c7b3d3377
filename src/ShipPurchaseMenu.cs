/*
 * Shop window that pages through ships for sale, showing each one's sprite, its stats against the
 * player's ship and a faction-discounted price, and handles buying. Show must run first: it stores
 * the list, resets to the first entry, takes player 0's input and opens the menu with an overlay.
 * GoLeft and GoRight wrap the index and call Refresh. ConfirmPurchase checks money and garage
 * space and asks for confirmation. ConfirmShipPurchase then charges the price and either swaps the
 * ship in place and reloads the map, or hands off to a follow-up menu when an office has a free
 * slot.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ShipPurchaseMenu : MonoBehaviour
{
    /// <summary>
    /// The same position is given to MenuManager for both the opening and closing transitions.
    /// </summary>
    private static readonly Vector2 HiddenPos = new Vector2(0, -1024f);
    public GamepadMultiRowMenu shipMenu;
    public Image shipImage;
    public ShipStatsDisplay shipStatsDisplay;
    public ShipPurchasedMenu purchasedShipMenu;
    private Rewired.Player inputHandler;
    private ShipData activeShip;
    private int index = 0;
    public ShipSpriteData[] shipSprites;
    private ShipData[] soldShips;
    /// <summary>
    /// Set once closing starts, so the Y button and Close act only once per Show; Show clears it.
    /// </summary>
    private bool actionTaken;
    public Canvas canvas;

    public void Refresh()
    {
        Debug.Log("Going through " + shipSprites.Length + " to find relevant ship of " + soldShips[this.index].shipType);
        // The loop variable hides the field, so soldShips[this.index] is the ship on show while
        // index walks the sprite table.
        for (int index = 0; index < shipSprites.Length; ++index)
        {
            // The first sprite with a matching ship type wins; with no match, the previous sprite
            // and size stay.
            if (shipSprites[index].shipType == soldShips[this.index].shipType)
            {
                shipImage.sprite = shipSprites[index].sprite;
                // Shown at twice the sprite's pixel size, so a 64x32 sprite becomes 128x64.
                float x = shipSprites[index].sprite.rect.width * 2f;
                float y = shipSprites[index].sprite.rect.height * 2f;
                shipImage.rectTransform.sizeDelta = new Vector2(x, y);
                break;
            }
        }
        shipStatsDisplay.Set(soldShips[this.index], Profile.getInstance().activeSession.getPlayerShip(), this.getShipPrice(this.index));
    }

    public void Show(ShipData _ship, ShipData[] _soldShips)
    {
        // Reset before Refresh, which reads soldShips at this index.
        this.index = 0;
        this.gameObject.SetActive(true);
        Debug.Log("Showing window with " + _soldShips.Length + " ships");
        this.soldShips = _soldShips;
        this.inputHandler = Rewired.ReInput.players.GetPlayer(0);
        this.actionTaken = false;
        this.activeShip = _ship;
        this.Refresh();
        MenuManager.OpenWithOverlay(this.gameObject, this.shipMenu.gameObject, this.shipMenu, HiddenPos, () => {});
    }

    private void Update()
    {
        if (this.actionTaken || !inputHandler.GetButtonDown(PlayerInputAxes.GetYSpecialButtonName()))
            return;
        this.Close();
    }

    public void Close()
    {
        if (actionTaken)
            return;

        // Input stops at once, so no choice can be made during the closing transition.
        shipMenu.interactable = false;
        this.actionTaken = true;
        MenuManager.CloseWithOverlay(this.gameObject, this.shipMenu.gameObject, this.shipMenu, ShipPurchaseMenu.HiddenPos, null);
    }

    public void GoLeft()
    {
        --this.index;
        // Stepping left from 0 wraps to the last ship; with three ships, 0 becomes 2.
        if (this.index < 0)
            this.index = this.soldShips.Length - 1;
        this.Refresh();
    }

    public void GoRight()
    {
        ++this.index;
        if (this.index >= this.soldShips.Length)
            this.index = 0;
        this.Refresh();
    }

    /// <summary>
    /// Level 2 with the ship shop faction pays 70 percent and level 1 pays 85 percent; any other
    /// level, or no such faction, pays full price. At level 1, a price of 1000 gives 850.
    /// </summary>
    public int getShipPriceFromStruct(ShipData shipStruct)
    {
        if (Profile.getInstance().activeSession.currentMap.factions.availableFactions.ContainsKey("ixnenex_shipshop"))
        {
            FactionRelationship.Faction availableFaction = Profile.getInstance().activeSession.currentMap.factions.availableFactions["ixnenex_shipshop"];
            if (availableFaction.relationshipLevel == 2)
                return Mathf.RoundToInt(shipStruct.shipPrice * 0.7f);
            if (availableFaction.relationshipLevel == 1)
                return Mathf.RoundToInt(shipStruct.shipPrice * 0.85f);
        }
        return shipStruct.shipPrice;
    }

    /// <summary>
    /// Returns the discounted price of the ship at this.index.
    /// </summary>
    public int getShipPrice(int idx)
    {
        return this.getShipPriceFromStruct(this.soldShips[this.index]);
    }

    public void ConfirmPurchase()
    {
        GameSession session = Profile.getInstance().activeSession;
        // The price is only checked here; ConfirmShipPurchase deducts it after the player
        // confirms.
        if (session.resources.HasMoney(this.getShipPrice(this.index)))
        {
            List<IslandMapStruct> islandsWithBuilding = session.currentMap.getIslandsWithBuilding("ixnenex_caravan_office");
            bool hasFreeSlot = false;
            for (int index = 0; index < islandsWithBuilding.Count; ++index)
            {
                ShippingOfficeTileStruct office = islandsWithBuilding[index].GetFirstTileWithType("ixnenex_caravan_office") as ShippingOfficeTileStruct;
                if (office.GetFreeShipSlots() > 0)
                {
                    hasFreeSlot = true;
                    break;
                }
            }
            // With no offices, or one with room, the plain message is shown; if every office is
            // full, the no-garage warning is shown instead. Both confirm through
            // ConfirmShipPurchase.
            if (islandsWithBuilding.Count == 0 || hasFreeSlot)
                ModalMenu.currentMenu.Show(string.Format(TranslationHandler.Translate("purchase_ship_message"), this.getShipPrice(this.index)), TranslationHandler.Translate("confirm_purchase"), TranslationHandler.Translate("cancel_purchase"), new ModalMenu.OnButtonPress(this.ConfirmShipPurchase), null);
            else
                ModalMenu.currentMenu.Show(string.Format(TranslationHandler.Translate("purchase_ship_message_warning_no_garage"), this.getShipPrice(this.index)), TranslationHandler.Translate("confirm_purchase"), TranslationHandler.Translate("cancel_purchase"), new ModalMenu.OnButtonPress(this.ConfirmShipPurchase), null);
        }
        else
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_afford_ship"), false, false);
    }

    public void ConfirmShipPurchase()
    {
        MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.purchaseDoneSound);
        GameSession session = Profile.getInstance().activeSession;
        ShippingOfficeTileStruct shippingOffice = null;
        List<IslandMapStruct> islandsWithBuilding = session.currentMap.getIslandsWithBuilding("ixnenex_caravan_office");
        // This loop has no break, so it picks the last office that has a free slot.
        for (int index = 0; index < islandsWithBuilding.Count; ++index)
        {
            ShippingOfficeTileStruct office = islandsWithBuilding[index].GetFirstTileWithType("ixnenex_caravan_office") as ShippingOfficeTileStruct;
            if (office.GetFreeShipSlots() > 0)
                shippingOffice = office;
        }
        session.resources.ChangeMoneyBy(-this.getShipPrice(this.index));
        ShipData shipData = this.soldShips[this.index];
        // The new ship starts with half fuel, takes the current crew capped at its own maximum (12
        // crew and a maximum of 8 gives 8), and records the discounted price.
        ShipData newShip = new ShipData(shipData.shipType, shipData.mainShipContainer.storageCapacity, Mathf.Min(Profile.getInstance().activeSession.getPlayerShip().crew, shipData.maxCrew), shipData.optimalCrew, shipData.maxCrew, shipData.maintenanceCost, shipData.maxFuel / 2f, shipData.maxFuel, shipData.getBaseConsumptionPerSecond(), shipData.addonSlotAmount, this.getShipPrice(this.index), shipData.shipSpeed);
        // Captured before SetPlayerShip, so the old ship's addons and trade-in value stay
        // reachable.
        ShipData playerShip = session.getPlayerShip();
        if (shippingOffice == null)
        {
            session.SetPlayerShip(newShip);
            // Addons are copied slot by slot up to the smaller slot count, so the extra addons of
            // a larger old ship are dropped.
            for (int index = 0; index < Mathf.Min(playerShip.addonSlots.Length, session.getPlayerShip().addonSlots.Length); ++index)
                session.getPlayerShip().addonSlots[index] = new ShipData.ShipAddonSlot(playerShip.addonSlots[index].addon, playerShip.addonSlots[index].durability);
            // The trade-in is 40 percent of the old ship's discounted price; 850 gives round(340)
            // = 340.
            session.resources.ChangeMoneyBy(Mathf.RoundToInt(this.getShipPriceFromStruct(playerShip) * 0.4f));
            this.ReloadOnNewShipPurchase();
        }
        else
            MenuManager.CloseWithOverlay(this.gameObject, this.shipMenu.gameObject, this.shipMenu, ShipPurchaseMenu.HiddenPos, () => this.purchasedShipMenu.Show(playerShip, newShip, Mathf.RoundToInt(this.getShipPriceFromStruct(playerShip) * 0.4f), shippingOffice, new ShipPurchasedMenu.OnShipReplacement(this.ReloadOnNewShipPurchase)));
        AchievementWrapper.Complete(AchievementWrapper.AType.BOUGHT_A_SHIP);
    }

    public void ReloadOnNewShipPurchase()
    {
        SingletonTemplate<Fader>.instance.SetColor(Color.black);
        UnityEvent unityEvent = new UnityEvent();
        unityEvent.AddListener(() => {
            Time.timeScale = 1f;
            // Time scale is set back to 1 before loading, so the new scene does not keep a paused
            // or slowed time scale.
            UnityEngine.SceneManagement.SceneManager.LoadScene("MapScene");
        });
        SingletonTemplate<Fader>.instance.Fade(this.canvas.transform as RectTransform, 0.0f, 1f, 1f, true, unityEvent);
    }

    /// <summary>
    /// Inspector pair linking a ship type to its shop sprite; Refresh scans these in order.
    /// </summary>
    [Serializable]
    public struct ShipSpriteData
    {
        public ShipData.SHIP_TYPE shipType;
        public Sprite sprite;
    }
}
