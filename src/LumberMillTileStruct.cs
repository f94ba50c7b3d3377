/*
 * Models a lumber mill that crafts lumber from the island's storage inventory each day unless its
 * single production switch is off. getGoodsProduced reports the same amount for display. The
 * switch is saved as one boolean after the base tile fields.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class LumberMillTileStruct : IslandTileStruct
{
    public bool lumberProductionTurnedOn = true;

    public LumberMillTileStruct()
    {

    }

    public LumberMillTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 2)
    {
    }

	public override void Load(BinaryReader reader, int saveVer)
	{
        base.Load(reader, saveVer);
        lumberProductionTurnedOn = reader.ReadBoolean();
    }

	public override void Save(BinaryWriter writer)
	{
        base.Save(writer);
        writer.Write(lumberProductionTurnedOn);
    }

	public override void NewDay(int dayNum)
	{
        if (canOperate())
        {
            // A mill that is switched off does nothing, even when it can operate.
            if (!lumberProductionTurnedOn)
            {
                return;
            }
            GameSession gs = Profile.getInstance().activeSession;
            IslandMapStruct island = gs.currentMap.islands[islandId];
            // Crafting uses the first storage tile on the island; with no storage tile no lumber
            // is made.
            StorageTileStruct st = island.GetFirstTileWithType(STORAGE_IDENTIFICATOR, false) as StorageTileStruct;
            if (st != null)
            {
                CraftResource("res_lumber", buildingLevel + 1, st.inventory);
            }
        }
    }

	public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced()
	{
        // Zero when understaffed or switched off; otherwise recipe output times (buildingLevel +
        // 1). For example, output 1 at level 2 predicts 3.
        return new ResourceCostHint.ResourceCostRecord[] { new ResourceCostHint.ResourceCostRecord(peopleAssigned < peopleToOperate || !lumberProductionTurnedOn ? 0 : GetRecipeOutput("res_lumber") * (buildingLevel + 1), ResourceCostHint.ResourceCostRecord.resType.item, "res_lumber") };
    }
}
