using System;
using System.Collections.Generic;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

using DG.Tweening;
using UnityEngine.TextCore;
using static ResourceHolder;

/// <summary>
/// One instance serves every container dialog; the Inspector fields below supply the canvas, the
/// prefabs, the overlay and the tooltip used by all modes.
/// </summary>
public class ContainerControls : MonoBehaviour {
    public GameObject mainCanvas;
    /// <summary>
    /// Overlay image driven by MarkActive and MarkInactive; while its raycastTarget is on, the
    /// overlay receives pointer raycasts aimed at the UI behind it.
    /// </summary>
    public Image containerOverlay;

    /// <summary>
    /// Optional parent for hover hints; when it is left null, every hover handler falls back to the
    /// EffectDirector's uiEffectHolder.
    /// </summary>
    public RectTransform hintHolder;

    /// <summary>
    /// The normal prefab is used for plain inventories; the exchange prefab is used for panels
    /// whose TradePendingContainer component is read by the confirm handlers.
    /// </summary>
    public GameObject normalContainerPrefab;
    public GameObject exchangeContainerPrefab;

    /// <summary>
    /// Signatures of the callbacks handed back to the caller on confirm or cancel; the market
    /// cancel path passes null for both arguments.
    /// </summary>
    public delegate void OnTradeConfirmed(Market targetTradePost, ShipData ship);
    public delegate void OnExchangeConfirmed(TradePost targetStorage, ShipData ship);
    public delegate void OnBuyConfirmed(GameObject parentObject, ShipData ship);
    
    /* trade references */
    private ShipData activeShip;
    /// <summary>
    /// The ship's main container in market and trade-post modes, or the ship container passed in
    /// storage and donation modes; click handlers move items into and out of it directly.
    /// </summary>
    private ResourceContainer tradeContainerShip;
    /// <summary>
    /// Panel for the ship side. Every mode reuses this field, and the single-storage view uses it
    /// for its only panel.
    /// </summary>
    private ResourceContainerUI shipUi;
    private Market activeTradePost;
    /// <summary>
    /// The other side of the exchange: the market's container, the trade post tile's items, or a
    /// storage or donation container, depending on which Open method ran last.
    /// </summary>
    private ResourceContainer tradeContainerIsland;
    /// <summary>
    /// Panel for the island or merchant side; in caravan mode it shows the original storage
    /// instead.
    /// </summary>
    private ResourceContainerUI islandUi;
    /// <summary>
    /// Set by OpenTrade and invoked through a null-conditional call by ConfirmTrade or CancelTrade,
    /// so a null callback is allowed.
    /// </summary>
    private OnTradeConfirmed tradeConfirmedCallback;
    private OnTradeConfirmed tradeCancelledCallback;
    
    /* buy references */
    private OnBuyConfirmed buyConfirmedCallback;
    private OnBuyConfirmed sellConfirmedCallback;
    
    /// <summary>
    /// Trade post of the current exchange; hover handlers, click handlers and ConfirmTradeExchange
    /// read its tile for prices, price ratios, money left and tax.
    /// </summary>
    [HideInInspector] 
    public TradePost activeStorage;
    /// <summary>
    /// Menu carrying the PriceSetter component that opens when the player puts an item kind the
    /// market does not yet hold into the market.
    /// </summary>
    public GamepadMultiRowMenu priceSetter;
    
    /// <summary>
    /// Set by OpenTradeExchange. ConfirmTradeExchange and CancelTradeExchange call these without a
    /// null check, so OpenTradeExchange must have received non-null callbacks.
    /// </summary>
    private OnExchangeConfirmed exchangeConfirmedCallback;
    private OnExchangeConfirmed exchangeCancelledCallback;
    
    /// <summary>
    /// Invoked first by CloseStorage, while both panels are still open.
    /// </summary>
    private Util.VoidCallback storageClosedCallback;
    /// <summary>
    /// Basket for items the player takes from the merchant or trade post; it is created by
    /// OpenTradeExchange or OpenPurchaseExchange.
    /// </summary>
    [HideInInspector] 
    public ResourceContainerUI exchangeContainerUIPlayerBuying;

    /// <summary>
    /// Tile passed to OpenCaravanExchange. Its price ratios drive the caravan hover prices, and
    /// when it is null no caravan panels are opened.
    /// </summary>
    private TradePostTileStruct caravanTileStruct;
    private Util.VoidCallback caravanActionDoneCallback;
    private Util.VoidCallback storageDoneCallback;
    /// <summary>
    /// Basket for items the player offers to the trade post. Its TradePendingContainer holds the
    /// running sum for both directions of a trade-post exchange.
    /// </summary>
    [HideInInspector] 
    public ResourceContainerUI exchangeContainerUIPlayerSelling;

    /// <summary>
    /// Tooltip shown with most sessions, holding a title and description. Every close path hides it
    /// again except CloseViewStorage, whose open method never shows it.
    /// </summary>
    public StorageTooltip exchangeInfo;
    
    /// <summary>
    /// Resource definitions that supply stack sizes, icons and base prices for moved items.
    /// </summary>
    public ResourceLoader resourceAssets;


    /// <summary>
    /// Takes a panel from IxnenexPoolManager, parents it to mainCanvas at the given anchored
    /// position and initialises it with the container, the session's marked items and the handlers.
    /// OnRightClick is always passed as the right-click handler, so marking works in every mode.
    /// The border callbacks are cleared before the menu is opened, so callers must link navigation
    /// after this returns.
    /// </summary>
    private ResourceContainerUI OpenContainer(string header, ResourceContainer container, Vector3 canvasPos,
        ResourceContainerUI.ResourceContainerAction onClick, ResourceContainerUI.ResourceContainerAction onHover,
        ResourceContainerUI.NormalButtonCallback _confirm, ResourceContainerUI.NormalButtonCallback _move, ResourceContainerUI.NormalButtonCallback _cancel, GameObject containerPrefab, bool enableButtons, int maxW = -1, bool hideText = false) {
        var cont = IxnenexPoolManager.Create(containerPrefab, transform.position, Quaternion.identity);
        cont.transform.SetParent(mainCanvas.transform);
        (cont.transform as RectTransform).anchoredPosition = canvasPos;
        var rcui = cont.GetComponent<ResourceContainerUI>();
        rcui.Init(header, container, resourceAssets, Profile.getInstance().activeSession.markedItems, maxW, onClick, 
            OnRightClick, onHover, _confirm, _cancel,
            _move, enableButtons, hideText: hideText);
        rcui.containerMenu.ClearBorderCallbacks();
        MenuManager.AttemptOpen(rcui.containerMenu, true);
        return rcui;
    }

    /// <summary>
    /// Opens the panel's menu through MenuManager and then closes it. The object is not returned to
    /// the pool here, so every caller follows this with IxnenexPoolManager.Return.
    /// </summary>
    public void CloseContainer(ResourceContainerUI rcui) {
        MenuManager.AttemptOpen(rcui.containerMenu, true);
        MenuManager.AttemptClose(rcui.containerMenu);
    }

    /// <summary>
    /// Opens the market dialog: the market panel lists the market's container and the ship panel
    /// lists the cargo. Both panels confirm with ConfirmTrade and cancel with CancelTrade. Only the
    /// market panel has its buttons enabled, and the ship panel gets maxW 5. Moving cargo into the
    /// market puts it on sale, and a new item kind opens the price setter.
    /// </summary>
    public void OpenTrade(ShipData ship, Vector3 shipCanvasPos, Market tradePost, Vector3 tradeCanvasPos,
        OnTradeConfirmed _tradeConfirmedCb, OnTradeConfirmed _tradeCancelledCb) {
        activeShip = ship;
        tradeContainerShip = ship.mainShipContainer;
        activeTradePost = tradePost;
        tradeContainerIsland = tradePost.resourceContainer;
        islandUi = OpenContainer(TranslationHandler.Translate("items_to_sell"), tradeContainerIsland, tradeCanvasPos,
            PressedXTradeIslandContainer, OnMarketSoldItemHover, ConfirmTrade, null,
            CancelTrade, normalContainerPrefab, true);
        
        shipUi = OpenContainer(TranslationHandler.Translate("ship_storage"), tradeContainerShip, shipCanvasPos,
            PressedXTradeShipContainer, OnShipMarketHover, ConfirmTrade, null,
            CancelTrade, normalContainerPrefab,false,5);
        
        MarkActive();
        exchangeInfo.gameObject.SetActive(true);
        exchangeInfo.Set(TranslationHandler.Translate("bazaar_tooltip"),
            TranslationHandler.Translate("bazaar_desc"));

        // Going right from the ship panel opens the market panel, and going left from the market
        // panel opens the ship panel. Both panels must already exist, because each event captures
        // its target menu.
        shipUi.containerMenu.onRightBorderReached = PrepareNavigationEvent(islandUi.containerMenu);
        islandUi.containerMenu.onLeftBorderReached = PrepareNavigationEvent(shipUi.containerMenu);

        tradeConfirmedCallback = _tradeConfirmedCb;
        tradeCancelledCallback = _tradeCancelledCb;
    }

