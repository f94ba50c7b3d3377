using UnityEngine;

/// <summary>
/// One captain skill: a level from 0 to max_level, each level adding the same effect percentage.
/// Its id is also its translation key (id + "_desc" the description, which gets the effect in {0}).
/// </summary>
public class UnlockableSkill
{
    public string id;
    public int level;
    public int max_level;
    /// <summary>
    /// Effect gained per level, e.g. 0.1 is 10 percent.
    /// </summary>
    public float effectPerLevel;

    public UnlockableSkill(string _id, int _max_level, float _effectPerLevel)
    {
        id = _id;
        max_level = _max_level;
        effectPerLevel = _effectPerLevel;
    }

    /// <summary>
    /// The effect at the current level as a fraction, e.g. level 2 at 0.1 a level gives 0.2; 0 when unlearnt.
    /// </summary>
    public float getPercentageBasedOnLevelEffects()
    {
        return level * effectPerLevel;
    }

    public bool CanLevelUp()
    {
        return level < max_level;
    }

    public void LevelUp()
    {
        if (CanLevelUp())
            level++;
    }

    public string GetTranslatedName()
    {
        return TranslationHandler.Translate(id);
    }

    /// <summary>
    /// The description with the current effect in whole percent; with showNextLevel, and a level
    /// left to learn, a line with the next level's effect follows.
    /// </summary>
    public string GetTranslatedDescription(bool showNextLevel)
    {
        string desc = string.Format(TranslationHandler.Translate(id + "_desc"), Mathf.RoundToInt(getPercentageBasedOnLevelEffects() * 100f));
        if (showNextLevel && CanLevelUp())
            desc += "\n" + string.Format(TranslationHandler.Translate("skill_next_level"), Mathf.RoundToInt((level + 1) * effectPerLevel * 100f));
        return desc;
    }
}
