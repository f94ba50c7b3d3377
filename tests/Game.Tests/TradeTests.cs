using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestWorld;

/// <summary>Trade post prices, stock, tax and level, price discovery, and caravans trading at posts.</summary>
public class TradeTests
{
    static GameSession NewGame()
    {
        return TestWorld.NewGame(new GatherGoldWincondition(10000, true));
    }

    /// <summary>Every working trade post on the map, with the index of its island.</summary>
    static List<(int island, TradePostTileStruct post)> Posts(GameSession session)
    {
        List<(int, TradePostTileStruct)> posts = new List<(int, TradePostTileStruct)>();
        for (int i = 0; i < session.currentMap.islands.Count; i++)
        {
            if (session.currentMap.islands[i].GetFirstTileWithType("ixnenex_tradepost") is TradePostTileStruct post)
            {
                posts.Add((i, post));
            }
        }
        return posts;
    }

    static int BasePrice(string key) => ResourceLoader.activeLoader.resourceDictionary[key].basePriceBronzeCoins;

    /// <summary>The stock a restock may leave of a good, from the post's rule.</summary>
    static void AssertStock(TradePostTileStruct post, string key, int level, float extra, int added = 0)
    {
        int stack = Stack(key);
        int low = Mathf.Max(2, Mathf.RoundToInt(stack * (0.15f + 0.1f * level)));
        int high = Mathf.RoundToInt(stack * (0.25f + 0.1f * level) * post.GetPriceRatio(key) * (1f + extra));
        // Random.Range(low, high) leaves out high, and counts down from low when high is below it.
        Assert.InRange(post.tileItems.CountAmount(key) - added, Mathf.Min(stack, Mathf.Min(low, high + 1)),
            Mathf.Min(stack, Mathf.Max(low, high - 1)));
    }

    /// <summary>
    /// A post's good is priced by its distance to the good's origin: index 0 to 4, then back down
    /// to 0 and up again; wood never below 1. The biome's own crop is cheap instead (0 or 1).
    /// </summary>
    static void AssertDistancePrice(GameSession session, int island, TradePostTileStruct post, TradePostTileStruct.ItemSaleRecord item)
    {
        if ((post.biome == 1 && item.key == "res_wheat") || (post.biome == 2 && item.key == "res_tea") || (post.biome == 3 && item.key == "res_spices"))
        {
            Assert.InRange(item.priceIndex, 0, 1);
            return;
        }
        // Islands are made column by column, one a cell.
        int height = (int)Mathf.Sqrt(session.currentMap.islands.Count);
        Vector2 origin = session.currentMap.resourceOriginDictionary[item.key];
        int distance = Mathf.RoundToInt(Vector2.Distance(new Vector2(island / height, island % height), origin));
        int fold = distance % 10 < 5 ? distance % 5 : 4 - distance % 5;
        Assert.Equal(item.key == "res_wood" ? Mathf.Max(fold, 1) : fold, item.priceIndex);
    }

