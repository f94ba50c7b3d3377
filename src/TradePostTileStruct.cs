/*
 * Runs an island trade post. It picks 3 to 5 resources to trade, gives each a price index into a
 * table of ratios, restocks its container on a set day and reshuffles prices each month. Init
 * draws items from a static pool shared by every trade post, so posts created one after another
 * tend to stock different goods, and a capital resets the pool so its first item is wood. A price
 * is a resource's base price times the ratio at its index. Money spent here raises the post's
 * level, which enlarges both stock and available money.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class TradePostTileStruct : IslandTileStruct
{
    /// <summary>
    /// Shared by every instance and consumed by Init; when it runs empty it is refilled from
    /// possible_resource_ids.
    /// </summary>
    public static List<string> remainingItemsToSell = new List<string>();
    public static readonly string[] possible_resource_ids =
    {
        "res_wood", "res_apple", "res_gem", "res_stone", "res_iron", "res_sand", "res_dyes", "res_spices", "res_tea",
        "res_wheat"
    };
    /// <summary>
    /// Indices 0 to 4 map to multipliers from 0.5 to 1.5; every priceIndex in this class indexes
    /// this array.
    /// </summary>
    public static readonly float[] POSSIBLE_PRICE_RATIOS = { 0.5f, 0.75f, 1f, 1.25f, 1.5f };
    public ResourceContainer tileItems;
    public int refreshDay;
    public const int CONTAINER_SIZE = 6;
    public ItemSaleRecord[] tradeableItems;
    public const int MAX_DISCOUNT_LEVEL = 2;
    public const int DISCOUNT_PERCENTAGE = 15;
    public int incomeTax;
    public int discountLevel;
    public int tradePostLevel = 1;
    public int moneyleft = 500;
    public const int MONEY_LEFT_PER_LEVEL = 500;
    public int tradeMoneySpent = 0;
    /// <summary>
    /// Base index per traded resource, which the monthly reshuffle moves around by at most one
    /// step; it is saved after the item list.
    /// </summary>
    private Dictionary<string, int> priceIndexTable;
    public bool abandoned;
    private const int MIN_ITEMS_FOR_TRADE = 3;
    private const int MAX_ITEMS_FOR_TRADE = 5;
    private const int MAX_POSSIBLE_TAX = 25;
    private const int MIN_POSSIBLE_TAX = 15;

    public TradePostTileStruct()
    {
    }

    public TradePostTileStruct(
      string _buildingType,
      int _buildingLevel,
      int _islandId,
      ResourceContainer _container,
      int _refreshDay,
      Dictionary<string, Vector2> resourceOriginTable,
      int islandX,
      int islandY,
      int _biome,
      bool capital,
      bool _abandoned)
      : base(_buildingType, _buildingLevel, _islandId, 0)
    {
        tileItems = _container;
        refreshDay = _refreshDay;
        biome = _biome;
        abandoned = _abandoned;
        Init(capital, resourceOriginTable, islandX, islandY);
        Refresh(capital: capital);
    }

    /// <summary>
    /// With stable prices the range collapses to the base index; otherwise it is one step lower,
    /// clamped at 0, so base 3 gives 2 and base 0 gives 0.
    /// </summary>
    private int GetMinPriceIndex(string resource) =>
        Profile.getInstance().activeSession.sessionSettings.stablePrices ? priceIndexTable[resource] :
        priceIndexTable[resource] > 0 ? priceIndexTable[resource] - 1 : priceIndexTable[resource];

    /// <summary>
    /// One step above the base, clamped at the last ratio index, so base 4 stays 4.
    /// </summary>
    private int GetMaxPriceIndex(string resource) =>
        Profile.getInstance().activeSession.sessionSettings.stablePrices ? priceIndexTable[resource] :
        priceIndexTable[resource] < POSSIBLE_PRICE_RATIOS.Length - 1 ? priceIndexTable[resource] + 1 :
        priceIndexTable[resource];

    public void Init(
      bool isCapital,
      Dictionary<string, Vector2> resourceOriginTable,
      int x,
      int y)
    {
        priceIndexTable = new Dictionary<string, int>();
        // Integer Random.Range excludes its upper bound, so the +1 makes the item count 3 to 5,
        // while the tax roll has no +1 and lands between 15 and 24.
        tradeableItems = new ItemSaleRecord[Random.Range(MIN_ITEMS_FOR_TRADE, MAX_ITEMS_FOR_TRADE + 1)];
        incomeTax = Random.Range(MIN_POSSIBLE_TAX, MAX_POSSIBLE_TAX);
        if (isCapital)
        {
            // A capital restarts the shared pool with wood as its only key, so its first pick is
            // wood.
            remainingItemsToSell.Clear();
            remainingItemsToSell.Add("res_wood");
        }

        for (var i = 0; i < tradeableItems.Length; ++i)
        {
            // After a refill the pool again holds keys this post already took, so the loop below
            // rejects them.
            if (remainingItemsToSell.Count == 0)
                remainingItemsToSell = new List<string>(possible_resource_ids);
            tradeableItems[i] = new ItemSaleRecord();
            int pick;
            var isNew = false;
            // Repeats random picks until the key differs from every earlier item of this post.
            do
            {
                isNew = true;
                pick = Random.Range(0, remainingItemsToSell.Count);
                for (var j = 0; j < i; ++j)
                    if (tradeableItems[j].key == remainingItemsToSell[pick])
                    {
                        isNew = false;
                        break;
                    }
            } while (!isNew);

            tradeableItems[i].key = remainingItemsToSell[pick];
            // In biomes 1, 2 and 3 the listed local crop gets a cheap base index of 0 or 1. Other
            // keys take theirs from the distance between this island and the resource's origin, so
            // resourceOriginTable must contain the key.
            if (biome == 1 && tradeableItems[i].key == "res_wheat" ||
                biome == 2 && tradeableItems[i].key == "res_tea" ||
                biome == 3 && tradeableItems[i].key == "res_spices")
                priceIndexTable.Add(tradeableItems[i].key, Random.Range(0, 2));
            else
                priceIndexTable.Add(tradeableItems[i].key,
                    calculateBasePriceIndex(DistanceRatio(x, y,
                        Mathf.RoundToInt(resourceOriginTable[tradeableItems[i].key].x),
                        Mathf.RoundToInt(resourceOriginTable[tradeableItems[i].key].y))));
            // The capital's first item, wood, gets index 0; wood at other posts is held to index 1
            // or higher, and other items use their base index.
            if (isCapital && i == 0)
                tradeableItems[i].priceIndex = 0;
            else if (tradeableItems[i].key == "res_wood")
                tradeableItems[i].priceIndex = Mathf.Max(priceIndexTable[tradeableItems[i].key], 1);
            else
                tradeableItems[i].priceIndex = priceIndexTable[tradeableItems[i].key];
            // Removing by the picked position keeps the pool from offering this key to the next
            // post until the pool refills.
            remainingItemsToSell.RemoveAt(pick);
        }
    }

    /// <summary>
    /// Folds a distance into 0 to 4 as a zigzag with a period of 10: 0 to 4 map directly and 5 to 9
    /// count back down from 4 to 0. For example, 7 gives 4 − 2 = 2, 12 gives 2, and negative
    /// distances give 0.
    /// </summary>
    private int calculateBasePriceIndex(int priceDistanceFromTheCenter)
    {
        var priceIndex = priceDistanceFromTheCenter;
        if (priceIndex < 0)
            priceIndex = 0;
        if (priceIndex >= POSSIBLE_PRICE_RATIOS.Length)
        {
            var maxIndex = POSSIBLE_PRICE_RATIOS.Length - 1;

            priceIndex = priceIndex % (POSSIBLE_PRICE_RATIOS.Length * 2) >= POSSIBLE_PRICE_RATIOS.Length ? maxIndex - priceIndex % POSSIBLE_PRICE_RATIOS.Length : priceIndex % POSSIBLE_PRICE_RATIOS.Length;
        }

        return priceIndex;
    }

    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        tileItems = new ResourceContainer(reader, saveVer);
        refreshDay = reader.ReadInt32();
        incomeTax = reader.ReadInt32();
        var itemCount = reader.ReadInt32();
        tradeableItems = new ItemSaleRecord[itemCount];
        for (var index = 0; index < itemCount; ++index)
        {
            tradeableItems[index] = new ItemSaleRecord();
            tradeableItems[index].key = reader.ReadString();
            tradeableItems[index].priceIndex = reader.ReadInt32();
        }

        // The discount level exists only from save version 6; older saves default to 0.
        discountLevel = saveVer < 6 ? 0 : reader.ReadInt32();
        // Saves before version 7 hold no price table, level or money fields. The table is rebuilt
        // from the loaded item indices, the level is reset to 1, money is rolled between 450 and
        // 550, and spending starts at 0.
        if (saveVer < 7)
        {
            priceIndexTable = new Dictionary<string, int>();
            for (var index = 0; index < tradeableItems.Length; ++index)
                priceIndexTable.Add(tradeableItems[index].key, tradeableItems[index].priceIndex);
            tradePostLevel = 1;
            var baseMoney = MONEY_LEFT_PER_LEVEL * tradePostLevel;
            moneyleft = Mathf.RoundToInt(Random.Range(baseMoney * 0.9f, baseMoney * 1.1f));
            Debug.Log("Money left? "+moneyleft);
            tradeMoneySpent = 0;
        }
        else
        {
            priceIndexTable = new Dictionary<string, int>();
            var priceCount = reader.ReadInt32();
            for (var index = 0; index < priceCount; ++index)
                priceIndexTable.Add(reader.ReadString(), reader.ReadInt32());
            tradePostLevel = reader.ReadInt32();
            moneyleft = reader.ReadInt32();
            tradeMoneySpent = reader.ReadInt32();
        }

        // The abandoned flag is the last field and is read only from save version 15.
        abandoned = saveVer < 15 ? false : reader.ReadBoolean();
    }

    /// <summary>
    /// The spending threshold is twice the per-level money: 1000 at level 1 and 2000 at level 2.
    /// </summary>
    public int GetMoneyToNextLevel() => MONEY_LEFT_PER_LEVEL * tradePostLevel * 2;

    /// <summary>
    /// Returns true when the running total passes the threshold, and the total then resets to 0
    /// with any excess dropped. E.g. at level 1, spending 600 and then 500 reaches 1100 &gt; 1000,
    /// so the level becomes 2 and the total 0.
    /// </summary>
    public bool AddMoneySpent(int sum)
    {
        tradeMoneySpent += sum;
        if (tradeMoneySpent <= GetMoneyToNextLevel())
            return false;
        tradeMoneySpent = 0;
        ++tradePostLevel;
        return true;
    }

    public override void Save(BinaryWriter writer)
    {
        // Field order must match the version 15 and later path of Load exactly.
        base.Save(writer);
        tileItems.Save(writer);
        writer.Write(refreshDay);
        writer.Write(incomeTax);
        writer.Write(tradeableItems.Length);
        for (var index = 0; index < tradeableItems.Length; ++index)
        {
            writer.Write(tradeableItems[index].key);
            writer.Write(tradeableItems[index].priceIndex);
        }

        writer.Write(discountLevel);
        writer.Write(priceIndexTable.Count);
        foreach (KeyValuePair<string, int> keyValuePair in priceIndexTable)
        {
            writer.Write(keyValuePair.Key);
            writer.Write(keyValuePair.Value);
        }

        writer.Write(tradePostLevel);
        writer.Write(moneyleft);
        writer.Write(tradeMoneySpent);
        writer.Write(abandoned);
    }

    /// <summary>
    /// The index must lie within 0 to 4, as Init, Load and NewMonth produce it.
    /// </summary>
    public static float GetPriceMultiplier(int priceIndex) => POSSIBLE_PRICE_RATIOS[priceIndex];

    /// <summary>
    /// Empties the container and rebuilds it, then rerolls the money to within 10% of 500 per
    /// level.
    /// </summary>
    public void Refresh(float extra = 0.0f, bool capital = false)
    {
        tileItems.Clear();
        for (var index = 0; index < tradeableItems.Length; ++index)
        {
            var key = tradeableItems[index].key;
            var priceMultiplier = GetPriceMultiplier(tradeableItems[index].priceIndex);
            var maxStackSize = ResourceLoader.activeLoader.resourceDictionary[key].maxStackSize;
            // The low bound is 15% plus 10% per level of the stack size, raised to at least 2; the
            // high bound is 25% plus 10% per level, scaled by the price ratio and by 1 + extra.
            var lowBound = Mathf.RoundToInt(maxStackSize * (0.15f + 0.1f * tradePostLevel));
            lowBound = Mathf.Max(2, lowBound);
            var highBound = Mathf.RoundToInt(maxStackSize * (0.25f + 0.1f * tradePostLevel) * priceMultiplier * (1f + extra));
            // E.g. a stack size of 20 at level 1, with ratio 1 and extra 0, gives bounds 5 and 7;
            // integer Random.Range excludes the upper bound, so the roll is 5 or 6, and the result
            // is capped at one stack.
            var roll = Random.Range(lowBound, highBound);
            var amount = Mathf.Min(roll, maxStackSize);
            // A capital stocks only wood, with 3 extra units, while other posts stock every traded
            // item.
            if (capital && key == "res_wood" || !capital)
                tileItems.Add(key, amount + (capital ? 3 : 0), ResourceLoader.activeLoader.resourceDictionary[key].maxStackSize);
        }

        var baseMoney = MONEY_LEFT_PER_LEVEL * tradePostLevel;
        moneyleft = Mathf.RoundToInt(Random.Range(baseMoney * 0.9f, baseMoney * 1.1f));
    }

    public int GetPriceIndex(string key)
    {
        for (var index = 0; index < tradeableItems.Length; ++index)
            if (tradeableItems[index].key == key)
                return tradeableItems[index].priceIndex;
        return -1;
    }

    public float GetPriceRatio(string key)
    {
        var priceIndex = GetPriceIndex(key);
        return priceIndex == -1 ? -1f : GetPriceMultiplier(priceIndex);
    }

    public override void NewDay(int dayNum)
    {
        // Nothing happens on any day other than refreshDay.
        if (dayNum != refreshDay)
            return;
        // Scheduled restocks pass extra as 1 plus the skill percentage, which multiplies the high
        // bound by 2 plus that percentage. capital stays false, so a capital stocks all of its
        // items from then on.
        Refresh(1f + Profile
            .getInstance()
            .activeSession.captain.gameSkills
            .availableSkills[GameSkills.UPGRADE_EFFICIENCY_SKILL_ID]
            .getPercentageBasedOnLevelEffects());
        // The restock happens either way; the map message is sent only for islands the player has
        // visited.
        if (!Profile.getInstance().activeSession.currentMap.islands[islandId].visited)
            return;
        SendMapMessage(TranslationHandler.Translate("new_stock_map_warning"));
    }

    public override void NewMonth(int monthNum)
    {
        // With stable prices the indices stay fixed; otherwise each item takes a random index
        // within one step of its base entry, e.g. base 2 yields 1, 2 or 3.
        if (Profile.getInstance().activeSession.sessionSettings.stablePrices)
            return;
        for (var index = 0; index < tradeableItems.Length; ++index)
            tradeableItems[index].priceIndex = Random.Range(GetMinPriceIndex(tradeableItems[index].key),
                GetMaxPriceIndex(tradeableItems[index].key) + 1);
    }

    /// <summary>
    /// The tax fraction is reduced by the optimization skill percentage and by 0.15 per discount
    /// level; e.g. a tax of 20, a skill value of 0.1 and discount level 1 give 0.2 × 0.75 = 0.15.
    /// </summary>
    public float getTaxRatio(GameSession activeSession) =>
        incomeTax / 100f * (1f - activeSession.captain.gameSkills.availableSkills[GameSkills.OPTIMIZATION_SKILL_ID]
                                     .getPercentageBasedOnLevelEffects() - 0.15f * discountLevel);

    private static int DistanceRatio(int baseX, int baseY, int targetX, int targetY)
    {
        var dx = Mathf.Abs(baseX - targetX);
        var dy = Mathf.Abs(baseY - targetY);
        // Straight-line distance on the map grid, rounded to a whole number.
        return Mathf.RoundToInt(Mathf.Sqrt(dx * dx + dy * dy));
    }

    public int getPrice(string key)
    {
        var priceRatio = GetPriceRatio(key);
        // Keys this post does not trade return -1: GetPriceRatio reports -1, and the ratio check
        // then skips the base-price lookup.
        var price = priceRatio > 0.0 ? Mathf.Round(ResourceLoader.activeLoader.resourceDictionary[key].basePriceBronzeCoins *
                                                             priceRatio) : -1;
        return Mathf.RoundToInt(price);
    }

    public struct ItemSaleRecord
    {
        public string key;
        public int priceIndex;
    }
}
