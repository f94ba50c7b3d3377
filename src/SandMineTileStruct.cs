/*
 * Models a sand mine that produces three sand per building level step each day while it can
 * operate. The captain's mine supervisor skill can randomly add one more unit.
 */
using UnityEngine;

[System.Serializable]
public class SandMineTileStruct : IslandTileStruct
{
    public SandMineTileStruct()
    {

    }

    public SandMineTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 2)
    {
    }

    public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced()
    {
        // Preview shows (buildingLevel + 1) * 3 when fully staffed, for example 6 at level 1, and
        // leaves out the supervisor bonus.
        return new ResourceCostHint.ResourceCostRecord[] { new ResourceCostHint.ResourceCostRecord(peopleAssigned < peopleToOperate ? 0 : (buildingLevel + 1) * 3, ResourceCostHint.ResourceCostRecord.resType.item, "res_sand") };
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
            ProduceResource("res_sand", (buildingLevel + 1) * 3 + foremanSkillBonus, true);
        }
    }
}
