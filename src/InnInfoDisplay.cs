/*
 * Fills the inn panel. The bread and juice lines come from translated patterns given the amount
 * remaining, the stock maximum and the consumption per use.
 */
using TMPro;
using UnityEngine;

public class InnInfoDisplay : MonoBehaviour
{
    public TextMeshProUGUI header;
    public TextMeshProUGUI breadLeft;
    public TextMeshProUGUI juiceLeft;
    public TextMeshProUGUI reputation;

    /// <summary>
    /// Note that the parameters take juice before bread.
    /// </summary>
    public void Init(string _header, int juiceRemains, int breadRemains, string repString) {
        header.text = _header;
        breadLeft.text = string.Format(TranslationHandler.Translate("inn_bread_left"), breadRemains, InnTileStruct.MAX_BREAD, InnTileStruct.BREAD_CONSUMPTION);
        juiceLeft.text = string.Format(TranslationHandler.Translate("inn_juice_left"), juiceRemains, InnTileStruct.MAX_JUICE, InnTileStruct.JUICE_CONSUMPTION);
        reputation.text = repString;
    }
}
