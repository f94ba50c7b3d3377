/*
 * Crafts bottles and gears each day into the island's storage building, and a saved flag switches
 * each product on or off. NewDay needs an operable building and a StorageTileStruct on the same
 * island. Bottles can gain one extra unit from a roll on the captain's glassmaker skill.
 * getGoodsProduced reports recipe output times the level step for each enabled product, without
 * that bonus.
 */
using System.IO;
using UnityEngine;

public class ToolWorkshopTileStruct : IslandTileStruct
{
    /// <summary>
    /// Both flags default to on and are saved after the base data as two booleans, bottles first.
    /// </summary>
    public bool bottleProductionOn = true;
    public bool gearProductionOn = true;

    public ToolWorkshopTileStruct()
    {
    }

    public ToolWorkshopTileStruct(string _buildingType, int _buildingLevel, int _islandId)
        : base(_buildingType, _buildingLevel, _islandId, 3)
    {
    }

    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        bottleProductionOn = reader.ReadBoolean();
        gearProductionOn = reader.ReadBoolean();
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(bottleProductionOn);
        writer.Write(gearProductionOn);
    }

    public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced() =>
        new[]
        {
            new ResourceCostHint.ResourceCostRecord(peopleAssigned >= peopleToOperate && bottleProductionOn
                ? GetRecipeOutput("res_bottle", string.Empty) * (buildingLevel + 1)
                : 0, ResourceCostHint.ResourceCostRecord.resType.item, "res_bottle"),
            new ResourceCostHint.ResourceCostRecord(
                peopleAssigned >= peopleToOperate && gearProductionOn ? GetRecipeOutput("res_gear", string.Empty) * (buildingLevel + 1) : 0,
                ResourceCostHint.ResourceCostRecord.resType.item, "res_gear")
        };

    public override void NewDay(int dayNum)
    {
        if (!canOperate())
            return;
        var activeSession = Profile.getInstance().activeSession;
        // The island's first storage-type tile supplies the inventory that CraftResource works
        // against; if there is none, or that tile is not a StorageTileStruct, nothing is crafted
        // that day.
        if (!(activeSession.currentMap.islands[islandId].GetFirstTileWithType(STORAGE_IDENTIFICATOR, false) is StorageTileStruct storage))
            return;
        if (bottleProductionOn)
        {
            var glassmakerBonus = 0;
            // The extra bottle comes only when the skill is learned and a uniform roll in 0 to 1
            // falls below the skill's level-based percentage.
            if (Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.GLASSMAKER_SKILL_ID].level >
                0 && Random.Range(0.0f, 1f) <
                Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.GLASSMAKER_SKILL_ID]
                    .getPercentageBasedOnLevelEffects())
                glassmakerBonus = 1;
            // buildingLevel + 1 is the same multiplier that getGoodsProduced applies to the recipe
            // output.
            CraftResource("res_bottle", buildingLevel + 1, storage.inventory, glassmakerBonus);
        }

        // Bottles are crafted before gears, so both draw on the same storage in that order.
        if (!gearProductionOn)
            return;
        CraftResource("res_gear", buildingLevel + 1, storage.inventory, 0);
    }
}
