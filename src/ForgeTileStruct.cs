/*
 * Models a forge that crafts iron ingots and glass from the island's storage inventory each day,
 * with a switch for each product. The captain's blacksmithy and glassmaker skills can each
 * randomly add extra output, and getGoodsProduced predicts the normal output without those
 * bonuses. Load and Save keep ingots before glass in the stream.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class ForgeTileStruct : IslandTileStruct
{
    public bool glassProductionOn = true;
    public bool ingotProductionOn = true;

    public ForgeTileStruct()
    {

    }

    public ForgeTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 2)
    {
    }

    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        // Stream order is ingot then glass, the reverse of the field declarations; it has to match
        // Save and not the declarations.
        ingotProductionOn = reader.ReadBoolean();
        glassProductionOn = reader.ReadBoolean();
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(ingotProductionOn);
        writer.Write(glassProductionOn);
    }

    public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced()
    {
        // Each product reports zero when understaffed or switched off; otherwise it reports recipe
        // output times (buildingLevel + 1). Skill bonuses are left out.
        return new ResourceCostHint.ResourceCostRecord[] { new ResourceCostHint.ResourceCostRecord(peopleAssigned < peopleToOperate || !ingotProductionOn ? 0 : GetRecipeOutput("res_iron_ingot") * (buildingLevel + 1), ResourceCostHint.ResourceCostRecord.resType.item, "res_iron_ingot"),
        new ResourceCostHint.ResourceCostRecord(peopleAssigned < peopleToOperate || !glassProductionOn ? 0 : GetRecipeOutput("res_glass") * (buildingLevel + 1), ResourceCostHint.ResourceCostRecord.resType.item, "res_glass") };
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
                if (ingotProductionOn)
                {
                    int extraResourceChance = 0;
                    // The bonus applies only if the skill has a level and a uniform 0 to 1 roll
                    // falls below the skill's percentage. A successful ingot roll adds
                    // buildingLevel + 1, so at level 2 the extra is 3.
                    if (Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.BLACKSMITHY_SKILL_ID].level > 0 && Random.Range(0f, 1f) < Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.BLACKSMITHY_SKILL_ID].getPercentageBasedOnLevelEffects())
                    {
                        extraResourceChance = buildingLevel + 1;
                    }
                    CraftResource("res_iron_ingot", buildingLevel + 1, st.inventory, extraResourceChance);
                }

                if (glassProductionOn)
                {
                    int extraResourceChance = 0;
                    if (Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.GLASSMAKER_SKILL_ID].level > 0 && Random.Range(0f, 1f) < Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.GLASSMAKER_SKILL_ID].getPercentageBasedOnLevelEffects())
                    {
                        // A successful glass roll always adds exactly 1, whatever the building
                        // level.
                        extraResourceChance = 1;
                    }
                    CraftResource("res_glass", buildingLevel + 1, st.inventory, extraResourceChance);
                }
            }
        }
    }

}
