/*
 * Fills a fixed set of item slots for a trade post on the map. Each slot within the post's item
 * count gets an icon, a perceived price sprite and an unknown-price marker, and the rest are
 * hidden. The tax line switches to the reduced form when the captain's optimization skill is above
 * level zero or the post has a discount.
 */
using TMPro;
using UnityEngine;

public class TradePostMapSceneInfoDisplay : MonoBehaviour
{
    public TextMeshProUGUI header;
    public TextMeshProUGUI taxDisplay;
    public TextMeshProUGUI newItemsOn;
    /// <summary>
    /// getPricingSprite reads indices 0 to 4, so this array needs at least five sprites.
    /// </summary>
    public Sprite[] priceSprites;
    public InfoDayDisplay[] itemDisplays;


    public void Init(TradePostTileStruct tile, PriceDiscovery pd)
    {
        header.text = tile.abandoned ? TranslationHandler.Translate("abandoned_tradepost") : TranslationHandler.Translate("ixnenex_tradepost");
        
        newItemsOn.text = string.Format(TranslationHandler.Translate("store_refresh_day"), InGameTimer.GetDayTextIcon(tile.refreshDay));

        // Slots past the trade post's item count are hidden; the others are shown again, since a
        // reused display may have hidden them for a post with fewer items.
        for (int i = 0; i < itemDisplays.Length; i++) {
            if (tile.tradeableItems.Length > i) {
                itemDisplays[i].gameObject.SetActive(true);
                itemDisplays[i].Set(ResourceLoader.activeLoader.GetResource(tile.tradeableItems[i].key).icon);
                int perceivedPriceIndex = pd.GetPerceivedPriceIndex(tile.tradeableItems[i].key, tile.tradeableItems[i].priceIndex);
                itemDisplays[i].additionalPriceImage.sprite = getPricingSprite(perceivedPriceIndex);
                // The marker is shown only when the perceived index differs from the tile's real
                // index.
                if (perceivedPriceIndex != tile.tradeableItems[i].priceIndex) {
                    itemDisplays[i].unknownPriceIndicator.gameObject.SetActive(true);
                } else {
                    itemDisplays[i].unknownPriceIndicator.gameObject.SetActive(false);
                }
            } else {
                itemDisplays[i].gameObject.SetActive(false);
            }
        }

        // The active session supplies both the captain's skill level and the argument to
        // getTaxRatio.
        GameSession session = Profile.getInstance().activeSession;
        if (session.captain.gameSkills.availableSkills[GameSkills.OPTIMIZATION_SKILL_ID].level > 0  || tile.discountLevel > 0) {
            // The ratio is multiplied by 100 for the pattern, so a ratio of 0.75 is passed as 75,
            // alongside the base incomeTax.
            taxDisplay.text = string.Format(TranslationHandler.Translate("income_tax_reduced"), tile.getTaxRatio(session) * 100, tile.incomeTax);
        } else {
            taxDisplay.text = string.Format(TranslationHandler.Translate("income_tax"), tile.incomeTax);
        }
    }

    /// <summary>
    /// Indices 0 to 3 map directly; any other value, including a negative one, gets the fifth
    /// sprite.
    /// </summary>
    public Sprite getPricingSprite(int index) {
        if (index >= 0 && index < 4) {
            return priceSprites[index];
        }
        return priceSprites[4];
    }
}
