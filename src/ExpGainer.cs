using System.IO;

/// <summary>
/// The captain's experience. Level L is reached at 10 * L * (L + 1) points: 20 for level 1, 60
/// for level 2, 120 for level 3.
/// </summary>
public class ExpGainer
{
    private const int EXP_FACTOR = 10;

    public int exp;

    public ExpGainer()
    {
    }

    public ExpGainer(BinaryReader reader, int loadedSaveVer)
    {
        exp = reader.ReadInt32();
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(exp);
    }

    private static int ExpForLevel(int level)
    {
        return EXP_FACTOR * level * (level + 1);
    }

    public int getLevel()
    {
        int level = 0;
        while (exp >= ExpForLevel(level + 1))
            level++;
        return level;
    }

    /// <summary>
    /// The part of the way from the current level to the next, from 0 to 1.
    /// </summary>
    public float getLevelProgress()
    {
        int level = getLevel();
        return (float)(exp - ExpForLevel(level)) / (ExpForLevel(level + 1) - ExpForLevel(level));
    }

    /// <summary>
    /// Adds experience and sends "EXP_GAINED" with data[0] true when a level was gained.
    /// </summary>
    public void GainExp(int amount)
    {
        int oldLevel = getLevel();
        exp += amount;
        ObserverEngine.ObserverMessage msg = new ObserverEngine.ObserverMessage("EXP_GAINED");
        msg.data.Add(0, getLevel() > oldLevel);
        SingletonTemplate<ObserverEngine>.instance.SendGameMessage("EXP_GAINED", msg);
    }
}
