using UnityEngine;

/// <summary>
/// Shipwreck handler: the castaways' story quest, then wheat for the chicken that hatches there.
/// </summary>
public class ShipWreckProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    private ShipWreckChickenTileStruct wreck;

    public ShipWreckProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        wreck = relatedStruct as ShipWreckChickenTileStruct;
    }

    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        BuildingProcessor.BuildingOptionList ol = new BuildingProcessor.BuildingOptionList(TranslationHandler.Translate(tile.buildingType), this.tile);
        GameSession session = Profile.getInstance().activeSession;
        if (isShipwreckQuestAvailable(session, wreck))
        {
            AddQuestOffer(ol, QuestGenerator.GenerateShipWreckQuest(tile.islandId, tile.tileId));
        }
        if (wreck.status == ShipWreckChickenTileStruct.ISLAND_STATUS.CHICKEN && session.getPlayerShip().mainShipContainer.hasItem("res_wheat"))
        {
            ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("unload_wheat"), new BuildingOption.Callback(() => {
                wreck.ProvideWheat(session.getPlayerShip().mainShipContainer);
                BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions());
            })));
        }
        return ol;
    }

    /// <summary>
    /// The castaways' ride home ("swq"): offered while the wreck's people are stranded (the wreck as
    /// the map made it; taking the quest moves it on) and no such quest runs.
    /// </summary>
    public static bool isShipwreckQuestAvailable(GameSession session, ShipWreckChickenTileStruct tile)
    {
        return tile != null && tile.status < ShipWreckChickenTileStruct.ISLAND_STATUS.WAITING_FOR_CHICKEN
            && session.GetQuest("swq") == null;
    }

    public GameObject getDescriptor()
    {
        GameObject ob = IxnenexPoolManager.Create((GameObject)Resources.Load("buildinginfo/chicken", typeof(GameObject)), Vector3.zero, Quaternion.identity);
        ob.GetComponentInChildren<ChickenInfoDisplay>().Init(wreck);
        return ob;
    }
}
