using System.Collections.Generic;
using System.IO;

/// <summary>
/// The captain's skills by id. Each learnt level costs one skill point (Captain.GetSparePoints).
/// </summary>
public class GameSkills
{
    public const string BAKER_SKILL_ID = "skill_baker";
    public const string BANKING_SKILL_ID = "skill_banking";
    public const string BLACKSMITHY_SKILL_ID = "skill_blacksmithy";
    public const string ECONOMICAL_SKILL_ID = "skill_economical";
    public const string FARMER_SKILL_ID = "skill_farmer";
    public const string GATHERER_SKILL_ID = "skill_gatherer";
    public const string GLASSMAKER_SKILL_ID = "skill_glassmaker";
    public const string MARKET_PRICE_SKILL_ID = "skill_market_price";
    public const string MINE_SUPERVISOR_SKILL_ID = "skill_mine_supervisor";
    public const string OPTIMIZATION_SKILL_ID = "skill_optimization";
    public const string SHIP_SPEED_ID = "skill_ship_speed";
    public const string TOOL_DURABILITY_SKILL_ID = "skill_tool_durability";
    public const string UPGRADE_EFFICIENCY_SKILL_ID = "skill_upgrade_efficiency";

    public Dictionary<string, UnlockableSkill> availableSkills = new Dictionary<string, UnlockableSkill>();

    /// <summary>
    /// Every skill at level 0. Chance skills (baker, blacksmithy, farmer, glassmaker, mine
    /// supervisor) give a 15 percent chance a level; gatherer and ship speed are read by level.
    /// </summary>
    public GameSkills()
    {
        Add(BAKER_SKILL_ID, 3, 0.15f);
        Add(BANKING_SKILL_ID, 3, 0.05f);
        Add(BLACKSMITHY_SKILL_ID, 3, 0.15f);
        Add(ECONOMICAL_SKILL_ID, 3, 0.1f);
        Add(FARMER_SKILL_ID, 3, 0.15f);
        Add(GATHERER_SKILL_ID, 3, 0f);
        Add(GLASSMAKER_SKILL_ID, 3, 0.15f);
        Add(MARKET_PRICE_SKILL_ID, 3, 0.1f);
        Add(MINE_SUPERVISOR_SKILL_ID, 3, 0.15f);
        Add(OPTIMIZATION_SKILL_ID, 3, 0.1f);
        Add(SHIP_SPEED_ID, 3, 0.1f);
        Add(TOOL_DURABILITY_SKILL_ID, 2, 0.25f);
        Add(UPGRADE_EFFICIENCY_SKILL_ID, 3, 0.1f);
    }

    private void Add(string id, int maxLevel, float effectPerLevel)
    {
        availableSkills.Add(id, new UnlockableSkill(id, maxLevel, effectPerLevel));
    }

    /// <summary>
    /// The skill with that id, or null when there is none.
    /// </summary>
    public UnlockableSkill getSkill(string id)
    {
        UnlockableSkill skill;
        availableSkills.TryGetValue(id, out skill);
        return skill;
    }

    public int GetSkillLevel(string id)
    {
        return availableSkills[id].level;
    }

    /// <summary>
    /// Levels learnt over all skills, i.e. skill points spent.
    /// </summary>
    public int totalSkillLevel()
    {
        int total = 0;
        foreach (UnlockableSkill skill in availableSkills.Values)
            total += skill.level;
        return total;
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(availableSkills.Count);
        foreach (UnlockableSkill skill in availableSkills.Values)
        {
            writer.Write(skill.id);
            writer.Write(skill.level);
        }
    }

    /// <summary>
    /// Reads the levels Save wrote; an id this version no longer has is skipped.
    /// </summary>
    public void Load(BinaryReader reader, int loadedSaveVer)
    {
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            string id = reader.ReadString();
            int level = reader.ReadInt32();
            if (availableSkills.ContainsKey(id))
                availableSkills[id].level = level;
        }
    }
}
