/*
 * Builds a table of discovered towns against discovered resource prices, with one row per town and
 * one column per priced resource, and sorts its rows by distance or by any price column. Init
 * builds the headers, rows, price sprites and click handlers once, on the first Show; later Show
 * calls only recompute distances from the given point and lay the rows out again. townRows holds
 * the display order: the sort methods reorder it, and RefreshRows moves each row to its list
 * position and rebuilds the gamepad menu to match. Clicking or hovering a town name acts on the
 * map window passed to Show, and R1 and R2 scroll the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using TMPro;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using Rewired;

public class PriceComparer : MonoBehaviour {

    public  GameObject cityNamePrefab;
    public  GameObject cityDistancePrefab;
    public GameObject priceInfoPrefab;
    public GameObject dayInfoPrefab;
    public GameObject resourceIconPrefab;
    public GameObject missingResourceIconPrefab;
    public GameObject activeCityMarkerPrefab;
    public GameObject darkBackgroundPrefab;
    public GameObject lineBackgroundPrefab;
    public GameObject overlayRowPrefab;
    public RectTransform rightPanel;
    public RectTransform bottomPanel;
    public Sprite[] daySprites;
    public Sprite[] priceSprites;
    public Sprite itemNotAvailableSprite;
    public RectTransform iconRow;
    public RectTransform overlay;
    public ScrollRect scrollableRect;
    private Player inputHandler;
    /// <summary>
    /// Evaluates to -76; the bottom panel's top edge sits this far down plus 30 per town, so with 3
    /// towns offsetMax.y is -166.
    /// </summary>
    private const float BASE_Y = -32f - 18f - 26f;
    private const float ROW_BASE_Y = 0;
    private const float BASE_X = 25f;
    /// <summary>
    /// Panel width is this value plus 58 per priced resource minus 6, so 3 resources give 398.
    /// </summary>
    private const float BOTTOM_PANEL_RESOURCE_X = 230f;
    private const float RESOURCE_BASE_X = 212f;
    private const float CITY_DISTANCE_X = 168f;
    private const float PANEL_RESOCE_Y = -6f;
    /// <summary>
    /// Spacing between resource columns: header k sits at x = 212 + 58k and its price cells at x =
    /// 226 + 58k, so each column lines up under its icon.
    /// </summary>
    private const float RESOURCE_GAP = 58;

    public GamepadMultiRowMenu menu;
    /// <summary>
    /// List order is the on-screen order; sorting reorders this list and RefreshRows places row i
    /// at getLinepos(i).
    /// </summary>
    private List<TownRowRecord> townRows = new List<TownRowRecord>();

    class TownRowRecord
    {
        public GameObject rowLine;
        public int distanceValue;
        public Button cityNameButton;
        public TextMeshProUGUI cityDistanceLabel;
        /// <summary>
        /// An index into priceDiscovery.discoveredTowns, not an island id; the island id is
        /// discoveredTowns[discoveredTownIndex].
        /// </summary>
        public int discoveredTownIndex;

        public TownRowRecord(GameObject row, Button _cityNameButton, int _discoveredTownIndex, TextMeshProUGUI _cityDistance)
        {
            distanceValue = 0;
            rowLine = row;
            discoveredTownIndex = _discoveredTownIndex;
            cityDistanceLabel = _cityDistance;
            cityNameButton = _cityNameButton;
        }

        /// <summary>
        /// Stores the rounded map distance for sorting and shows a quarter of it, by integer
        /// division, as kilometres: 1003.6 rounds to 1004 and displays "251 km".
        /// </summary>
        public void SetDistance(float _dist)
        {
            distanceValue = Mathf.RoundToInt(_dist);

            cityDistanceLabel.text = distanceValue / 4 + " km";
        }
    }

    /// <summary>
    /// Up to 16 rows fit without growing the scroll overlay; Init and AdjustElement only resize or
    /// scroll beyond that.
    /// </summary>
    private const int MAX_TOWNS_IN_SCROLLBAR = 16;
    public List<Button> sortButtons = new List<Button>();
    public Button sortByDistanceButton;
    PriceDiscovery priceDiscovery;
    class TownRowPriceComparer : IComparer<TownRowRecord>
    {
        private PriceDiscovery pd;
        public string currentlyComparedItem;
        public bool asc;

        public TownRowPriceComparer(PriceDiscovery _pd, string _currentlyComparedItem, bool _asc)
        {
            pd = _pd;
            currentlyComparedItem = _currentlyComparedItem;
            asc = _asc;
        }

        /// <summary>
        /// A town with no trade post gets -1, as does any item GetPriceIndex reports as -1 at the
        /// price cells, so those towns sort below every priced town ascending and above them
        /// descending.
        /// </summary>
        public int Compare(TownRowRecord x, TownRowRecord y)
        {
            TradePostTileStruct one = Profile.getInstance().activeSession.currentMap.islands[pd.discoveredTowns[x.discoveredTownIndex]].GetFirstTileWithType("ixnenex_tradepost") as TradePostTileStruct;
            TradePostTileStruct two = Profile.getInstance().activeSession.currentMap.islands[pd.discoveredTowns[y.discoveredTownIndex]].GetFirstTileWithType("ixnenex_tradepost") as TradePostTileStruct;
            int onePrice = -1, twoPrice = -1;
            if (one != null)
            {
                onePrice = one.GetPriceIndex(currentlyComparedItem);
            }
            if (two != null)
            {
                twoPrice = two.GetPriceIndex(currentlyComparedItem);
            }
            if (asc)
            {
                return onePrice.CompareTo(twoPrice);
            } else
            {
                return twoPrice.CompareTo(onePrice);
            }
        }
    }
    /// <summary>
    /// One shared comparer keeps the last sorted item and direction between clicks, which
    /// sortByPrice uses to decide whether to flip.
    /// </summary>
    TownRowPriceComparer activePriceComparer = null;

    class TownRowDistanceComparer : IComparer<TownRowRecord>
    {
        public bool asc;

        public TownRowDistanceComparer(bool _asc)
        {
            asc = _asc;
        }

        public int Compare(TownRowRecord x, TownRowRecord y)
        {
            if (asc)
            {
                // Integer difference of the rounded distances; negative puts x first, so ascending
                // lists the nearest town at the top.
                return x.distanceValue - y.distanceValue;
            }
            else
            {
                return y.distanceValue - x.distanceValue;
            }
        }
    }
    TownRowDistanceComparer activeDistanceComparer = null;

    bool initialized = false;
    Vector2 measurableCenterPoint;

    /// <summary>
    /// The first click on any column sorts descending, a repeat click on the same column flips
    /// direction, and a click on a different column switches to it and resets to descending.
    /// Clicking wood, wood, stone gives descending, ascending, descending.
    /// </summary>
    void sortByPrice(string key)
    {
        if (activePriceComparer == null)
        {
            activePriceComparer = new TownRowPriceComparer(priceDiscovery, key, false);
        }
        else if (activePriceComparer.currentlyComparedItem == key)
        {
            activePriceComparer.asc = !activePriceComparer.asc;
        } else
        {
            activePriceComparer.currentlyComparedItem = key;
            activePriceComparer.asc = false;
        }
        // List.Sort is not stable, so towns with equal prices may swap places between sorts.
        townRows.Sort(activePriceComparer);

        RefreshRows();
    }

    /// <summary>
    /// Starts ascending and flips on each call; the rows and the gamepad menu rows follow the new
    /// order.
    /// </summary>
    public void sortByDistance()
    {
        if (activeDistanceComparer == null)
        {
            activeDistanceComparer = new TownRowDistanceComparer(true);
        } else
        {
            activeDistanceComparer.asc = !activeDistanceComparer.asc;
        }
        townRows.Sort(activeDistanceComparer);
        RefreshRows();
    }

    void RefreshRows()
    {
        // The menu is rebuilt from scratch: row 0 holds the distance button and every resource
        // header, row i + 1 holds the town button now shown at position i.
        menu.ClearButtons(false, false);
        for (int i = 0; i < sortButtons.Count; i++)
        {
            menu.Add(sortButtons[i], 0);
        }

        for (int i = 0; i < townRows.Count; i++)
        {
            (townRows[i].rowLine.transform as RectTransform).anchoredPosition = getLinepos(i);

            // With no map window a town button has nothing to act on, so it is disabled and left
            // out of gamepad navigation.
            if (mapWindow != null)
            {
                townRows[i].cityNameButton.interactable = true;
                menu.Add(townRows[i].cityNameButton, i + 1);
            } else
            {
                townRows[i].cityNameButton.interactable = false;
            }
        }
    }

    public void Show(Vector2 _measurableCenterPoint, MapWindow window)
    {
        menu.selectionIndicator.transform.localScale = Vector3.zero;
        MenuManager.OpenWithOverlay(gameObject, menu.transform.GetChild(0).gameObject, menu, new Vector2(0, -1500), delegate {
            menu.selectionIndicator.transform.localScale = Vector3.one;
            menu.RefreshIndicator();
        }, Vector2.zero, true, true, true);
        // Set before Init, since Init reads it to decide whether hover and select listeners are
        // installed; Init runs only once, so that choice is fixed by the first Show.
        mapWindow = window;
        if (!initialized)
        {
            Init(Profile.getInstance().activeSession.priceDiscovery, Profile.getInstance().activeSession, mapWindow != null);
            initialized = true;
        }        

        measurableCenterPoint = _measurableCenterPoint;
        // Distances come from the new center on every Show, but the rows are not re-sorted here,
        // so an earlier distance sort keeps its old order.
        RefreshDistances(measurableCenterPoint);
        RefreshRows();
        // A y of 1 is the top of the scroll view, so every Show starts at the first row.
        scrollableRect.normalizedPosition = new Vector2(0f, 1f);
    }

    void RefreshDistances(Vector2 center)
    {
        foreach (TownRowRecord row in townRows)
        {
            row.SetDistance(Vector2.Distance(center, Profile.getInstance().activeSession.currentMap.islands[priceDiscovery.discoveredTowns[row.discoveredTownIndex]].mapPos));
        }
    }

    public void CloseNoCb()
    {
        Close();
    }

    public void Close(Util.VoidCallback cb = null)
    {
        menu.interactable = false;
        menu.selectionIndicator.transform.localScale = Vector3.zero;
        MenuManager.CloseWithOverlay(gameObject, menu.transform.GetChild(0).gameObject, menu, new Vector2(0, -1500), delegate {
            if (cb != null)
                cb();
        }, 0.33f);
    }

    MapWindow mapWindow;

    const float SCROLL_SPEED = 0.5f;
    const float SCROLL_DELAY = 0.2f;

    /// <summary>
    /// Moves by 0.5 of the scroll range per second: at 50 frames a second with scrollDir 1 the
    /// position falls by 0.01 each frame, towards the bottom; -1 moves up.
    /// </summary>
    public void ScrollGamepad(float scrollDir) {
            float newScroll = scrollableRect.normalizedPosition.y - SCROLL_SPEED * Time.deltaTime * scrollDir;
            // Clamp value between 0 and 1.
            if (newScroll < 0) newScroll = 0;
            else if (newScroll > 1) newScroll = 1;
            scrollableRect.normalizedPosition = new Vector2(0f, newScroll);
    }

    public void ScrollDown(float amount = 0.1f) {
        scrollableRect.normalizedPosition = new Vector2(0f, Mathf.Max(0f, scrollableRect.normalizedPosition.y - amount));
    }

    public void ScrollUp(float amount = 0.1f) {
        scrollableRect.normalizedPosition = new Vector2(0f, Mathf.Min(1f, scrollableRect.normalizedPosition.y + amount));
    }

    /// <summary>
    /// R1 is tested first, so holding both triggers scrolls up.
    /// </summary>
    private void Update() {
        if (inputHandler.GetButton(PlayerInputAxes.GetR1SpecialName())) {
            // r1
            ScrollGamepad(-1);
        }
        else if (inputHandler.GetButton(PlayerInputAxes.GetR2SpecialName())) {
            // r2
            ScrollGamepad(1);
        }
    }

    /// <summary>
    /// Builds everything once: header icons and placeholders, alternating row shading, then per
    /// town its line, name button, distance label, optional current-town marker, refresh-day icon
    /// and one price cell per discovered resource, and finally sizes the panels and overlay.
    /// </summary>
    public void Init(PriceDiscovery pd, GameSession activeSession, bool enableClicks)
    {
        inputHandler = ReInput.players.GetPlayer(0);
        priceDiscovery = pd;
        menu.ClearButtons(false, false);
        sortButtons.Clear();
        sortButtons.Add(sortByDistanceButton);
        menu.Add(sortByDistanceButton, 0);

        int resourceCounter = 0;
        // Iterates discoveredPrices here and again for each town's price cells, so column k of the
        // header and of each row refer to the same resource.
        foreach (KeyValuePair<string, PriceDiscovery.PriceInfo> kvp in pd.discoveredPrices)
        {
            GameObject resourceHeader = IxnenexPoolManager.Create(resourceIconPrefab, Vector3.zero, Quaternion.identity);
            resourceHeader.transform.SetParent(iconRow);
            resourceHeader.transform.localScale = Vector3.one;
            // The icon is set on the second Image in the prefab's hierarchy; the first is left as
            // it is.
            resourceHeader.GetComponentsInChildren<Image>()[1].sprite = ResourceLoader.activeLoader.GetResource(kvp.Key).icon;

            Button.ButtonClickedEvent onceCicked = new Button.ButtonClickedEvent();
            // Each header sorts by its own resource key through sortByPrice.
            onceCicked.AddListener(delegate { sortByPrice(kvp.Key);  });
            Button b = resourceHeader.GetComponent<Button>();
            b.onClick = onceCicked;
            sortButtons.Add(b);
            menu.Add(b, 0);

            RectTransform rectT = resourceHeader.transform as RectTransform;
            rectT.anchoredPosition = new Vector2(RESOURCE_BASE_X + RESOURCE_GAP * resourceCounter, PANEL_RESOCE_Y);
            resourceCounter++;
        }

        bottomPanel.sizeDelta = new Vector2(BOTTOM_PANEL_RESOURCE_X + RESOURCE_GAP*resourceCounter - 6, bottomPanel.sizeDelta.y);
        rightPanel.offsetMin = new Vector2(BOTTOM_PANEL_RESOURCE_X + RESOURCE_GAP*resourceCounter - 6, 12);

        // Fills the remaining slots up to the number of possible resources with placeholder icons,
        // continuing the column spacing from the last discovered one.
        for (int i = resourceCounter; i < TradePostTileStruct.possible_resource_ids.Length; i++)
        {
            GameObject resourceHeader = IxnenexPoolManager.Create(missingResourceIconPrefab, Vector3.zero, Quaternion.identity);
            resourceHeader.transform.SetParent(iconRow);
            resourceHeader.transform.localScale = Vector3.one;
            RectTransform rectT = resourceHeader.transform as RectTransform;
            rectT.anchoredPosition = new Vector2(RESOURCE_BASE_X + RESOURCE_GAP*i, PANEL_RESOCE_Y);
        }

        // One dark strip for every second town, at rows 0, 2, 4 and so on, giving alternating
        // shading.
        for (int i = 0; i < pd.discoveredTowns.Count; i+=2)
        {
            GameObject darkBackground = IxnenexPoolManager.Create(darkBackgroundPrefab, Vector3.zero, Quaternion.identity);
            darkBackground.transform.SetParent(overlay);
            darkBackground.transform.localScale = Vector3.one;
            RectTransform darkBackgroundTransform = darkBackground.transform as RectTransform;
            darkBackgroundTransform.anchoredPosition = new Vector2(BASE_X - 5, -30 * i - 1);
        }
        for (int i = 0; i < pd.discoveredTowns.Count; i++)
        {
            GameObject lineBackground = IxnenexPoolManager.Create(lineBackgroundPrefab, Vector3.zero, Quaternion.identity);
            lineBackground.transform.SetParent(overlay);
            lineBackground.transform.localScale = Vector3.one;
            RectTransform lineBackgroundTransform = lineBackground.transform as RectTransform;
            lineBackgroundTransform.anchoredPosition = getLinepos(i);

            GameObject cityName = IxnenexPoolManager.Create(cityNamePrefab, Vector3.zero, Quaternion.identity);
            cityName.transform.SetParent(lineBackgroundTransform);
            cityName.transform.localScale = Vector3.one;
            cityName.GetComponentInChildren<TextMeshProUGUI>().text = activeSession.currentMap.islands[pd.discoveredTowns[i]].name;
            RectTransform cityNameTransform = cityName.transform as RectTransform;
            cityNameTransform.anchoredPosition = new Vector2(BASE_X - 4, 0);


            GameObject cityDistance = IxnenexPoolManager.Create(cityDistancePrefab, Vector3.zero, Quaternion.identity);
            cityDistance.transform.SetParent(lineBackgroundTransform);
            cityDistance.transform.localScale = Vector3.one;
            RectTransform cityDistanceTransform = cityDistance.transform as RectTransform;
            cityDistanceTransform.anchoredPosition = new Vector2(CITY_DISTANCE_X, 0);

            Button cityNameButton = cityName.GetComponent<Button>();
            // The record keeps the original loop index so the town's island can be looked up after
            // any sort.
            townRows.Add(new TownRowRecord(lineBackground, cityNameButton, i, cityDistance.GetComponent<TextMeshProUGUI>()));
            menu.Add(cityName.GetComponent<Button>(), i+1);

            // A for loop variable is one variable shared by every closure, so each town's handlers
            // capture this per-iteration copy instead of i.
            int clickIndex = i;
            Button.ButtonClickedEvent onceCicked = new Button.ButtonClickedEvent();
            onceCicked.AddListener(delegate
            {
                // In caravan office mode or with a caravan selected, a click only acts while the
                // map is choosing a caravan's island: it closes, focuses and marks the island and
                // sets it as the caravan's destination. Otherwise the click closes and, if the
                // player ship has fuel, sends it towards the island.
                if (mapWindow.caravanOfficeModeHideEnabled)
                {
                    if (mapWindow.GetMapMode() == MapWindow.MapMode.CaravanIslandChoice)
                    {
                        Close(delegate () {
                            mapWindow.FocusMap((mapWindow.islands[pd.discoveredTowns[clickIndex]].transform as RectTransform).anchoredPosition, true);
                            mapWindow.MarkIsland(pd.discoveredTowns[clickIndex]);
                            mapWindow.caravanMenu.SetActiveIsland(pd.discoveredTowns[clickIndex]);
                        });
                    }
                }
                else if (mapWindow.selectedCaravan != null)
                {
                    if (mapWindow.GetMapMode() == MapWindow.MapMode.CaravanIslandChoice)
                    {
                        Close(delegate () {
                            mapWindow.FocusMap((mapWindow.islands[pd.discoveredTowns[clickIndex]].transform as RectTransform).anchoredPosition, true);
                            mapWindow.MarkIsland(pd.discoveredTowns[clickIndex]);
                            mapWindow.caravanMenu.SetActiveIsland(pd.discoveredTowns[clickIndex]);
                        });
                    }
                }
                else
                {
                    Close(delegate() {
                        if (Profile.getInstance().activeSession.getPlayerShip().hasFuel())
                        {
                            RectTransform rt = mapWindow.islands[pd.discoveredTowns[clickIndex]].transform as RectTransform;
                            // The route target is the island's anchored position shifted right by
                            // its width.
                            mapWindow.MoveTowardsWithRouteDrawn(new Vector2(rt.anchoredPosition.x + rt.sizeDelta.x, rt.anchoredPosition.y));
                            mapWindow.FocusMap(rt.anchoredPosition, true);
                        }
                    });
                }
            });
            cityNameButton.onClick = onceCicked;

            EventTrigger trigger = cityName.GetComponent<EventTrigger>();
            Util.VoidCallback cb = delegate
            {
                // A later Show may pass no map window; hovering then focuses nothing.
                if (mapWindow == null)
                {
                    return;
                }
                RectTransform rt = mapWindow.islands[pd.discoveredTowns[clickIndex]].transform as RectTransform;
                mapWindow.FocusIslandWithGamepad(pd.discoveredTowns[clickIndex]);
                mapWindow.FocusMap(rt.anchoredPosition, true);
                mapWindow.MarkIsland(pd.discoveredTowns[clickIndex]);
            };
            // Existing triggers are removed first so only the listeners added here respond.
            trigger.triggers.Clear();
            if (enableClicks)
            {
                Util.AddEventTriggerListener(trigger, EventTriggerType.PointerEnter, cb);
                Util.AddEventTriggerListener(trigger, EventTriggerType.Select, cb);
            }

            
            // Only while on an island screen, the row for the island the player is on gets a
            // marker placed 12 units in from the right end of the name.
            if (activeSession.currentScreen == GameSession.CURRENT_SCREEN.ISLAND)
            {
                if (activeSession.islandId == pd.discoveredTowns[i])
                {
                    GameObject marker = IxnenexPoolManager.Create(activeCityMarkerPrefab, Vector3.zero, Quaternion.identity);
                    marker.transform.SetParent(lineBackgroundTransform);
                    marker.transform.localScale = Vector3.one;
                    RectTransform markerTransform = marker.transform as RectTransform;
                    markerTransform.anchoredPosition = new Vector2(BASE_X + cityNameTransform.sizeDelta.x - markerTransform.sizeDelta.x - 12, -6);
                }
            }

            TradePostTileStruct tradePost = activeSession.currentMap.islands[pd.discoveredTowns[i]].GetFirstTileWithType("ixnenex_tradepost") as TradePostTileStruct;
            if (tradePost != null)
            {
                GameObject dayHint = IxnenexPoolManager.Create(dayInfoPrefab, Vector3.zero, Quaternion.identity);
                dayHint.transform.SetParent(lineBackgroundTransform);
                dayHint.transform.localScale = Vector3.one;
                // The sprite array is indexed directly by the trade post's refresh day.
                dayHint.GetComponent<Image>().sprite = daySprites[tradePost.refreshDay];
                cityDistanceTransform = dayHint.transform as RectTransform;
                cityDistanceTransform.anchoredPosition = new Vector2(136, 2);
            }

            resourceCounter = 0;
            foreach (KeyValuePair<string, PriceDiscovery.PriceInfo> kvp in pd.discoveredPrices)
            {
                GameObject priceHint = IxnenexPoolManager.Create(priceInfoPrefab, Vector3.zero, Quaternion.identity);
                priceHint.transform.SetParent(lineBackgroundTransform);
                priceHint.transform.localScale = Vector3.one;
                RectTransform priceHintTransform = priceHint.transform as RectTransform;
                priceHintTransform.anchoredPosition = new Vector2(226f + RESOURCE_GAP * resourceCounter, -1f);
                int index = -1;
                if (tradePost != null)
                {
                    index = tradePost.GetPriceIndex(kvp.Key);
                }
                // -1 means the town has no trade post or the post has no price for this resource.
                if (index == -1)
                {
                    priceHint.GetComponent<Image>().sprite = itemNotAvailableSprite;
                }
                else
                {
                    // The shown sprite comes from the perceived price index, worked out from the
                    // resource and the post's real price index.
                    priceHint.GetComponent<Image>().sprite = priceSprites[pd.GetPerceivedPriceIndex(kvp.Key, index)];
                }
                resourceCounter++;
            }

            GameObject overlayRow = IxnenexPoolManager.Create(overlayRowPrefab, Vector3.zero, Quaternion.identity);
            overlayRow.transform.SetParent(overlay);
            overlayRow.transform.localScale = Vector3.one;
            RectTransform overlayRowTransform = overlayRow.transform as RectTransform;
            overlayRowTransform.anchoredPosition = new Vector2(BASE_X-6, -30 * i + 1);
        }

        // The overlay grows 30 units per town beyond 16, plus 10; 20 towns give a height of 130.
        if (pd.discoveredTowns.Count > MAX_TOWNS_IN_SCROLLBAR)
        {
            overlay.sizeDelta = new Vector2(overlay.sizeDelta.x, 30 * (pd.discoveredTowns.Count - MAX_TOWNS_IN_SCROLLBAR) + 10);
        }

        scrollableRect.normalizedPosition = new Vector2(0f, 1f);

        bottomPanel.offsetMax = new Vector2(bottomPanel.offsetMax.x, BASE_Y - 30 * pd.discoveredTowns.Count);
        bottomPanel.offsetMin = new Vector2(12, 12);

        rightPanel.offsetMax = new Vector2(-12, -12);
    }

    /// <summary>
    /// Rows are 30 units apart starting at y = -1, so row 2 sits at -61.
    /// </summary>
    Vector2 getLinepos(int lineIdx)
    {
        return new Vector2(0, -30 * lineIdx - 1);
    }

    /// <summary>
    /// Gamepad scrolling to follow the selection is only needed once the list is longer than fits.
    /// </summary>
    public void AdjustElement() {
        if (Profile.getInstance().activeSession.priceDiscovery.discoveredTowns.Count > MAX_TOWNS_IN_SCROLLBAR) {
            menu.ScrollwithButtonPress(scrollableRect, overlay);
        }
    }
}
