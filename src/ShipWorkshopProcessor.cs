/// <summary>
/// Whether the ship workshop has its story quest to offer.
/// </summary>
public static class ShipWorkshopProcessor
{
    /// <summary>
    /// Yvo's quest to bring Ora to her new workshop ("yv1"): offered in the campaign until it is
    /// done (flag "9").
    /// </summary>
    public static bool YvaOraQuestAvailable()
    {
        GameSession session = Profile.getInstance().activeSession;
        return session.isCampaign() && !session.hasFlag("9") && session.GetQuest("yv1") == null;
    }
}
