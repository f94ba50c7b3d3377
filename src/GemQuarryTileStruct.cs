/*
 * Models a gem quarry that produces gems each day while it can operate. The captain's mine
 * supervisor skill can randomly add one more gem.
 */
using UnityEngine;

[System.Serializable]
public class GemQuarryTileStruct : IslandTileStruct
{
    public GemQuarryTileStruct()
    {

    }

    public GemQuarryTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 4)
    {
    }

    public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced()
    {
        // Preview of daily gems: buildingLevel + 1 when fully staffed, otherwise 0, without the
        // random supervisor bonus.
        return new ResourceCostHint.ResourceCostRecord[] { new ResourceCostHint.ResourceCostRecord(peopleAssigned < peopleToOperate ? 0 : buildingLevel + 1, ResourceCostHint.ResourceCostRecord.resType.item, "res_gem") };
    }

    public override void NewDay(int dayNum)
    {
        if (canOperate())
        {
            int foremanSkillBonus = 0;
            // The skill needs a level above zero, and a uniform 0 to 1 roll must fall below its
            // percentage. Success adds exactly one gem.
            if (Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.MINE_SUPERVISOR_SKILL_ID].level > 0 && Random.Range(0f, 1f) < Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.MINE_SUPERVISOR_SKILL_ID].getPercentageBasedOnLevelEffects())
            {
                foremanSkillBonus = 1;
            }
            // Example: level 2 with a successful roll produces 2 + 1 + 1 = 4 gems.
            ProduceResource("res_gem", buildingLevel + 1 + foremanSkillBonus, true);
        }
    }
}
