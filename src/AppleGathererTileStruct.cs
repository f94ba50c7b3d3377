/*
 * Models an apple gatherer that produces apples each day when fully staffed. The base amount
 * scales with building level and the water bonus, and the captain's farmer skill can randomly
 * double it.
 */
using UnityEngine;

[System.Serializable]
public class AppleGathererTileStruct : IslandTileStruct
{

    public AppleGathererTileStruct()
    {

    }

    public AppleGathererTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 2)
    {
    }

    public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced()
    {
        // Preview of daily output: (buildingLevel + 1) * 2 * water bonus, rounded. It leaves out
        // the random farmer-skill doubling that NewDay can apply.
        return new ResourceCostHint.ResourceCostRecord[] { new ResourceCostHint.ResourceCostRecord(peopleAssigned < peopleToOperate ? 0 : Mathf.RoundToInt((buildingLevel + 1) * 2 * getWaterBonus()), ResourceCostHint.ResourceCostRecord.resType.item, "res_apple") };
    }

    public override void NewDay(int dayNum)
    {
        if (peopleAssigned >= peopleToOperate)
        {
            // percChance stays 0 unless the farmer skill has at least one level, so the doubling
            // roll below can never pass without the skill.
            int percChance = 0;
            float multiplier = 2f;
            if (Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.FARMER_SKILL_ID].level > 0)
            {
                percChance = (int)(100 * Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.FARMER_SKILL_ID].getPercentageBasedOnLevelEffects());

            }
            // Random.Range(1, 101) yields 1 to 100, and the roll passes only when strictly below
            // percChance. For example, percChance 30 succeeds on rolls 1 to 29.
            if (UnityEngine.Random.Range(1, 101) < percChance)
            {
                multiplier *= 2;
            }
            multiplier *= getWaterBonus();
            // Example: level 1, a successful skill roll and water bonus 1.0 give round(2 * 4) = 8
            // apples.
            ProduceResource("res_apple", Mathf.RoundToInt((buildingLevel + 1) * multiplier), true);
        }
    }
}
