using UnityEngine;

/// <summary>
/// Bazaar handler: the captain puts goods from the hold on a stall at chosen prices; the day's visitors buy from it
/// as they buy from a caravan there (CaravanActions.CaravanBazaarSell), and what they leave goes back to the hold.
/// </summary>
public class MarketProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    private MarketTileStruct market;

    public static GameObject marketDescPrefab = null;

    public MarketProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        market = relatedStruct as MarketTileStruct;
        if (marketDescPrefab == null)
        {
            marketDescPrefab = (GameObject)Resources.Load("buildinginfo/market", (typeof(GameObject)));
        }
    }

    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        BuildingProcessor.BuildingOptionList ol = new BuildingProcessor.BuildingOptionList(TranslationHandler.Translate("ixnenex_bazaar"), this.tile);
        ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("sell_order"), new BuildingOption.Callback(StartSelling)));
        return ol;
    }

    public void StartSelling()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(new MenuManager.OnActionCallback(() => {
            LocalMapScene.instance.StopDockingAnimation();
            LocalMapScene.instance.sceneControls.containerControls.OpenTrade(Profile.getInstance().activeSession.getPlayerShip(), new Vector3(150, -200),
                new Market(new ResourceContainer(TradePostTileStruct.CONTAINER_SIZE)), new Vector3(715, -200), SellToVisitors, null);
        }));
    }

    /// <summary>
    /// Each of today's visitors takes 1 or 2 units of a random stall slot at that slot's price.
    /// </summary>
    public void SellToVisitors(Market stall, ShipData ship)
    {
        GameSession session = Profile.getInstance().activeSession;
        int population = market.GetPeopleAmountAt(session.timer.day);
        int money = 0;
        for (int i = 0; i < population && !stall.resourceContainer.IsEmpty(); i++)
        {
            int slot = stall.resourceContainer.GetRandomItemIndex();
            ResourceContainer.StoredItem soldItem = stall.resourceContainer.RemoveAt(slot, Random.Range(1, 3));
            money += Mathf.RoundToInt(soldItem.amount * stall.GetPrice(slot) * (1f + session.captain.gameSkills.availableSkills[GameSkills.MARKET_PRICE_SKILL_ID].getPercentageBasedOnLevelEffects()));
            session.economy.IncreaseSupply(soldItem.key, soldItem.amount);
        }
        stall.resourceContainer.MoveItems(ship.mainShipContainer);
        if (money != 0)
        {
            session.resources.ChangeMoneyBy(money);
            EffectDirector.activeDirector.FlyUpCoins(LocalMapScene.instance.islandRenderer.islandList[tile.tileId], EffectDirector.activeDirector.uiGoldPanel, 7);
        }
    }

    public GameObject getDescriptor()
    {
        GameObject ob = IxnenexPoolManager.Create(marketDescPrefab, Vector3.zero, Quaternion.identity);
        ob.GetComponentInChildren<MarketInfoDisplay>().Init(market);
        return ob;
    }
}