    [Fact]
    public void GeneratedPostsSellPricedStockedGoodsTaxedAndFunded()
    {
        GameSession session = NewGame();
        List<(int island, TradePostTileStruct post)> posts = Posts(session);
        Assert.Equal(64, session.currentMap.islands.Count);
        Assert.True(posts.Count >= 3);
        foreach ((int island, TradePostTileStruct post) in posts)
        {
            bool capital = session.currentMap.islands[island] == session.currentMap.capitalIsland;
            Assert.InRange(post.tradeableItems.Length, 3, 5);
            Assert.Equal(post.tradeableItems.Length, post.tradeableItems.Select(item => item.key).Distinct().Count());
            Assert.InRange(post.incomeTax, 15, 24);
            Assert.InRange(post.moneyleft, 450, 550);
            Assert.Equal(-1, post.getPrice("res_medicine"));
            foreach (TradePostTileStruct.ItemSaleRecord item in post.tradeableItems)
            {
                Assert.Contains(item.key, TradePostTileStruct.possible_resource_ids);
                Assert.InRange(item.priceIndex, 0, 4);
                float ratio = TradePostTileStruct.POSSIBLE_PRICE_RATIOS[item.priceIndex];
                Assert.Equal(Mathf.RoundToInt(BasePrice(item.key) * ratio), post.getPrice(item.key));
                if (!capital)
                {
                    AssertStock(post, item.key, 1, 0f);
                    AssertDistancePrice(session, island, post, item);
                }
                else if (item.key != "res_wood")
                {
                    Assert.Equal(0, post.tileItems.CountAmount(item.key));
                }
            }
            if (capital)
            {
                // The capital's first good is wood at the cheapest ratio, stocked with 3 extra.
                Assert.Equal("res_wood", post.tradeableItems[0].key);
                Assert.Equal(0, post.tradeableItems[0].priceIndex);
                AssertStock(post, "res_wood", 1, 0f, 3);
            }
        }
        Assert.Contains(posts, p => session.currentMap.islands[p.island] == session.currentMap.capitalIsland);

        // Tax: the optimisation skill and each discount level take their share off the post's tax.
        TradePostTileStruct taxed = posts[0].post;
        Assert.Equal(taxed.incomeTax / 100f, taxed.getTaxRatio(session), 5);
        session.captain.gameSkills.availableSkills[GameSkills.OPTIMIZATION_SKILL_ID].level = 2;
        taxed.discountLevel = 1;
        Assert.Equal(taxed.incomeTax / 100f * (1f - 0.2f - 0.15f), taxed.getTaxRatio(session), 5);
    }

    [Fact]
    public void DaysRestockPostsAndMonthsDriftPricesOneStep()
    {
        GameSession session = NewGame();
        session.sessionSettings.stablePrices = false;
        session.currentMap.ConnectToTimeEvents();
        TestWorld.Messages recorder = TestWorld.Listen("ISLAND_DATA");
        List<(int island, TradePostTileStruct post)> posts = Posts(session);
        session.currentMap.islands[posts[0].island].visited = true;
        Dictionary<TradePostTileStruct, int[]> firstPrices = posts.ToDictionary(p => p.post, p => p.post.tradeableItems.Select(item => item.priceIndex).ToArray());
        foreach ((int island, TradePostTileStruct post) in posts)
        {
            post.tileItems.Clear();
            post.moneyleft = 0;
        }

        // A week passes every weekday once, so every post restocks on its own day.
        for (int day = 0; day < InGameTimer.DAYS_IN_WEEK; day++)
        {
            session.timer.AdvanceByDay();
        }
        foreach ((int island, TradePostTileStruct post) in posts)
        {
            Assert.InRange(post.moneyleft, 450, 550);
            // The restock passes 1 as extra even without the skill, so stock ceilings double.
            foreach (TradePostTileStruct.ItemSaleRecord item in post.tradeableItems)
            {
                AssertStock(post, item.key, 1, 1f);
            }
        }
        // Only visited islands report their new stock on the map.
        List<int> noted = recorder.got.Where(m => m.key == "MAP_ISLAND_MESSAGE").Select(m => (int)m.data[2]).ToList();
        List<int> visited = posts.Where(p => session.currentMap.islands[p.island].visited).Select(p => p.post.islandId).ToList();
        Assert.Contains(posts[0].post.islandId, noted);
        Assert.True(visited.Count < posts.Count);
        Assert.Equal(visited.OrderBy(id => id), noted.OrderBy(id => id));
        Assert.All(recorder.got.Where(m => m.key == "MAP_ISLAND_MESSAGE"),
            m => Assert.Equal(TranslationHandler.Translate("new_stock_map_warning"), m.data[5]));

        // Five months: prices move, but never more than one step from where the post set them.
        bool moved = false;
        for (int day = 0; day < 5 * InGameTimer.DAYS_IN_WEEK * InGameTimer.WEEKS_IN_MONTH; day++)
        {
            session.timer.AdvanceByDay();
            foreach ((int island, TradePostTileStruct post) in posts)
            {
                for (int i = 0; i < post.tradeableItems.Length; i++)
                {
                    int now = post.tradeableItems[i].priceIndex;
                    moved |= now != firstPrices[post][i];
                    if (post.tradeableItems[i].key != "res_wood")
                    {
                        Assert.InRange(now, firstPrices[post][i] - 1, firstPrices[post][i] + 1);
                    }
                }
            }
        }
        Assert.True(moved);

        // Stable prices hold through a month.
        session.sessionSettings.stablePrices = true;
        int[] held = posts[0].post.tradeableItems.Select(item => item.priceIndex).ToArray();
        posts[0].post.NewMonth(7);
        Assert.Equal(held, posts[0].post.tradeableItems.Select(item => item.priceIndex).ToArray());
    }

