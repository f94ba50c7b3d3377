/*
 * Shows a water tower's name, its water left out of its maximum, and the translated per-day rate
 * text.
 */
using System;
using UnityEngine;
using TMPro;

public class WaterTowerInfoDisplay : MonoBehaviour
{
    public TextMeshProUGUI header;
    public TextMeshProUGUI waterValue;

    public void Init(string _name, WaterTowerTileStruct tile)
    {
        this.header.text = _name;
        this.waterValue.text = tile.waterLeft + "/" + tile.getMaxWater() + String.Format(TranslationHandler.Translate("water_per_day"), tile.getWaterPerDay());
    }
}
