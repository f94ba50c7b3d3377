/*
 * Produces stone daily on an island building at one unit per level step. When the captain has the
 * mine supervisor skill, a random roll can add one more unit. getGoodsProduced reports only the
 * base amount, so the skill bonus does not show there.
 */
using UnityEngine;

public class StoneQuarryTileStruct : IslandTileStruct
{
    public StoneQuarryTileStruct()
    {
    }

    public StoneQuarryTileStruct(string _buildingType, int _buildingLevel, int _islandId)
        : base(_buildingType, _buildingLevel, _islandId, 2)
    {
    }

    public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced() =>
        new[]
        {
            new ResourceCostHint.ResourceCostRecord(peopleAssigned < peopleToOperate ? 0 : buildingLevel + 1,
                ResourceCostHint.ResourceCostRecord.resType.item, "res_stone")
        };

    public override void NewDay(int dayNum)
    {
        if (!canOperate())
            return;
        var foremanSkillBonus = 0;
        // The bonus needs a learned skill level and a uniform roll in 0 to 1 that falls below the
        // skill's level-based percentage, so that percentage acts as the chance.
        if (Profile.getInstance().activeSession.captain.gameSkills
            .availableSkills[GameSkills.MINE_SUPERVISOR_SKILL_ID].level > 0 && Random.Range(0.0f, 1f) <
            Profile.getInstance().activeSession.captain.gameSkills
                .availableSkills[GameSkills.MINE_SUPERVISOR_SKILL_ID].getPercentageBasedOnLevelEffects())
            foremanSkillBonus = 1;
        ProduceResource("res_stone", buildingLevel + 1 + foremanSkillBonus, true);
    }
}
