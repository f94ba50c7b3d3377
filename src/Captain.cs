/*
 * Holds the captain's experience and skills, reads them back in the same order Save writes them,
 * and derives unspent skill points as level minus total skill levels.
 */
using System.IO;

public class Captain
{
    public ExpGainer captainExp;
    public GameSkills gameSkills;

    public Captain()
    {
        captainExp = new ExpGainer();
        gameSkills = new GameSkills();
    }

    public Captain(BinaryReader reader, int loadedSaveVer)
    {
        captainExp = new ExpGainer(reader, loadedSaveVer);
        gameSkills = new GameSkills();
        gameSkills.Load(reader, loadedSaveVer);
    }

    public void Save(BinaryWriter writer)
    {
        captainExp.Save(writer);
        gameSkills.Save(writer);
    }

    /// <summary>
    /// Level 7 with skill levels totalling 5 gives 2; the result goes negative if skill levels
    /// exceed the level.
    /// </summary>
    public int GetSparePoints()
    {
        return captainExp.getLevel() - gameSkills.totalSkillLevel();
    }

    public bool HasSparePoints()
    {
        return captainExp.getLevel() > gameSkills.totalSkillLevel();
    }
}
