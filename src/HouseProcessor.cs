/// <summary>
/// Whether a house has its story quest to offer.
/// </summary>
public static class HouseProcessor
{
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
}
