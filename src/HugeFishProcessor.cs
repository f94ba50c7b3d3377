/// <summary>
/// The huge fish island. Its name (Sam) is told in the fish's clarification dialogue, which sets
/// session flag "16".
/// </summary>
public class HugeFishProcessor
{
    public const string NAME_REVEALED_FLAG = "16";

    public static bool NameRevealed(GameSession session)
    {
        return session.hasFlag(NAME_REVEALED_FLAG);
    }
}
