using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// What the player knows of trade post prices: the islands whose trade posts were seen, and per
/// good the cheapest and dearest price index seen there. A price can only be judged as far as the
/// prices seen reach.
/// </summary>
public class PriceDiscovery
{
    /// <summary>
    /// The price index of a good never seen ("normal").
    /// </summary>
    public const int UNKNOWN_PRICE_INDEX = 2;

    public class PriceInfo
    {
        public int lowestIndex;
        public int highestIndex;
    }

    public List<int> discoveredTowns = new List<int>();
    public Dictionary<string, PriceInfo> discoveredPrices = new Dictionary<string, PriceInfo>();

    public PriceDiscovery()
    {
    }

    public PriceDiscovery(BinaryReader reader, int saveVer)
    {
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            discoveredTowns.Add(reader.ReadInt32());
        }
        count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            discoveredPrices.Add(reader.ReadString(), new PriceInfo { lowestIndex = reader.ReadInt32(), highestIndex = reader.ReadInt32() });
        }
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(discoveredTowns.Count);
        foreach (int town in discoveredTowns)
        {
            writer.Write(town);
        }
        writer.Write(discoveredPrices.Count);
        foreach (KeyValuePair<string, PriceInfo> entry in discoveredPrices)
        {
            writer.Write(entry.Key);
            writer.Write(entry.Value.lowestIndex);
            writer.Write(entry.Value.highestIndex);
        }
    }

    /// <summary>
    /// Records the trade post's current prices. Returns true when its island was not known
    /// before.
    /// </summary>
    public bool Discover(TradePostTileStruct tradePost)
    {
        foreach (TradePostTileStruct.ItemSaleRecord item in tradePost.tradeableItems)
        {
            PriceInfo info;
            if (discoveredPrices.TryGetValue(item.key, out info))
            {
                info.lowestIndex = Mathf.Min(info.lowestIndex, item.priceIndex);
                info.highestIndex = Mathf.Max(info.highestIndex, item.priceIndex);
            }
            else
            {
                discoveredPrices.Add(item.key, new PriceInfo { lowestIndex = item.priceIndex, highestIndex = item.priceIndex });
            }
        }
        if (discoveredTowns.Contains(tradePost.islandId))
        {
            return false;
        }
        discoveredTowns.Add(tradePost.islandId);
        return true;
    }

    /// <summary>
    /// The real index held within the range seen for the good, e.g. a very cheap price reads as
    /// cheap until a very cheap one has been seen somewhere.
    /// </summary>
    public int GetPerceivedPriceIndex(string key, int priceIndex)
    {
        PriceInfo info;
        if (!discoveredPrices.TryGetValue(key, out info))
        {
            return UNKNOWN_PRICE_INDEX;
        }
        return Mathf.Clamp(priceIndex, info.lowestIndex, info.highestIndex);
    }
}
