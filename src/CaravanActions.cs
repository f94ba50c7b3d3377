/*
 * Static steps a caravan ship runs at a route stop. Each step finds the first building of one kind
 * on the stop's island through the active session, then moves goods, money or water between that
 * building and the ship's hold. The two selling steps store the day on the route point, so they
 * act at most once per day, and they return whether the ship is finished there. The other steps
 * act on every call and return nothing. Money earned or spent goes both to the session's resources
 * and to the building through MakeMoney.
 */
using UnityEngine;
using UnityEngine.Assertions.Must;

public static class CaravanActions
{
    /// <summary>
    /// Sells each item listed on the route point to the island's trade post, limited by the post's
    /// remaining money. Returns true only when the hold no longer has any of those items.
    /// </summary>
    public static bool CaravanSell(int day, ShipData ship, ShipRoute.TradeRoutePoint trp)
    {
        // A second call on the same day does nothing and reports not done, so the ship stays at
        // the stop.
        if (day == trp.lastDayChecked) return false;
        trp.lastDayChecked = day;
        
        GameSession activeSession = Profile.getInstance().activeSession;
        TradePostTileStruct tradePostStruct = activeSession.currentMap.islands[trp.targetIslandId].GetFirstTileWithType("ixnenex_tradepost") as TradePostTileStruct;
        int money = 0;
        float taxRatio = tradePostStruct.getTaxRatio(Profile.getInstance().activeSession);
        foreach (ResourceContainer.StoredItem item in trp.resourcesInvolved.currentItems)
        {
            if (item != null)
            {
                int prc = tradePostStruct.getPrice(item.key);
                // Integer division caps the amount by what the post can still pay: with 100 money
                // left and a price of 30, at most 3 units sell.
                int maxAm = tradePostStruct.moneyleft / prc;
                int itSold = ship.mainShipContainer.RemoveItem(item.key, maxAm);
                
                if (itSold > 0)
                {
                    // toPos is the gross value taken from the post's money, and the player gets it
                    // after tax: 90 at a tax ratio of 0.2 gives 72.
                    int toPos = itSold * prc;
                    tradePostStruct.moneyleft -= toPos; // set trade post weather money
                    money += Mathf.RoundToInt(toPos * (1-taxRatio));
                    // money adds up the same rounded after-tax amounts credited here, so MakeMoney
                    // later receives the player's share, not the gross.
                    activeSession.resources.ChangeMoneyBy(Mathf.RoundToInt(toPos * (1-taxRatio)));
                }
            }
        }

        // Checked after selling: any listed item still in the hold, for example because the post
        // ran out of money, keeps the ship at the stop.
        bool done = true;
        foreach (ResourceContainer.StoredItem item in trp.resourcesInvolved.currentItems)
        {
            if (item != null && item.key != null && ship.mainShipContainer.hasItem(item.key))
            {
                done = false;
                break;
            }
        }
        
        if (money != 0)
            tradePostStruct.MakeMoney(money);

        return done;
    }

    /// <summary>
    /// Sells random goods from the hold at the island's market, one sale per person present that
    /// day. Returns true once the hold is empty.
    /// </summary>
    public static bool CaravanBazaarSell(int day, ShipData ship, ShipRoute.RoutePoint trp)
    {
        // An empty hold counts as finished before the day check, so this returns true even on a
        // repeated day.
        if (ship.mainShipContainer.IsEmpty()) return true;
        
        if (day == trp.lastDayChecked) return false;
        trp.lastDayChecked = day;
        
        GameSession activeSession = Profile.getInstance().activeSession;
        MarketTileStruct market = activeSession.currentMap.islands[trp.targetIslandId].GetFirstTileWithType("ixnenex_market") as MarketTileStruct;

        int population = market.GetPeopleAmountAt(day);

        int money = 0;
        
        for (int i = 0; i < population; i++)
        {
            int amToTake = UnityEngine.Random.Range(1, 3); //1 or 2
            ResourceContainer.StoredItem soldItem = ship.mainShipContainer.RemoveAt(ship.mainShipContainer.GetRandomItemIndex(), amToTake);
            
            float estimatedDemandRatio = activeSession.economy.GetDemandRatio(soldItem.key);
            // The unit price is the resource's base bronze price times the economy's demand ratio:
            // base 10 at a ratio of 1.5 rounds to 15.
            int priceOfSingleUnit = Mathf.RoundToInt(ResourceLoader.activeLoader.resourceDictionary[soldItem.key].basePriceBronzeCoins * estimatedDemandRatio);
           
            // The market price skill raises each sale by its percentage: 2 units at 15 with a 0.1
            // bonus give 33. Each sale also lowers the player's average pricing entry and raises
            // the economy's supply of that key.
            money += Mathf.RoundToInt(soldItem.amount * priceOfSingleUnit * (1f + activeSession.captain.gameSkills.availableSkills[GameSkills.MARKET_PRICE_SKILL_ID].getPercentageBasedOnLevelEffects()));
            Economy.ReduceItemAmount(activeSession.economy.averagePricingTablePlayer, soldItem.key, soldItem.amount);
            activeSession.economy.IncreaseSupply(soldItem.key, soldItem.amount);
            
            // Stopping here means any remaining buyers that day get nothing.
            if (ship.mainShipContainer.IsEmpty()) break; // why not...
        }

        if (money != 0)
        {
            activeSession.resources.ChangeMoneyBy(money);
            market.MakeMoney(money);
        }

        return ship.mainShipContainer.IsEmpty(); // return value should be checked in PlayerShipMonoBehavior::CaravanTickOnRoutePoint()
    }

