/*
 * Runs the filter panel for the map quick-navigation menu. The panel slides in from 1024 units
 * left of its laid-out position, and each Select method applies one filter to the navigation menu
 * passed to Show, then slides the panel out again.
 */
using UnityEngine;
public class MapFilterMenu : MonoBehaviour {
	
	public GamepadMultiRowMenu menu;

	private MapQuickNavMenu navMenu;
	
	private Vector2 basePos;
	private bool basePosSet;

	public void Show(MapQuickNavMenu _navMenu) {
		MusicHolder.instance.PlayButtonConfirm();
		navMenu = _navMenu;
		menu.selectionIndicator.transform.localScale = Vector3.zero;
		// The position is captured on the first Show only, while the panel is still at its
		// laid-out spot. After Close the panel rests at the off-screen offset, and reading the
		// position then would shift the target.
		if (!basePosSet) {
			basePosSet = true;
			basePos = (menu.transform as RectTransform).anchoredPosition;
		}

		MenuManager.OpenWithOverlay(gameObject, menu.gameObject, menu, basePos - new Vector2(1024, 0), delegate { 
			menu.selectionIndicator.transform.localScale = Vector3.one;
			menu.RefreshIndicator();
		}, basePos, true, true, false);
	}
	
	
	public void ButtonHovered(int x, int y) {
	}
	
	
	public void SelectBuildingFilter(string filter) {
        // Every Select method needs a prior Show, since navMenu is only set there.
        navMenu.FilterByBuilding(filter);
		Close();
	}
	
	public void SelectFilterYours() {
		navMenu.FilterOwnership(IslandMapStruct.Ownership.ByPlayer);
		Close();
	}
	
	public void SelectFilterPurchasable() {
		navMenu.FilterOwnership(IslandMapStruct.Ownership.ByAiPurchasable);
		Close();
	}
	
	
	public void SelectFilterSpecials() {
		navMenu.FilterBySpecials();
		Close();
	}

	public void SelectFilterCities() {
		navMenu.FilterByCities();
		Close();
	}

	public void Close() {
		MenuManager.CloseWithOverlay(gameObject, menu.gameObject, menu, basePos - new Vector2(1024, 0), delegate {
		}, 0.33f, true, true);
	}
}
