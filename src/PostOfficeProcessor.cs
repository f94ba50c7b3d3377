/// <summary>
/// Whether the post office has one of its story quests or gifts to offer.
/// </summary>
public static class PostOfficeProcessor
{
    /// <summary>
    /// The uncle's mailbox quest ("mbx"): offered in the campaign until it is done (flag "8").
    /// </summary>
    public static bool MailQuestAvailable(Profile p)
    {
        GameSession session = p.activeSession;
        return session.isCampaign() && !session.hasFlag("8") && session.GetQuest("mbx") == null;
    }

    /// <summary>
    /// The visit to the last Griette statue ("gr4"): offered once the other three statues are done
    /// (G1 to G3) and until the last one is (G4), when the map has it.
    /// </summary>
    public static bool GrietteVisitQuestAvailable(Profile p)
    {
        GameSession session = p.activeSession;
        return session.isCampaign() && session.hasFlag("G1") && session.hasFlag("G2") && session.hasFlag("G3")
            && !session.hasFlag("G4") && session.GetQuest("gr4") == null
            && session.currentMap.getIslandsWithBuilding("ixnenex_griette_musician", -1).Count > 0;
    }

    /// <summary>
    /// Ira's tales for the newspaper ("ira"): offered once the statues' stage is done (BD), until
    /// taken (flag "14").
    /// </summary>
    public static bool NewspaperArticleQuestAvailable(Profile p)
    {
        GameSession session = p.activeSession;
        return session.isCampaign() && session.hasFlag("BD") && !session.hasFlag("14") && session.GetQuest("ira") == null;
    }

    /// <summary>
    /// The post office's seed (flag "S1"): waiting once the mailbox quest is done.
    /// </summary>
    public static bool SeedAvailable(Profile p)
    {
        GameSession session = p.activeSession;
        return session.isCampaign() && session.hasFlag("8") && !session.hasFlag("S1");
    }
}
