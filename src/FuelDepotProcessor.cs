/*
 * Sells fuel at a fuel depot tile. getBuildingOptions offers a refuel option, showing the depot's
 * price per unit, only while the player's ship is below its maximum fuel. Choosing it runs Refuel,
 * which closes the building menu first and makes the purchase inside the close callback.
 * getDescriptor builds a pooled info panel with the depot's title and price.
 */
using UnityEngine;

/// <summary>
/// Fuel depot handler: fills the ship's tank at the depot's price per unit of fuel, as far as the gold lasts.
/// </summary>
public class FuelDepotProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    private FuelDepotTileStruct depot;

    public FuelDepotProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        depot = relatedStruct as FuelDepotTileStruct;
    }

    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        BuildingProcessor.BuildingOptionList ol = new BuildingProcessor.BuildingOptionList(FormatTitle(this.tile), this.tile);
        ShipData ship = Profile.getInstance().activeSession.getPlayerShip();
        if (ship.currentFuel < ship.maxFuel)
        {
            ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.TRADE, string.Format(TranslationHandler.Translate("refuel_ship"), depot.costPerFuel), new BuildingOption.Callback(Refuel)));
        }
        return ol;
    }

    /// <summary>
    /// Buys whole units of fuel up to a full tank; the "fuel" message moves the tutorial on.
    /// </summary>
    public void Refuel()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(new MenuManager.OnActionCallback(() => {
            GameSession session = Profile.getInstance().activeSession;
            ShipData ship = session.getPlayerShip();
            // Fuel is bought in whole units, rounded up: with a maximum of 10 and 7.5 in the tank,
            // Ceiling(2.5) buys 3 units.
            int units = (int)System.Math.Ceiling(ship.maxFuel - ship.currentFuel);
            // A price of 0 skips the division by zero, and the tank is filled free.
            if (depot.costPerFuel > 0)
            {
                // Integer division caps the purchase at what the gold affords: 25 gold at 4 per
                // unit buys at most 6 units.
                units = Mathf.Min(units, session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD) / depot.costPerFuel);
            }
            // Less gold than one unit costs ends here with a toast and no charge.
            if (units <= 0)
            {
                ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_afford_to_buy_items"));
                return;
            }
            session.resources.ChangeMoneyBy(-units * depot.costPerFuel);
            // The clamp keeps the tank at its maximum: 7.5 + 3 is stored as 10.
            ship.currentFuel = Mathf.Min(ship.maxFuel, ship.currentFuel + units);
            SingletonTemplate<ObserverEngine>.instance.SendGameMessage("fuel", new ObserverEngine.ObserverMessage("fuel"));
        }));
    }

    public GameObject getDescriptor()
    {
        GameObject ob = IxnenexPoolManager.Create((GameObject)Resources.Load("buildinginfo/refuelStation", typeof(GameObject)), Vector3.zero, Quaternion.identity);
        ob.GetComponentInChildren<RefuelStationInfoDisplay>().Init(FormatTitle(this.tile), depot.costPerFuel);
        return ob;
    }
}
