/*
 * Lets the player edit a caravan ship's route, a list of at most six route points, each an action
 * at an island. Show stores the ship, the close callback and the map window, then Refresh returns
 * the previous pooled UI children and rebuilds the panel for the current MenuMode. Adding a point
 * goes Index, then IslandSelect, then an island chosen through SetActiveIsland, then ActionSelect,
 * whose buttons come from getClickEvent and insert a point at currentActionIndex; WAIT points pass
 * through DaySelect before returning to Index. The mode, currentActionIndex and
 * currentIslandChoice fields carry state between these steps, so the insertion index must be set
 * before the island and action are picked. Update adds gamepad hotkeys in Index and IslandSelect
 * modes.
 */
using DG.Tweening;
using Rewired;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CaravanMenu : MonoBehaviour
{
    /// <summary>
    /// Pooled prefab for plain one-line buttons: the close buttons, the repeat and restart toggles,
    /// and each action choice in ActionSelect.
    /// </summary>
    public GameObject actionButtonTemplate;
    /// <summary>
    /// Prefab for the new route point button in Index mode; InitIslandSelectMenu also reuses it for
    /// the price panel entry.
    /// </summary>
    public GameObject newObjectiveButtonTemplate;
    public GameObject navMenuButtonTemplate;

    /// <summary>
    /// Prefab for the day picker; InitDaySelectionMenu puts the day sprite on the second Image
    /// found in its hierarchy, so it needs at least two Image components.
    /// </summary>
    public GameObject dayButtonTemplate;

    // Templates:
    public GameObject existingActionTemplate;

    /// <summary>
    /// Prefab for the non-interactive instruction note placed at the top of the island, action and
    /// day menus.
    /// </summary>
    public GameObject caravanNoteTemplate;

    /// <summary>
    /// Gamepad navigation grid: buttons are registered with menu.Add(button, row), and Refresh
    /// clears every registration before a rebuild.
    /// </summary>
    public GamepadMultiRowMenu menu;

    /// <summary>
    /// Kept as a child across Refresh; HideSelector and ShowSelector toggle it and also set its
    /// scale.
    /// </summary>
    public GameObject selector;
    /// <summary>
    /// Shown from island select, by button or hotkey, at the selected caravan's map position.
    /// </summary>
    public PriceComparer priceComparer;

    // Misc: 
    public ContainerControls containerControls;

    /// <summary>
    /// Ship whose route is edited; Show and AddNewActionAtTheEnd create activeCaravanRoute if it is
    /// null.
    /// </summary>
    private ShipData caravanShip;
    /// <summary>
    /// Run by Close only when not null.
    /// </summary>
    private Util.VoidCallback onCloseCallback;
    private Util.VoidCallback onMapSelectionEnabled;

    /// <summary>
    /// Rewired player 0, fetched lazily in Show; Update reads it every frame, so Show must run
    /// before the first Update.
    /// </summary>
    Player inputHandler;
    /// <summary>
    /// Route length cap checked by AddNewActionAtTheEnd and InsertBeforeAction before island select
    /// opens.
    /// </summary>
    private const int MAX_ROUTE_POINTS = 6;

    /// <summary>
    /// Set true when a point is appended at the end, false when inserting before a point or editing
    /// an existing one.
    /// </summary>
    private bool continuous = false;

    /// <summary>
    /// Each value picks the builder Refresh calls; Update handles hotkeys only for Index and
    /// IslandSelect.
    /// </summary>
    private enum MenuMode
    {
        Index,
        IslandSelect,
        ActionSelect,
        DaySelect
    }

    /// <summary>
    /// Show resets this to Index only when reset is true, so reopening with reset false rebuilds
    /// the last mode.
    /// </summary>
    private MenuMode currentMenuMode;
    private MapWindow mapWindow;


    /// <summary>
    /// Position in routePoints where the next new point goes; for an append it equals the current
    /// Count, e.g. 4 with four points, and the day menu uses it to find the WaitPoint to edit.
    /// </summary>
    private int currentActionIndex;

    /// <summary>
    /// Index into currentMap.islands, set by SetActiveIsland; the action handlers use it as the new
    /// point's target island and to find the island's trade post or storage tile.
    /// </summary>
    public int currentIslandChoice;

    /// <summary>
    /// Row spacing; most rows sit at y = -100 - row * 50, so row 3 is at -250.
    /// </summary>
    private const int LINE_H = 50;

    /// <summary>
    /// Activates the panel, opens the gamepad menu, stores the ship, callback and map window, then
    /// rebuilds. The fields are set before Refresh because every builder reads caravanShip and
    /// mapWindow.
    /// </summary>
    public void Show(ShipData _caravanShip, Util.VoidCallback _onCloseCallback, MapWindow _w, bool reset)
    {
        this.gameObject.SetActive(true);
        if(inputHandler == null)
        {
            inputHandler = ReInput.players.GetPlayer(0);
        }
        // Without reset the previous mode is kept, e.g. reopening after quick nav hid the panel
        // returns to island select.
        if (reset)
        {
            currentMenuMode = MenuMode.Index;       
        }

        MenuManager.AttemptOpen(menu, true);
        this.caravanShip = _caravanShip;
        // Creating an empty route here lets the builders read routePoints without null checks.
        if(caravanShip.activeCaravanRoute == null)
        {
            caravanShip.activeCaravanRoute = new ShipRoute();
        }
        this.onCloseCallback = _onCloseCallback;
        this.mapWindow = _w;
        this.Refresh();
    }

    /// <summary>
    /// Closes the menu through MenuManager and runs the callback; the panel object itself is left
    /// active.
    /// </summary>
    public void Close()
    {
        MenuManager.AttemptClose(this.menu);
        if (onCloseCallback != null)
        {
            Debug.Log("On close callback");
            this.onCloseCallback.Invoke();
        }
    }

    /// <summary>
    /// Tears down every built child and rebuilds the panel for currentMenuMode; every mode switch
    /// ends here.
    /// </summary>
    public void Refresh()
    {
        // Completing tweens with their callbacks first makes each pooled object settle at its
        // final state before it is reused.
        DOTween.Complete(this.gameObject, true);
        // Walks backwards from the last child down to index 1, so detaching a child does not shift
        // the indices still to visit, and child 0 is never touched; with five children it visits
        // 4, 3, 2 and 1.
        for (int i = this.transform.childCount - 1; i >= 1; i--)
        {
            Transform child = this.transform.GetChild(i);
            DOTween.Complete(child, true);
            // The true argument includes inactive graphics, so tweens on hidden parts are
            // completed too.
            Graphic[] gs = child.GetComponentsInChildren<Graphic>(true);

            foreach(Graphic g in gs)
            {
                g.DOComplete(true);
            }
            // The selector stays attached; each other child is detached before going back to the
            // pool so it no longer counts as a child of this panel.
            if (child.gameObject != this.selector)
            {
                child.SetParent(null);
                IxnenexPoolManager.Return(child.gameObject);
            }
        }

        // Old buttons have just been returned to the pool, so their gamepad registrations are
        // cleared before the builders add new ones.
        this.menu.ClearButtons();
        this.menu.RefreshIndicator();

        switch (currentMenuMode)
        {
            case MenuMode.Index:
                InitCommandMenu();
                break;
            case MenuMode.IslandSelect:
                InitIslandSelectMenu();
                break;
            case MenuMode.ActionSelect:
                InitActionSelectMenu();
                break;
            case MenuMode.DaySelect:
                InitDaySelectionMenu();
                break;
        }

        // Moving the indicator to the last sibling draws it above the buttons the builder just
        // created.
        this.menu.selectionIndicator.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Appends a point: with four points it sets currentActionIndex to 4 and opens island select;
    /// with six it shows a toast and rebuilds the Index menu instead.
    /// </summary>
    public void AddNewActionAtTheEnd()
    {
        continuous = true;
        // We only accept 6 point routes:
        if(caravanShip.activeCaravanRoute == null)
        {
            caravanShip.activeCaravanRoute = new ShipRoute();
        }

        if (caravanShip.activeCaravanRoute.routePoints.Count < MAX_ROUTE_POINTS)
        {
            currentActionIndex = caravanShip.activeCaravanRoute.routePoints.Count;
            SwitchToIslandSelect();
        }
        else
        {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("max_amount_of_actions_reached"), false, false);
            SwitchToIndex();
        }
    }

    /// <summary>
    /// Closes the gamepad menu, shows the location toast and rebuilds as island select;
    /// currentActionIndex must already hold the insertion position.
    /// </summary>
    public void SwitchToIslandSelect()
    {
        MenuManager.AttemptClose(this.menu);

        ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("select_action_location"), true, false);
        currentMenuMode = MenuMode.IslandSelect;
        this.Refresh();
    }

    /// <summary>
    /// Passed as the completion callback to the exchange dialogs and called by the day buttons,
    /// returning to the route overview.
    /// </summary>
    public void ContinuePlottingRoute()
    {
        SwitchToIndex();
    }

    public void SwitchToIndex()
    {
        currentMenuMode = MenuMode.Index;
        this.Refresh();
    }

    public void SwitchToDayChoice()
    {
        currentMenuMode = MenuMode.DaySelect;
        this.Refresh();
    }

    /// <summary>
    /// idx indexes currentMap.islands. An island offering no actions only gets a toast and the mode
    /// stays as it was; otherwise the choice is stored, the map is set to Locked mode and the
    /// action list is built.
    /// </summary>
    public void SetActiveIsland(int idx)
    {
        GameSession session = Profile.getInstance().activeSession;
        if (session.currentMap.islands[idx].getPossibleActions().Count > 0)
        {
            currentMenuMode = MenuMode.ActionSelect;
            currentIslandChoice = idx;

            mapWindow.SetMapMode(MapWindow.MapMode.Locked);
            this.Refresh();
        }
        else
        {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("no_actions_available_at_chosen_island"), false,false);
        }
    }

    void HideSelector()
    {
        // Scale is zeroed along with deactivating it.
        this.selector.gameObject.SetActive(false);
        this.selector.transform.localScale = Vector3.zero;
    }

    void ShowSelector()
    {
        this.selector.gameObject.SetActive(true);
        this.selector.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Builds an instruction note plus price panel, quick nav and close entries; none are
    /// registered with menu.Add, so they are reached by clicking or through Update's hotkeys.
    /// lineAmount rises twice per entry and the first two offsets are halved: the note is at -100,
    /// price at -100 - 100/2 - 15 = -165, quick nav at -100 - 200/2 - 15 = -215, and close at -100
    /// - 250 - 15 = -365.
    /// </summary>
    void InitIslandSelectMenu()
    {
        int lineAmount = 0;
        HideSelector();

        #region our instructions text
        GameObject instructions = IxnenexPoolManager.CreateAndRescale(caravanNoteTemplate, Vector3.zero, Quaternion.identity);
        instructions.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("select_island_route_point");
        instructions.transform.SetParent(this.menu.transform);
        instructions.transform.localScale = Vector3.one;
        (instructions.transform as RectTransform).anchoredPosition = new Vector2(0, -100 - (lineAmount * LINE_H)/2);
        #endregion

        #region Island Search
        // Navigating:
        // Instructions on how to nav:
        GameObject priceNavInstructions = IxnenexPoolManager.CreateAndRescale(newObjectiveButtonTemplate, Vector3.zero, Quaternion.identity);
        priceNavInstructions.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("caravan_select_via_price_panel");

        lineAmount++;
        Button.ButtonClickedEvent buttonClicked = new Button.ButtonClickedEvent();
        // mapWindow.selectedCaravan is read when the button is clicked, not when the menu is
        // built.
        buttonClicked.AddListener(() =>
        {
            priceComparer.Show(mapWindow.selectedCaravan.mapPosition, mapWindow);
        });

        lineAmount++;
        priceNavInstructions.GetComponent<Button>().onClick = buttonClicked;        
        priceNavInstructions.transform.SetParent(this.menu.transform);
        priceNavInstructions.transform.localScale = Vector3.one;
        (priceNavInstructions.transform as RectTransform).anchoredPosition = new Vector2(0, -100 - ((lineAmount * LINE_H)/2) - 15);

        // Navigating:
        // Instructions on how to nav:
        GameObject quickNavInstructions = IxnenexPoolManager.CreateAndRescale(navMenuButtonTemplate, Vector3.zero, Quaternion.identity);
        quickNavInstructions.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("caravan_select_via_quicknav_panel");

        lineAmount++;
        buttonClicked = new Button.ButtonClickedEvent();
        buttonClicked.AddListener(()=> {
            // Hides this panel before opening quick nav; Show reactivates it later.
            this.gameObject.SetActive(false);
            mapWindow.ShowQuickNavMenu();
        });

        lineAmount++;
        quickNavInstructions.GetComponent<Button>().onClick = buttonClicked;        
        quickNavInstructions.transform.SetParent(this.menu.transform);
        quickNavInstructions.transform.localScale = Vector3.one;
        (quickNavInstructions.transform as RectTransform).anchoredPosition = new Vector2(0, -100 - ((lineAmount * LINE_H)/2) - 15);

        #endregion
        #region close button
        GameObject back = IxnenexPoolManager.CreateAndRescale(actionButtonTemplate, Vector3.zero, Quaternion.identity);
        back.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("button_close");
        Button.ButtonClickedEvent backClicked = new Button.ButtonClickedEvent();
        // Close here goes back to the route overview rather than calling Close.
        backClicked.AddListener(SwitchToIndex);

        lineAmount++;
        back.GetComponent<Button>().onClick = backClicked;
        back.transform.SetParent(this.menu.transform);
        back.transform.localScale = Vector3.one;
        (back.transform as RectTransform).anchoredPosition = new Vector2(0, -100 - ((lineAmount * LINE_H))- 15);

        #endregion
        // Sets the map to caravan island choice mode after the entries exist.
        mapWindow.SetMapMode(MapWindow.MapMode.CaravanIslandChoice);
    }

    /// <summary>
    /// Removes the point at idx; if the route becomes empty its currentPointTarget goes back to 0,
    /// otherwise the target is left as it was.
    /// </summary>
    private void DeleteAction(int idx)
    {
        caravanShip.activeCaravanRoute.routePoints.RemoveAt(idx);
        if(caravanShip.activeCaravanRoute.routePoints.Count < 1)
        {
            caravanShip.activeCaravanRoute.currentPointTarget = 0;
        }
        this.mapWindow.UpdateCaravanInfo(true);
        Refresh();
    }

    /// <summary>
    /// The new point is inserted at idx, so it lands before the existing point there; with idx 2
    /// the old points 2 onward shift up by one. When the route is full only a toast is shown and
    /// the mode does not change.
    /// </summary>
    private void InsertBeforeAction(int idx)
    {

        if (caravanShip.activeCaravanRoute.routePoints.Count < MAX_ROUTE_POINTS)
        {
            continuous = false;
            currentActionIndex = idx;
            SwitchToIslandSelect();
            Refresh();
        }
        else
        {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("max_amount_of_actions_reached"), false, false);
        }
    }

    private void SelectedAction(int idx)
    {
        // Checks that idx is within the route before marking the point's target island.
        if(idx < caravanShip.activeCaravanRoute.routePoints.Count)
        {
            this.mapWindow.MarkIsland(caravanShip.activeCaravanRoute.routePoints[idx].targetIslandId);
        }
    }

    /// <summary>
    /// Builds the route overview: one row per route point, then the repeat or restart rows, then
    /// new point and close. The map switches to caravan overview mode at the end.
    /// </summary>
    void InitCommandMenu()
    {
        ShowSelector();
        int lineAmount = 0;

        MenuManager.AttemptOpen(menu, true);
        menu.TurnOn(true);

        GameSession session = Profile.getInstance().activeSession;

        // Itereate over routePoints create an action a button for it.

        Button.ButtonClickedEvent buttonClicked;
        if(caravanShip.activeCaravanRoute != null)
        {
            // The main button, its add button and its remove button share menu row lineAmount, so
            // the gamepad moves sideways between them.
            for (int i = 0; i< this.caravanShip.activeCaravanRoute.routePoints.Count; i++)
            {
                GameObject action = IxnenexPoolManager.CreateAndRescale(existingActionTemplate, Vector3.zero, Quaternion.identity);

                buttonClicked = new Button.ButtonClickedEvent();
                // createNewAction false makes the click edit point i instead of inserting one.
                buttonClicked.AddListener(getClickEvent(this.caravanShip.activeCaravanRoute.routePoints[i].pointType, i, false));


                action.GetComponent<Button>().onClick = buttonClicked;
                CaravanActionButton buttons = action.GetComponent<CaravanActionButton>();
                // The label is the action name, a line break and the island name in parentheses,
                // found by using targetIslandId as an index into islands; Init also receives the
                // row index and the delete, insert and select callbacks.
                buttons.Init(this.getActionName(this.caravanShip.activeCaravanRoute.routePoints[i].pointType) + "\n (" +
                    session.currentMap.islands[this.caravanShip.activeCaravanRoute.routePoints[i].targetIslandId].name
                    + ")",i, this.DeleteAction, InsertBeforeAction, SelectedAction);

                menu.Add(action.GetComponent<Button>(), lineAmount);
                menu.Add(buttons.addButton, lineAmount);

                menu.Add(buttons.removeButton, lineAmount);



                action.transform.SetParent(this.menu.transform);
                action.transform.localScale = Vector3.one;
                (action.transform as RectTransform).anchoredPosition = new Vector2(-40, -100 - (lineAmount * LINE_H));

                lineAmount++;
            }


            // A repeating route shows repeat_on, and clicking it turns repeating off and rebuilds.
            if (caravanShip.activeCaravanRoute.repeating)
            {
                buttonClicked = new Button.ButtonClickedEvent();
                buttonClicked.AddListener(() => {
                    caravanShip.activeCaravanRoute.repeating = false;
                    Refresh();

                });

                menu.Add(CreateBasicActionButton(TranslationHandler.Translate("repeat_on"), buttonClicked, lineAmount).GetComponent<Button>(), lineAmount);
                lineAmount++;
            }
            else
            {
                // Non-repeating routes get the restart and repeat rows only when they have at
                // least one point.
                if( caravanShip.activeCaravanRoute.routePoints.Count > 0)
                {
                    // A target at or past the last point means the route has finished, e.g. three
                    // points with target 3; restart sets the target to 0, updates the map and
                    // closes.
                    if(caravanShip.activeCaravanRoute.currentPointTarget >= caravanShip.activeCaravanRoute.routePoints.Count)
                    {
                        buttonClicked = new Button.ButtonClickedEvent();
                        buttonClicked.AddListener(() => {
                            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("route_restarted"), true, false);
                            caravanShip.activeCaravanRoute.currentPointTarget = 0;
                            this.mapWindow.UpdateCaravanInfo(true);
                            this.Close();
                        });

                        menu.Add(CreateBasicActionButton(TranslationHandler.Translate("restart_route"), buttonClicked, lineAmount).GetComponent<Button>(), lineAmount);
                        lineAmount++;
                    }
                    // Turning repeat on also wraps a finished target back to 0, so the route runs
                    // again from its first point.
                    buttonClicked = new Button.ButtonClickedEvent();
                    buttonClicked.AddListener(() => {
                        caravanShip.activeCaravanRoute.repeating = true;
                        if (caravanShip.activeCaravanRoute.currentPointTarget >= caravanShip.activeCaravanRoute.routePoints.Count)
                        {
                            caravanShip.activeCaravanRoute.currentPointTarget = 0;
                        }
                        Refresh();

                    });
                    menu.Add(CreateBasicActionButton(TranslationHandler.Translate("repeat_off"), buttonClicked, lineAmount).GetComponent<Button>(), lineAmount);

                    lineAmount++;
                }
               
            }
        }


        // Add a 'new objective' button:
        GameObject newObjective = IxnenexPoolManager.CreateAndRescale(newObjectiveButtonTemplate, Vector3.zero, Quaternion.identity);
        buttonClicked = new Button.ButtonClickedEvent();
        buttonClicked.AddListener(()=> this.AddNewActionAtTheEnd());
        newObjective.GetComponent<Button>().onClick = buttonClicked;
        newObjective.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("caravan_route_new");
        newObjective.transform.SetParent(this.menu.transform);
        newObjective.transform.localScale = Vector3.one;        
        (newObjective.transform as RectTransform).anchoredPosition = new Vector2(0, -100 - (lineAmount * LINE_H));

        // New point and close take the last two rows: with two points on a non-repeating,
        // unfinished route, points fill rows 0 and 1, repeat_off row 2, new point row 3 at y -250
        // and close row 4 at y -300.
        GameObject back = IxnenexPoolManager.CreateAndRescale(actionButtonTemplate, Vector3.zero, Quaternion.identity);
        back.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("button_close");
        buttonClicked = new Button.ButtonClickedEvent();
        buttonClicked.AddListener(this.Close);

        // Incremented before close is placed, so menu.Add below puts new point at lineAmount - 1
        // and close at lineAmount.
        lineAmount++;
        back.GetComponent<Button>().onClick = buttonClicked;
        back.transform.SetParent(this.menu.transform);
        back.transform.localScale = Vector3.one;
        (back.transform as RectTransform).anchoredPosition = new Vector2(0, -100 - (lineAmount * LINE_H));

        menu.Add(newObjective.GetComponent<Button>(), lineAmount-1);
        menu.Add(back.GetComponent<Button>(), lineAmount);

        this.mapWindow.SetMapMode(MapWindow.MapMode.CaravanOverview);
    }

    /// <summary>
    /// Maps a point type to its translated label; types without a case return an empty string.
    /// </summary>
    private string getActionName(ShipRoute.PointType pointType)
    {
        switch (pointType)
        {
            case ShipRoute.PointType.BUY:
                return TranslationHandler.Translate("action_buy");

            case ShipRoute.PointType.SELL:
                return TranslationHandler.Translate("action_sell");

            case ShipRoute.PointType.LOAD:
                return TranslationHandler.Translate("action_load");

            case ShipRoute.PointType.UNLOAD:
                return TranslationHandler.Translate("action_unload");

            case ShipRoute.PointType.UNLOAD_BREAD_AND_JUICE:
                return TranslationHandler.Translate("action_deliver_inn_supplies");

            case ShipRoute.PointType.BAZAAR_SELL:
                return TranslationHandler.Translate("action_bazaar_sell");

            case ShipRoute.PointType.WAIT:
                return TranslationHandler.Translate("action_wait");
            case ShipRoute.PointType.UNLOAD_WHEAT:
                return TranslationHandler.Translate("unload_wheat");
            case ShipRoute.PointType.TAKE_WATER:
                return TranslationHandler.Translate("take_water");
            case ShipRoute.PointType.DELIVER_WATER:
                return TranslationHandler.Translate("store_water");
        }
        return string.Empty;
    }

    /// <summary>
    /// Positions the button at row idx, y = -100 - idx * 50; the caller still has to register it
    /// with menu.Add.
    /// </summary>
    GameObject CreateBasicActionButton(string text, Button.ButtonClickedEvent clickEvent, int idx)
    {
        GameObject back = IxnenexPoolManager.CreateAndRescale(actionButtonTemplate, Vector3.zero, Quaternion.identity);
        back.GetComponent<Button>().onClick = clickEvent;
        back.GetComponentInChildren<TextMeshProUGUI>().text = text;
        back.transform.SetParent(this.menu.transform);
        back.transform.localScale = Vector3.one;
        (back.transform as RectTransform).anchoredPosition = new Vector2(0, -100 - idx * LINE_H);
        return back;
    }

    /// <summary>
    /// Lists the actions possible at currentIslandChoice. The note takes layout row 0; action i is
    /// placed at lineAmount i + 1 but registered as menu row i. With two actions they sit at y -160
    /// and -210 on menu rows 0 and 1, and close is placed at -310 on menu row 2.
    /// </summary>
    void InitActionSelectMenu()
    {
        ShowSelector();
        int lineAmount = 0;

        MenuManager.AttemptOpen(menu, true);
        menu.TurnOn(true);

        // Init Instruction text on screen:
        #region instructions
        GameObject instructionsText = IxnenexPoolManager.CreateAndRescale(caravanNoteTemplate, Vector3.zero, Quaternion.identity);
        instructionsText.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("select_action");
        instructionsText.transform.SetParent(this.menu.transform);
        instructionsText.transform.localScale = Vector3.one;
        (instructionsText.transform as RectTransform).anchoredPosition = new Vector2(0, -100 - (lineAmount * LINE_H));

        GameSession session = Profile.getInstance().activeSession;

        // SetActiveIsland only enters this mode when this list is not empty.
        List<ShipRoute.PointType> currentActions = session.currentMap.islands[currentIslandChoice].getPossibleActions();

        lineAmount++;
        #endregion

        Button.ButtonClickedEvent buttonClicked;


        for (int i = 0; i < currentActions.Count; i++)
        {
            GameObject action = IxnenexPoolManager.CreateAndRescale(actionButtonTemplate, Vector3.zero, Quaternion.identity);

            buttonClicked = new Button.ButtonClickedEvent();
            // createNewAction true with currentActionIndex makes the click insert a new point at
            // the chosen position.
            buttonClicked.AddListener(getClickEvent(currentActions[i], currentActionIndex, true));

            action.GetComponent<Button>().onClick = buttonClicked;
            action.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate(getActionName(currentActions[i]));
            action.transform.SetParent(this.menu.transform);
            action.transform.localScale = Vector3.one;
            (action.transform as RectTransform).anchoredPosition = new Vector2(0, -100 - 10 - (lineAmount * LINE_H));

            menu.Add(action.GetComponent<Button>(), lineAmount - 1);
            lineAmount++;
        }

        // Close Button
        GameObject back = IxnenexPoolManager.CreateAndRescale(actionButtonTemplate, Vector3.zero, Quaternion.identity);
        back.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("button_close");
        buttonClicked = new Button.ButtonClickedEvent();


        buttonClicked.AddListener(this.SwitchToIndex);

        lineAmount++;
        back.GetComponent<Button>().onClick = buttonClicked;
        back.transform.SetParent(this.menu.transform);
        back.transform.localScale = Vector3.one;
        (back.transform as RectTransform).anchoredPosition = new Vector2(0, -100 - 10 - (lineAmount * LINE_H));

        menu.Add(back.GetComponent<Button>(), lineAmount - 2);
    }

    /// <summary>
    /// Offers five day buttons on menu rows 0 to 4; clicking one writes that day into the WaitPoint
    /// at currentActionIndex and returns to the overview.
    /// </summary>
    private void InitDaySelectionMenu()
    {       
        ShowSelector();
        int lineAmount = 0;        
        MenuManager.AttemptOpen(menu, true);
        menu.TurnOn(true);

        // Init Instruction text on screen:
        GameObject instructionsText = IxnenexPoolManager.CreateAndRescale(caravanNoteTemplate, Vector3.zero, Quaternion.identity);
        instructionsText.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("select_day_until_wait");
        instructionsText.transform.SetParent(this.menu.transform);
        instructionsText.transform.localScale = Vector3.one;
        (instructionsText.transform as RectTransform).anchoredPosition = new Vector2(0, -100 - (lineAmount * LINE_H));

        GameSession session = Profile.getInstance().activeSession;

        lineAmount++;

        for (int i = 0; i < 5; i++)
        {
            GameObject dayButton = IxnenexPoolManager.CreateAndRescale(dayButtonTemplate, Vector3.zero, Quaternion.identity);
            Button.ButtonClickedEvent buttonClicked;
            
            // Sprite i from UILookup.daySprites goes on the second Image in the prefab hierarchy.
            dayButton.GetComponentsInChildren<Image>()[1].sprite = UILookup.instance.daySprites[i];

            // A for loop shares one variable across iterations, so without this copy every closure
            // would read i after the loop and write 5.
            int day = i;
            buttonClicked = new Button.ButtonClickedEvent();

            buttonClicked.AddListener(() => {
                Debug.Log("Current action index?" + currentActionIndex);
                ((ShipRoute.WaitPoint)caravanShip.activeCaravanRoute.routePoints[currentActionIndex]).waitDay = day;
                this.ContinuePlottingRoute();
            });

            dayButton.GetComponent<Button>().onClick = buttonClicked;
            dayButton.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("day_" + i);
            dayButton.transform.SetParent(this.menu.transform);
            dayButton.transform.localScale = Vector3.one;
            (dayButton.transform as RectTransform).anchoredPosition = new Vector2(0, -100 - 10 - (lineAmount * LINE_H));

            menu.Add(dayButton.GetComponent<Button>(), i);
            lineAmount++;            
        }        
    }

    /// <summary>
    /// Creates the event for the on click buttons.
    /// </summary>
    /// <param name="actionType"></param>
    /// <returns></returns>
    private UnityEngine.Events.UnityAction getClickEvent(ShipRoute.PointType actionType, int actionIndex, bool createNewAction)
    {
        // getClickEvent returns one closure per point type: with createNewAction true it inserts a
        // new point at actionIndex targeting currentIslandChoice, otherwise it edits the point
        // already at actionIndex. Types without a case give null. The session is read once here
        // and captured by the closures.
        GameSession session = Profile.getInstance().activeSession;
        switch (actionType)
        {
            case ShipRoute.PointType.BUY:

                return new UnityAction(() =>
                {
                    if (!createNewAction)
                    {
                        // Editing first selects the point's island, which sets currentIslandChoice
                        // for the tile lookup below and rebuilds as the action menu.
                        this.SetActiveIsland(caravanShip.activeCaravanRoute.routePoints[actionIndex].targetIslandId);
                    }
                    // Casts the island's first tile of type ixnenex_tradepost; the island needs
                    // such a tile for this to work.
                    TradePostTileStruct s = (TradePostTileStruct)session.currentMap.islands[currentIslandChoice].GetFirstTileWithType("ixnenex_tradepost");

                    ResourceContainer amountSelection = new ResourceContainer(s.tradeableItems.Length);
                    ResourceContainer itemSelection = null;

                    // either copy gather existing items:
                    // Adding new action
                    if (createNewAction)
                    {
                        itemSelection = new ResourceContainer(s.tradeableItems.Length);
                        // ResourceContainer is a reference type, so the new point holds the same
                        // container the dialog edits and the picks are stored in the route.
                        caravanShip.activeCaravanRoute.routePoints.Insert(actionIndex, new ShipRoute.TradeRoutePoint(currentIslandChoice, ShipRoute.PointType.BUY, itemSelection));
                    }
                    else
                    {
                        // We just change the old action:
                        continuous = false;
                        // An edited point's own container is passed on, so dialog changes go
                        // straight into the route.
                        itemSelection = ((ShipRoute.TradeRoutePoint)caravanShip.activeCaravanRoute.routePoints[actionIndex]).resourcesInvolved;
                    }

                    // We only show resources missing:
                    for (int t = 0; t < s.tradeableItems.Length; t++)
                    {
                        // Copy resources that aren't already in our currents offer:
                        if (itemSelection.CountAmount(s.tradeableItems[t].key) < 1)
                        {
                            amountSelection.Add(s.tradeableItems[t].key, 1, 1);
                        }
                    }
                    mapWindow.UpdateCaravanInfo(true);

                    // Opens the exchange with the offer and the chosen items, and
                    // ContinuePlottingRoute runs when it finishes.
                    containerControls.OpenCaravanExchange(amountSelection, // copy what the island has to offer,
                        itemSelection, // the ones selected
                        new Vector3(260, -200), new Vector3(605, -200), "purchase_order", s, ContinuePlottingRoute);
                });
            case ShipRoute.PointType.SELL:

                // Mirrors BUY, but creates a SELL point and opens the dialog as a sell order.
                return new UnityAction(() =>
                {
                    if (!createNewAction)
                    {
                        this.SetActiveIsland(caravanShip.activeCaravanRoute.routePoints[actionIndex].targetIslandId);
                    }
                    TradePostTileStruct s = (TradePostTileStruct)session.currentMap.islands[currentIslandChoice].GetFirstTileWithType("ixnenex_tradepost");

                    ResourceContainer amountSelection = new ResourceContainer(s.tradeableItems.Length);
                    ResourceContainer itemSelection = null;

                    // either copy gather existing items:
                    // Adding new action
                    if (createNewAction)
                    {
                        itemSelection = new ResourceContainer(s.tradeableItems.Length);
                        caravanShip.activeCaravanRoute.routePoints.Insert(actionIndex, new ShipRoute.TradeRoutePoint(currentIslandChoice, ShipRoute.PointType.SELL, itemSelection));
                    }
                    else
                    {
                        // We just change the old action:
                        continuous = false;
                        itemSelection = ((ShipRoute.TradeRoutePoint)caravanShip.activeCaravanRoute.routePoints[actionIndex]).resourcesInvolved;
                    }

                    // We only show resources missing:
                    for (int t = 0; t < s.tradeableItems.Length; t++)
                    {
                        // Copy resources that aren't already in our currents offer:
                        if (itemSelection.CountAmount(s.tradeableItems[t].key) < 1)
                        {
                            amountSelection.Add(s.tradeableItems[t].key, 1, 1);
                        }
                    }
                    mapWindow.UpdateCaravanInfo(true);

                    containerControls.OpenCaravanExchange(amountSelection, // copy what the island has to offer,
                        itemSelection, // the ones selected
                        new Vector3(260, -200), new Vector3(605, -200), "sell_order", s, ContinuePlottingRoute);
                });
            case ShipRoute.PointType.UNLOAD:
                // The simple action types here and in the cases below insert a plain RoutePoint,
                // update the map and return to the overview; editing one only clears continuous
                // and opens no dialog.
                return new UnityAction(() =>
                {
                    if (createNewAction)
                    {
                        caravanShip.activeCaravanRoute.routePoints.Insert(actionIndex, new ShipRoute.RoutePoint(currentIslandChoice, ShipRoute.PointType.UNLOAD));
                        mapWindow.UpdateCaravanInfo(true);
                        ContinuePlottingRoute();
                    }
                    else
                    {
                        continuous = false;
                    }
                });
            case ShipRoute.PointType.BAZAAR_SELL:
                return new UnityAction(() =>
                {
                    if (createNewAction)
                    {
                        caravanShip.activeCaravanRoute.routePoints.Insert(actionIndex, new ShipRoute.RoutePoint(currentIslandChoice, ShipRoute.PointType.BAZAAR_SELL));
                        mapWindow.UpdateCaravanInfo(true);
                        ContinuePlottingRoute();
                    }
                    else
                    {
                        continuous = false;
                    }
                });
            case ShipRoute.PointType.UNLOAD_BREAD_AND_JUICE:
                return new UnityAction(() =>
                {
                    if (createNewAction)
                    {
                        caravanShip.activeCaravanRoute.routePoints.Insert(actionIndex, new ShipRoute.RoutePoint(currentIslandChoice, ShipRoute.PointType.UNLOAD_BREAD_AND_JUICE));
                        mapWindow.UpdateCaravanInfo(true);
                        ContinuePlottingRoute();
                    }
                    else
                    {
                        continuous = false;
                    }
                });
            case ShipRoute.PointType.UNLOAD_WHEAT:
                return new UnityAction(() =>
                {
                    if (createNewAction)
                    {
                        caravanShip.activeCaravanRoute.routePoints.Insert(actionIndex, new ShipRoute.RoutePoint(currentIslandChoice, ShipRoute.PointType.UNLOAD_WHEAT));
                        mapWindow.UpdateCaravanInfo(true);
                        ContinuePlottingRoute();
                    }
                    else
                    {
                        continuous = false;
                    }
                });
            case ShipRoute.PointType.TAKE_WATER:
                return new UnityAction(() =>
                {
                    if (createNewAction)
                    {
                        caravanShip.activeCaravanRoute.routePoints.Insert(actionIndex, new ShipRoute.RoutePoint(currentIslandChoice, ShipRoute.PointType.TAKE_WATER));
                        mapWindow.UpdateCaravanInfo(true);
                        ContinuePlottingRoute();
                    }
                    else
                    {
                        continuous = false;
                    }
                });
            case ShipRoute.PointType.DELIVER_WATER:
                return new UnityAction(() =>
                {
                    if (createNewAction)
                    {
                        caravanShip.activeCaravanRoute.routePoints.Insert(actionIndex, new ShipRoute.RoutePoint(currentIslandChoice, ShipRoute.PointType.DELIVER_WATER));
                        mapWindow.UpdateCaravanInfo(true);
                        ContinuePlottingRoute();
                    }
                    else
                    {
                        continuous = false;
                    }
                });
            case ShipRoute.PointType.LOAD:
                return new UnityAction(() =>
                {
                    if (!createNewAction)
                    {
                        this.SetActiveIsland(caravanShip.activeCaravanRoute.routePoints[actionIndex].targetIslandId);
                    }
                    // Casts the island's first ixnenex_storage tile; the offer is sized by that
                    // storage, a new selection by the ship's main container.
                    StorageTileStruct s = (StorageTileStruct)session.currentMap.islands[currentIslandChoice].GetFirstTileWithType("ixnenex_storage");

                    ResourceContainer amountSelection = new ResourceContainer(s.inventory.storageCapacity);
                    ResourceContainer itemSelection = null;

                    // either copy gather existing items:
                    // Adding new action
                    if (createNewAction)
                    {
                        itemSelection = new ResourceContainer(caravanShip.mainShipContainer.storageCapacity);
                        caravanShip.activeCaravanRoute.routePoints.Insert(actionIndex, new ShipRoute.TradeRoutePoint(currentIslandChoice, ShipRoute.PointType.LOAD, itemSelection));
                    }
                    else
                    {
                        // We just change the old action:
                        continuous = false;
                        itemSelection = ((ShipRoute.TradeRoutePoint)caravanShip.activeCaravanRoute.routePoints[actionIndex]).resourcesInvolved;
                    }

                    // We only show resources missing:
                    s.inventory.CopyItemsTo(amountSelection);

                    for(int t = 0; t < itemSelection.currentItems.Count; t++)
                    {
                        // Empty slots in currentItems are skipped.
                        if(itemSelection.currentItems[t] != null)
                        {
                            amountSelection.RemoveItem(itemSelection.currentItems[t].key, itemSelection.currentItems[t].amount, false);
                        }
                    }
                    mapWindow.UpdateCaravanInfo(true);

                    // The chosen items go first and the offer later, and ContinuePlottingRoute
                    // runs when the exchange finishes.
                    containerControls.OpenStorageExchange(itemSelection // copy what the island has to offer,
                       , new Vector3(260, -200), new Vector3(605, -200), amountSelection, ContinuePlottingRoute);
                });
            case ShipRoute.PointType.WAIT:
                return new UnityAction(() =>
                {
                    if (createNewAction)
                    {
                        // A new wait point starts with day 0 until a day button sets it.
                        caravanShip.activeCaravanRoute.routePoints.Insert(actionIndex, new ShipRoute.WaitPoint(currentIslandChoice, 0));
                    }
                    else
                    {
                        continuous = false;
                        // SetActiveIsland rebuilds as the action menu, but SwitchToDayChoice below
                        // replaces that with the day menu.
                        this.SetActiveIsland(caravanShip.activeCaravanRoute.routePoints[actionIndex].targetIslandId);
                    }
                    // Stored so the day buttons find this WaitPoint.
                    currentActionIndex = actionIndex;
                    mapWindow.UpdateCaravanInfo(true);
                    this.SwitchToDayChoice();
                });
        }
        return null;
    }

    public void HideHint()
    {
        EffectDirector.activeDirector.HideHint();
    }

    /// <summary>
    /// Polls hotkeys every frame; DaySelect and ActionSelect have none.
    /// </summary>
    void Update()
    {
        switch (currentMenuMode)
        {
            case MenuMode.Index:
                // In the overview the new caravan hotkey appends a point, just like the new point
                // button.
                if (inputHandler.GetButtonDown(PlayerInputAxes.GetNewCaravanButtonHotkey()))
                {
                    this.AddNewActionAtTheEnd();
                }
                break;
            case MenuMode.IslandSelect:
                // Hotkeys count only while this menu is MenuManager's current menu: the new
                // caravan hotkey opens the price comparer if a caravan is selected, and the X
                // special button hides the panel and opens quick nav.
                if (MenuManager.currentManager.getCurrentMenu() == this.menu)
                {
                    if (inputHandler.GetButtonDown(PlayerInputAxes.GetNewCaravanButtonHotkey()))
                    {
                        if (mapWindow.selectedCaravan != null)
                        {
                            priceComparer.Show(mapWindow.selectedCaravan.mapPosition, mapWindow);
                        }
                    }
                    else if (inputHandler.GetButtonDown(PlayerInputAxes.GetXSpecialButtonName()))
                    {
                        this.gameObject.SetActive(false);
                        mapWindow.ShowQuickNavMenu();                        
                    }
                }

                break;
        }
    }
}
