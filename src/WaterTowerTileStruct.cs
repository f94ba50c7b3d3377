/*
 * Supplies a water bonus to its island. getBonus returns 1 plus 0.5 per level step while
 * functional is set. NewDay drains a level-based amount of water on each day the island holds any
 * of the four checked building types. Both the maximum and the daily use grow with level, and the
 * flag and the remaining water are saved after the base data.
 */
using System.IO;
using UnityEngine;

public class WaterTowerTileStruct : IslandTileStruct
{
    private bool functional;
    public int waterLeft;

    public WaterTowerTileStruct()
    {
    }

    public WaterTowerTileStruct(string _buildingType, int _buildingLevel, int _islandId)
        : base(_buildingType, _buildingLevel, _islandId, 0)
    {
    }

    /// <summary>
    /// E.g. level 0 holds 60, level 1 holds 240 and level 2 holds 540, while daily use is the
    /// squared level step: 1, 4 and 9.
    /// </summary>
    public int getMaxWater() => (buildingLevel + 1) * (60 + buildingLevel * 60);

    public int getWaterPerDay() => (buildingLevel + 1) * (buildingLevel + 1);

    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        functional = reader.ReadBoolean();
        waterLeft = reader.ReadInt32();
        Debug.LogError("functional?" + functional);
        Debug.LogError("water left?" + waterLeft);
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(functional);
        writer.Write(waterLeft);
    }

    /// <summary>
    /// At level 0 a functional tower gives 1.5, and at level 1 it gives 2.0.
    /// </summary>
    public float getBonus() => functional ? 1f + (buildingLevel + 1) * 0.5f : 1f;

    public override void NewDay(int dayNum)
    {
        // With no water left the method returns before touching functional, so the flag keeps its
        // last value.
        if (waterLeft <= 0)
            return;
        // The flag is set as soon as water remains, even on a day when no listed building draws on
        // it.
        functional = true;
        var currentMap = Profile.getInstance().activeSession.currentMap;
        // Water is used only if the island has a gatherer or wheat farm that benefits from it.
        if (currentMap.islands[islandId].GetFirstTileWithType(SPICE_GATHERER_IDENTIFICATOR, false) == null &&
            currentMap.islands[islandId].GetFirstTileWithType(TEA_GATHERER_IDENTIFICATOR, false) == null &&
            currentMap.islands[islandId].GetFirstTileWithType(APPLE_GATHERER_IDENTIFICATOR, false) == null &&
            currentMap.islands[islandId].GetFirstTileWithType("ixnenex_wheat_farm", false) == null)
            return;
        // A day's use can overshoot below zero, so the level is clamped back to 0, and the next
        // day returns early.
        waterLeft -= getWaterPerDay();
        if (waterLeft >= 0)
            return;
        waterLeft = 0;
    }
}
