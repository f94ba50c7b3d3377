/// <summary>
/// Whether the shipwreck has its story quest to offer.
/// </summary>
public static class ShipWreckProcessor
{
    /// <summary>
    /// The castaways' ride home ("swq"): offered while the wreck's people are stranded and no such
    /// quest runs.
    /// </summary>
    public static bool isShipwreckQuestAvailable(GameSession session, ShipWreckChickenTileStruct tile)
    {
        return tile != null && tile.status == ShipWreckChickenTileStruct.ISLAND_STATUS.SHIPWRECKED
            && session.GetQuest("swq") == null;
    }
}
