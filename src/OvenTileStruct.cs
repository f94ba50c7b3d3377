/*
 * Models an oven that crafts bricks and bread from the island's storage inventory each day, with a
 * switch for each product. The captain's baker skill can randomly add extra bread, and
 * getGoodsProduced predicts the normal output. Load and Save keep bricks before bread in the
 * stream.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class OvenTileStruct : IslandTileStruct
{
    public bool brickProductionOn = true;
    public bool breadProductionOn = true;

    public OvenTileStruct()
    {

    }

    public OvenTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 2)
    {
    }

	public override void Load(BinaryReader reader, int saveVer)
	{
        base.Load(reader, saveVer);
        // Stream order is brick then bread and must match Save.
        brickProductionOn = reader.ReadBoolean();
        breadProductionOn = reader.ReadBoolean();
    }

	public override void Save(BinaryWriter writer)
	{
        base.Save(writer);
        writer.Write(brickProductionOn);
        writer.Write(breadProductionOn);
    }

	public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced()
	{
        // Each product reports zero when understaffed or switched off; otherwise it reports recipe
        // output times (buildingLevel + 1), without the baker bonus.
        return new ResourceCostHint.ResourceCostRecord[] { new ResourceCostHint.ResourceCostRecord(peopleAssigned < peopleToOperate || !brickProductionOn ? 0 : GetRecipeOutput("res_brick") * (buildingLevel + 1), ResourceCostHint.ResourceCostRecord.resType.item, "res_brick"),
        new ResourceCostHint.ResourceCostRecord(peopleAssigned < peopleToOperate || !breadProductionOn ? 0 : GetRecipeOutput("res_bread") * (buildingLevel + 1), ResourceCostHint.ResourceCostRecord.resType.item, "res_bread") };
    }

	public override void NewDay(int dayNum)
	{
        if (canOperate())
        {
            GameSession gs = Profile.getInstance().activeSession;
            IslandMapStruct island = gs.currentMap.islands[islandId];
            // Without a storage tile on the island, neither product is crafted.
            StorageTileStruct st = island.GetFirstTileWithType(STORAGE_IDENTIFICATOR, false) as StorageTileStruct;
            if (st != null)
            {
                if (brickProductionOn)
                {
                    // Bricks are crafted before bread, so any shared ingredient goes to bricks
                    // first.
                    CraftResource("res_brick", buildingLevel + 1, st.inventory);
                }
                if (breadProductionOn)
                {
                    int extraResourceChance = 0;
                    // The baker bonus needs a skill level above zero, and a uniform 0 to 1 roll
                    // must fall below the skill's percentage.
                    if (Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.BAKER_SKILL_ID].level > 0 && Random.Range(0f, 1f) < Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.BAKER_SKILL_ID].getPercentageBasedOnLevelEffects())
                    {
                        // The extra amount is twice the level multiplier; at level 1 that is (1 +
                        // 1) * 2 = 4.
                        extraResourceChance = (buildingLevel + 1) * 2;
                    }
                    CraftResource("res_bread", buildingLevel + 1, st.inventory, extraResourceChance);
                }
            }
        }
    }
}
