/*
 * Models an iron quarry that produces iron ore each day while it can operate. The captain's mine
 * supervisor skill can randomly add one more unit.
 */
using UnityEngine;

[System.Serializable]
public class IronQuarryTileStruct : IslandTileStruct
{
    public IronQuarryTileStruct()
    {

    }

    public IronQuarryTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 3)
    {
    }

    public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced()
    {
        // Preview shows buildingLevel + 1 when fully staffed, otherwise 0, and leaves out the
        // random supervisor bonus.
        return new ResourceCostHint.ResourceCostRecord[] { new ResourceCostHint.ResourceCostRecord(peopleAssigned < peopleToOperate ? 0 : buildingLevel + 1, ResourceCostHint.ResourceCostRecord.resType.item, "res_iron") };
    }

    public override void NewDay(int dayNum)
    {
        if (canOperate())
        {
            int foremanSkillBonus = 0;
            // Needs at least one skill level, and a uniform 0 to 1 roll must fall below the
            // skill's percentage. Success adds exactly one unit.
            if (Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.MINE_SUPERVISOR_SKILL_ID].level > 0 && Random.Range(0f, 1f) < Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.MINE_SUPERVISOR_SKILL_ID].getPercentageBasedOnLevelEffects())
            {
                foremanSkillBonus = 1;
            }
            // Example: level 0 with a successful roll yields 0 + 1 + 1 = 2 iron.
            ProduceResource("res_iron", buildingLevel + 1 + foremanSkillBonus, true);
        }
    }
}
