/*
 * Produces tea daily on an island building at three units per level step, scaled by the water
 * bonus. getGoodsProduced reports the same formula, or 0 when too few people are assigned.
 */
using UnityEngine;

public class TeaGathererTileStruct : IslandTileStruct
{
    public TeaGathererTileStruct()
    {
    }

    public TeaGathererTileStruct(string _buildingType, int _buildingLevel, int _islandId)
        : base(_buildingType, _buildingLevel, _islandId, 4)
    {
    }

    public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced() =>
        new[]
        {
            new ResourceCostHint.ResourceCostRecord(peopleAssigned < peopleToOperate
                ? 0
                : Mathf.RoundToInt((buildingLevel + 1) * 3 * getWaterBonus()), ResourceCostHint.ResourceCostRecord.resType.item,
                "res_tea")
        };

    public override void NewDay(int dayNum)
    {
        if (!canOperate())
            return;
        // E.g. level 0 with no water bonus (1.0) yields 3, and level 1 with a bonus of 1.5 yields
        // RoundToInt(6 × 1.5) = 9.
        ProduceResource("res_tea", Mathf.RoundToInt((buildingLevel + 1) * 3 * getWaterBonus()), true);
    }
}