    /// <summary>
    /// Moves the hold into the island's storage building, or into its mansion when there is no
    /// storage; with neither building, nothing moves.
    /// </summary>
    public static void CaravanStore(ShipData ship, ShipRoute.RoutePoint trp)
    {
        GameSession activeSession = Profile.getInstance().activeSession;
        IslandTileStruct storage = activeSession.currentMap.islands[trp.targetIslandId].GetFirstTileWithType("ixnenex_storage");
        if (storage != null)
        {
            StorageTileStruct storageStruct = storage as StorageTileStruct;
            ship.mainShipContainer.MoveItemsIfPossible(storageStruct.inventory);
        }
        else
        {
            storage = activeSession.currentMap.islands[trp.targetIslandId].GetFirstTileWithType("ixnenex_mansion");
            if (storage != null)
            {
                MansionTileStruct mansionStruct = storage as MansionTileStruct;
                ship.mainShipContainer.MoveItemsIfPossible(mansionStruct.inventory);
            }
        }
    }

    /// <summary>
    /// Loads each listed item, in its listed amount, from the island's storage into the hold;
    /// islands without a storage are skipped.
    /// </summary>
    public static void CaravanTake(ShipData ship, ShipRoute.TradeRoutePoint trp)
    {
        GameSession activeSession = Profile.getInstance().activeSession;
        
        StorageTileStruct takeFrom = activeSession.currentMap.islands[trp.targetIslandId].GetFirstTileWithType("ixnenex_storage") as StorageTileStruct;
        if (takeFrom != null)
        {
            for (int i = 0; i < trp.resourcesInvolved.currentItems.Count; ++i)
            {
                if (trp.resourcesInvolved.currentItems[i] != null)
                {
                    string key = trp.resourcesInvolved.currentItems[i].key;
                    int amountToTake = trp.resourcesInvolved.currentItems[i].amount;

                    // The amount removed may be less than requested. If the hold cannot take all
                    // of it, the whole taken amount goes back to storage, so each item is loaded
                    // fully or not at all.
                    int taken = takeFrom.inventory.RemoveItem(key, amountToTake);
                    int maxStack = ResourceLoader.GetMaxStackSize(key);
                    if (ship.mainShipContainer.CanAddItem(key, taken, maxStack))
                        ship.mainShipContainer.Add(key, taken, maxStack);
                    else
                        takeFrom.inventory.Add(key, taken, maxStack);
                }
            }
        }
    }

    /// <summary>
    /// Passes the hold to the inn's bread and juice methods, then calls ProduceResource with each
    /// nonzero count they return.
    /// </summary>
    public static void CaravanSupplyInn(ShipData ship, ShipRoute.RoutePoint trp)
    {
        GameSession activeSession = Profile.getInstance().activeSession;

        InnTileStruct innTile = activeSession.currentMap.islands[trp.targetIslandId].GetFirstTileWithType("ixnenex_inn")
            as InnTileStruct;
        
        int breads = innTile.ProvideBread(ship.mainShipContainer);
        int juices = innTile.ProvideJuice(ship.mainShipContainer);

        if (breads != 0)
            innTile.ProduceResource("res_bread", breads);
        if (juices != 0)
            innTile.ProduceResource("res_apple_juice", juices);
    }

    /// <summary>
    /// Same pattern as the inn step, for wheat at the island's shipwreck building.
    /// </summary>
    public static void CaravanSupplyChicken(ShipData ship, ShipRoute.RoutePoint trp)
    {
        GameSession activeSession = Profile.getInstance().activeSession;

        ShipWreckChickenTileStruct chickenTile = activeSession.currentMap.islands[trp.targetIslandId].GetFirstTileWithType("ixnenex_shipwreck")
            as ShipWreckChickenTileStruct;
        
        int wheat = chickenTile.ProvideWheat(ship.mainShipContainer);

        if (wheat != 0)
            chickenTile.ProduceResource("res_wheat", wheat);
    }

