/*
 * Builds the actions and info panel for a ship vendor or a shipping office. getBuildingOptions
 * adds at most one option, chosen by the tile's type. Each option closes the interaction menu
 * first and opens its ship menu only in the close callback. getDescriptor shows the plain title,
 * except for a shipping office, which gets a caravan summary.
 */
using UnityEngine;

/// <summary>
/// Handler of the ship shop (buying a ship) and of the caravan office (the player's caravan ships); an abandoned
/// shop offers nothing.
/// </summary>
public class ShipShopProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    public ShipShopProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
    }

    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        BuildingProcessor.BuildingOptionList ol = new BuildingProcessor.BuildingOptionList(FormatTitle(this.tile), this.tile);
        ShipVendorTileStruct vendor = tile as ShipVendorTileStruct;
        // An abandoned vendor gets no buy option and goes on to the shipping office check.
        if (vendor != null && !vendor.abandoned)
        {
            ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("buy_ship"), new BuildingOption.Callback(() => {
                BuildingInteractionMenu.activeMenu.CloseMenu(new MenuManager.OnActionCallback(() => {
                    // This runs only after the close finishes; the purchase menu gets the player's
                    // ship along with the vendor's stock.
                    LocalMapScene.instance.sceneControls.shipPurchaseMenu.Show(Profile.getInstance().activeSession.getPlayerShip(), vendor.availableShipList);
                }));
            })));
        }
        else if (tile is ShippingOfficeTileStruct)
        {
            ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("manage_caravans"), new BuildingOption.Callback(() => {
                BuildingInteractionMenu.activeMenu.CloseMenu(new MenuManager.OnActionCallback(() => {
                    LocalMapScene.instance.sceneControls.shipFleetMenu.Show(tile as ShippingOfficeTileStruct);
                }));
            })));
        }
        return ol;
    }

    public GameObject getDescriptor()
    {
        ShippingOfficeTileStruct office = tile as ShippingOfficeTileStruct;
        if (office == null)
        {
            // Any tile that is not a shipping office, vendors included, gets only its title.
            return NamedDescriptor(FormatTitle(this.tile));
        }
        GameObject ob = IxnenexPoolManager.Create((GameObject)Resources.Load("buildinginfo/companyOffice", typeof(GameObject)), Vector3.zero, Quaternion.identity);
        // caravan_header is formatted with the office's ship count and then its maximum; the
        // unused ship count goes in as text.
        ob.GetComponentInChildren<CompanyOfficeDisplay>().Init(FormatTitle(this.tile), string.Format(TranslationHandler.Translate("caravan_header"), office.availableShipList.Count, office.GetMaxShips()), office.GetUnusedShips().ToString());
        return ob;
    }
}
