/*
 * Drives a wheat field tile in one of two modes picked by canScout. In scouting mode, a wheat
 * container is rolled in the constructor and offered for gathering. In harvesting mode, the
 * SCYTHES module is required, its durability is spent and wheat is gathered through LocalMapScene.
 * The descriptor is a prefab whose text is set to the field's translated name.
 */
using UnityEngine;
using TMPro;

public class WheatFieldProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{

    ResourceContainer scoutedItemContainer = null;

    public static GameObject wheatFieldDescriptionPrefab = null;

    private const ShipData.SHIP_ADDON necessaryModule = ShipData.SHIP_ADDON.SCYTHES;
    private const float DURABILITY_TAKEN = 0.17f;

    public WheatFieldProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        // The scouted stock is rolled once per processor instance, not on each getBuildingOptions
        // call.
        if (canScout())
        {
            GenerateScoutedItems();
        }
        if (wheatFieldDescriptionPrefab == null)
        {
            wheatFieldDescriptionPrefab = (GameObject)Resources.Load("buildinginfo/wheatField", (typeof(GameObject)));
        }
    }

    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        BuildingProcessor.BuildingOptionList ol = new BuildingProcessor.BuildingOptionList(TranslationHandler.Translate("ixnenex_wheat_field"), this.tile);
        if (canScout())
        {
            if (scoutingValidityPassed(ol, scoutedItemContainer))
            {
                ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("scout_gather_resources"), new BuildingOption.Callback(()=> { StartExplorationGathering(scoutedItemContainer); })));
            }
        } else {
            if (craftingValidityPassed(ol, "res_wheat", ShipData.SHIP_ADDON.SCYTHES))
            {
                ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("start_harvesting"), new BuildingOption.Callback(StartDigging)));
            }
        }
        return ol;
    }

    public GameObject getDescriptor() {
        GameObject ob = IxnenexPoolManager.Create(wheatFieldDescriptionPrefab, Vector3.zero, Quaternion.identity);
        ob.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("ixnenex_wheat_field");
        return ob;
    }

    public void StartDigging()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(new MenuManager.OnActionCallback(() => {
            // Harvesting is skipped if the session's daily action is already taken.
            if (!Profile.getInstance().activeSession.dailyActionTaken )
            {
                // The cost is 0.17 scaled down by the tool durability skill: at 0.2 it is 0.17 ×
                // 0.8 = 0.136.
                ShipData.ModuleUseResponse response = Profile.getInstance().activeSession.getPlayerShip().takeModuleDurability(ShipData.SHIP_ADDON.SCYTHES, DURABILITY_TAKEN * (1f - Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.TOOL_DURABILITY_SKILL_ID].getPercentageBasedOnLevelEffects()));
                // Resources are gathered only when the ship has the module, and the response is
                // passed along with them.
                if (response.modulefound)
                {
                    LocalMapScene.instance.GatherResources(this.tile.tileId, 0, "res_wheat", 3, 3, 4, response);
                }
            }
        }));
    }

    public void GenerateScoutedItems()
    {
        scoutedItemContainer = new ResourceContainer(1);
        // The amount is 4 to 9 (Random.Range's int upper bound is exclusive) plus the gatherer
        // skill level: a roll of 6 at level 2 stores 8.
        scoutedItemContainer.Add("res_wheat", UnityEngine.Random.Range(4, 10) + Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.GATHERER_SKILL_ID].level,ResourceLoader.GetMaxStackSize("res_wheat"));
    }
}
