/*
 * Models an alchemist building that turns stored ingredients into medicine and apple juice once
 * per day, with a separate on/off switch for each product. NewDay crafts into the inventory of the
 * island's first storage tile, and getGoodsProduced predicts the same daily output for display.
 * The two switches are saved after the base tile data, so Load and Save must keep the same field
 * order.
 */
using System.IO;

[System.Serializable]
public class AlchemistTileStruct : IslandTileStruct
{
    public bool appleJuiceProductionOn = true;
    public bool medicineProductionOn = true;

    public AlchemistTileStruct()
    {

    }

    public AlchemistTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 1)
    {

    }

	public override void Load(BinaryReader reader, int saveVer)
	{
        base.Load(reader, saveVer);
        // Reads the switches in the order Save writes them (apple juice, then medicine); swapping
        // either side would exchange the two settings in existing saves.
        appleJuiceProductionOn = reader.ReadBoolean();
        medicineProductionOn = reader.ReadBoolean();
    }

	public override void Save(BinaryWriter writer)
	{
        base.Save(writer);
        writer.Write(appleJuiceProductionOn);
        writer.Write(medicineProductionOn);
    }

	public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced()
	{
        // Each entry is zero when the building is understaffed or that product is switched off;
        // otherwise it is the recipe output times (buildingLevel + 1). For example, a recipe
        // yielding 2 at level 1 predicts 4 per day.
        return new ResourceCostHint.ResourceCostRecord[] { new ResourceCostHint.ResourceCostRecord(peopleAssigned < peopleToOperate || !medicineProductionOn ? 0 : GetRecipeOutput("res_medicine") * (buildingLevel + 1), ResourceCostHint.ResourceCostRecord.resType.item, "res_medicine"),
        new ResourceCostHint.ResourceCostRecord(peopleAssigned < peopleToOperate || !appleJuiceProductionOn ? 0 : GetRecipeOutput("res_apple_juice") * (buildingLevel + 1), ResourceCostHint.ResourceCostRecord.resType.item, "res_apple_juice") };
    }

	public override void NewDay(int dayNum)
	{
        if (canOperate())
        {
            GameSession gs = Profile.getInstance().activeSession;
            IslandMapStruct island = gs.currentMap.islands[islandId];
            // Crafting draws from and returns to the first storage tile on this island; with no
            // storage tile nothing is produced that day.
            StorageTileStruct st = island.GetFirstTileWithType(STORAGE_IDENTIFICATOR, false) as StorageTileStruct;
            if (st != null)
            {
                if (medicineProductionOn)
                {
                    // Medicine is crafted before apple juice, so if both recipes share an
                    // ingredient, medicine gets first claim on it.
                    CraftResource("res_medicine", buildingLevel + 1, st.inventory);
                }

                if (appleJuiceProductionOn)
                {
                    CraftResource("res_apple_juice", buildingLevel + 1, st.inventory);
                }
            }
        }
    }
}
