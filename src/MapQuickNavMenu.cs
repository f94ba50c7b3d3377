/*
 * Builds a quick-travel list of visited islands for the map screen. Each Filter method rebuilds
 * selectedIslands from the current map's islands, sorts it nearest-first from centerDistancePoint
 * with TownRowDistanceComparer, redraws the rows through Refresh, and shows a toast when nothing
 * matched. Show stores the map window, nav button and reference point, slides the menu in and
 * redraws the current selection. Close slides the menu out and shows the nav button again.
 * Clicking a row either picks its island for a caravan or starts a move towards it, and hovering
 * or selecting a row previews the island on the map.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;
using Rewired;
using Rewired.Integration.UnityUI;
using UnityEngine.EventSystems;

public class MapQuickNavMenu : MonoBehaviour
{
	/// <summary>
	/// Set by Show. Refresh reads it for row icons and the row callbacks use it, so Show must have
	/// run before any filter redraws the list.
	/// </summary>
	MapWindow mapWindow;
	/// <summary>
	/// Rebuilt by each filter and kept between Show calls. The row callbacks index into it by row,
	/// so it must not change while rows are on screen.
	/// </summary>
	public List<IslandMapStruct> selectedIslands = new List<IslandMapStruct>();
	GameObject navBtn;
	[Header("UI")]
	public RectTransform listContainer;
	public GamepadMultiRowMenu menu;
	public GameObject islandLinePrefab, cityNamePrefab, cityDistancePrefab, cityIconPrefab;
	/// <summary>
	/// True only when the rows are taller than baseHeight. It gates AdjustElement's scrolling.
	/// </summary>
	bool adjustable = false;
	public MapFilterMenu mapFilter;
	public ScrollRect scrollableRect;
	/// <summary>
	/// Visible height of the list area, read on the first enable. Rows beyond it make the container
	/// grow.
	/// </summary>
	float baseHeight = 0.0f;


	/// <summary>
	/// Guards basePos so that it is read only once, on the first Show.
	/// </summary>
	bool basePosSet = false;
	/// <summary>
	/// The menu's resting anchored position. Taking it once keeps every later slide returning to
	/// the same spot.
	/// </summary>
	Vector2 basePos = new Vector2();

	Vector2 centerDistancePoint = new Vector2();
	/// <summary>
	/// Row-local x offsets: the icon sits at 15, the name at 31 and the distance at 147.
	/// </summary>
	const float BASE_X = 0.0f, ISLAND_X = 15.0f, CITY_X = 31.0f, CITY_DISTANCE_X = 147.0f;
	void OnEnable()
    {
        // A height under 1 counts as not yet read, so it is taken on enable and then kept.
        if (baseHeight < 1.0f)
        {
			baseHeight = listContainer.rect.height;
        }
    }

	public void SelectFilter()
    {
        mapFilter.Show(this);
    }

	/// <summary>
	/// Keeps visited islands with the given ownership. Like the other filters, it clears the old
	/// selection first so results never mix, and it shows the toast only after the empty list has
	/// been drawn.
	/// </summary>
	public void FilterOwnership(IslandMapStruct.Ownership ownership)
	{
		selectedIslands.Clear();

		GameMap linkToMap = Profile.getInstance().activeSession.currentMap;

		foreach (IslandMapStruct island in linkToMap.islands)
		{
			if(island.visited && island.ownership == ownership)
            {
				selectedIslands.Add(island);
			}
		}

		SortByDistance();
		Refresh();


		if(selectedIslands.Count == 0)
        {
			ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("no_visited_islands_found"),false,false);
		}
	}

	public void FilterByBuilding(string buildingType)
	{
		selectedIslands.Clear();

		GameMap linkToMap = Profile.getInstance().activeSession.currentMap;

		foreach (IslandMapStruct island in linkToMap.islands)
		{
			// This id is not matched as a single tile type; an island qualifies if it holds at
			// least one of the four statue tiles below.
			if (buildingType == "ixnenex_griette_statues")
            {
				if(island.visited)
                {
					IslandTileStruct grietteHopeTile1 = island.GetFirstTileWithType("ixnenex_griette_builder", false);
					IslandTileStruct grietteHopeTile2 = island.GetFirstTileWithType("ixnenex_griette_explorer", false);
					IslandTileStruct grietteHopeTile3 = island.GetFirstTileWithType("ixnenex_griette_merchant", false);
					IslandTileStruct grietteHopeTile4 = island.GetFirstTileWithType("ixnenex_griette_musician", false);
					if (grietteHopeTile1 != null || grietteHopeTile2 != null || grietteHopeTile3 != null || grietteHopeTile4 != null)
					{
						selectedIslands.Add(island);
					}
				}
			}
            else
            {
				if (island.visited && island.GetFirstTileWithType(buildingType, false) != null)
				{
					selectedIslands.Add(island);
				}
			}
		}

		SortByDistance();
		Refresh();


		if(selectedIslands.Count == 0)
        {
			ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("no_visited_islands_found"), false, false);
		}
	}

	public void FilterByCities()
	{
		selectedIslands.Clear();

		GameMap linkToMap = Profile.getInstance().activeSession.currentMap;

		foreach (IslandMapStruct island in linkToMap.islands)
		{
			if(island.visited && island.islandType == IslandMapStruct.IslandType.City)
            {
				selectedIslands.Add(island);
			}
		}

		SortByDistance();
		Refresh();


		if(selectedIslands.Count == 0)
        {
			ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("no_visited_islands_found"), false, false);
		}
	}

	public void FilterBySpecials()
    {
		selectedIslands.Clear();

		GameMap linkToMap = Profile.getInstance().activeSession.currentMap;

		foreach (IslandMapStruct island in linkToMap.islands)
		{
			if (island.visited) {
				if(island.GetFirstTileWithType("ixnenex_hugefish", false) != null ||
					island.GetFirstTileWithType("ixnenex_postoffice", false) != null ||
					island.GetFirstTileWithType("ixnenex_hands", false) != null ||
					island.GetFirstTileWithType("ixnenex_lighthouse", false) != null||
					island.GetFirstTileWithType("ixnenex_shipwreck", false) != null||
					island.GetFirstTileWithType("ixnenex_wisemen", false) != null||
					island.GetFirstTileWithType("ixnenex_botanical", false) != null ||
					island.GetFirstTileWithType("ixnenex_mansion", false) != null ||
					island.GetFirstTileWithType("ixnenex_carrot", false) != null)
                {
					// Islands with the hugefish tile are kept only if they lie left of 90% of the
					// map width. For example, a map width of 50 gives a cutoff of x < 45, so an
					// island at x = 46 is dropped even if it also has another listed tile.
					if(island.GetFirstTileWithType("ixnenex_hugefish", false) != null)
                    {
						if(island.mapPos.x < linkToMap.GetMapW() * 0.9f)
                        {
							selectedIslands.Add(island);
						}
                    }
                    else
                    {
						selectedIslands.Add(island);
					}
                }
            }
        }


		SortByDistance();
		Refresh();


		if(selectedIslands.Count == 0)
        {
			ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("no_visited_islands_found"), false, false);
		}
	}
	/// <summary>
	/// Sorts against the point stored by Show; a filter run before the first Show sorts against
	/// (0,0).
	/// </summary>
	void SortByDistance()
    {
		selectedIslands.Sort(new TownRowDistanceComparer(centerDistancePoint));
	}
	public void Show(MapWindow _window, GameObject _navBtn, Vector2 _distPoint)
	{

		MusicHolder.instance.PlayButtonConfirm();
		mapWindow = _window;

		centerDistancePoint = _distPoint;

		navBtn = _navBtn;
		if (!basePosSet)
		{
			basePosSet = true;
			basePos = (menu.transform as RectTransform).anchoredPosition;
		}


		// The cursor is hidden by scaling it to zero during the slide. The completion callback
		// restores it only when rows exist, so an empty list shows no cursor.
		menu.selectionIndicator.transform.localScale = Vector3.zero;
		// Slides in from 250 units left of basePos to basePos.
		MenuManager.OpenWithOverlay(this.gameObject, menu.gameObject, menu, basePos - new Vector2(250, 0), () =>
		{

			if (selectedIslands.Count > 0)
			{
				menu.selectionIndicator.transform.localScale = Vector3.one;
				menu.RefreshIndicator();
			}

		}, basePos, true, true);

		// Show does not filter: it redraws whatever the last filter left in selectedIslands,
		// re-sorted for the new reference point.
		SortByDistance();
		Refresh();

	}

	public void Close()
    {
		Close(null);
    }

	/// <summary>
	/// Slides back to the offset the menu opened from. Once that finishes, the nav button is shown
	/// and then the optional callback runs, so map focusing by callers happens after the menu is
	/// gone.
	/// </summary>
	public void Close(Util.VoidCallback callback)
	{
		MenuManager.CloseWithOverlay(this.gameObject, menu.gameObject, menu, basePos - new Vector2(250, 0), () =>
		{
			navBtn.gameObject.SetActive(true);
			if (callback != null)
            {
				callback();
			}
		},
			0.33f,true,true);
	}
	/// <summary>
	/// Row q sits 30 units below row q-1 and 1 unit down overall; for example, row 0 is at y = -1
	/// and row 3 is at y = -91.
	/// </summary>
	Vector2 getLinepos(int lineIdx)
	{
		return new Vector2(0.0f, (-30 * lineIdx) - 1f);
	}
	void Refresh()
	{
		// The cursor lives inside listContainer. Moving it to this object first keeps
		// ReturnAllChildren(listContainer) from taking it along with the rows, and it is put back
		// right after.
		menu.selectionIndicator.transform.SetParent(transform);

		// Each row's icon, name and distance objects are handed back first, then the rows
		// themselves.
		for (int i = listContainer.childCount - 1; i >= 0; i--)
		{
			Transform child = listContainer.GetChild(i);
			Util.ReturnAllChildren(child);
		}
		Util.ReturnAllChildren(listContainer);

		menu.selectionIndicator.transform.SetParent(listContainer);

		float listHeight = 0.0f;


		menu.ClearButtons();

		GameSession ss = Profile.getInstance().activeSession;

		for (int q = 0; q < selectedIslands.Count; q++)
		{
			var _town = selectedIslands[q];
			var l = IxnenexPoolManager.Create(islandLinePrefab, Vector3.zero, Quaternion.identity);
			l.transform.SetParent(listContainer);
			l.transform.localScale = Vector3.one;
			var _rect = l.transform as RectTransform;
			_rect.anchoredPosition = getLinepos(q);
			// Sums the row heights; with 30-unit rows, ten rows give 300.
			listHeight += _rect.sizeDelta.y;

			// city icon
			var _iconGo = IxnenexPoolManager.Create(cityIconPrefab, Vector3.zero, Quaternion.identity);
			_iconGo.transform.SetParent(_rect);
			_iconGo.transform.localScale = Vector3.one;
			_iconGo.GetComponent<Image>().sprite = mapWindow.getIcon(selectedIslands[q].islandType);
			var _iconRect = _iconGo.transform as RectTransform;
			_iconRect.anchoredPosition = new Vector2(ISLAND_X, 0.0f);
			_iconRect.sizeDelta = new Vector2(_iconGo.GetComponent<Image>().sprite.rect.width, _iconGo.GetComponent<Image>().sprite.rect.height);

			var city = IxnenexPoolManager.Create(cityNamePrefab, Vector3.zero, Quaternion.identity);
			city.transform.SetParent(_rect);
			city.transform.localScale = Vector3.one;
			city.GetComponentInChildren<TextMeshProUGUI>().text = _town.name;
			var cityRect = city.transform as RectTransform;
			cityRect.anchoredPosition = new Vector2(CITY_X, -1f);

			var btn = city.GetComponent<Button>();
			menu.Add(btn, q);

			// A per-row copy for the closures. The for-loop variable is shared across iterations,
			// so capturing q itself would give every row the final count and index past the end of
			// the list.
			int clickIndex = q;
			Button.ButtonClickedEvent bce = new Button.ButtonClickedEvent();
			bce.AddListener(() =>
			{
				// In caravan-choice mode, a click picks the island for the caravan menu. Otherwise
				// it acts only when no caravan is selected, and then moves only if the player ship
				// has fuel. With a caravan selected outside that mode, the click does nothing.
				if (mapWindow.GetMapMode() == MapWindow.MapMode.CaravanIslandChoice)
				{
					Close(() =>
						{

							mapWindow.FocusMap((mapWindow.islands[selectedIslands[clickIndex].islandId].transform as RectTransform).anchoredPosition, true);
							mapWindow.MarkIsland(selectedIslands[clickIndex].islandId);
							mapWindow.caravanMenu.SetActiveIsland(selectedIslands[clickIndex].islandId);
						});

				} else  if(mapWindow.selectedCaravan == null)
				{
					Close(() => {
						GameObject _island = mapWindow.islands[selectedIslands[clickIndex].islandId];

						RectTransform _isleTransform = _island.transform as RectTransform;
						if (Profile.getInstance().activeSession.getPlayerShip().hasFuel())
						{
							// The target is the island's anchored position shifted right by its
							// width.
							mapWindow.MoveTowardsWithRouteDrawn(new Vector2(_isleTransform.anchoredPosition.x + _isleTransform.sizeDelta.x, _isleTransform.anchoredPosition.y));
							mapWindow.FocusMap(_isleTransform.anchoredPosition, true);
						}
					});
				}
			});
			// Assigning a fresh event drops any listeners left on this button from an earlier use,
			// so a click runs only this row's action.
			btn.onClick = bce;

			EventTrigger btnTrigger = city.GetComponent<EventTrigger>();
			Util.VoidCallback cb = () =>
			{

				var island = mapWindow.getIslandWithid(selectedIslands[clickIndex].islandId);
				RectTransform islandRect = island.transform as RectTransform;
				mapWindow.FocusIslandWithGamepad(selectedIslands[clickIndex].islandId);

				mapWindow.DisplayIslandInfo(selectedIslands[clickIndex].islandId, false, false);
				mapWindow.FocusMap(islandRect.anchoredPosition, true);

			};

			// Cleared for the same reason. Pointer hover and gamepad selection both run cb, so
			// mouse and pad preview the island the same way.
			btnTrigger.triggers.Clear();
			Util.AddEventTriggerListener(btnTrigger, EventTriggerType.PointerEnter, cb);
			Util.AddEventTriggerListener(btnTrigger, EventTriggerType.Select, cb);


			var dist = IxnenexPoolManager.Create(cityDistancePrefab, Vector3.zero, Quaternion.identity);
			dist.transform.SetParent(_rect);
			dist.transform.localScale = Vector3.one;
			var distRect = dist.transform as RectTransform;
			distRect.anchoredPosition = new Vector2(CITY_DISTANCE_X, 0.0f);
			// Rounded straight-line distance from the reference point; for example, a point at
			// (0,0) and an island at (3,4) show 5.
			dist.GetComponent<TextMeshProUGUI>().text = Mathf.RoundToInt(Vector2.Distance(centerDistancePoint, _town.mapPos)).ToString();
		}

		if (selectedIslands.Count > 0)
        {
			// With rows present, the cursor returns to column 0 and is redrawn on the current row.
			menu.SetX(0);
			menu.selectionIndicator.gameObject.SetActive(true);
			menu.selectionIndicator.transform.localScale = Vector3.one;
			menu.RefreshIndicator();

		}
		else
        {
			menu.selectionIndicator.gameObject.SetActive(false);
		}


		// The container grows only by the overflow. For example, rows totalling 300 with a
		// baseHeight of 200 set sizeDelta.y to 100, while 150 sets it to 0 and turns scrolling
		// off.
		if (listHeight > baseHeight)
		{
			adjustable = true;
			listContainer.sizeDelta = new Vector2(listContainer.sizeDelta.x, listHeight - baseHeight);
		}
		else
		{
			adjustable = false;
			listContainer.sizeDelta = new Vector2(listContainer.sizeDelta.x, 0.0f);
		}

		// (0,1) puts the scroll view at its top-left, so each redraw starts at the first row.
		scrollableRect.normalizedPosition = new Vector2(0, 1);
	}

	/// <summary>
	/// Scrolls the view to follow the gamepad cursor, but only when the list overflows.
	/// </summary>
	public void AdjustElement()
	{
		if (adjustable)
		{
			menu.ScrollwithButtonPress(scrollableRect, listContainer);
		}
	}


	private class TownRowDistanceComparer : IComparer<IslandMapStruct>
	{
		private Vector2 referencePoint;

		public TownRowDistanceComparer(Vector2 _referencePoint)
		{
			referencePoint = _referencePoint;
		}

		/// <summary>
		/// Returns a negative value when x is nearer, so Sort puts the nearest island first;
		/// distances of 10.2 and 4.0 give 6. Differences under 0.5 round to 0, so those islands
		/// count as equal, and List.Sort, not being stable, may order them either way.
		/// </summary>
		public int Compare(IslandMapStruct x, IslandMapStruct y)
		{
			return Mathf.RoundToInt(Vector2.Distance(x.mapPos, referencePoint) - Vector2.Distance(y.mapPos, referencePoint));
		}
	}

}