    [Fact]
    public void SpendingLevelsAPostUpWhichFundsAndStocksItMore()
    {
        TradePostTileStruct post = Posts(NewGame())[0].post;
        Assert.False(post.AddMoneySpent(1000));
        Assert.True(post.AddMoneySpent(1));
        Assert.Equal(2, post.tradePostLevel);
        Assert.Equal(0, post.tradeMoneySpent);
        Assert.False(post.AddMoneySpent(2000));
        Assert.Equal(2, post.tradePostLevel);

        post.Refresh();
        Assert.InRange(post.moneyleft, 900, 1100);
        foreach (TradePostTileStruct.ItemSaleRecord item in post.tradeableItems)
        {
            AssertStock(post, item.key, 2, 0f);
        }
    }

    [Fact]
    public void CaravanBuysWithinGoldAndStockAndPaysOnce()
    {
        GameSession session = NewGame();
        session.currentMap.ConnectToTimeEvents();
        (int island, TradePostTileStruct post) = Posts(session).First(p => p.post.tileItems.CountAmount(p.post.tradeableItems[0].key) > 0);
        string key = post.tradeableItems[0].key;
        int price = post.getPrice(key);
        int stock = post.tileItems.CountAmount(key);
        ShipData ship = session.getPlayerShip();
        ship.mainShipContainer.Clear();
        ResourceContainer wanted = new ResourceContainer(6);
        wanted.Add(key, 1, Stack(key));
        wanted.Add("res_medicine", 1, Stack("res_medicine"));
        ShipRoute.TradeRoutePoint stop = new ShipRoute.TradeRoutePoint(island, ShipRoute.PointType.BUY, wanted);

        // Gold for 3 units: the caravan buys 3, however many were listed.
        session.resources.ChangeMoneyBy(3 * price + price / 2 - session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
        CaravanActions.CaravanBuy(ship, stop);
        Assert.Equal(3, ship.mainShipContainer.CountAmount(key));
        Assert.Equal(stock - 3, post.tileItems.CountAmount(key));
        Assert.Equal(price / 2, session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));

        // Rich: it buys out the stock and no more.
        session.resources.ChangeMoneyBy(100000);
        CaravanActions.CaravanBuy(ship, stop);
        Assert.Equal(stock, ship.mainShipContainer.CountAmount(key));
        Assert.Equal(0, post.tileItems.CountAmount(key));
        Assert.Equal(100000 + price / 2 - (stock - 3) * price, session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
    }

    [Fact]
    public void CaravanSellsOnceADayWithinThePostsMoneyAfterTax()
    {
        GameSession session = NewGame();
        session.currentMap.ConnectToTimeEvents();
        (int island, TradePostTileStruct post) = Posts(session)[0];
        string key = post.tradeableItems[0].key;
        int price = post.getPrice(key);
        float tax = post.getTaxRatio(session);
        ShipData ship = session.getPlayerShip();
        ship.mainShipContainer.Clear();
        ship.mainShipContainer.Add(key, 10, Stack(key));
        ResourceContainer selling = new ResourceContainer(6);
        selling.Add(key, 1, Stack(key));
        ShipRoute.TradeRoutePoint stop = new ShipRoute.TradeRoutePoint(island, ShipRoute.PointType.SELL, selling);
        int gold = session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD);

        // The post can pay for 4 units: it pays in full, the player gets it less tax.
        post.moneyleft = 4 * price + price - 1;
        Assert.False(CaravanActions.CaravanSell(1, ship, stop));
        Assert.Equal(6, ship.mainShipContainer.CountAmount(key));
        Assert.Equal(price - 1, post.moneyleft);
        Assert.Equal(gold + Mathf.RoundToInt(4 * price * (1 - tax)), session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));

        // The same day nothing more is sold, even with money back in the post.
        post.moneyleft = 100000;
        Assert.False(CaravanActions.CaravanSell(1, ship, stop));
        Assert.Equal(6, ship.mainShipContainer.CountAmount(key));