    /// <summary>
    /// Fills the ship's water from the island's water tower, limited by what the tower has left. An
    /// island with a lake building instead fills the ship to its maximum and loses nothing.
    /// </summary>
    public static void CaravanTakeWater(ShipData ship, ShipRoute.RoutePoint trp)
    {
        GameSession activeSession = Profile.getInstance().activeSession;
        WaterTowerTileStruct waterTowerTile = activeSession.currentMap.islands[trp.targetIslandId].GetFirstTileWithType("ixnenex_watertower") as WaterTowerTileStruct;
        if (waterTowerTile != null)
        {
            // With 30 needed and 12 left in the tower, the ship gains 12 and the tower drops to 0.
            int neededWater = ship.getWaterNeeded();
            if (waterTowerTile.waterLeft < neededWater) 
                neededWater = (short)waterTowerTile.waterLeft;
            waterTowerTile.waterLeft -= neededWater;
            ship.waterStored += neededWater;
        }
        else
        {
            IslandTileStruct freshWaterIsland = activeSession.currentMap.islands[trp.targetIslandId].GetFirstTileWithType("ixnenex_lake_island");
            if (freshWaterIsland != null)
            {
                ship.waterStored = ship.getMaxWaterStored();
            }
        }
    }
    
    /// <summary>
    /// Pours the ship's water into the tower up to its free space: a tower of 100 holding 70 takes
    /// at most 30, or less if the ship carries less.
    /// </summary>
    public static void CaravanDeliverWater(ShipData ship, ShipRoute.RoutePoint trp)
    {
        GameSession activeSession = Profile.getInstance().activeSession;
        WaterTowerTileStruct waterTowerTile = activeSession.currentMap.islands[trp.targetIslandId].GetFirstTileWithType("ixnenex_watertower") as WaterTowerTileStruct;
        
        if (waterTowerTile != null)
        {
            int tankMissing = waterTowerTile.getMaxWater() - waterTowerTile.waterLeft;
            if (ship.waterStored < tankMissing) 
                tankMissing = ship.waterStored;
            if (tankMissing != 0)
            {
                waterTowerTile.waterLeft += tankMissing;
                ship.waterStored -= tankMissing;
            }
        }
    }


    /// <summary>
    /// Buys each listed item from the island's trade post with the player's gold. Each purchase is
    /// limited by the post's stock, by how many units the gold pays for, and by hold space. An item
    /// whose amount does not fit in the hold is skipped, not bought in part.
    /// </summary>
    public static void CaravanBuy(ShipData ship, ShipRoute.TradeRoutePoint trp)
    {
        GameSession activeSession = Profile.getInstance().activeSession;
        TradePostTileStruct tradePostStruct = activeSession.currentMap.islands[trp.targetIslandId].GetFirstTileWithType("ixnenex_tradepost") as TradePostTileStruct;
        int money = 0;
        foreach (ResourceContainer.StoredItem item in trp.resourcesInvolved.currentItems)
        {
            if (item == null) continue;
            Debug.Log("Caravan: trying to buy " + item.key);
            int amtAvailable = tradePostStruct.tileItems.CountAmount(item.key);
            if (amtAvailable <= 0) continue;
            
            int goldCost = tradePostStruct.getPrice(item.key);
            // Gold divided by the unit price gives the number the player can afford: 250 gold at
            // 40 each buys up to 6.
            int amToBuy = activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD) / goldCost;
            
            if (amToBuy > amtAvailable)
                amToBuy = amtAvailable;

            if (amToBuy <= 0) continue;
            
            int maxStackOfItem = ResourceLoader.GetMaxStackSize(item.key);
            if (!ship.mainShipContainer.CanAddItem(item.key, amToBuy, maxStackOfItem))
            {
                continue;
            }
            
            // RemoveItem's return is taken as the real amount in case the post held less than
            // counted; both the payment and the hold use it.
            amtAvailable = tradePostStruct.tileItems.RemoveItem(item.key, amToBuy);
            if (amtAvailable < amToBuy) amToBuy = amtAvailable;
            activeSession.resources.ChangeMoneyBy(-tradePostStruct.getPrice(item.key) * amToBuy);
            money += tradePostStruct.getPrice(item.key) * amToBuy;
            ship.mainShipContainer.Add(item.key, amToBuy, ResourceLoader.GetMaxStackSize(item.key));
            tradePostStruct.ProduceResource(item.key, amToBuy);
        }
        // Unlike the selling steps, the post's MakeMoney receives the negated total the player
        // paid.
        if (money != 0)
            tradePostStruct.MakeMoney(-money);
    }
}
