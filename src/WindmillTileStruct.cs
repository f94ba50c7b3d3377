/*
 * Crafts flour and dyes each day into the island's storage building, and each product has its own
 * saved on/off flag. NewDay stops early if the building cannot operate, if both flags are off, or
 * if the island's first storage tile is not a StorageTileStruct; otherwise it crafts flour before
 * dyes. getGoodsProduced reports recipe output times the level step for each enabled product.
 */
using System.IO;
using UnityEngine;

public class WindmillTileStruct : IslandTileStruct
{
    public bool flourProductionTurnedOn = true;
    public bool dyeProductionTurnedOn = true;

    public WindmillTileStruct()
    {
    }

    public WindmillTileStruct(string _buildingType, int _buildingLevel, int _islandId)
        : base(_buildingType, _buildingLevel, _islandId, 3)
    {
    }

    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        flourProductionTurnedOn = reader.ReadBoolean();
        // Saves before version 10 hold no dye flag, so the short-circuit leaves dyes on without
        // reading a byte; from version 10 onward the stored flag is read.
        dyeProductionTurnedOn = saveVer < 10 || reader.ReadBoolean();
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(flourProductionTurnedOn);
        writer.Write(dyeProductionTurnedOn);
    }

    public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced() =>
        new[]
        {
            new ResourceCostHint.ResourceCostRecord(
                peopleAssigned >= peopleToOperate && flourProductionTurnedOn
                    ? GetRecipeOutput("res_flour", string.Empty) * (buildingLevel + 1)
                    : 0, ResourceCostHint.ResourceCostRecord.resType.item, "res_flour"),
            new ResourceCostHint.ResourceCostRecord(
                peopleAssigned >= peopleToOperate && dyeProductionTurnedOn
                    ? GetRecipeOutput("res_dyes", string.Empty) * (buildingLevel + 1)
                    : 0, ResourceCostHint.ResourceCostRecord.resType.item, "res_dyes")
        };

    public override void NewDay(int dayNum)
    {
        if (!canOperate())
            return;
        // Checked before the storage lookup, so a windmill with both products off skips the island
        // search.
        if (!(flourProductionTurnedOn || dyeProductionTurnedOn))
            return;
        var activeSession = Profile.getInstance().activeSession;
        if (!(activeSession.currentMap.islands[islandId].GetFirstTileWithType(STORAGE_IDENTIFICATOR, false) is StorageTileStruct storage))
            return;
        if (flourProductionTurnedOn)
            CraftResource("res_flour", buildingLevel + 1, storage.inventory, 0);
        if (!dyeProductionTurnedOn)
            return;
        CraftResource("res_dyes", buildingLevel + 1, storage.inventory, 0);
    }
}