        // Next day it sells the rest, and the stop is done.
        Assert.True(CaravanActions.CaravanSell(2, ship, stop));
        Assert.False(ship.mainShipContainer.hasItem(key));
        Assert.Equal(100000 - 6 * price, post.moneyleft);
        Assert.Equal(gold + Mathf.RoundToInt(4 * price * (1 - tax)) + Mathf.RoundToInt(6 * price * (1 - tax)),
            session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
    }

    [Fact]
    public void CaravanSellsToMarketVisitorsAtDemandPriceAndFloodsDemand()
    {
        GameSession session = NewGame();
        int island = session.currentMap.islands.FindIndex(i => i.GetFirstTileWithType("ixnenex_market") != null);
        MarketTileStruct market = session.currentMap.islands[island].GetFirstTileWithType("ixnenex_market") as MarketTileStruct;
        int busiest = System.Array.IndexOf(market.peopleIndicator, MarketTileStruct.MAX_INDICATOR_VALUE);
        ShipData ship = session.getPlayerShip();
        ship.mainShipContainer.Clear();
        ship.mainShipContainer.Add("res_wood", 10, Stack("res_wood"));
        Economy.AddPurchasedItem(session.economy.averagePricingTablePlayer, "res_wood", 12, 60);
        int gold = session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD);

        // Over 40 visitors take 1 or 2 each: the hold empties, each unit at the base price while
        // demand (falling by 0.5 per stack sold) still rounds to it.
        Assert.True(CaravanActions.CaravanBazaarSell(busiest, ship, new ShipRoute.RoutePoint(island, ShipRoute.PointType.BAZAAR_SELL)));
        Assert.True(ship.mainShipContainer.IsEmpty());
        Assert.Equal(gold + 10 * BasePrice("res_wood"), session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
        Assert.Equal(0.95f, session.economy.GetDemandRatio("res_wood"), 4);
        Assert.Equal(2, session.economy.averagePricingTablePlayer["res_wood"].amount);
    }

    [Fact]
    public void DiscoveredPricesSetTheRangeAPriceIsJudgedIn()
    {
        GameSession session = NewGame();
        PriceDiscovery discovery = session.priceDiscovery;
        List<(int island, TradePostTileStruct post)> posts = Posts(session);
        TradePostTileStruct first = posts[0].post;
        string key = first.tradeableItems[0].key;
        int index = first.tradeableItems[0].priceIndex;

        Assert.Equal(PriceDiscovery.UNKNOWN_PRICE_INDEX, discovery.GetPerceivedPriceIndex(key, index));
        Assert.True(discovery.Discover(first));
        Assert.False(discovery.Discover(first));
        Assert.Equal(new List<int> { first.islandId }, discovery.discoveredTowns);
        // One price seen: every price of that good reads as that one.
        Assert.Equal(index, discovery.GetPerceivedPriceIndex(key, 0));
        Assert.Equal(index, discovery.GetPerceivedPriceIndex(key, 4));

        // The post's price moves two steps and it is seen again: the range spans both.
        int other = index < 2 ? index + 2 : index - 2;
        first.tradeableItems[0].priceIndex = other;
        Assert.False(discovery.Discover(first));
        Assert.Equal(Mathf.Min(index, other), discovery.GetPerceivedPriceIndex(key, 0));
        Assert.Equal(Mathf.Max(index, other), discovery.GetPerceivedPriceIndex(key, 4));
        Assert.Equal((index + other) / 2, discovery.GetPerceivedPriceIndex(key, (index + other) / 2));

        // Seeing every post (the map's way) makes every post's own prices read true.
        foreach ((int island, TradePostTileStruct post) in posts)
        {
            discovery.Discover(post);
        }
        Assert.Equal(posts.Count, discovery.discoveredTowns.Count);
        foreach ((int island, TradePostTileStruct post) in posts)
        {
            foreach (TradePostTileStruct.ItemSaleRecord item in post.tradeableItems)
            {
                Assert.Equal(item.priceIndex, discovery.GetPerceivedPriceIndex(item.key, item.priceIndex));
            }
        }
    }
}
