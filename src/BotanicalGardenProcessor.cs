/// <summary>
/// The botanical garden's part in the story.
/// </summary>
public static class BotanicalGardenProcessor
{
    /// <summary>
    /// The wise men offer their final task once the three scroll stages are done (AD, BD, CD) in a
    /// game won by growing plants.
    /// </summary>
    public static bool botanicalLetterAvailable(Profile p)
    {
        GameSession session = p.activeSession;
        return session.hasFlag("AD") && session.hasFlag("BD") && session.hasFlag("CD")
            && session.GetMajorGoal(Wincondition.ConditionType.PLANT_PLANTS) != null;
    }
}
