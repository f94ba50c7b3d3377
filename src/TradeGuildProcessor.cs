/// <summary>
/// Whether the trade guild has one of its story quests to offer.
/// </summary>
public static class TradeGuildProcessor
{
    /// <summary>
    /// Ash's medicine quest (special index "med"): offered in the campaign until taken (flag "5"),
    /// when the map has the wise men to fetch the medicine from.
    /// </summary>
    public static bool MedicineQuestAvailable(IslandTileStruct tile, Profile p)
    {
        GameSession session = p.activeSession;
        return session.isCampaign() && !session.hasFlag("5") && session.GetQuest("med") == null
            && session.currentMap.getIslandsWithBuilding("ixnenex_wisemen", -1).Count > 0;
    }

    /// <summary>
    /// Ash's supply chain quest ("sck": buy a sand island and build on it): offered after the
    /// medicine quest is over, until taken (flag "0"), when the map has a sand pit island.
    /// </summary>
    public static bool SupplyChainQuestAvailable(IslandTileStruct tile, Profile p)
    {
        GameSession session = p.activeSession;
        return session.isCampaign() && session.hasFlag("5") && session.GetQuest("med") == null
            && !session.hasFlag("0") && session.GetQuest("sck") == null
            && session.currentMap.getIslandsWithBuilding("ixnenex_sandpit", -1).Count > 0;
    }
}
