using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Market demand per resource and the player's average purchase prices. Demand starts at 1, falls
/// as goods are sold at markets (a full stack lowers it by SUPPLY_EFFECT) and every resource's
/// rises by WEEKLY_DEMAND_RISE each week, kept between MIN_DEMAND and MAX_DEMAND.
/// </summary>
public class Economy
{
    public const float BASE_DEMAND = 1f;
    public const float MIN_DEMAND = 0.25f;
    public const float MAX_DEMAND = 1.5f;
    public const float SUPPLY_EFFECT = 0.5f;
    public const float WEEKLY_DEMAND_RISE = 0.1f;

    /// <summary>
    /// Units the player holds from purchases and the average price paid for them.
    /// </summary>
    public class AveragePrice
    {
        public int amount;
        public float averagePrice;
    }

    public Dictionary<string, AveragePrice> averagePricingTablePlayer = new Dictionary<string, AveragePrice>();
    private Dictionary<string, float> demand = new Dictionary<string, float>();

    public Economy()
    {
    }

    public Economy(BinaryReader reader, int saveVer)
    {
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            averagePricingTablePlayer.Add(reader.ReadString(), new AveragePrice { amount = reader.ReadInt32(), averagePrice = reader.ReadSingle() });
        }
        count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            demand.Add(reader.ReadString(), reader.ReadSingle());
        }
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(averagePricingTablePlayer.Count);
        foreach (KeyValuePair<string, AveragePrice> entry in averagePricingTablePlayer)
        {
            writer.Write(entry.Key);
            writer.Write(entry.Value.amount);
            writer.Write(entry.Value.averagePrice);
        }
        writer.Write(demand.Count);
        foreach (KeyValuePair<string, float> entry in demand)
        {
            writer.Write(entry.Key);
            writer.Write(entry.Value);
        }
    }

    public float GetDemandRatio(string key)
    {
        float ratio;
        return demand.TryGetValue(key, out ratio) ? ratio : BASE_DEMAND;
    }

    public void IncreaseSupply(string key, int amount)
    {
        float drop = SUPPLY_EFFECT * amount / ResourceLoader.GetMaxStackSize(key);
        demand[key] = Mathf.Max(MIN_DEMAND, GetDemandRatio(key) - drop);
    }

    public void DriveDemandUp()
    {
        foreach (ResourceLoader.Resource resource in ResourceLoader.activeLoader.defaultResources)
        {
            demand[resource.resourceName] = Mathf.Min(MAX_DEMAND, GetDemandRatio(resource.resourceName) + WEEKLY_DEMAND_RISE);
        }
    }

    /// <summary>
    /// Null when the player has no recorded purchase of the key.
    /// </summary>
    public static AveragePrice GetAveragePurchasePrice(Dictionary<string, AveragePrice> table, string key)
    {
        AveragePrice record;
        table.TryGetValue(key, out record);
        return record;
    }

    /// <summary>
    /// Folds a purchase of amount units for totalCost into the running average.
    /// </summary>
    public static void AddPurchasedItem(Dictionary<string, AveragePrice> table, string key, int amount, int totalCost)
    {
        AveragePrice record = GetAveragePurchasePrice(table, key);
        if (record == null)
        {
            record = new AveragePrice();
            table.Add(key, record);
        }
        record.averagePrice = (record.averagePrice * record.amount + totalCost) / (record.amount + amount);
        record.amount += amount;
    }

    /// <summary>
    /// Units sold leave the record at the same average; the record goes when none are left.
    /// </summary>
    public static void ReduceItemAmount(Dictionary<string, AveragePrice> table, string key, int amount)
    {
        AveragePrice record = GetAveragePurchasePrice(table, key);
        if (record == null)
        {
            return;
        }
        record.amount -= amount;
        if (record.amount <= 0)
        {
            table.Remove(key);
        }
    }
}
