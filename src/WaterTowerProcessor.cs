/*
 * Builds the interaction menu and info panel for a water tower tile, and moves water between the
 * tower and the player's ship. getBuildingOptions decides which actions to offer from the ship's
 * WATER_BARREL addon and both water stocks. The chosen action closes the menu; its close callback
 * clamps the amount, hands it to EffectDirector.TakeWater and updates the tower's waterLeft.
 */
using UnityEngine;

public class WaterTowerProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{

    private WaterTowerTileStruct waterTower;

    /// <summary>
    /// Loaded from Resources by the first constructor and shared by every later instance.
    /// </summary>
    public static GameObject waterTowerDescPrefab = null;

    public WaterTowerProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        waterTower = relatedStruct as WaterTowerTileStruct;
        if (waterTowerDescPrefab == null)
        {
            waterTowerDescPrefab = (GameObject)Resources.Load("buildinginfo/waterTower", (typeof(GameObject)));
        }
    }

    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        BuildingProcessor.BuildingOptionList ol = new BuildingProcessor.BuildingOptionList(FormatTitle(this.tile), this.tile);
        // A status line with no callbacks, joining the storage and daily-rate texts.
        ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.WATER, string.Format(TranslationHandler.Translate("water_storage"), waterTower.waterLeft, waterTower.getMaxWater())+string.Empty+ string.Format(TranslationHandler.Translate("water_per_day"), waterTower.getWaterPerDay()), null, null, true));
        if (Profile.getInstance().activeSession.getPlayerShip().hasAddon(ShipData.SHIP_ADDON.WATER_BARREL))
        {
            // Storing needs room in the tower and water on the ship; taking needs water in the
            // tower, so both options may show at once.
            if (waterTower.waterLeft < waterTower.getMaxWater() && Profile.getInstance().activeSession.getPlayerShip().waterStored > 0)
            {
                ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.WATER, TranslationHandler.Translate("store_water"), new BuildingOption.Callback(GiveWater)));
            }
            if (waterTower.waterLeft > 0)
            {
                ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.WATER, TranslationHandler.Translate("take_water"), new BuildingOption.Callback(TakeWater)));
            }
        }
        else
        {
            ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.WATER, TranslationHandler.Translate("need_barrel_module_installed"), null, null, true));
        }
        return ol;
    }


    public void TakeWater() {
        BuildingInteractionMenu.activeMenu.CloseMenu(new MenuManager.OnActionCallback(() => {
            ShipData data = Profile.getInstance().activeSession.getPlayerShip();
            // Take what the ship needs, capped by the tower's stock: a need of 30 with 20 left
            // takes 20 and empties the tower.
            int amt = data.getWaterNeeded();
            if (amt > waterTower.waterLeft)
            {
                amt = waterTower.waterLeft;
            }
            // islandList is indexed by the tile id to find the tower's on-screen position.
            EffectDirector.activeDirector.TakeWater(amt, LocalMapScene.instance.islandRenderer.islandList[waterTower.tileId].transform.position, LocalMapScene.instance.dockingShip.gameObject.transform.position, data);
            waterTower.waterLeft -= amt;
        }));
    }

    public void GiveWater()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(new MenuManager.OnActionCallback(() => {
            ShipData data = Profile.getInstance().activeSession.getPlayerShip();
            // Give the tower's free space, capped by the ship's store: max 100 with 70 left wants
            // 30, but a ship holding 10 gives 10.
            int amt = waterTower.getMaxWater() - waterTower.waterLeft;
            if (amt > data.waterStored)
            {
                amt = data.waterStored;
            }
            // The negative amount and the swapped start and end positions reverse the direction
            // passed to TakeWater.
            EffectDirector.activeDirector.TakeWater(-amt, LocalMapScene.instance.dockingShip.gameObject.transform.position,LocalMapScene.instance.islandRenderer.islandList[waterTower.tileId].transform.position, data);
            waterTower.waterLeft += amt;
        }));
    }

    public GameObject getDescriptor()
    {
        GameObject ob = IxnenexPoolManager.Create(waterTowerDescPrefab, Vector3.zero, Quaternion.identity);
        ob.GetComponentInChildren<WaterTowerInfoDisplay>().Init(FormatTitle(this.tile), this.tile as WaterTowerTileStruct);
        return ob;
    }
}
