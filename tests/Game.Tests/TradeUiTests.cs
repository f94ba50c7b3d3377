/*
 * Drives the island scene's container UI by invoking the same slot and button click events a
 * player would, then checks goods, money and callbacks. Each test starts with Island, which
 * creates a session with a gold goal and then loads MapScene. ContainerControls is looked up only
 * after that, so the scene load has to come first. Panel returns the ResourceContainerUI showing a
 * given container, and this is how a click reaches one particular side of an exchange. The trade
 * and market tests open their dialog twice against the same containers: once to check the confirm
 * path and once to check the cancel path.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static TestWorld;

/// <summary>Trading at a trade post, stocking the player's market, storage, donations and marks,
/// through ContainerControls in the island scene, its panels clicked as the player clicks them.</summary>
public class TradeUiTests
{
    static ContainerControls Island(out GameSession session)
    {
        // The session is created before the scene loads. The out parameter gives the test access
        // to the player's ship, resources and marks.
        session = TestWorld.NewGame(new GatherGoldWincondition(10000, true));
        Scenes.Load("MapScene");
        return GameObject.Find("ContainerControls").GetComponent<ContainerControls>();
    }

    /// <summary>A trade post building (with its icon) on a post of the map, its stock emptied and its money set.</summary>
    static TradePost Post(GameSession session)
    {
        TradePost post = new GameObject("tradepost").AddComponent<TradePost>();
        var icon = new GameObject("icon");
        icon.transform.SetParent(post.transform);
        icon.AddComponent<BuildingInteractionIcon>();
        // This picks the first island whose trade-post tile is a TradePostTileStruct. OfType drops
        // nulls and other tile types, and First throws if no island has such a tile.
        post.tile = session.currentMap.islands.Select(i => i.GetFirstTileWithType("ixnenex_tradepost")).OfType<TradePostTileStruct>().First();
        // Clearing the stock and fixing moneyleft at 1000 makes the later stock counts and the
        // 1000 + sum check exact.
        post.tile.tileItems.Clear();
        post.tile.moneyleft = 1000;
        return post;
    }

    [Fact]
    public void TradePostBuysAndSellsWithTaxAndCancelReturnsPendingGoods()
    {
        ContainerControls cc = Island(out GameSession s);
        ResourceContainer hold = s.getPlayerShip().mainShipContainer;
        TradePost post = Post(s);
        // The first tradeable item is what the player buys, stocked at 5. The second is what the
        // player sells from the hold.
        string bought = post.tile.tradeableItems[0].key, sold = post.tile.tradeableItems[1].key;
        post.tile.tileItems.Add(bought, 5, Stack(bought));
        // This is a default resource whose price ratio is at or below zero. It shows that the move
        // button leaves goods the post won't take in the hold. First throws if every ratio is
        // positive.
        string unsellable = ResourceLoader.activeLoader.defaultResources.Select(r => r.resourceName).First(k => post.tile.GetPriceRatio(k) <= 0);
        hold.Clear();
        hold.Add(sold, 10, Stack(sold));
        hold.Add(unsellable, 3, Stack(unsellable));
        // The extra money lets the player pay for the purchase. Gold, tax and tradeMoneySpent are
        // read afterwards as baselines.
        s.resources.ChangeMoneyBy(1000);
        int gold = s.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD);
        float tax = post.tile.getTaxRatio(s);
        int spent = post.tile.tradeMoneySpent, confirmed = 0;

        cc.OpenTradeExchange(s.getPlayerShip(), Vector3.zero, post, Vector3.zero, Vector3.zero, (p, ship) => confirmed++, null);
        Panel(post.tile.tileItems).GetSlot(0).onClick.Invoke();
        // The hold's move button sends only sellable goods: the 10 sold units leave and the 3
        // unsellable units stay.
        Panel(hold).moveButton.onClick.Invoke();
        Assert.Equal(3, hold.CountAmount(unsellable));
        Assert.Equal(0, hold.CountAmount(sold));
        Panel(post.exchangeContainerPlayerSelling).confirmButton.onClick.Invoke();

        // Sales are priced net of tax and purchases at full price. Example: sold price 20, tax
        // 0.1, bought price 30 gives -10·18 + 5·30 = -30. The player gains 30 gold and the post's
        // money drops to 970.
        int sum = Mathf.RoundToInt(-10 * (post.tile.getPrice(sold) * (1f - tax)) + 5 * post.tile.getPrice(bought));
        Assert.Equal(1, confirmed);
        Assert.Equal(5, hold.CountAmount(bought));
        Assert.Equal(10, post.tile.tileItems.CountAmount(sold));
        Assert.Equal(0, post.tile.tileItems.CountAmount(bought));
        Assert.Equal(gold - sum, s.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
        Assert.Equal(1000 + sum, post.tile.moneyleft);
        // tradeMoneySpent grows by the volume of both directions, not by the net. With the numbers
        // above it rises by 180 + 150 = 330.
        Assert.Equal(spent + Mathf.RoundToInt(10 * (post.tile.getPrice(sold) * (1f - tax))) + 5 * post.tile.getPrice(bought), post.tile.tradeMoneySpent);
        Assert.True(FactionPanel.activeFactionPanel.gameObject.activeSelf);
        // The confirmed purchase is recorded in the player's average-price table with amount 5.
        Assert.Equal(5, Economy.GetAveragePurchasePrice(s.economy.averagePricingTablePlayer, bought).amount);
        Assert.False(MenuManager.currentManager.hasMenuOpen());

        int cancelled = 0;
        gold = s.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD);
        cc.OpenTradeExchange(s.getPlayerShip(), Vector3.zero, post, Vector3.zero, Vector3.zero, (p, ship) => confirmed++, (p, ship) => cancelled++);
        // Slots are found by key because the first trade reordered the containers. Empty slots are
        // null, so they are skipped.
        Panel(hold).GetSlot(hold.currentItems.FindIndex(i => i != null && i.key == bought)).onClick.Invoke();
        Panel(post.tile.tileItems).GetSlot(post.tile.tileItems.currentItems.FindIndex(i => i != null && i.key == sold)).onClick.Invoke();
        // Clicking the post's slot takes all 10 sold units out of the post's stock into the
        // pending exchange.
        Assert.Equal(0, post.tile.tileItems.CountAmount(sold));
        // Cancel must undo both pending sides. The hold keeps its 5, the post gets its 10 back,
        // both exchange containers end empty and gold is unchanged. Only the cancel callback runs,
        // so confirmed stays at 1.
        Panel(hold).cancelButton.onClick.Invoke();

        Assert.Equal((1, 1), (confirmed, cancelled));
        Assert.Equal(5, hold.CountAmount(bought));
        Assert.Equal(10, post.tile.tileItems.CountAmount(sold));
        Assert.True(post.exchangeContainerPlayerBuying.IsEmpty() && post.exchangeContainerPlayerSelling.IsEmpty());
        Assert.Equal(gold, s.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
    }

    [Fact]
    public void MarketTakesGoodsAtTheChosenPriceAndCancelReturnsThem()
    {
        ContainerControls cc = Island(out GameSession s);
        ResourceContainer hold = s.getPlayerShip().mainShipContainer;
        hold.Clear();
        hold.Add("res_wood", 10, Stack("res_wood"));
        // The market wraps a fresh six-slot container.
        var market = new Market(new ResourceContainer(6));
        int confirmed = 0, cancelled = 0;

        cc.OpenTrade(s.getPlayerShip(), Vector3.zero, market, Vector3.zero, (m, ship) => confirmed++, (m, ship) => cancelled++);
        // One click on the hold's first slot moves all 10 wood into the market.
        Panel(hold).GetSlot(0).onClick.Invoke();
        Assert.Equal(10, market.resourceContainer.CountAmount("res_wood"));
        PriceSetter setter = cc.priceSetter.GetComponent<PriceSetter>();
        // The slider maps 0..1 onto a range from the rounded demand-adjusted base price to double
        // that price. Example: base 10 and demand 1.2 give 12..24, and 0.75 yields 12 +
        // round(12·0.75) = 21.
        setter.priceSlider.value = 0.75f;
        setter.ValueConfirmed();
        float price = ResourceLoader.activeLoader.resourceDictionary["res_wood"].basePriceBronzeCoins * s.economy.GetDemandRatio("res_wood");
        int low = Mathf.RoundToInt(price), high = Mathf.RoundToInt(price * 2);
        Assert.Equal(low + Mathf.RoundToInt((high - low) * 0.75f), market.GetPrice(0));
        Assert.True(Panel(market.resourceContainer).gameObject.activeInHierarchy);
        // Confirm leaves the goods in the market and runs only the confirm callback.
        Panel(market.resourceContainer).confirmButton.onClick.Invoke();
        Assert.Equal((1, 10), (confirmed, market.resourceContainer.CountAmount("res_wood")));

        cc.OpenTrade(s.getPlayerShip(), Vector3.zero, market, Vector3.zero, (m, ship) => confirmed++, (m, ship) => cancelled++);
        // Reopening and cancelling returns all 10 wood to the hold, empties the market and closes
        // every menu.
        Panel(market.resourceContainer).cancelButton.onClick.Invoke();
        Assert.Equal(1, cancelled);
        Assert.Equal(10, hold.CountAmount("res_wood"));
        Assert.True(market.resourceContainer.IsEmpty());
        Assert.False(MenuManager.currentManager.hasMenuOpen());
    }

    [Fact]
    public void StorageDonationViewAndMarksMoveAndShowGoods()
    {
        ContainerControls cc = Island(out GameSession s);
        ResourceContainer hold = s.getPlayerShip().mainShipContainer;
        hold.Clear();
        hold.Add("res_wood", 10, Stack("res_wood"));
        hold.Add("res_stone", 4, Stack("res_stone"));
        var storage = new ResourceContainer(8);
        int closed = 0;

        cc.OpenStorageExchange(hold, Vector3.zero, Vector3.zero, storage, () => closed++);
        Panel(hold).GetSlot(0).onClick.Invoke();
        Assert.Equal((0, 10), (hold.CountAmount("res_wood"), storage.CountAmount("res_wood")));
        Panel(storage).GetSlot(0).onClick.Invoke();
        // After the storage slot click and then its move button, everything from the hold ends up
        // in storage: 10 wood and 4 stone.
        Panel(storage).moveButton.onClick.Invoke();
        Assert.Equal((0, 0, 10, 4), (hold.CountAmount("res_wood"), hold.CountAmount("res_stone"), storage.CountAmount("res_wood"), storage.CountAmount("res_stone")));

        // A right click sent through the slot's EventTrigger marks the item. Child 1 of a slot's
        // button is the mark, which is shown for marked wood and hidden for stone.
        Panel(storage).GetButtonObject(0).GetComponent<EventTrigger>().OnPointerClick(new PointerEventData(null) { button = PointerEventData.InputButton.Right });
        Assert.Contains("res_wood", s.markedItems);
        Assert.True(Panel(storage).GetButtonObject(0).transform.GetChild(1).gameObject.activeSelf);
        Assert.False(Panel(storage).GetButtonObject(1).transform.GetChild(1).gameObject.activeSelf);
        Panel(storage).cancelButton.onClick.Invoke();
        Assert.Equal(1, closed);

        var donations = new ResourceContainer(8);
        // Storage is now the giving side. Clicking slot 1 (stone) moves 4 stone, and confirm hands
        // it over and runs the same close callback, bringing closed to 2.
        cc.OpenDonationExchange(storage, Vector3.zero, Vector3.zero, donations, () => closed++);
        Panel(storage).GetSlot(1).onClick.Invoke();
        Panel(donations).confirmButton.onClick.Invoke();
        Assert.Equal((2, 4), (closed, donations.CountAmount("res_stone")));

        // In the single-storage view, a slot click doesn't move goods, and hovering shows the
        // item's translated name in some text.
        cc.ViewSingleStorage(storage, Vector3.zero, "ship_storage", () => closed++);
        ResourceContainerUI view = Panel(storage);
        view.GetSlot(0).onClick.Invoke();
        view.GetButtonObject(0).GetComponent<EventTrigger>().OnPointerEnter(null);
        Assert.Equal(10, storage.CountAmount("res_wood"));
        Assert.Contains(Object.FindObjectsOfType<TMPro.TextMeshProUGUI>(), t => t.text == TranslationHandler.Translate("res_wood"));
        // The static right-click handler, called directly on the already marked wood, unmarks it
        // and hides its mark.
        ContainerControls.OnRightClick(view, 0, 10);
        Assert.DoesNotContain("res_wood", s.markedItems);
        Assert.False(view.GetButtonObject(0).transform.GetChild(1).gameObject.activeSelf);
        view.cancelButton.onClick.Invoke();
        Assert.Equal(3, closed);
        Assert.False(MenuManager.currentManager.hasMenuOpen());
    }
}
