/*
 * Fills a chicken tile's info panel from the tile's status and stage. A tile waiting for a chicken
 * shows what must be delivered next, or the hatching progress. A tile with a chicken shows egg
 * progress, stored eggs and wheat. Any other status leaves the panel unchanged, and the wheat icon
 * is hidden on every path that sets it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChickenInfoDisplay : MonoBehaviour
{
    public TextMeshProUGUI header;
    public Image wheatIcon;
    public TextMeshProUGUI wheatLeft;

    public GameObject statusBar;
    public Image barFill;
    public TextMeshProUGUI barStatus;

    public void Init(ShipWreckChickenTileStruct tile)
    {
        if (tile.status == ShipWreckChickenTileStruct.ISLAND_STATUS.WAITING_FOR_CHICKEN) {
            header.text = TranslationHandler.Translate("chicken_nest");
            // A stage outside these three cases changes only the header.
            switch (tile.chickenStage) {
                case ShipWreckChickenTileStruct.CHICKEN_STAGE.NEEDS_WHEAT:
                    statusBar.gameObject.SetActive(false);
                    barStatus.gameObject.SetActive(false);
                    wheatIcon.enabled = false;
                    // The required wheat amount is fixed at 100 here, not read from the tile.
                    wheatLeft.text = string.Format(TranslationHandler.Translate("deliver_x_wheat_for_egg_prep"), 100);
                    break;
                case ShipWreckChickenTileStruct.CHICKEN_STAGE.NEEDS_EGG:
                    statusBar.gameObject.SetActive(false);
                    barStatus.gameObject.SetActive(false);
                    wheatIcon.enabled = false;
                    wheatLeft.text = TranslationHandler.Translate("deliver_egg");
                    break;
                case ShipWreckChickenTileStruct.CHICKEN_STAGE.GROWING:
                    statusBar.gameObject.SetActive(true);
                    barStatus.gameObject.SetActive(true);
                    wheatIcon.enabled = false;
                    wheatLeft.text = TranslationHandler.Translate("hatching_in_progress");
                    // Growth is measured against 15, so a chickenGrowth of 6 gives a fill of 0.4.
                    barFill.fillAmount = tile.chickenGrowth / 15f;
                    barStatus.text = TranslationHandler.Translate("growth");
                    break;
            }
        }
        
        else if (tile.status == ShipWreckChickenTileStruct.ISLAND_STATUS.CHICKEN) {
            header.text = TranslationHandler.Translate("chicken_chi");
            statusBar.gameObject.SetActive(true);
            barStatus.gameObject.SetActive(true);
            wheatIcon.enabled = false;
            // Egg completion is measured against 30, so an eggCompletion of 12 also gives a fill
            // of 0.4.
            barFill.fillAmount = tile.eggCompletion / 30f;
            barStatus.text = string.Format(TranslationHandler.Translate("egg_amount"), tile.eggsStored);
            // Passes stored wheat, MAX_WHEAT and the constant 1 as format arguments, and the
            // translated pattern decides how they appear.
            wheatLeft.text = string.Format(TranslationHandler.Translate("wheat_left"), tile.wheatStored, ShipWreckChickenTileStruct.MAX_WHEAT, 1);
        }
    }
}
