/*
 * Checks the trade rules directly on ResourceContainer, ResourceHolder, ResourceCostHint and
 * Economy, with each test building its own small objects. Containers have a fixed number of slots,
 * and each slot holds one good up to the stack size passed in. Adding tops up existing stacks
 * before it uses free slots, and removing works backward from the last slots. The purse tests
 * follow the signs that ChangeMoneyBy and ChangeResourceBy expect and the messages sent on
 * RESOURCES_CHANNEL. The economy tests trace demand ratios and the average-price table through
 * worked numbers.
 */
using System.Collections.Generic;
using Xunit;
using static TestWorld;

/// <summary>The rules trade rests on: containers, the purse, costs, market demand and average prices.</summary>
public class ResourceTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this resets the shared world before each one.
    /// </summary>
    public ResourceTests()
    {
        TestWorld.Fresh();
    }

    [Fact]
    public void AddingTopsUpStacksThenFillsFreeSlotsUpToCapacity()
    {
        ResourceContainer container = new ResourceContainer(3);
        // With a stack size of 100, 150 wood fill slot 0 and put 50 in slot 1; firstIndex is the
        // first slot touched.
        ResourceContainer.AddRecord record = container.Add("res_wood", 150, 100);
        Assert.Equal(0, record.notAdded);
        Assert.Equal(0, record.firstIndex);
        Assert.Equal(100, container.GetItemAt(0).amount);
        Assert.Equal(50, container.GetItemAt(1).amount);

        // The 60 first top slot 1 up from 50 to 100, then the last 10 open slot 2, so firstIndex
        // is 1.
        record = container.Add("res_wood", 60, 100);
        Assert.Equal(1, record.firstIndex);
        Assert.Equal(100, container.GetItemAt(1).amount);
        Assert.Equal(10, container.GetItemAt(2).amount);

        // Room left for wood is 100 - 10 = 90 in slot 2, and there is no free slot for stone.
        Assert.True(container.CanAddItem("res_wood", 90, 100));
        Assert.False(container.CanAddItem("res_wood", 91, 100));
        Assert.False(container.CanAddItem("res_stone", 1, 100));
        // Adding more than fits stores what fits and reports the rest. 95 leaves 5, and stone,
        // with no slot, leaves all 20 with firstIndex -1.
        Assert.Equal(5, container.Add("res_wood", 95, 100).notAdded);
        Assert.Equal(20, container.Add("res_stone", 20, 100).notAdded);
        Assert.Equal(-1, container.Add("res_stone", 20, 100).firstIndex);
        // Three full stacks of 100.
        Assert.Equal(300, container.CountAmount("res_wood"));
    }

    [Fact]
    public void RemovingTakesFromTheLastSlotsAndFreesEmptiedOnes()
    {
        ResourceContainer container = new ResourceContainer(4);
        // Wood lands as 100 in slot 0 and 30 in slot 1, and stone goes in slot 2.
        container.Add("res_wood", 130, 100);
        container.Add("res_stone", 5, 100);

        // The 40 come from the last wood slot first. Slot 1's 30 empty and free it, and the other
        // 10 leave 90 in slot 0.
        Assert.Equal(40, container.RemoveItem("res_wood", 40));
        Assert.Null(container.GetItemAt(1));
        Assert.Equal(90, container.GetItemAt(0).amount);
        // Asking for more than is there takes what there is.
        Assert.Equal(5, container.RemoveItem("res_stone", 8));
        Assert.False(container.hasItem("res_stone"));
        // Whole amounts only: nothing when short, all when enough.
        Assert.Equal(0, container.RemoveItem("res_wood", 91, true));
        Assert.Equal(90, container.CountAmount("res_wood"));
        Assert.Equal(90, container.RemoveItem("res_wood", 90, true));
        Assert.True(container.IsEmpty());

        // RemoveAt takes from one slot, returns what it took and stops at what is there: 7 gems
        // give 3, then the remaining 4.
        container.Add("res_gem", 7, Stack("res_gem"));
        ResourceContainer.StoredItem taken = container.RemoveAt(0, 3);
        Assert.Equal("res_gem", taken.key);
        Assert.Equal(3, taken.amount);
        Assert.Equal(4, container.RemoveAt(0, 10).amount);
        // An emptied slot or an index beyond the capacity gives null.
        Assert.Null(container.RemoveAt(0, 1));
        Assert.Null(container.RemoveAt(9, 1));
        // -1 means the container holds nothing to pick.
        Assert.Equal(-1, container.GetRandomItemIndex());
    }

    [Fact]
    public void MovingGoodsBetweenContainersKeepsEveryUnit()
    {
        ResourceContainer hold = new ResourceContainer(3);
        hold.Add("res_wood", 60, Stack("res_wood"));
        hold.Add("res_gem", Stack("res_gem"), Stack("res_gem"));
        ResourceContainer storage = new ResourceContainer(2);
        storage.Add("res_wood", 70, Stack("res_wood"));

        // Whole stacks only: wood 60 fits (30 on the stack, 30 in the free slot), the gems then do not.
        Assert.False(storage.CanMoveAllItemsFrom(hold));
        // The moves that fit are made: the wood goes, and the gems find no room and stay in the
        // hold.
        hold.MoveItemsIfPossible(storage);
        Assert.Equal(130, storage.CountAmount("res_wood"));
        Assert.Equal(Stack("res_gem"), hold.CountAmount("res_gem"));
        Assert.False(hold.hasItem("res_wood"));

        // Moving what fits: 10 of the wood finds room, the rest and the gems stay.
        storage.RemoveItem("res_wood", 40);
        storage.Add("res_stone", 10, Stack("res_stone"));
        hold.Add("res_wood", 25, Stack("res_wood"));
        hold.MoveItems(storage);
        Assert.Equal(100, storage.CountAmount("res_wood"));
        Assert.Equal(15, hold.CountAmount("res_wood"));
        Assert.Equal(Stack("res_gem"), hold.CountAmount("res_gem"));

        // The check tries the move on a copy and leaves the target alone.
        ResourceContainer stone = new ResourceContainer(1);
        stone.Add("res_stone", 90, Stack("res_stone"));
        // Storage holds 10 stone, leaving 90 of room, so 90 fits and 91 does not.
        Assert.True(storage.CanMoveAllItemsFrom(stone));
        stone.Add("res_stone", 1, Stack("res_stone"));
        Assert.False(storage.CanMoveAllItemsFrom(stone));
        // The failed check leaves the target's own stone as it was.
        Assert.Equal(10, storage.CountAmount("res_stone"));

        // Arranging merges split stacks of one good to the front.
        ResourceContainer split = new ResourceContainer(4);
        // Writing the slots directly leaves gaps at 0 and 2 for AutoArrange to close.
        split.currentItems[1] = new ResourceContainer.StoredItem("res_wood", 30);
        split.currentItems[3] = new ResourceContainer.StoredItem("res_wood", 90);
        split.AutoArrange();
        // 30 + 90 = 120 wood make one full stack of 100, with 20 in the next slot.
        Assert.Equal(100, split.GetItemAt(0).amount);
        Assert.Equal(20, split.GetItemAt(1).amount);
        Assert.Equal(2, split.CountFreeSlots());
    }

    [Fact]
    public void MoneyChangesAddGainsTakeCostsAndAnnounceTheNewValue()
    {
        ResourceHolder purse = new ResourceHolder(100);
        TestWorld.Messages recorder = TestWorld.Listen(ResourceHolder.RESOURCES_CHANNEL);

        // Every ChangeMoneyBy caller passes earnings as positive and payments as negative.
        purse.ChangeMoneyBy(40);
        purse.ChangeMoneyBy(-30);
        Assert.Equal(110, purse.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
        // ChangeResourceBy takes a cost, as MansionDisplay.Purchase passes it.
        purse.ChangeResourceBy(ResourceHolder.RESOURCE_TYPE.GOLD, 10);
        // A positive amount is taken away: 110 - 10 = 100.
        Assert.Equal(100, purse.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
        // Tickets start at 0 here; a negative cost adds 3 and leaves gold untouched.
        purse.ChangeResourceBy(ResourceHolder.RESOURCE_TYPE.GUILD_TICKET, -3);
        Assert.Equal(3, purse.GetValue(ResourceHolder.RESOURCE_TYPE.GUILD_TICKET));
        Assert.Equal(100, purse.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
        // HasMoney takes a fractional amount: 100 is enough and 100.5 is not.
        Assert.True(purse.HasMoney(100));
        Assert.False(purse.HasMoney(100.5));

        // Each change tells the displays the type and the new value.
        Assert.Equal(4, recorder.got.Count);
        ObserverEngine.ObserverMessage last = recorder.got[3];
        Assert.Equal(ResourceHolder.RESOURCE_CHANGED_KEY, last.key);
        Assert.Equal(ResourceHolder.RESOURCE_TYPE.GUILD_TICKET, last.data[0]);
        Assert.Equal(3, last.data[2]);
    }

    [Fact]
    public void CostsAreAffordableOnlyWhenEveryPartIsHeldAndArePaidInFull()
    {
        // The purse holds exactly the cost: 50 gold and, after a -2 change, 2 tickets. The hold
        // has 12 wood against the 10 asked.
        ResourceHolder purse = new ResourceHolder(50);
        purse.ChangeResourceBy(ResourceHolder.RESOURCE_TYPE.GUILD_TICKET, -2);
        ResourceContainer hold = new ResourceContainer(2);
        hold.Add("res_wood", 12, Stack("res_wood"));
        ResourceCostHint.ResourceCostRecord[] costs =
        {
            new ResourceCostHint.ResourceCostRecord(50, ResourceCostHint.ResourceCostRecord.resType.resource, "gold"),
            new ResourceCostHint.ResourceCostRecord(2, ResourceCostHint.ResourceCostRecord.resType.global, "guild_ticket"),
            new ResourceCostHint.ResourceCostRecord(10, ResourceCostHint.ResourceCostRecord.resType.item, "res_wood"),
        };
        // Each record type reads its own store: gold and tickets from the purse, goods from the
        // hold.
        Assert.True(ResourceCostHint.CanAfford(costs, purse, hold));

        // Paying takes every part: gold and tickets fall to 0, and wood to 12 - 10 = 2.
        ResourceCostHint.Purchase(costs, purse, hold);
        Assert.Equal(0, purse.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
        Assert.Equal(0, purse.GetValue(ResourceHolder.RESOURCE_TYPE.GUILD_TICKET));
        Assert.Equal(2, hold.CountAmount("res_wood"));

        // Short of any one part (gold, tickets or goods) is not affordable.
        purse.ChangeMoneyBy(50);
        // The gold is back, but only 2 wood are held.
        Assert.False(ResourceCostHint.CanAfford(costs, purse, hold));
        hold.Add("res_wood", 8, Stack("res_wood"));
        // Wood is back at 10, but there are no tickets.
        Assert.False(ResourceCostHint.CanAfford(costs, purse, hold));
        purse.ChangeResourceBy(ResourceHolder.RESOURCE_TYPE.GUILD_TICKET, -2);
        Assert.True(ResourceCostHint.CanAfford(costs, purse, hold));
        purse.ChangeMoneyBy(-1);
        // 49 gold is one short.
        Assert.False(ResourceCostHint.CanAfford(costs, purse, hold));
    }

    [Fact]
    public void MarketSalesLowerDemandAndWeeksRaiseItWithinBounds()
    {
        Economy economy = new Economy();
        // A good with no sales yet starts at a demand ratio of 1.
        Assert.Equal(1f, economy.GetDemandRatio("res_wood"));
        // A full stack sold lowers demand by half, never below the floor.
        economy.IncreaseSupply("res_wood", Stack("res_wood"));
        // Demand falls in proportion to the share of a stack sold: half a stack of gems gives 1 -
        // 0.25 = 0.75.
        Assert.Equal(0.5f, economy.GetDemandRatio("res_wood"), 4);
        economy.IncreaseSupply("res_gem", Stack("res_gem") / 2);
        Assert.Equal(0.75f, economy.GetDemandRatio("res_gem"), 4);
        economy.IncreaseSupply("res_wood", Stack("res_wood"));
        // A second full stack would bring wood to 0; the ratio stops at MIN_DEMAND instead.
        Assert.Equal(Economy.MIN_DEMAND, economy.GetDemandRatio("res_wood"), 4);

        // Each week every good's demand rises a step, up to the ceiling.
        economy.DriveDemandUp();
        // One week adds 0.1: wood rises from the floor to 0.35, and stone, never sold, from 1 to
        // 1.1.
        Assert.Equal(0.35f, economy.GetDemandRatio("res_wood"), 4);
        Assert.Equal(1.1f, economy.GetDemandRatio("res_stone"), 4);
        for (int week = 0; week < 10; week++)
        {
            economy.DriveDemandUp();
        }
        // Ten more weeks would take stone to 2.1; it stops at MAX_DEMAND.
        Assert.Equal(Economy.MAX_DEMAND, economy.GetDemandRatio("res_stone"), 4);
    }

    [Fact]
    public void AveragePurchasePriceFollowsBuysAndGoesWithTheLastUnit()
    {
        Dictionary<string, Economy.AveragePrice> table = new Dictionary<string, Economy.AveragePrice>();
        // A good with no entry gives null.
        Assert.Null(Economy.GetAveragePurchasePrice(table, "res_tea"));
        // The third argument is the total paid. 60 for 10 units and then 100 for 10 make 160 over
        // 20 units, an average of 8.
        Economy.AddPurchasedItem(table, "res_tea", 10, 60);
        Economy.AddPurchasedItem(table, "res_tea", 10, 100);
        Assert.Equal(20, table["res_tea"].amount);
        Assert.Equal(8f, table["res_tea"].averagePrice, 4);

        // Reducing lowers only the amount: 20 - 15 = 5, still at 8.
        Economy.ReduceItemAmount(table, "res_tea", 15);
        Assert.Equal(5, table["res_tea"].amount);
        Assert.Equal(8f, table["res_tea"].averagePrice, 4);
        // A good that is not in the table is ignored.
        Economy.ReduceItemAmount(table, "res_wood", 5);
        Assert.Single(table);
        // Removing more than the 5 held drops the entry altogether.
        Economy.ReduceItemAmount(table, "res_tea", 6);
        Assert.Empty(table);
    }
}
