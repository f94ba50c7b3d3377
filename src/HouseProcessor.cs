using UnityEngine;

/// <summary>
/// House handler: the people living here can be hired, at the house's price each, to staff the player's buildings
/// (a building works only with peopleToOperate people); and Ian's story quest.
/// </summary>
public class HouseProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    private HouseTileStruct house;

    public HouseProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        house = relatedStruct as HouseTileStruct;
    }

    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        BuildingProcessor.BuildingOptionList ol = new BuildingProcessor.BuildingOptionList(FormatTitle(this.tile), this.tile);
        if (house.abandoned)
        {
            return ol;
        }
        GameSession session = Profile.getInstance().activeSession;
        if (IanQuestAvailable(tile))
        {
            AddQuestOffer(ol, QuestGenerator.GenerateIanQuest(tile.islandId, tile.tileId, session));
        }
        if (house.peoplePresent > 0 && FirstUnstaffed(session) != null)
        {
            ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.TALK, string.Format(TranslationHandler.Translate("hire_workers"), house.peoplePresent, house.costToHire), new BuildingOption.Callback(HireWorkers)));
        }
        return ol;
    }

    /// <summary>
    /// The first building on the player's islands with fewer people than it needs, or null.
    /// </summary>
    private static IslandTileStruct FirstUnstaffed(GameSession session)
    {
        foreach (IslandMapStruct island in session.currentMap.islands)
        {
            if (island.ownership == IslandMapStruct.Ownership.ByPlayer)
            {
                foreach (IslandTileStruct t in island.tiles)
                {
                    if (!t.canOperate())
                    {
                        return t;
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// One person at a time moves from the house to the first understaffed building, while people are left, a
    /// building needs them and the gold lasts.
    /// </summary>
    public void HireWorkers()
    {
        GameSession session = Profile.getInstance().activeSession;
        IslandTileStruct target;
        while (house.peoplePresent > 0 && session.resources.HasMoney(house.costToHire) && (target = FirstUnstaffed(session)) != null)
        {
            session.resources.ChangeMoneyBy(-house.costToHire);
            house.peoplePresent--;
            target.peopleAssigned++;
        }
        BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions());
    }

    /// <summary>
    /// Ian's tour of the three Griette statues ("ian"): offered in a lived-in house of the
    /// campaign until taken (flag "13"), when the map has all three statues.
    /// </summary>
    public static bool IanQuestAvailable(IslandTileStruct tile)
    {
        GameSession session = Profile.getInstance().activeSession;
        HouseTileStruct house = tile as HouseTileStruct;
        return session.isCampaign() && house != null && !house.abandoned
            && !session.hasFlag("13") && session.GetQuest("ian") == null
            && session.currentMap.getIslandsWithBuilding("ixnenex_griette_explorer", -1).Count > 0
            && session.currentMap.getIslandsWithBuilding("ixnenex_griette_merchant", -1).Count > 0
            && session.currentMap.getIslandsWithBuilding("ixnenex_griette_builder", -1).Count > 0;
    }

    public GameObject getDescriptor()
    {
        return NamedDescriptor(FormatTitle(this.tile));
    }
}
