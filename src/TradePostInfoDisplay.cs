/*
 * Builds the trade post panel: the name, the refresh-day line, then one pooled row per tradeable
 * item, and finally the money left. Each row shows the item's icon and the price band the player
 * perceives. Rows from an earlier call are returned to the pool before new ones are created.
 */
using TMPro;
using UnityEngine;

public class TradePostInfoDisplay : MonoBehaviour
{
    public TextMeshProUGUI name;
    public TextMeshProUGUI newItemsOn;
    public TextMeshProUGUI moneyLeft;

    public GameObject descriptionPrefab;

    public void Init(TradePostTileStruct tile, PriceDiscovery pd)
    {
        name.text = tile.abandoned ? TranslationHandler.Translate("abandoned_tradepost") : TranslationHandler.Translate("ixnenex_tradepost");
        
        newItemsOn.text = string.Format(TranslationHandler.Translate("store_refresh_day"), InGameTimer.GetDayTextIcon(tile.refreshDay));
        
        // Panel height is 100 plus 32 per item plus 16, so four items give 244.
        Util.ReturnAllChildrenOfType<InfoDayDisplay>(transform);
        (transform as RectTransform).sizeDelta = new Vector2((transform as RectTransform).sizeDelta.x, 100 + tile.tradeableItems.Length * 32 + 16);
        for (int i = 0; i < tile.tradeableItems.Length; i++) {
            GameObject go = IxnenexPoolManager.Create(descriptionPrefab, Vector3.zero, Quaternion.identity);
            go.GetComponent<InfoDayDisplay>().Set(ResourceLoader.activeLoader.GetResource(tile.tradeableItems[i].key).icon);
            // The band shown comes from PriceDiscovery, not from the tile's own index. When the
            // two differ, the text gets a (?) suffix.
            int perceivedPriceIndex = pd.GetPerceivedPriceIndex(tile.tradeableItems[i].key, tile.tradeableItems[i].priceIndex);
            go.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate(getPricingText(perceivedPriceIndex));
            if (perceivedPriceIndex != tile.tradeableItems[i].priceIndex) {
                go.GetComponentInChildren<TextMeshProUGUI>().text += "(?)";
            }
            go.transform.SetParent(transform);
            // Rows stack downward below the name and refresh lines, one row height per index.
            go.transform.localScale = Vector2.one;
            (go.transform as RectTransform).anchoredPosition = new Vector2(4, -(name.rectTransform.sizeDelta.y + newItemsOn.rectTransform.sizeDelta.y + (go.transform as RectTransform).sizeDelta.y * i));
        }
        
        moneyLeft.text = tile.moneyleft.ToString();
    }

    /// <summary>
    /// Maps a price index to a translation key. Indices 0 to 3 each have their own band, and any
    /// other value, including negatives, means very expensive.
    /// </summary>
    public static string getPricingText(int index) {
        switch (index) {
            case 0:
                return "pricing_cheap";
            case 1:
                return "pricing_below_normal";
            case 2:
                return "pricing_normal";
            case 3:
                return "pricing_expensive";
            default:
                return "pricing_very_expensive";
        }
    }
}
