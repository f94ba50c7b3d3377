/*
 * One ship entry in the fleet list, bound to a slot index in the office's ship list. It offers
 * route plotting, selling and storage viewing, and shows explanatory hints for each of these
 * actions.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ShipFleetMenuButton : MonoBehaviour {
	public TextMeshProUGUI shipName;
    public Image shipImage;
    /// <summary>
    /// The index into availableShipList, so it is only valid until the list changes.
    /// </summary>
    public int id;
    public Button plotRouteButton;
    public Button sellButton;
    public Button seeStorageButton;
    private ShippingOfficeTileStruct shippingOffice;
    public delegate void ActionCallback();
    private ActionCallback sellCallback;
    private MapWindow mapWindow;
    private const int CARAVAN_HINT = 0;
    private const int SELL_HINT = 1;
    private const int STORAGE_HINT = 2;
    /// <summary>
    /// Records which hint this button last showed; -1 means none.
    /// </summary>
    private int hintMode = -1;
    public void Init(int _id, ShippingOfficeTileStruct _shippingOffice, ActionCallback _sellCallback, MapWindow w, Sprite shipSprite, Color color){
        this.id = _id;
        this.shippingOffice = _shippingOffice;
        this.sellCallback = _sellCallback;
        this.mapWindow = w;
        // Name and icon take the colour assigned to this slot, so each ship keeps the same colour
        // here and on the map.
        this.shipName.text = TranslationHandler.Translate(ShipData.ShipTypeToSizeString(this.shippingOffice.availableShipList[this.id].shipType));
        this.shipName.color = color;
        this.shipImage.sprite = shipSprite;
        this.shipImage.color = color;
    }
    public void OnClickSetRoutes(){
        mapWindow.Show(true, false, false, id, shippingOffice.availableShipList[id]);
    }
    /// <summary>
    /// A sale pays 40% of the ship's price, rounded; for example, a price of 1000 pays 400. This
    /// happens only after confirmation, and the same figure is shown in the prompt.
    /// </summary>
    public void OnClickSell(){
        ModalMenu.currentMenu.Show(string.Format(TranslationHandler.Translate("sell_ship_message_confirm"), TranslationHandler.Translate(ShipData.ShipTypeToSizeString(shippingOffice.availableShipList[id].shipType)), Mathf.RoundToInt(shippingOffice.availableShipList[id].shipPrice * 0.4f)), TranslationHandler.Translate("confirm_purchase"), TranslationHandler.Translate("cancel_purchase"), () => {
            Profile.getInstance().activeSession.resources.ChangeMoneyBy(Mathf.RoundToInt(shippingOffice.availableShipList[id].shipPrice * 0.4f));
            // The callback runs after the removal so that the whole list is rebuilt and every
            // remaining button gets its id from the current list.
            shippingOffice.RemoveShip(id);
            if(this.sellCallback != null){
                this.sellCallback();
            }
        },null, true);
    }
    public void OnClickStorage(){
        LocalMapScene.instance.sceneControls.containerControls.ViewSingleStorage(shippingOffice.availableShipList[id].mainShipContainer, new Vector3(605f, -200), TranslationHandler.Translate("ship_storage_alternative"));
    }
    public void ShowCaravanRouteHint(){
        hintMode = CARAVAN_HINT;
        GameObject go = EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab, plotRouteButton.transform as RectTransform, plotRouteButton.transform.position, TranslationHandler.Translate("navigate_caravan_header"), TranslationHandler.Translate("navigate_caravan_explanation"), true, new Vector2(0.5f, 0f), plotRouteButton.transform as RectTransform, new Vector2(0, 0.5f), false);
    }
    public void ShowSellHint(){
        hintMode = SELL_HINT;
        GameObject go = EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab, sellButton.transform as RectTransform, sellButton.transform.position, TranslationHandler.Translate("sell_ship_header"), TranslationHandler.Translate("sell_ship_explanation"), true, new Vector2(0.5f, 0f), sellButton.transform as RectTransform, new Vector2(0, 0.5f), false);
    }
    public void ShowStorageHint(){
        hintMode = STORAGE_HINT;
        GameObject go = EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab, seeStorageButton.transform as RectTransform, seeStorageButton.transform.position, TranslationHandler.Translate("ship_storage_alternative"), TranslationHandler.Translate("ship_storage_explanation"), true, new Vector2(0.5f, 0f), seeStorageButton.transform as RectTransform, new Vector2(0, 0.5f), false);
    }
    /// <summary>
    /// Hides the hint only if this button's last shown hint matches val, so a pointer leaving one
    /// button does not hide a hint that belongs to another action.
    /// </summary>
    public void HideHint(int val){
        if(hintMode == val){
            EffectDirector.activeDirector.HideHint();
        }
    }
}
