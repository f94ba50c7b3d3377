/*
 * Lists a shipping office's ships as pooled button rows inside an overlay. Refresh returns the old
 * buttons to the pool, builds one button per ship in two columns, and registers each ship's three
 * actions with the gamepad menu. The close button is added last. Each ship button receives Refresh
 * as its sell callback, so the list is rebuilt after a sale.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class ShipFleetMenu : MonoBehaviour {
    public Transform menuContainer;
    public GamepadMultiRowMenu menu;
    public TextMeshProUGUI caravanWindowHeader;
    private ShippingOfficeTileStruct shippingOffice;
    public GameObject shiphandlingButtonPrefab;
    public GameObject closeButton;
    public MapWindow map;
    public List<GameObject> addedObjects = new List<GameObject>();
    public void Show(ShippingOfficeTileStruct _shippingOffice)
    {
        shippingOffice = _shippingOffice;
        MenuManager.OpenWithOverlay(gameObject, menuContainer.gameObject, menu, new Vector2(0, -1500), null);
        Refresh();
    }

    public void Refresh()
    {
        menu.ClearButtons();

        foreach(GameObject g in addedObjects){
            // The old buttons go back to the pool before the list is cleared, so no pooled
            // instance is lost.
            IxnenexPoolManager.Return(g);
        }
        addedObjects.Clear();

        this.caravanWindowHeader.text = string.Format(TranslationHandler.Translate("caravan_header"), shippingOffice.availableShipList.Count, shippingOffice.GetMaxShips());
        for (int i = 0; i < shippingOffice.availableShipList.Count; i++)
        {
            GameObject go = IxnenexPoolManager.CreateAndRescale(shiphandlingButtonPrefab, Vector3.zero, Quaternion.identity);
            go.transform.SetParent(menuContainer);
            go.transform.localScale = Vector3.one;
            ShipFleetMenuButton b = go.GetComponent<ShipFleetMenuButton>();
            b.Init(i, shippingOffice, Refresh, map, UILookup.instance.caravanSprites[i], UILookup.instance.caravanColors[i]);
            (go.transform as RectTransform).anchoredPosition = new Vector2(i%2 == 0 ? -180 : 180, -170- (i/2) * 85);
            // Each pair of ships shares one menu row, so that row holds six buttons.
            menu.Add(b.plotRouteButton, i/2);
            menu.Add(b.sellButton, i/2);
            menu.Add(b.seeStorageButton, i/2);
            addedObjects.Add(go);
        }
        // The close button goes at index menu.rows.Length.
        menu.Add(closeButton.GetComponent<Button>(), menu.rows.Length);
    }

    public void Close()
    {
        MenuManager.CloseWithOverlay(gameObject, menuContainer.gameObject, menu, new Vector2(0, -1500));
    }
}
