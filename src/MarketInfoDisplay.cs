/*
 * Labels each day slot with a visitor-count phrase picked from the tile's people indicator.
 */
using UnityEngine;
using TMPro;

public class MarketInfoDisplay : MonoBehaviour
{
    public TextMeshProUGUI name;
    public GameObject[] days;

    public readonly static string[] peopleIndicatorAmounts = { "a_few_visitors", "several_visitors", "pack_of_visitors", "horde_of_visitors", "swarm_of_visitors" };

    public void Init(MarketTileStruct tile)
    {
        name.text = TranslationHandler.Translate("ixnenex_bazaar");

        for (int i = 0; i < tile.peopleIndicator.Length; i++) {
            // Indicator values start at 1, so a value of 3 selects pack_of_visitors. The days
            // array needs at least as many entries as the indicator array.
            days[i].GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate(peopleIndicatorAmounts[tile.peopleIndicator[i]-1]);
        }
    }
}
