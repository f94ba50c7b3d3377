/*
 * Models an inn that sells stored bread and apple juice each day for money, with earnings that
 * scale with a trust rating from 0 to 4. The player adds stock through ProvideBread and
 * ProvideJuice, which move items from the ship container up to each storage cap. NewDay uses up
 * stock, adjusts trust and pays out, and Load and Save keep bread, juice and trust in that order.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class InnTileStruct : IslandTileStruct
{
    public int breadStored;
    public int juiceStored;
    public int trustRating;

    public const int TRUST_RATING_MIN = 0;
    public const int TRUST_RATING_MAX = 4;
    public const int MAX_BREAD = 20;
    public const int MAX_JUICE = 20;
    public const int BREAD_CONSUMPTION = 2;
    public const int JUICE_CONSUMPTION = 1;
    public const int BREAD_PRICE = 25;
    public const int JUICE_PRICE = 75;

    public InnTileStruct()
    {

    }

    public InnTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 0)
    {
        breadStored = 0;
        juiceStored = 0;
        trustRating = 0;
    }

    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        breadStored = reader.ReadInt32();
        juiceStored = reader.ReadInt32();
        trustRating = reader.ReadInt32();
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(breadStored);
        writer.Write(juiceStored);
        writer.Write(trustRating);
    }

    public override void NewDay(int dayNum)
    {
        // A sale day needs both bread and juice in stock; if either runs out, trust drops by one
        // instead, down to TRUST_RATING_MIN.
        if (breadStored > 0 && juiceStored > 0)
        {
            breadStored -= BREAD_CONSUMPTION;
            juiceStored -= JUICE_CONSUMPTION;
            // Consumption can go below zero when only 1 bread remains, so the stock is clamped
            // back to 0; that day still counts as a full sale.
            if (breadStored < 0)
            {
                breadStored = 0;
            }
            if (juiceStored < 0)
            {
                juiceStored = 0;
            }

            if (trustRating < TRUST_RATING_MAX)
            {
                trustRating++;
            }

            // Trust is raised before pricing, so a sale day always has trust of at least 1. Trust
            // 1 gives 0.75 * (25 + 75) = 75 money, and trust 4 gives 2.25 * 100 = 225.
            float priceMult = 0.25f + trustRating / 2.0f;

            MakeMoney(Mathf.RoundToInt(priceMult * (BREAD_PRICE + JUICE_PRICE)), true);
        }
        else if (trustRating > TRUST_RATING_MIN)
        {
            trustRating--;
        }
    }

    /// <summary>
    /// Will take bread from player's container and add it to InnStorage
    /// </summary>
    /// <param name="mainShipContainer"></param>
    /// <returns>How much bread was added</returns>
    public int ProvideBread(ResourceContainer mainShipContainer)
    {
        int playerBreadCount = mainShipContainer.CountAmount("res_bread");
        if (playerBreadCount > 0)
        {
            // Takes the smaller of the free space and what the player holds. Example: 15 stored
            // and 8 on the ship give min(20 - 15, 8) = 5.
            int maxAvailable = MAX_BREAD - breadStored;
            if (playerBreadCount < maxAvailable)
            {
                maxAvailable = playerBreadCount;
            }
            // Stock is added only when the removal reports more than zero items; otherwise the
            // method returns 0 and the inn is unchanged.
            if (mainShipContainer.RemoveItem("res_bread", maxAvailable, true) > 0)
            {
                breadStored += maxAvailable;
                return maxAvailable;
            }
        }
        return 0;
    }

    /// <summary>
    /// Will take apple juice from player's container and add it to InnStorage
    /// </summary>
    /// <param name="mainShipContainer"></param>
    /// <returns>How much apple juice was added</returns>
    public int ProvideJuice(ResourceContainer mainShipContainer)
    {
        int playerJuiceCount = mainShipContainer.CountAmount("res_apple_juice");
        if (playerJuiceCount > 0)
        {
            // Same capping as for bread: free space is MAX_JUICE - juiceStored, reduced to the
            // player's count if that is smaller.
            int maxAvailable = MAX_JUICE - juiceStored;
            if (playerJuiceCount < maxAvailable)
            {
                maxAvailable = playerJuiceCount;
            }
            if (mainShipContainer.RemoveItem("res_apple_juice", maxAvailable, true) > 0)
            {
                juiceStored += maxAvailable;
                return maxAvailable;
            }
        }
        return 0;
    }
}
