/*
 * Offers three ways to settle a ship purchase: sell the old ship, park the new one at the shipping
 * office, or take the new one and park the old one there. Show must run first, since it stores
 * both ships, the resale price, the office and the callback that every choice reads. Each choice
 * then closes the menu through Close. The replacement callback fires only for the two choices that
 * change the player's ship.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ShipPurchasedMenu : MonoBehaviour
{
    public delegate void OnShipReplacement();

    public Transform menuContainer;
    public GamepadMultiRowMenu menu;
    ShipData oldShip;
    ShipData newShip;
    OnShipReplacement onShipReplacement;

    int oldShipPrice;
    ShippingOfficeTileStruct shippingOffice;

    public TextMeshProUGUI sellOldShipLabel;
    public TextMeshProUGUI sendOffNewLabel;
    public TextMeshProUGUI sendOffOldLabel;

    public void Show(ShipData _oldShip, ShipData _newShip, int oldShipCost, ShippingOfficeTileStruct _shippingOffice, OnShipReplacement _onShipReplacementCallback)
    {
        oldShipPrice = oldShipCost;
        oldShip = _oldShip;
        newShip = _newShip;
        onShipReplacement = _onShipReplacementCallback;
        shippingOffice = _shippingOffice;

        GameSession session = Profile.getInstance().activeSession;

        sellOldShipLabel.text = String.Format(TranslationHandler.Translate("sell_old_ship"), oldShipPrice);
        // Both destination labels name the island the shipping office stands on, looked up by its
        // islandId.
        sendOffNewLabel.text = String.Format(TranslationHandler.Translate("keep_old_ship"), session.currentMap.islands[shippingOffice.islandId].name);
        sendOffOldLabel.text = String.Format(TranslationHandler.Translate("keep_new_ship"), session.currentMap.islands[shippingOffice.islandId].name);


        MenuManager.OpenWithOverlay(gameObject, menuContainer.gameObject, menu, new Vector2(0, -1500), null);
    }

    public void SellOldShip()
    {
        GameSession session = Profile.getInstance().activeSession;
        session.resources.ChangeMoneyBy(oldShipPrice);
        session.SetPlayerShip(newShip);

        // Addons are copied only up to the smaller slot count; e.g. with 3 old slots and 2 new
        // slots the first two move, and the third goes with the sold ship.
        for (int idx = 0; idx < Mathf.Min(oldShip.addonSlots.Length, session.getPlayerShip().addonSlots.Length); idx++)
        {
            session.getPlayerShip().addonSlots[idx] = new ShipData.ShipAddonSlot(oldShip.addonSlots[idx].addon, oldShip.addonSlots[idx].durability);
        }

        if (onShipReplacement != null)
            onShipReplacement();
        Close();
    }

    public void CaravanNewShip()
    {
        // The player keeps the old ship, so its addons stay on it and no callback runs.
        shippingOffice.AddShip(newShip);
        Close();
    }

    public void CaravanOldShip()
    {
        GameSession session = Profile.getInstance().activeSession;
        session.SetPlayerShip(newShip);

        for (int idx = 0; idx < Mathf.Min(oldShip.addonSlots.Length, session.getPlayerShip().addonSlots.Length); idx++)
        {
            // Fresh slot objects are made for the player's ship, so clearing the old ship's slots
            // just after leaves the copies intact.
            session.getPlayerShip().addonSlots[idx] = new ShipData.ShipAddonSlot(oldShip.addonSlots[idx].addon, oldShip.addonSlots[idx].durability);
            oldShip.addonSlots[idx].addon = ShipData.SHIP_ADDON.NONE;;
            oldShip.addonSlots[idx].durability = 0f;
        }

        // Slots past the smaller count are not cleared, so the parked old ship keeps those addons.
        shippingOffice.AddShip(oldShip);

        if (onShipReplacement != null)
            onShipReplacement();

        Close();
    }

    void Close()
    {
        MusicHolder.instance.PlayButtonConfirm();
        MenuManager.CloseWithOverlay(gameObject, menuContainer.gameObject, menu, new Vector2(0, -1500));
    }

    
}
