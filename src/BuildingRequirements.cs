/*
 * Keeps, for each buildable key, a gold cost plus item costs and a maximum level, and scales those
 * costs for upgrades. The constructor turns a flat list of key/amount pairs into cost records,
 * with gold put in first. getUpgradeCost multiplies every record by the target level plus one and
 * by one minus the efficiency fraction.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What each building the player can put up on an owned island costs to build, and how far it can
/// be upgraded. Upgrading to level L costs the build cost times (L + 1), less the upgrade
/// efficiency percentage.
/// </summary>
public class BuildingRequirements
{
    /// <summary>
    /// Index 0 always holds the gold record, and the item records follow in the order their pairs
    /// were given.
    /// </summary>
    public ResourceCostHint.ResourceCostRecord[] costs;
    public int maxLevel;

    /// <summary>
    /// items must alternate a string key and an int amount. An odd count makes items[i + 1] run
    /// past the end, and a wrong type fails its cast, so every table entry below must keep this
    /// pattern.
    /// </summary>
    public BuildingRequirements(int _maxLevel, int gold, params object[] items)
    {
        maxLevel = _maxLevel;
        List<ResourceCostHint.ResourceCostRecord> costList = new List<ResourceCostHint.ResourceCostRecord>
        {
            new ResourceCostHint.ResourceCostRecord(gold, ResourceCostHint.ResourceCostRecord.resType.resource, "gold")
        };
        // items are pairs: resource key, amount.
        for (int i = 0; i < items.Length; i += 2)
        {
            costList.Add(new ResourceCostHint.ResourceCostRecord((int)items[i + 1], ResourceCostHint.ResourceCostRecord.resType.item, (string)items[i]));
        }
        costs = costList.ToArray();
    }

    /// <summary>
    /// The keys match cases in BuildingProcessorFactory.CreateTileStruct, so each building built
    /// from this table gets its own tile struct. Storage is the only entry whose maximum level goes
    /// above 2.
    /// </summary>
    public static Dictionary<string, BuildingRequirements> POSSIBLE_BUILDINGS = new Dictionary<string, BuildingRequirements>
    {
        { "ixnenex_storage",         new BuildingRequirements(5,  60, "res_wood", 10) },
        { "ixnenex_lumberjack",      new BuildingRequirements(2,  50, "res_wood", 5) },
        { "ixnenex_sand_digging",    new BuildingRequirements(2,  50, "res_wood", 10) },
        { "ixnenex_stone_quarry",    new BuildingRequirements(2,  80, "res_wood", 15) },
        { "ixnenex_iron_quarry",     new BuildingRequirements(2, 120, "res_wood", 15, "res_stone", 5) },
        { "ixnenex_gem_quarry",      new BuildingRequirements(2, 200, "res_wood", 20, "res_stone", 10) },
        { "ixnenex_apple_garden",    new BuildingRequirements(2,  60, "res_wood", 10) },
        { "ixnenex_wheat_farm",      new BuildingRequirements(2,  70, "res_wood", 15) },
        { "ixnenex_tea_gatherer",    new BuildingRequirements(2,  80, "res_wood", 15) },
        { "ixnenex_spice_gatherer",  new BuildingRequirements(2,  80, "res_wood", 15) },
        { "ixnenex_lumbermill",      new BuildingRequirements(2, 100, "res_wood", 20, "res_stone", 5) },
        { "ixnenex_windmill",        new BuildingRequirements(2, 120, "res_lumber", 15, "res_stone", 10) },
        { "ixnenex_oven",            new BuildingRequirements(2, 150, "res_stone", 25, "res_sand", 10) },
        { "ixnenex_forge",           new BuildingRequirements(2, 250, "res_brick", 20, "res_stone", 10) },
        { "ixnenex_tool_workshop",   new BuildingRequirements(2, 250, "res_lumber", 15, "res_iron_ingot", 10) },
        { "ixnenex_alchemist",       new BuildingRequirements(2, 300, "res_lumber", 10, "res_glass", 10) },
        { "ixnenex_watertower",      new BuildingRequirements(2, 150, "res_lumber", 20, "res_brick", 10) },
        { "ixnenex_caravan_office",  new BuildingRequirements(2, 400, "res_lumber", 30, "res_brick", 20) },
    };

    /// <summary>
    /// efficiencyMultiplier is a fraction, not a percentage. Example: the iron quarry at level 2
    /// with 0.2 costs 120*3*0.8 = 288 gold, 15*3*0.8 = 36 wood and 5*3*0.8 = 12 stone.
    /// </summary>
    public ResourceCostHint.ResourceCostRecord[] getUpgradeCost(int level, float efficiencyMultiplier)
    {
        ResourceCostHint.ResourceCostRecord[] upgrade = new ResourceCostHint.ResourceCostRecord[costs.Length];
        for (int i = 0; i < costs.Length; i++)
        {
            // Mathf.RoundToInt sends .5 to the even neighbour. Max keeps every amount at least 1,
            // even when the multiplier is 1 or more.
            int amount = Mathf.Max(1, Mathf.RoundToInt(costs[i].amount * (level + 1) * (1f - efficiencyMultiplier)));
            upgrade[i] = new ResourceCostHint.ResourceCostRecord(amount, costs[i].rType, costs[i].id);
        }
        return upgrade;
    }
}
