/*
 * Models a lumberjack that produces buildingLevel + 1 wood per day while it can operate, with no
 * skill bonus.
 */
using UnityEngine;


[System.Serializable]
public class LumberjackTileStruct : IslandTileStruct
{
    public LumberjackTileStruct()
    {

    }

    public LumberjackTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 2)
    {
    }

    public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced()
    {
        // The preview checks staffing directly, while NewDay depends on canOperate.
        return new ResourceCostHint.ResourceCostRecord[] { new ResourceCostHint.ResourceCostRecord(peopleAssigned < peopleToOperate ? 0 : buildingLevel + 1, ResourceCostHint.ResourceCostRecord.resType.item, "res_wood") };
    }

    public override void NewDay(int dayNum)
    {
        if (canOperate())
        {
            ProduceResource("res_wood", buildingLevel + 1, true);
        }
    }
}
