using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One module slot of a ship: the installed module's icon and name and its durability bar. In
/// the ship info panel it only shows the slot; in the upgrade panel it is a button that picks it.
/// </summary>
public class ExistingPartButton : MonoBehaviour
{
    public enum OPERATION_MODE
    {
        SHIP_INFO_PANEL,
        UPGRADE_PANEL,
    }

    public Image moduleImage;
    public TextMeshProUGUI partName;
    public GameObject barHolder;
    public Image barFill;

    /// <summary>
    /// A null icon is an empty slot; a durability below 0 hides the bar. A slot index past the
    /// ship's slots is the upgrade panel's way back.
    /// </summary>
    public void Init(Sprite icon, ShipData ship, int slot, OPERATION_MODE mode, float durability)
    {
        moduleImage.sprite = icon;
        moduleImage.enabled = icon != null;
        if (slot < ship.addonSlotAmount)
        {
            partName.text = TranslationHandler.Translate(ShipData.MODULE_PURCHASE_REQUIREMENTS[ship.addonSlots[slot].addon].name);
        }
        else
        {
            partName.text = TranslationHandler.Translate("modules_go_back");
        }
        GetComponent<Button>().interactable = mode == OPERATION_MODE.UPGRADE_PANEL;
        barHolder.SetActive(durability >= 0f);
        ChangeFill(Mathf.Max(0f, durability));
    }

    public void ChangeFill(float durability)
    {
        barFill.fillAmount = durability;
    }
}