    /// <summary>
    /// Shows the overlay through FadeUtil and turns its raycasting on; MarkInactive calls FadeOutBg
    /// with a different argument set and turns raycasting off.
    /// </summary>
    private void MarkActive() {
        FadeUtil.FadeOutBg(containerOverlay.gameObject, 0.25f, 0.5f);
        containerOverlay.raycastTarget = true;
    }

    private void MarkInactive() {
        FadeUtil.FadeOutBg(containerOverlay.gameObject, 0.25f, 0, 0.5f);
        containerOverlay.raycastTarget = false;
    }

    /// <summary>
    /// Hovering over ship cargo in market mode shows a sell hint with a demand bar. The fill is the
    /// economy's demand ratio divided by 1.33: a ratio of 0.665 gives 0.5, and a ratio of 1.33
    /// fills the bar, since Unity's Image clamps fillAmount to the range 0 to 1.
    /// </summary>
    public void OnShipMarketHover(ResourceContainerUI container, int slotNum, int amount) {
        
        var hint = EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.priceHintPrefabWithDemand, 
            hintHolder == null ? EffectDirector.activeDirector.uiEffectHolder.transform as RectTransform:hintHolder, 
            container.GetSlotButtonPosition(slotNum), 
            TranslationHandler.Translate(container.currentContainer.GetItemAt(slotNum).key), TranslationHandler.Translate("sell_item"),
            true, buttonPos: container.GetButtonObject(slotNum).transform as RectTransform, hintPos: new Vector2(0.5f, -2.5f));
        hint.GetComponentInChildren<PriceHintDemand>().demandBarFill.fillAmount = Profile.getInstance().activeSession.economy.GetDemandRatio( container.currentContainer.GetItemAt(slotNum).key)/1.33f;
    }

    /// <summary>
    /// For market items, shows the market price looked up by slot index, so the price follows the
    /// slot the item sits in. When the player has an average purchase price recorded for the key,
    /// the average-cost variant is used and its label shows that price to one decimal, so 12.46
    /// becomes "12.5".
    /// </summary>
    public void OnMarketSoldItemHover(ResourceContainerUI container, int slotNum, int amount) {
        var averageAmountBoughtForPlayer = Economy.GetAveragePurchasePrice(Profile.getInstance().activeSession.economy.averagePricingTablePlayer, container.currentContainer.GetItemAt(slotNum).key);
        if (averageAmountBoughtForPlayer == null) {
            EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.priceHintPrefab, 
                hintHolder == null ? EffectDirector.activeDirector.uiEffectHolder.transform as RectTransform:hintHolder,
                container.GetSlotButtonPosition(slotNum), 
                TranslationHandler.Translate(container.currentContainer.GetItemAt(slotNum).key), activeTradePost.GetPrice(slotNum).ToString(), 
                true, buttonPos: container.GetButtonObject(slotNum).transform as RectTransform, hintPos: new Vector2(0.5f, -2.5f));
        }
        else {
            var hint = EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.priceHintPrefabWithAverageCosts, 
                hintHolder == null ? EffectDirector.activeDirector.uiEffectHolder.transform as RectTransform:hintHolder, container.GetSlotButtonPosition(slotNum), 
                TranslationHandler.Translate(container.currentContainer.GetItemAt(slotNum).key), activeTradePost.GetPrice(slotNum).ToString(),
                true, buttonPos: container.GetButtonObject(slotNum).transform as RectTransform, hintPos: new Vector2(0.5f, -2.5f));
            hint.GetComponentInChildren<PriceHintAvgCosts>().priceLabel.text = averageAmountBoughtForPlayer.averagePrice.ToString("F1");
        }
    }

    /// <summary>
    /// Moves the clicked amount from the market back to the ship. The item is removed first; if the
    /// ship cannot take it, the same key and amount are added back to the market and a full-storage
    /// toast appears.
    /// </summary>
    public void PressedXTradeIslandContainer(ResourceContainerUI container, int slotNum, int amount) {
        var item = tradeContainerIsland.RemoveAt(slotNum, amount);
        if (item != null) {
            var maxStackSize = resourceAssets.GetResource(item.key).maxStackSize;
            if (tradeContainerShip.CanAddItem(item.key, item.amount, maxStackSize)) {
                tradeContainerShip.Add(item.key, item.amount, maxStackSize);
            } else {
                tradeContainerIsland.Add(item.key, item.amount, maxStackSize);
                ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("storage_container_full"));
            }
        }
    }

    /// <summary>
    /// Always returns false, so each click handler that checks it goes on to its move logic.
    /// </summary>
    private bool assertObjectSelectionExit(GameObject newObject) {
        return false;
    }

    /// <summary>
    /// Moves cargo from the ship into the market. A key the market already holds is simply stacked.
    /// For a new key, the price setter opens only if Add placed at least part of the amount
    /// (record.notAdded below item.amount), and it targets record.firstIndex, the slot whose price
    /// will be set.
    /// </summary>
    public void PressedXTradeShipContainer(ResourceContainerUI container, int slotNum, int amount) {
        var item = tradeContainerShip.RemoveAt(slotNum, amount);
        if (item != null) {
            // hasItem is read before the Add, because after the Add the key would always be
            // present.
            var hasItem = tradeContainerIsland.hasItem(item.key);
            var maxStackSize = resourceAssets.GetResource(item.key).maxStackSize;
            if (tradeContainerIsland.CanAddItem(item.key, item.amount, maxStackSize)) {
                if (hasItem) tradeContainerIsland.Add(item.key, item.amount, maxStackSize);
                else {
                    var record = tradeContainerIsland.Add(item.key, item.amount, maxStackSize);
                    if (record.notAdded < item.amount) {
                        var psc = priceSetter.GetComponent<PriceSetter>();
                        var demand = Profile.getInstance().activeSession.economy.GetDemandRatio(item.key);
                        // Prices scale the base bronze price by current demand and are rounded: a
                        // base of 10 at demand 1.2 gives a default of 12 and a maximum of
                        // round(10*2*1.2) = 24.
                        var defCost = Mathf.RoundToInt(resourceAssets.resourceDictionary[item.key].basePriceBronzeCoins  * demand);
                        var maxCost = Mathf.RoundToInt(resourceAssets.resourceDictionary[item.key].basePriceBronzeCoins  * 2 * demand);
                        // ConfirmPrice stores the chosen price at that slot, and CancelPrice takes
                        // the item back to the ship.
                        psc.Init(0.5f, defCost, maxCost, record.firstIndex, 
                            resourceAssets.GetResource(item.key).icon, 
                            ConfirmPrice, CancelPrice);
                    }
                }
            } else {
                tradeContainerShip.Add(item.key, item.amount, maxStackSize);
                ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("storage_container_full"));
            }
        }
    }

    /// <summary>
    /// Calls MoveItems from the market container to the ship container before closing, then reports
    /// the cancellation with a null market and a null ship.
    /// </summary>
    public void CancelTrade() {
        EffectDirector.activeDirector.HideHint();
        islandUi.currentContainer.MoveItems(shipUi.currentContainer);
        CloseContainer(shipUi);
        IxnenexPoolManager.Return(shipUi.gameObject);
        CloseContainer(islandUi);
        IxnenexPoolManager.Return(islandUi.gameObject);
        MarkInactive();
        exchangeInfo.gameObject.SetActive(false);
        tradeCancelledCallback?.Invoke(null, null);
    }

    /// <summary>
    /// Leaves both containers as they are, closes and pools both panels, and reports the market and
    /// ship to the confirm callback.
    /// </summary>
    public void ConfirmTrade() {
        EffectDirector.activeDirector.HideHint();
        CloseContainer(shipUi);
        IxnenexPoolManager.Return(shipUi.gameObject);
        CloseContainer(islandUi);
        IxnenexPoolManager.Return(islandUi.gameObject);
        MarkInactive();
        exchangeInfo.gameObject.SetActive(false);
        tradeConfirmedCallback?.Invoke(activeTradePost, activeShip);
    }




    /// <summary>
    /// index is the slot handed to the price setter, which is record.firstIndex in
    /// PressedXTradeShipContainer.
    /// </summary>
    public void ConfirmPrice(int index, PriceSetter.PriceSetting setting) {
        activeTradePost.SetPrice(index, setting);
    }

    /// <summary>
    /// Requests 999999 from the stack at index, then adds whatever RemoveAt returns to the ship
    /// using that resource's stack size.
    /// </summary>
    public void CancelPrice(int index, PriceSetter.PriceSetting setting) {
        var removedItem = tradeContainerIsland.RemoveAt(index, 999999);
        tradeContainerShip.Add(removedItem.key, removedItem.amount, ResourceLoader.GetMaxStackSize(removedItem.key));
    }

    /// <summary>
    /// Builds a fresh UnityEvent whose only listener opens targetMenu. Assigning it replaces the
    /// menu's earlier border event, so calling this again does not stack listeners.
    /// </summary>
    UnityEvent PrepareNavigationEvent(GamepadMultiRowMenu targetMenu) {
        UnityEvent borderEvent = new UnityEvent();
        borderEvent.AddListener(() => {MenuManager.AttemptOpen(targetMenu, true);});
        return borderEvent;
    }

    /// <summary>
    /// The overlay, tooltip and caravan fields are set even when _activeStorage is null; in that
    /// case no panels are opened. Both panels move items with PressedXStorageContainerCaravan and
    /// confirm with CloseCaravanExchange.
    /// </summary>
    public void OpenCaravanExchange(ResourceContainer originalStorage, ResourceContainer targetStorage,
        Vector3 originalStoragePos, Vector3 targetStoragePos, string header_key, TradePostTileStruct _activeStorage,
        Util.VoidCallback _caravanActionDoneCallback, bool hideText = false) {
        MarkActive();
        exchangeInfo.gameObject.SetActive(true);
        caravanTileStruct = _activeStorage;
        caravanActionDoneCallback = _caravanActionDoneCallback;
        
        // The panels open, and are linked, only when a tile is given.
        if (caravanTileStruct != null) {
            // The original-storage panel has no cancel handler and its buttons are disabled. The
            // target panel enables its buttons, and its move button calls
            // MoveIfPossibleIslandToShip, which pulls from the original storage.
            islandUi = OpenContainer(TranslationHandler.Translate("merchant_storage"), originalStorage, originalStoragePos,
                PressedXStorageContainerCaravan, OnCaravanTradepostWindowHover, CloseCaravanExchange, null,
                null, normalContainerPrefab,false, 3, hideText);

            shipUi = OpenContainer(TranslationHandler.Translate(header_key), targetStorage, targetStoragePos,
                PressedXStorageContainerCaravan, OnCaravanTradepostWindowHover, CloseCaravanExchange,
                MoveIfPossibleIslandToShip,null, normalContainerPrefab, true,5, hideText);
            // The target panel is reached by going right from the original panel, and the original
            // panel by going left from the target.
            shipUi.containerMenu.onLeftBorderReached = PrepareNavigationEvent(islandUi.containerMenu);
            islandUi.containerMenu.onRightBorderReached = PrepareNavigationEvent(shipUi.containerMenu);
        }
    }

    /// <summary>
    /// Moves from the island-side container into the ship-side one through MoveItemsIfPossible; in
    /// caravan mode this is original storage to target storage.
    /// </summary>
    public void MoveIfPossibleIslandToShip() {
        islandUi.currentContainer.MoveItemsIfPossible(shipUi.currentContainer);
    }
    /// <summary>
    /// OpenStorageExchange binds this to the move button of both panels, so either button sends
    /// cargo from the ship into storage.
    /// </summary>
    public void MoveIfPossibleShipToIsland() {
        shipUi.currentContainer.MoveItemsIfPossible(islandUi.currentContainer);
    }

    /// <summary>
    /// Shows one container with no click or confirm handler. Hovering shows the stored item, and
    /// cancel runs CloseViewStorage. Only shipUi is assigned, so islandUi keeps whatever it held.
    /// </summary>
    public void ViewSingleStorage(ResourceContainer storage, Vector3 storagePos, string header, Util.VoidCallback _storageDoneCallback = null) {
        MarkActive();
        storageDoneCallback = _storageDoneCallback;
        shipUi = OpenContainer(TranslationHandler.Translate(header), storage, storagePos,
            null, OnItemHover, null, null,
            CloseViewStorage, normalContainerPrefab,true,5);
    }

    /// <summary>
    /// Opens four panels for a trade post: the buying basket, the selling basket, the post's tile
    /// items and the ship cargo. Items taken from the post go into the buying basket and items from
    /// the ship go into the selling basket; nothing changes owner until ConfirmTradeExchange. The
    /// selling panel's TradePendingContainer tracks the sum for both baskets.
    /// </summary>
    public void OpenTradeExchange(ShipData ship, Vector3 shipCanvasPos, TradePost storage,
        Vector3 exchangeCanvasPos, Vector3 tradeCanvasPos,
        OnExchangeConfirmed _exchangeConfirmedCallback, OnExchangeConfirmed _exchangeCancelledCallback) {
        activeShip = ship;
        tradeContainerShip = ship.mainShipContainer;
        activeStorage = storage;
        // The post's stock is the tile's tileItems; later clicks use activeStorage.tile.tileItems
        // directly.
        tradeContainerIsland = storage.tile.tileItems;
        MarkActive();
        exchangeInfo.gameObject.SetActive(true);
        var profile = Profile.getInstance();
        // The reduced-tax text is chosen when the captain's optimization skill has any level or
        // the tile has a discount level. The ratio is printed as a percentage, so a getTaxRatio of
        // 0.08 shows as 8, next to the tile's base incomeTax.
        if (profile.activeSession.captain.gameSkills.availableSkills[GameSkills.OPTIMIZATION_SKILL_ID].level > 0 ||
            activeStorage.tile.discountLevel > 0) {
            exchangeInfo.Set(TranslationHandler.Translate("trade"),string.Format(TranslationHandler.Translate("income_tax_reduced"), activeStorage.tile.getTaxRatio(Profile.getInstance().activeSession) * 100, storage.tile.incomeTax));
        }
        else {
            exchangeInfo.Set(TranslationHandler.Translate("trade"),string.Format(TranslationHandler.Translate("income_tax"), storage.tile.incomeTax));
        }

        exchangeContainerUIPlayerBuying = OpenContainer(TranslationHandler.Translate("items_to_buy"), 
            storage.exchangeContainerPlayerBuying, exchangeCanvasPos,
            PressedXPurchaseContainerStoragePurchase, OnExchangeWindowHover, ConfirmTradeExchange, null,
            CancelTradeExchange, normalContainerPrefab, false);

        // The selling panel sits below the buying panel: its y is lowered by 50 plus 2.2 times the
        // buying panel's height, so a panel 100 units high puts it 270 units lower. This reads
        // sizeDelta right after the buying panel has opened.
        exchangeContainerUIPlayerSelling = OpenContainer(TranslationHandler.Translate("items_to_sell"), 
            storage.exchangeContainerPlayerSelling,
            exchangeCanvasPos - new Vector3(0, 50 + (exchangeContainerUIPlayerBuying.transform as RectTransform).sizeDelta.y * 2.2f), 
            PressedXSaleContainerStoragePurchase, OnExchangeWindowHover, ConfirmTradeExchange, null, 
            CancelTradeExchange, exchangeContainerPrefab,true);

        islandUi = OpenContainer(TranslationHandler.Translate("merchant_storage"), tradeContainerIsland,
            tradeCanvasPos, PressedXStorageContainerStoragePurchase, OnSaleWindowHover, ConfirmTradeExchange, null,
            CancelTradeExchange, exchangeContainerPrefab,false,3);

        // The ship panel's move button runs SellAllPossible.
        shipUi = OpenContainer(TranslationHandler.Translate("ship_storage"), tradeContainerShip, shipCanvasPos,
            PressedXShipContainerStoragePurchase, OnShipExchangeHover, ConfirmTradeExchange, SellAllPossible,
            CancelTradeExchange, normalContainerPrefab,true,5);


        // The post panel's pending container is reset and shows the tile's money left, which is
        // the limit ConfirmTradeExchange checks when the post pays the player.
        islandUi.GetComponent<TradePendingContainer>().Clear();
        islandUi.GetComponent<TradePendingContainer>().SetValDisplay(activeStorage.tile.moneyleft);

        // Clearing again leaves each navigation link below as the only one on its edge. The links
        // give this layout: the ship on the left, the buying basket above the selling basket in
        // the middle, and the post on the right.
        shipUi.containerMenu.ClearBorderCallbacks();
        exchangeContainerUIPlayerSelling.containerMenu.ClearBorderCallbacks();
        exchangeContainerUIPlayerBuying.containerMenu.ClearBorderCallbacks();
        islandUi.containerMenu.ClearBorderCallbacks();
        shipUi.containerMenu.onRightBorderReached = PrepareNavigationEvent(exchangeContainerUIPlayerBuying.containerMenu);
        exchangeContainerUIPlayerSelling.containerMenu.onRightBorderReached = PrepareNavigationEvent(islandUi.containerMenu);
        exchangeContainerUIPlayerSelling.containerMenu.onLeftBorderReached = PrepareNavigationEvent(shipUi.containerMenu);
        exchangeContainerUIPlayerSelling.containerMenu.onTopBorderReached = PrepareNavigationEvent(exchangeContainerUIPlayerBuying.containerMenu);
        
        exchangeContainerUIPlayerBuying.containerMenu.onRightBorderReached = PrepareNavigationEvent(islandUi.containerMenu);
        exchangeContainerUIPlayerBuying.containerMenu.onLeftBorderReached = PrepareNavigationEvent(shipUi.containerMenu);
        exchangeContainerUIPlayerBuying.containerMenu.onBottomBorderReached = PrepareNavigationEvent(exchangeContainerUIPlayerSelling.containerMenu);
        
        islandUi.containerMenu.onLeftBorderReached = PrepareNavigationEvent(exchangeContainerUIPlayerBuying.containerMenu);

        // The selling panel's totals start empty and use the tile's tax ratio for this session.
        exchangeContainerUIPlayerSelling.GetComponent<TradePendingContainer>().Clear();
        exchangeContainerUIPlayerSelling.GetComponent<TradePendingContainer>()
            .SetIncomeTax(activeStorage.tile.getTaxRatio(Profile.getInstance().activeSession));

        exchangeConfirmedCallback = _exchangeConfirmedCallback;
        exchangeCancelledCallback = _exchangeCancelledCallback;
    }

    /// <summary>
    /// Price table for the current purchase session, keyed by item key. One record is a plain coin
    /// price in [0].amount; more than one record is a multi-resource cost shown with
    /// ResourceCostHint. The Dictionary indexer throws KeyNotFoundException for a missing key, so
    /// every item offered must have an entry.
    /// </summary>
    public Dictionary<string, ResourceCostHint.ResourceCostRecord[]> activePriceLookup;
    
    /// <summary>
    /// Opens a merchant purchase with three panels: the merchant's stock, a fresh six-slot basket,
    /// and the ship cargo, which gets no click handler. Clicks move stock into the basket and add
    /// its unit price from priceLookup to the basket's pending sum, with income tax set to zero.
    /// The seller object is kept for coin effects and for the callbacks.
    /// </summary>
    public void OpenPurchaseExchange(ShipData ship, Vector3 shipCanvasPos,
        ResourceContainer soldItemContainer, Dictionary<string, ResourceCostHint.ResourceCostRecord[]> priceLookup,
        GameObject _sellerObject, Vector3 exchangeCanvasPos, Vector3 tradeCanvasPos,
        OnBuyConfirmed _buyConfirmCb, OnBuyConfirmed _buyCancelCb) {
        activeShip = ship;
        tradeContainerShip = ship.mainShipContainer;
        sellerObject = _sellerObject;
        // The basket is a new container for every session, so nothing carries over from an earlier
        // purchase.
        exchangeContainer = new ResourceContainer(6);
        MarkActive();
        exchangeInfo.gameObject.SetActive(true);
        exchangeInfo.Set(TranslationHandler.Translate("wisemen_tooltip"),
            TranslationHandler.Translate("wisemen_trade_desc"));
        exchangeContainerUIPlayerBuying = OpenContainer(TranslationHandler.Translate("items_to_buy"), exchangeContainer, exchangeCanvasPos,
            PressedXPurchaseContainer, OnPurchaseWindowHover, ConfirmBuy, null,
            CancelBuy, exchangeContainerPrefab,true);
        islandUi = OpenContainer(TranslationHandler.Translate("merchant_storage"), soldItemContainer, tradeCanvasPos,
            PressedXBuyContainerStoragePurchase, OnPurchaseSaleWindowHover, ConfirmBuy, null,
            CancelBuy, normalContainerPrefab,false,3);
        shipUi = OpenContainer(TranslationHandler.Translate("ship_storage"), tradeContainerShip, shipCanvasPos,
            null, OnItemHover, ConfirmBuy, null,
            CancelBuy, normalContainerPrefab,false,5);
        activePriceLookup = priceLookup;
        shipUi.containerMenu.ClearBorderCallbacks();
        exchangeContainerUIPlayerBuying.containerMenu.ClearBorderCallbacks();
        islandUi.containerMenu.ClearBorderCallbacks();
        shipUi.containerMenu.onRightBorderReached = PrepareNavigationEvent(exchangeContainerUIPlayerBuying.containerMenu);
        exchangeContainerUIPlayerBuying.containerMenu.onRightBorderReached = PrepareNavigationEvent(islandUi.containerMenu);
        exchangeContainerUIPlayerBuying.containerMenu.onLeftBorderReached = PrepareNavigationEvent(shipUi.containerMenu);
        islandUi.containerMenu.onLeftBorderReached = PrepareNavigationEvent(exchangeContainerUIPlayerBuying.containerMenu);
        exchangeContainerUIPlayerBuying.GetComponent<TradePendingContainer>().Clear();
        exchangeContainerUIPlayerBuying.GetComponent<TradePendingContainer>().SetIncomeTax(0);
        buyConfirmCb = _buyConfirmCb;
        buyCancelCb = _buyCancelCb;
    }

    /// <summary>
    /// Moves every ship stack the post buys (price ratio above zero) into the selling basket,
    /// walking slot indices from currentItems.Count down to 0. Only the part the basket accepted
    /// leaves the ship and is priced: with 10 units and room for 7, notAdded is 3, so 7 leave the
    /// ship and 7 are added to the pending sum at the tile's price. A stack the basket refused
    /// entirely is not priced.
    /// </summary>
    public void SellAllPossible() {
        for(int i = shipUi.currentContainer.currentItems.Count; i >= 0; i--) {
            var item = shipUi.currentContainer.GetItemAt(i);
            
            if(item != null && activeStorage.tile.GetPriceRatio(item.key) > 0) {
                var amount = item.amount;
                var record = exchangeContainerUIPlayerSelling.currentContainer.Add(item.key, amount,
                    ResourceLoader.GetMaxStackSize(item.key));
                shipUi.currentContainer.RemoveAt(i, amount - record.notAdded);
                Debug.Log("Items added?" + (amount - record.notAdded));
                if (record.notAdded != amount) {
                    Debug.Log("Adding to trade pending container " + (amount - record.notAdded) + " items with price " + activeStorage.tile.getPrice(item.key));
                    exchangeContainerUIPlayerSelling.GetComponent<TradePendingContainer>()
                        .Add(item.key, amount - record.notAdded, activeStorage.tile.getPrice(item.key), false);
                }
            }
        }
    }

    /// <summary>
    /// Shows what a sale would earn: the hovered amount times the tile's unit price, so 4 units at
    /// 15 show 60. Items with a zero price ratio get the error hint, which matches
    /// PressedXShipContainerStoragePurchase ignoring clicks on them.
    /// </summary>
    public void OnShipExchangeHover(ResourceContainerUI container, int slotNum, int amount) {
        var maybeItem = container.currentContainer.GetItemAt(slotNum);
        if (maybeItem != null) {
            if (activeStorage.tile.GetPriceRatio(maybeItem.key) > 0f) {
                
                var averageAmountBoughtForPlayer = Economy.GetAveragePurchasePrice(Profile.getInstance().activeSession.economy.averagePricingTablePlayer, container.currentContainer.GetItemAt(slotNum).key);
                if (averageAmountBoughtForPlayer == null) {
                    EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.priceHintPrefab, 
                        hintHolder == null ? EffectDirector.activeDirector.uiEffectHolder.transform as RectTransform:hintHolder,
                        container.GetSlotButtonPosition(slotNum), 
                        TranslationHandler.Translate(maybeItem.key), (amount * activeStorage.tile.getPrice(maybeItem.key)).ToString(), 
                        true, buttonPos: container.GetButtonObject(slotNum).transform as RectTransform, hintPos: new Vector2(0.5f, -2.5f));
                }
                else {
                    var hint = EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.priceHintPrefabWithAverageCosts, 
                        hintHolder == null ? EffectDirector.activeDirector.uiEffectHolder.transform as RectTransform:hintHolder,
                        container.GetSlotButtonPosition(slotNum), 
                        TranslationHandler.Translate(maybeItem.key), (amount * activeStorage.tile.getPrice(maybeItem.key)).ToString(), 
                        true, buttonPos: container.GetButtonObject(slotNum).transform as RectTransform, hintPos: new Vector2(0.5f, -2.5f));
                    hint.GetComponentInChildren<PriceHintAvgCosts>().priceLabel.text = averageAmountBoughtForPlayer.averagePrice.ToString("F1");
                }
            } else {
                EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab, 
                    hintHolder == null ? EffectDirector.activeDirector.uiEffectHolder.transform as RectTransform:hintHolder,
                    container.GetSlotButtonPosition(slotNum), TranslationHandler.Translate(container.currentContainer.GetItemAt(slotNum).key), TranslationHandler.Translate("cant_sell_here"),
                    true, buttonPos: container.GetButtonObject(slotNum).transform as RectTransform, hintPos: new Vector2(0.5f, -2.5f));
            }
        }
    }

    /// <summary>
    /// For basket items. A multi-resource price is scaled by the stack amount with
    /// ResourceCostHint.MultiplyCosts and compared against the session resources and ship cargo. A
    /// plain price shows the amount times the unit price, so 3 units at 15 show 45, with the amount
    /// in the title.
    /// </summary>
    public void OnPurchaseWindowHover(ResourceContainerUI container, int slotNum, int amount) {
        var maybeItem = container.currentContainer.GetItemAt(slotNum);
        if (maybeItem != null) {
            if (activePriceLookup[maybeItem.key].Length > 1) {
                var hint = EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.resourceCostHintPrefab, 
                    hintHolder == null ? EffectDirector.activeDirector.uiEffectHolder.transform as RectTransform:hintHolder,
                    container.GetSlotButtonPosition(slotNum), 
                    TranslationHandler.Translate(maybeItem.key), string.Empty,
                    true, buttonPos: container.GetButtonObject(slotNum).transform as RectTransform, hintPos: new Vector2(0.5f, -2.5f));
                hint.GetComponentInChildren<ResourceCostHint>().Init(TranslationHandler.Translate(maybeItem.key),
                    string.Empty,
                    ResourceCostHint.MultiplyCosts(activePriceLookup[maybeItem.key], maybeItem.amount),
                    Profile.getInstance().activeSession.resources,
                    activeShip.mainShipContainer);
                
            } else {
                EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.priceHintPrefab, 
                    hintHolder == null ? EffectDirector.activeDirector.uiEffectHolder.transform as RectTransform:hintHolder,
                    container.GetSlotButtonPosition(slotNum), 
                    TranslationHandler.Translate(maybeItem.key) + " ("+maybeItem.amount+")", (maybeItem.amount * activePriceLookup[maybeItem.key][0].amount).ToString(),
                    true, buttonPos: container.GetButtonObject(slotNum).transform as RectTransform, hintPos: new Vector2(0.5f, -2.5f));
            }
        }
    }
    
    /// <summary>
    /// Works like OnPurchaseWindowHover but for merchant stock, and shows prices per unit: the cost
    /// records are passed unscaled, and the plain price is [0].amount alone.
    /// </summary>
    public void OnPurchaseSaleWindowHover(ResourceContainerUI container, int slotNum, int amount) {
        
        var maybeItem = container.currentContainer.GetItemAt(slotNum);
        if (maybeItem != null) {
            if (activePriceLookup[maybeItem.key].Length > 1) {
                var hint = EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.resourceCostHintPrefab, 
                    hintHolder == null ? EffectDirector.activeDirector.uiEffectHolder.transform as RectTransform:hintHolder,
                    container.GetSlotButtonPosition(slotNum), 
                    TranslationHandler.Translate(maybeItem.key), string.Empty,
                    true, buttonPos: container.GetButtonObject(slotNum).transform as RectTransform, hintPos: new Vector2(0.5f, -2.5f));
                hint.GetComponentInChildren<ResourceCostHint>().Init(TranslationHandler.Translate(maybeItem.key),
                    string.Empty,
                    activePriceLookup[maybeItem.key],
                    Profile.getInstance().activeSession.resources,
                    activeShip.mainShipContainer);
            } else {
                EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.priceHintPrefab, 
                    hintHolder == null ? EffectDirector.activeDirector.uiEffectHolder.transform as RectTransform:hintHolder,
                    container.GetSlotButtonPosition(slotNum), 
                    TranslationHandler.Translate(maybeItem.key), activePriceLookup[maybeItem.key][0].amount.ToString(),
                    true, buttonPos: container.GetButtonObject(slotNum).transform as RectTransform, hintPos: new Vector2(0.5f, -2.5f));
            }
        }
    }

    /// <summary>
    /// Free transfer between the ship and a storage container: clicks move stacks either way, both
    /// move buttons send cargo into storage, and cancel runs CloseStorage. No money or pending
    /// totals are involved.
    /// </summary>
    public void OpenStorageExchange(ResourceContainer shipContainer, Vector3 shipCanvasPos,
        Vector3 storageCanvasPos, ResourceContainer storage, Util.VoidCallback _storageClosed) {
        tradeContainerShip = shipContainer;
        tradeContainerIsland = storage;
        MarkActive();
        exchangeInfo.gameObject.SetActive(true);
        exchangeInfo.Set(TranslationHandler.Translate("storage_tooltip"),
            TranslationHandler.Translate("storage_desc"));
        shipUi = OpenContainer(TranslationHandler.Translate("ship_storage"), shipContainer, shipCanvasPos,
            PressedXShipContainerStorageExchange, OnItemHover, null, MoveIfPossibleShipToIsland,
            CloseStorage, normalContainerPrefab,false,5);
        islandUi = OpenContainer(TranslationHandler.Translate("storage_container"), storage, storageCanvasPos,
            PressedXStorageContainerStorageExchange, OnItemHover, null, MoveIfPossibleShipToIsland,
            CloseStorage, normalContainerPrefab,true,8);
        shipUi.containerMenu.onRightBorderReached = PrepareNavigationEvent(islandUi.containerMenu);
        islandUi.containerMenu.onLeftBorderReached = PrepareNavigationEvent(shipUi.containerMenu);
        storageClosedCallback = _storageClosed;
    }


    /// <summary>
    /// Built like OpenStorageExchange, but CloseStorage is the confirm handler, there is no cancel
    /// handler and no move button, and the tooltip description is empty. Items can still be clicked
    /// back from the donation container to the ship until it closes.
    /// </summary>
    public void OpenDonationExchange(ResourceContainer shipContainer, Vector3 shipCanvasPos,
        Vector3 storageCanvasPos, ResourceContainer storage, Util.VoidCallback _storageClosed) {
        tradeContainerShip = shipContainer;
        tradeContainerIsland = storage;
        MarkActive();
        exchangeInfo.gameObject.SetActive(true);
        exchangeInfo.Set(TranslationHandler.Translate("donate_goods"),
            string.Empty);
        shipUi = OpenContainer(TranslationHandler.Translate("ship_storage"), shipContainer, shipCanvasPos,
            PressedXShipContainerStorageExchange, OnItemHover, CloseStorage, null,
            null, normalContainerPrefab,false,5);
        islandUi = OpenContainer(TranslationHandler.Translate("donate_goods"), storage, storageCanvasPos,
            PressedXStorageContainerStorageExchange, OnItemHover, CloseStorage, null,
            null, normalContainerPrefab,true,8);
        shipUi.containerMenu.onRightBorderReached = PrepareNavigationEvent(islandUi.containerMenu);
        islandUi.containerMenu.onLeftBorderReached = PrepareNavigationEvent(shipUi.containerMenu);
        storageClosedCallback = _storageClosed;
    }

    /// <summary>
    /// For both baskets of a trade-post exchange. The price is the whole stack's amount times the
    /// tile's unit price, whereas OnShipExchangeHover uses the hovered amount. The average-cost
    /// variant is chosen as in OnMarketSoldItemHover.
    /// </summary>
    public void OnExchangeWindowHover(ResourceContainerUI container, int slotNum, int amount) {
        var maybeItem = container.currentContainer.GetItemAt(slotNum);
        if (maybeItem != null) {
            var averageAmountBoughtForPlayer = Economy.GetAveragePurchasePrice(Profile.getInstance().activeSession.economy.averagePricingTablePlayer, container.currentContainer.GetItemAt(slotNum).key);
            if (averageAmountBoughtForPlayer == null) {
                EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.priceHintPrefab, 
                    hintHolder == null ? EffectDirector.activeDirector.uiEffectHolder.transform as RectTransform:hintHolder,
                    container.GetSlotButtonPosition(slotNum), 
                    TranslationHandler.Translate(maybeItem.key)+" ("+maybeItem.amount+")", (maybeItem.amount * activeStorage.tile.getPrice(maybeItem.key)).ToString(),
                    true, buttonPos: container.GetButtonObject(slotNum).transform as RectTransform, hintPos: new Vector2(0.5f, -2.5f));
            }
            else {
                var hint = EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.priceHintPrefabWithAverageCosts, 
                    hintHolder == null ? EffectDirector.activeDirector.uiEffectHolder.transform as RectTransform:hintHolder,
                    container.GetSlotButtonPosition(slotNum), 
                    TranslationHandler.Translate(maybeItem.key)+" ("+maybeItem.amount+")", (maybeItem.amount * activeStorage.tile.getPrice(maybeItem.key)).ToString(),
                    true, buttonPos: container.GetButtonObject(slotNum).transform as RectTransform, hintPos: new Vector2(0.5f, -2.5f));
                hint.GetComponentInChildren<PriceHintAvgCosts>().priceLabel.text = averageAmountBoughtForPlayer.averagePrice.ToString("F1");
            }
        }
    }

    /// <summary>
    /// Shows a stored-item hint that names the item, with no price.
    /// </summary>
    public void OnItemHover(ResourceContainerUI container, int slotNum, int amount) {
        var maybeItem = container.currentContainer.GetItemAt(slotNum);
        if (maybeItem != null) {
            EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab, 
                hintHolder == null ? EffectDirector.activeDirector.uiEffectHolder.transform as RectTransform:hintHolder,
                container.GetSlotButtonPosition(slotNum), TranslationHandler.Translate("stored_item"), TranslationHandler.Translate(maybeItem.key),
                true, buttonPos: container.GetButtonObject(slotNum).transform as RectTransform, hintPos: new Vector2(0.5f, -2.5f));
        }
    }

    /// <summary>
    /// The caravan price is the base bronze price times the tile's price ratio, rounded, so a base
    /// of 20 at ratio 1.25 shows 25. caravanTileStruct is set whenever these panels exist, because
    /// they open only when it is non-null.
    /// </summary>
    public void OnCaravanTradepostWindowHover(ResourceContainerUI container, int slotNum, int amount) {
        var maybeItem = container.currentContainer.GetItemAt(slotNum);
        if (maybeItem != null) {
            EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.priceHintPrefab, 
                hintHolder == null ? EffectDirector.activeDirector.uiEffectHolder.transform as RectTransform:hintHolder,
                container.GetSlotButtonPosition(slotNum), 
                TranslationHandler.Translate(maybeItem.key), Mathf.RoundToInt((ResourceLoader.activeLoader.resourceDictionary[maybeItem.key].basePriceBronzeCoins * caravanTileStruct.GetPriceRatio(maybeItem.key))).ToString(),
                true, buttonPos: container.GetButtonObject(slotNum).transform as RectTransform, hintPos: new Vector2(0.5f, -2.5f));
        }
    }

    /// <summary>
    /// For the post's own stock: the hovered amount times the tile's price, with the average-cost
    /// variant when the player has a purchase record for the key.
    /// </summary>
    public void OnSaleWindowHover(ResourceContainerUI container, int slotNum, int amount) {
        var maybeItem = container.currentContainer.GetItemAt(slotNum);
        if (maybeItem != null) {
            var averageAmountBoughtForPlayer = Economy.GetAveragePurchasePrice(Profile.getInstance().activeSession.economy.averagePricingTablePlayer, container.currentContainer.GetItemAt(slotNum).key);
            if (averageAmountBoughtForPlayer == null) {
                EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.priceHintPrefab, 
                    hintHolder == null ? EffectDirector.activeDirector.uiEffectHolder.transform as RectTransform:hintHolder,
                    container.GetSlotButtonPosition(slotNum), 
                    TranslationHandler.Translate(maybeItem.key), (amount * activeStorage.tile.getPrice(maybeItem.key)).ToString(),
                    true, buttonPos: container.GetButtonObject(slotNum).transform as RectTransform, hintPos: new Vector2(0.5f, -2.5f));
            }
            else {
                var hint = EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.priceHintPrefabWithAverageCosts, 
                    hintHolder == null ? EffectDirector.activeDirector.uiEffectHolder.transform as RectTransform:hintHolder,
                    container.GetSlotButtonPosition(slotNum), 
                    TranslationHandler.Translate(maybeItem.key), (amount * activeStorage.tile.getPrice(maybeItem.key)).ToString(),
                    true, buttonPos: container.GetButtonObject(slotNum).transform as RectTransform, hintPos: new Vector2(0.5f, -2.5f));
                hint.GetComponentInChildren<PriceHintAvgCosts>().priceLabel.text = averageAmountBoughtForPlayer.averagePrice.ToString("F1");
            }
        }
    }


    /// <summary>
    /// Reports the cancellation first; CloseTradeExchange then puts the basket contents back where
    /// they came from.
    /// </summary>
    public void CancelTradeExchange() {
        MusicHolder.instance.PlayButtonCancel();
        exchangeCancelledCallback.Invoke(activeStorage, Profile.getInstance().activeSession.getPlayerShip());
        CloseTradeExchange();
    }

    /// <summary>
    /// The storage callback runs before the panels are closed and pooled.
    /// </summary>
    public void CloseStorage() {
        storageClosedCallback?.Invoke();
        MarkInactive();
        exchangeInfo.gameObject.SetActive(false);
        EffectDirector.activeDirector.HideHint();
        CloseContainer(shipUi);
        IxnenexPoolManager.Return(shipUi.gameObject);
        CloseContainer(islandUi);
        IxnenexPoolManager.Return(islandUi.gameObject);
    }

    /// <summary>
    /// Unlike CloseStorage, the caravan callback runs last, after both panels have gone back to the
    /// pool.
    /// </summary>
    public void CloseCaravanExchange() {
        MarkInactive();
        exchangeInfo.gameObject.SetActive(false);
        EffectDirector.activeDirector.HideHint();
        CloseContainer(shipUi);
        IxnenexPoolManager.Return(shipUi.gameObject);
        CloseContainer(islandUi);
        IxnenexPoolManager.Return(islandUi.gameObject);
        caravanActionDoneCallback?.Invoke();
    }

    /// <summary>
    /// Closes only shipUi, the single panel ViewSingleStorage opened, and leaves the tooltip as it
    /// was.
    /// </summary>
    public void CloseViewStorage() {
        MarkInactive();
        EffectDirector.activeDirector.HideHint();
        CloseContainer(shipUi);
        IxnenexPoolManager.Return(shipUi.gameObject);
        storageDoneCallback?.Invoke();
    }
    

    /// <summary>
    /// Moves whatever the basket still holds back to the merchant stock and clears the pending sum,
    /// then pools all three panels and lets the local map scene check for a tutorial. After a
    /// confirmed buy the basket was already moved to the ship, so this call moves only what
    /// remains.
    /// </summary>
    public void ClosePurchaseExchange() {
        
        EffectDirector.activeDirector.HideHint();
        exchangeInfo.gameObject.SetActive(false);
        MarkInactive();
        exchangeContainerUIPlayerBuying.currentContainer.MoveItems(islandUi.currentContainer);
        exchangeContainerUIPlayerBuying.GetComponent<TradePendingContainer>().Clear();
        CloseContainer(shipUi);
        IxnenexPoolManager.Return(shipUi.gameObject);
        CloseContainer(islandUi);
        IxnenexPoolManager.Return(islandUi.gameObject);
        CloseContainer(exchangeContainerUIPlayerBuying);
        IxnenexPoolManager.Return(exchangeContainerUIPlayerBuying.gameObject);
        LocalMapScene.instance.CheckShowTutorial();
    }

    /// <summary>
    /// Moves the selling basket back to the ship and the buying basket back to the post's stock,
    /// clears the pending sum, then pools all four panels. Both the confirm path and the cancel
    /// path end here.
    /// </summary>
    public void CloseTradeExchange() {
        
        EffectDirector.activeDirector.HideHint();
        exchangeInfo.gameObject.SetActive(false);
        MarkInactive();
        exchangeContainerUIPlayerSelling.currentContainer.MoveItems(shipUi.currentContainer);
        exchangeContainerUIPlayerBuying.currentContainer.MoveItems(islandUi.currentContainer);
        exchangeContainerUIPlayerSelling.GetComponent<TradePendingContainer>().Clear();
        CloseContainer(shipUi);
        IxnenexPoolManager.Return(shipUi.gameObject);
        CloseContainer(islandUi);
        IxnenexPoolManager.Return(islandUi.gameObject);
        CloseContainer(exchangeContainerUIPlayerBuying);
        IxnenexPoolManager.Return(exchangeContainerUIPlayerBuying.gameObject);
        CloseContainer(exchangeContainerUIPlayerSelling);
        IxnenexPoolManager.Return(exchangeContainerUIPlayerSelling.gameObject);
        LocalMapScene.instance.CheckShowTutorial();
    }

    /// <summary>
    /// Merchant object of a purchase session; coins fly from the gold panel to it on a buy, and it
    /// is passed to both buy callbacks.
    /// </summary>
    private GameObject sellerObject;
    /// <summary>
    /// Basket container created fresh by each OpenPurchaseExchange.
    /// </summary>
    public ResourceContainer exchangeContainer;
    
    /// <summary>
    /// For each non-empty slot, shows a flying "+amount" text with the item icon, stacked upward 16
    /// world units apart from position and projected to the screen by the main camera. The third
    /// item shown appears at position + (0, 32). Empty or zero-amount slots do not advance the
    /// offset.
    /// </summary>
    public void PublishNewItems(ResourceContainer currentContainer, Vector3 position) {
        int m = 0;
        for(int i = 0; i < currentContainer.storageCapacity; i++) {
            var item = currentContainer.GetItemAt(i);
            if(item != null && item.amount > 0) { 
                EffectDirector.activeDirector.CreateFlyingText("+"+item.amount, ResourceLoader.activeLoader.GetResource(item.key).icon,
                    Camera.main.WorldToScreenPoint(position + new Vector3(0, 16 * m)), true, 2.0f);
                m++;
            }
        }
       
    }

    /// <summary>
    /// Checks, in order, that the ship can take the whole basket and then that the basket sum fits
    /// the player's gold. The purchase sound plays before these checks, so it also plays when a buy
    /// is refused. buyConfirmCb is called without a null check.
    /// </summary>
    public void ConfirmBuy() {
        var priceSum = exchangeContainerUIPlayerBuying.GetComponent<TradePendingContainer>();
        var profile = Profile.getInstance();
        MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.purchaseDoneSound, 1,1, 0.15f);
        
        if (!shipUi.currentContainer.CanMoveAllItemsFrom(exchangeContainerUIPlayerBuying.currentContainer)) {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("dont_have_enough_storage_space"));
        } else if (priceSum.sum <= profile.activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD)) {
            // A zero sum skips moving and charging but still calls the callback and closes, so
            // ClosePurchaseExchange returns the basket to the merchant.
            if (priceSum.sum != 0) {
                // The flying texts read the basket before MoveItems moves its contents to the
                // ship.
                PublishNewItems(exchangeContainerUIPlayerBuying.currentContainer, LocalMapScene.instance.dockingShip.transform.position);
                exchangeContainerUIPlayerBuying.currentContainer.MoveItems(shipUi.currentContainer);
                EffectDirector.activeDirector.FlyUpCoins(EffectDirector.activeDirector.uiGoldPanel, sellerObject, 7);
                profile.activeSession.resources.ChangeMoneyBy(-priceSum.sum);
            }
            buyConfirmCb(sellerObject, profile.activeSession.getPlayerShip());
            ClosePurchaseExchange();
            
        } else {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_afford_to_buy_items"));
        }
        
    }

    /// <summary>
    /// Set by OpenPurchaseExchange and invoked directly by ConfirmBuy and CancelBuy, so both must
    /// be non-null.
    /// </summary>
    private OnBuyConfirmed buyConfirmCb;
    private OnBuyConfirmed buyCancelCb;

    public void CancelBuy() {
        MusicHolder.instance.PlayButtonCancel();
        buyCancelCb.Invoke(sellerObject, Profile.getInstance().activeSession.getPlayerShip());
        
        ClosePurchaseExchange();
    }

    /// <summary>
    /// Settles a trade-post exchange. sum is what the player pays: positive when buying outweighs
    /// selling, negative when the post pays the player. Checks run in order (room on the ship for
    /// the buying basket, the post's money for a negative sum, the player's gold for a positive
    /// sum), and the first failure shows a toast and keeps the dialog open. The sound plays before
    /// the checks.
    /// </summary>
    public void ConfirmTradeExchange() {
        var priceSum = exchangeContainerUIPlayerSelling.GetComponent<TradePendingContainer>();
        var profile = Profile.getInstance();
        MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.purchaseDoneSound, 1, 1, 0.15f);
        if (!shipUi.currentContainer.CanMoveAllItemsFrom(exchangeContainerUIPlayerBuying.currentContainer)) {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("dont_have_enough_storage_space"));
        } else if (-priceSum.sum > activeStorage.tile.moneyleft) {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("trade_post_does_not_have_enough_money"));
        } else if (priceSum.sum <= profile.activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD)) {
            // When the two baskets compare equal under ResourceContainer.AreEqual, experience and
            // post growth are skipped below.
            var nosellerMode = ResourceContainer.AreEqual(exchangeContainerUIPlayerSelling.currentContainer, exchangeContainerUIPlayerBuying.currentContainer);
            
            // Sold items fly from the post's position, then the selling basket moves into the
            // post's stock.
            PublishNewItems(exchangeContainerUIPlayerSelling.currentContainer, activeStorage.transform.position);
            exchangeContainerUIPlayerSelling.currentContainer.MoveItems(islandUi.currentContainer);
            int totalProfitForPlayer = 0, totalSpendingByPlayer = 0;
            // For each key sold, spending adds the amount times the sale's average price. Profit
            // subtracts the player's recorded average purchase price, or counts the whole sale
            // when no record exists. Selling 10 at 8 with a recorded average of 5 adds 80 to
            // spending and 30 to profit. The sold amount is then taken off the player's pricing
            // record.
            foreach (var itemSoldByPlayer in priceSum.itemsSoldByPlayer) {
                var pricingRecord = Economy.GetAveragePurchasePrice(profile.activeSession.economy.averagePricingTablePlayer, itemSoldByPlayer.Key);
                totalSpendingByPlayer += Mathf.RoundToInt(itemSoldByPlayer.Value.amount * itemSoldByPlayer.Value.averagePrice);
                if (pricingRecord != null) {
                    totalProfitForPlayer += Mathf.RoundToInt(itemSoldByPlayer.Value.amount * (itemSoldByPlayer.Value.averagePrice - pricingRecord.averagePrice));
                }
                else {
                    totalProfitForPlayer += Mathf.RoundToInt(itemSoldByPlayer.Value.amount * itemSoldByPlayer.Value.averagePrice);
                }

                Economy.ReduceItemAmount(profile.activeSession.economy.averagePricingTablePlayer,
                    itemSoldByPlayer.Key, itemSoldByPlayer.Value.amount);
            }

            // Integer division: a profit of 59 gives 2 experience, a profit under 20 gives none,
            // and a loss gives none because of the > 0 check.
            var xpToGain = totalProfitForPlayer / 20;
            if (xpToGain > 0 && !nosellerMode) {
                Profile.getInstance().activeSession.captain.captainExp.GainExp(xpToGain);
            }
            // Bought items fly from the docking ship's position, then the buying basket moves into
            // the ship.
            PublishNewItems(exchangeContainerUIPlayerBuying.currentContainer, LocalMapScene.instance.dockingShip.transform.position);
            exchangeContainerUIPlayerBuying.currentContainer.MoveItems(shipUi.currentContainer);
            int totalSpendingByAI = 0;
            // Each bought key is added to the player's purchase record with its total cost, which
            // later feeds the profit calculation and the average-cost hints: 4 units at an average
            // of 12.5 are recorded at a cost of 50.
            foreach (var itemBoughtByPlayer in priceSum.itemsSoldByAI) { 
                totalSpendingByAI += Mathf.RoundToInt(itemBoughtByPlayer.Value.amount * itemBoughtByPlayer.Value.averagePrice);
                Economy.AddPurchasedItem(profile.activeSession.economy.averagePricingTablePlayer,
                    itemBoughtByPlayer.Key, itemBoughtByPlayer.Value.amount, 
                    Mathf.RoundToInt(itemBoughtByPlayer.Value.amount * itemBoughtByPlayer.Value.averagePrice));
            }

            // Post growth counts money spent in both directions. scoreDistance and the first
            // scoreAfter both come from GetMoneyToNextLevel before AddMoneySpent; if no new level
            // was reached, scoreAfter becomes the updated tradeMoneySpent. The panel is shown with
            // duration 8 for a new level and 3 otherwise.
            if (totalSpendingByAI + totalSpendingByPlayer != 0 && !nosellerMode) {
                FactionRelationship.Faction.ReputationIncreaseResult reputationIncreaseResult;
                reputationIncreaseResult = new FactionRelationship.Faction.ReputationIncreaseResult();
                reputationIncreaseResult.amount = totalSpendingByAI + totalSpendingByPlayer;
                
                reputationIncreaseResult.scoreBefore = activeStorage.tile.tradeMoneySpent;
                reputationIncreaseResult.scoreAfter = activeStorage.tile.GetMoneyToNextLevel();
                var scoreDistance = activeStorage.tile.GetMoneyToNextLevel();
                reputationIncreaseResult.reachedNewRep = activeStorage.tile.AddMoneySpent(totalSpendingByAI + totalSpendingByPlayer);
                if (!reputationIncreaseResult.reachedNewRep) {
                    reputationIncreaseResult.scoreAfter = activeStorage.tile.tradeMoneySpent;
                }
                reputationIncreaseResult.repLevel = new FactionRelationship.Faction.RelationshipLevel(
                    "trade_post_growth_faction_name", "trade_post_growth_faction_desc", scoreDistance);

                FactionPanel.activeFactionPanel.Show(TranslationHandler.Translate("trade_post_growth_faction_progress"), 
                    reputationIncreaseResult.reachedNewRep ? 8f : 3f,
                    reputationIncreaseResult);
            }

            // Coins fly from the post's interaction icon to the gold panel when the player is
            // paid, and the other way when the player pays; a zero sum shows no coins. Paying
            // during the VISIT_MARKET tutorial step advances it to COMPLETE_QUEST.
            if (priceSum.sum < 0) {
                
                EffectDirector.activeDirector.FlyUpCoins(activeStorage.GetComponentInChildren<BuildingInteractionIcon>().gameObject, 
                    EffectDirector.activeDirector.uiGoldPanel, 7);
            } else if (priceSum.sum > 0) {
                if (profile.activeSession.tutorialStep == GameSession.TUTORIAL_STEP.VISIT_MARKET) {
                    profile.activeSession.SetStep(GameSession.TUTORIAL_STEP.COMPLETE_QUEST, true);
                }
                EffectDirector.activeDirector.FlyUpCoins(EffectDirector.activeDirector.uiGoldPanel, 
                    activeStorage.GetComponentInChildren<BuildingInteractionIcon>().gameObject, 7);
            }

            // The two sides change by opposite amounts: a sum of -120 lowers the post's money by
            // 120 and raises the player's by 120.
            activeStorage.tile.moneyleft += priceSum.sum;
            if (priceSum.sum != 0) {
                profile.activeSession.resources.ChangeMoneyBy(-priceSum.sum);
            }
            exchangeConfirmedCallback(activeStorage, profile.activeSession.getPlayerShip());
            // The sell tutorial completes once the ship holds no res_wood after the trade.
            if (profile.activeSession.tutorialStep == GameSession.TUTORIAL_STEP.TASK_SELL_WAITING && !shipUi.currentContainer.hasItem("res_wood")) {
                profile.activeSession.SetStep(GameSession.TUTORIAL_STEP.TASK_SELL_DONE, true);
            }
            
            CloseTradeExchange();
        } else {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_afford_to_buy_items"));
        }
        
    }

    /* Container callbacks. */
    public void PressedXStorageContainerCaravan(ResourceContainerUI container, int slotNum, int amount) {
        if (assertObjectSelectionExit(container.GetSlot(slotNum).gameObject)) return;
        // The item is added to the other panel with stack size 1, and that call's notAdded goes
        // back into the clicked panel with item.amount as the stack size. For example, 5 are
        // removed, 3 are accepted and 2 return.
        var item = container.currentContainer.RemoveAt(slotNum, amount);
        if (item != null) {
            // What does not fit in the other panel goes back into this one.
            if (container == shipUi) {
                // Move to Island
                container.currentContainer.Add(item.key, islandUi.currentContainer.Add(item.key, item.amount, 1).notAdded, item.amount);
            } else {
                // Move to Ship
                container.currentContainer.Add(item.key, shipUi.currentContainer.Add(item.key, item.amount, 1).notAdded, item.amount);
            }
        }
    }

    /// <summary>
    /// Moves merchant stock into the purchase basket and adds the amount at the unit price
    /// activePriceLookup[key][0].amount to the basket's pending sum; when the basket is full the
    /// item returns to the merchant panel.
    /// </summary>
    public void PressedXBuyContainerStoragePurchase(ResourceContainerUI container, int slotNum, int amount) {
        if (assertObjectSelectionExit(container.GetSlot(slotNum).gameObject)) return;
        var item = container.currentContainer.RemoveAt(slotNum, amount);
        if (item != null) {
            var maxStackSize = resourceAssets.GetResource(item.key).maxStackSize;
            if (exchangeContainerUIPlayerBuying.currentContainer.CanAddItem(item.key, item.amount, maxStackSize)) {
                exchangeContainerUIPlayerBuying.currentContainer.Add(item.key, item.amount, maxStackSize);
                exchangeContainerUIPlayerBuying.GetComponent<TradePendingContainer>().Add(item.key, item.amount, 
                    activePriceLookup[item.key][0].amount, true);
            } else {
                container.currentContainer.Add(item.key, item.amount, maxStackSize);
                ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("storage_container_full"));
            }
        }
    }

    /// <summary>
    /// Takes stock directly from the tile's items, the same container the post panel shows. The
    /// price is recorded in the selling panel's pending container with the flag true; the ship's
    /// side goes to that same object with false.
    /// </summary>
    public void PressedXStorageContainerStoragePurchase(ResourceContainerUI container, int slotNum, int amount) {
        if (assertObjectSelectionExit(container.GetSlot(slotNum).gameObject)) return;
        var item = activeStorage.tile.tileItems.RemoveAt(slotNum, amount);
        if (item != null) {
            var maxStackSize = resourceAssets.GetResource(item.key).maxStackSize;
            if (exchangeContainerUIPlayerBuying.currentContainer.CanAddItem(item.key, item.amount, maxStackSize)) {
                exchangeContainerUIPlayerBuying.currentContainer.Add(item.key, item.amount, maxStackSize);
                exchangeContainerUIPlayerSelling.GetComponent<TradePendingContainer>().Add(item.key, item.amount, 
                    activeStorage.tile.getPrice(item.key),true);
            } else {
                activeStorage.tile.tileItems.Add(item.key, item.amount, maxStackSize);
                ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("storage_container_full"));
            }
        }
    }

    /// <summary>
    /// Clicks on items with a zero price ratio do nothing. Accepted items go into the selling
    /// basket and are priced at the tile's price with the flag false.
    /// </summary>
    public void PressedXShipContainerStoragePurchase(ResourceContainerUI container, int slotNum, int amount) {
        if (assertObjectSelectionExit(container.GetSlot(slotNum).gameObject)) return;
        var sellCandidate = shipUi.currentContainer.GetItemAt(slotNum);
        if (sellCandidate != null && activeStorage.tile.GetPriceRatio(sellCandidate.key) > 0) {
            // If trade candidate is non-zero price in trade ratio, then sell it.
            var item = shipUi.currentContainer.RemoveAt(slotNum, amount);
            // Should always exist
            if (item != null) {
                var maxStackSize = resourceAssets.GetResource(item.key).maxStackSize;
                if (exchangeContainerUIPlayerSelling.currentContainer.CanAddItem(item.key, item.amount, maxStackSize)) {
                    exchangeContainerUIPlayerSelling.currentContainer.Add(item.key, item.amount, maxStackSize);
                    exchangeContainerUIPlayerSelling.GetComponent<TradePendingContainer>().Add(item.key, item.amount,
                        activeStorage.tile.getPrice(item.key), false);
                } else {
                    shipUi.currentContainer.Add(item.key, item.amount, maxStackSize);
                    ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("storage_container_full"));
                }
            }
        }
    }

    /// <summary>
    /// Plain transfer from ship to storage; when storage is full the item goes back to the ship
    /// with a toast.
    /// </summary>
    public void PressedXShipContainerStorageExchange(ResourceContainerUI container, int slotNum, int amount) {
        if (assertObjectSelectionExit(container.GetSlot(slotNum).gameObject)) return;
        var sellCandidate = shipUi.currentContainer.GetItemAt(slotNum);
        if (sellCandidate != null) {
            var item = shipUi.currentContainer.RemoveAt(slotNum, amount);
            if (item != null) {
                var maxStackSize = resourceAssets.GetResource(item.key).maxStackSize;
                if (tradeContainerIsland.CanAddItem(item.key, item.amount, maxStackSize)) {
                    tradeContainerIsland.Add(item.key, item.amount, maxStackSize);
                } else {
                    shipUi.currentContainer.Add(item.key, item.amount, maxStackSize);
                    ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("storage_container_full"));
                }
            }
        }
    }

    /// <summary>
    /// Reverse of the ship-to-storage transfer: storage to ship, rolling back to storage with a
    /// toast when the ship is full.
    /// </summary>
    public void PressedXStorageContainerStorageExchange(ResourceContainerUI container, int slotNum, int amount) {
        if (assertObjectSelectionExit(container.GetSlot(slotNum).gameObject)) return;
        var item = tradeContainerIsland.GetItemAt(slotNum);
        if (item != null) {
            item = tradeContainerIsland.RemoveAt(slotNum, amount);
            if (item != null) {
                var maxStackSize = resourceAssets.GetResource(item.key).maxStackSize;
                if (shipUi.currentContainer.CanAddItem(item.key, item.amount, maxStackSize)) {
                    shipUi.currentContainer.Add(item.key, item.amount, maxStackSize);
                } else {
                    tradeContainerIsland.Add(item.key, item.amount, maxStackSize);
                    ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("storage_container_full"));
                }
            }
        }
    }

    /// <summary>
    /// Undoes a pick from the post: the item returns to the tile's stock and its price comes off
    /// the selling panel's pending sum with the same true flag used when it was added, which keeps
    /// the running total balanced.
    /// </summary>
    public void PressedXPurchaseContainerStoragePurchase(ResourceContainerUI container, int slotNum, int amount) {
        var item = exchangeContainerUIPlayerBuying.currentContainer.RemoveAt(slotNum, amount);
        if (item != null) {
            var maxStackSize = resourceAssets.GetResource(item.key).maxStackSize;
            if (activeStorage.tile.tileItems.CanAddItem(item.key, item.amount, maxStackSize)) {
                activeStorage.tile.tileItems.Add(item.key, item.amount, maxStackSize);
                exchangeContainerUIPlayerSelling.GetComponent<TradePendingContainer>().Remove(item.key, item.amount, activeStorage.tile.getPrice(item.key), true);
            } else {
                exchangeContainerUIPlayerBuying.currentContainer.Add(item.key, item.amount, maxStackSize);
                ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("storage_container_full"));
            }
        }
    }

    /// <summary>
    /// Undoes a pick in a purchase: the stock returns to the merchant panel and the basket's
    /// pending sum drops by the amount times the unit price.
    /// </summary>
    public void PressedXPurchaseContainer(ResourceContainerUI container, int slotNum, int amount) {
        var item = exchangeContainerUIPlayerBuying.currentContainer.RemoveAt(slotNum, amount);
        if (item != null) {
            var maxStackSize = resourceAssets.GetResource(item.key).maxStackSize;
            if (islandUi.currentContainer.CanAddItem(item.key, item.amount, maxStackSize)) {
                islandUi.currentContainer.Add(item.key, item.amount, maxStackSize);
                exchangeContainerUIPlayerBuying.GetComponent<TradePendingContainer>().Remove(item.key, item.amount, 
                    activePriceLookup[item.key][0].amount, true);
            } else {
                exchangeContainerUIPlayerBuying.currentContainer.Add(item.key, item.amount, maxStackSize);
                ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("storage_container_full"));
            }
        }
    }

    /// <summary>
    /// Undoes a sale pick: the item returns to the ship and its price comes off the pending sum
    /// with the false flag used when selling.
    /// </summary>
    public void PressedXSaleContainerStoragePurchase(ResourceContainerUI container, int slotNum, int amount) {
        var item = exchangeContainerUIPlayerSelling.currentContainer.RemoveAt(slotNum, amount);
        if (item != null) {
            var maxStackSize = resourceAssets.GetResource(item.key).maxStackSize;
            if (shipUi.currentContainer.CanAddItem(item.key, item.amount, maxStackSize)) {
                shipUi.currentContainer.Add(item.key, item.amount, maxStackSize);
                exchangeContainerUIPlayerSelling.GetComponent<TradePendingContainer>().Remove(item.key, item.amount, activeStorage.tile.getPrice(item.key), false);
            } else {
                exchangeContainerUIPlayerSelling.currentContainer.Add(item.key, item.amount, maxStackSize);
                ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("storage_container_full"));
            }
        }
    }

    /// <summary>
    /// Toggles the item's key in the session's marked items, then broadcasts a refresh on the
    /// ResourceContainerUI channel so that open panels can redraw their marks. Empty slots are
    /// ignored.
    /// </summary>
    public static void OnRightClick(ResourceContainerUI container, int slotNum, int amount) {
        var item = container.currentContainer.GetItemAt(slotNum);
        if (item != null) {
            if (Profile.getInstance().activeSession.markedItems.Contains(item.key)) {
                Profile.getInstance().activeSession.markedItems.Remove(item.key);
            } else {
                Profile.getInstance().activeSession.markedItems.Add(item.key);
            }
            SingletonTemplate<ObserverEngine>.instance.SendGameMessage(ResourceContainerUI.RC_UI_CHANNEL,
                new ObserverEngine.ObserverMessage(ResourceContainerUI.RC_UI_REFRESH));
        }
    }
}
