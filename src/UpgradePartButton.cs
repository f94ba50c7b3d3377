/*
 * Drives one entry in a ship-module list. Init fills in the name and icon for a SHIP_ADDON key and
 * stores the request callback. OnSelect shows a resource cost hint for that module, and OnPress
 * passes the key back through the callback. The NONE key works as a go-back entry with its own
 * text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UpgradePartButton : MonoBehaviour {

    private MultirowMenuButton button;
    [HideInInspector]
    public ShipData.SHIP_ADDON upgrade_key;

    public TextMeshProUGUI upgradeName;
    public Image upgradeImage;

    public delegate void OnUpgradeRequest(ShipData.SHIP_ADDON addon);

    private OnUpgradeRequest onUpgradeRequest;

    public void Init(ShipData.SHIP_ADDON _upgrade_key, OnUpgradeRequest _upgradeRequest, Sprite buttonSprite) {
        this.button = this.GetComponent<MultirowMenuButton>();
        this.upgrade_key = _upgrade_key;
        this.onUpgradeRequest = _upgradeRequest;

        // The key must be present in MODULE_PURCHASE_REQUIREMENTS, and its name is a translation
        // key, reused in OnSelect with a "_desc" suffix for the description.
        this.upgradeName.text = TranslationHandler.Translate(ShipData.MODULE_PURCHASE_REQUIREMENTS[this.upgrade_key].name);
        this.upgradeImage.sprite = buttonSprite;
    }
    
    /// <summary>
    /// The hint is created under this button's parent, and the vector passed to it has y 0.75 for
    /// NONE and 0.6 for any other module.
    /// </summary>
    public void OnSelect() {
        Debug.Log("Upgrade part button selected");
        //show hint
        GameObject resCostGO = EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.resourceCostHintPrefab, this.transform.parent as RectTransform, this.transform.position, string.Empty, string.Empty, true, new Vector2(1f, this.upgrade_key == ShipData.SHIP_ADDON.NONE ? 0.75f : 0.6f), ((this.transform.parent.transform.parent as RectTransform)), new Vector2(0f, 0f), true);

        // "install_module" is formatted with the module's translated name and its translated
        // description.
        string desc = String.Format(TranslationHandler.Translate("install_module"), TranslationHandler.Translate(ShipData.MODULE_PURCHASE_REQUIREMENTS[this.upgrade_key].name), TranslationHandler.Translate(ShipData.MODULE_PURCHASE_REQUIREMENTS[this.upgrade_key].name + "_desc"));
        
        if(this.upgrade_key == ShipData.SHIP_ADDON.NONE) {
            desc = TranslationHandler.Translate("modules_go_back");
        }

        GameSession gs = Profile.getInstance().activeSession;

        // The hint is titled with the module name and gets the session resources and ship
        // container next to the costs it shows.
        resCostGO.GetComponent<ResourceCostHint>().Init(TranslationHandler.Translate(ShipData.MODULE_PURCHASE_REQUIREMENTS[this.upgrade_key].name), desc,
            //Cost display - cost of none if ship is flagged. Signifies upgrade is installed.
            gs.hasFlag("FM") ? ShipData.MODULE_PURCHASE_REQUIREMENTS[ShipData.SHIP_ADDON.NONE].costs : (ShipData.MODULE_PURCHASE_REQUIREMENTS[this.upgrade_key].costs), Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer);
    }

    public void OnPress() {
        // onUpgradeRequest is set only in Init, so Init has to run first.
        this.onUpgradeRequest(upgrade_key);
    }
}
