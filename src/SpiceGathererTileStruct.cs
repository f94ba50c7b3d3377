/*
 * Produces spices daily on an island building, scaled by level and by the water bonus from the
 * base tile. getGoodsProduced reports the same amount that NewDay produces, or 0 when fewer people
 * are assigned than needed.
 */
using UnityEngine;

public class SpiceGathererTileStruct : IslandTileStruct
{
    public SpiceGathererTileStruct()
    {
    }

    public SpiceGathererTileStruct(string _buildingType, int _buildingLevel, int _islandId)
        : base(_buildingType, _buildingLevel, _islandId, 6)
    {
    }

    public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced() =>
        new[]
        {
            new ResourceCostHint.ResourceCostRecord(peopleAssigned < peopleToOperate
                ? 0
                : Mathf.RoundToInt((buildingLevel + 1) * 2 * getWaterBonus()), ResourceCostHint.ResourceCostRecord.resType.item,
                "res_spices")
        };

    public override void NewDay(int dayNum)
    {
        if (!canOperate())
            return;
        // E.g. level 1 with a water bonus of 1.5 gives RoundToInt(2 × 2 × 1.5) = 6.
        ProduceResource("res_spices", Mathf.RoundToInt((buildingLevel + 1) * 2 * getWaterBonus()), true);
    }
}
