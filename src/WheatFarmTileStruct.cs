/*
 * Produces wheat daily at four units per level step, scaled by the water bonus. getGoodsProduced
 * reports the same formula, or 0 when fewer people are assigned than needed.
 */
using UnityEngine;

public class WheatFarmTileStruct : IslandTileStruct
{
    public WheatFarmTileStruct()
    {
    }

    public WheatFarmTileStruct(string _buildingType, int _buildingLevel, int _islandId)
        : base(_buildingType, _buildingLevel, _islandId, 5)
    {
    }

    public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced() =>
        new[]
        {
            new ResourceCostHint.ResourceCostRecord(peopleAssigned < peopleToOperate
                ? 0
                : Mathf.RoundToInt((buildingLevel + 1) * 4 * getWaterBonus()), ResourceCostHint.ResourceCostRecord.resType.item,
                "res_wheat")
        };

    public override void NewDay(int dayNum)
    {
        if (!canOperate())
            return;
        // E.g. level 1 with a bonus of 1.5 gives RoundToInt(8 × 1.5) = 12, and level 0 without
        // water gives 4.
        ProduceResource("res_wheat", Mathf.RoundToInt((buildingLevel + 1) * 4 * getWaterBonus()), true);
    }
}
