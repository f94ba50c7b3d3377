/*
 * Fills a stats panel for one ship. Each value is coloured by whether it beats or trails a
 * comparison ship, and the comparison value is added in brackets. Passing null as the comparison
 * shows the ship alone, with no colours and no brackets. The price line shows either the raw price
 * or, when an adjusted price is given, that price with its percent-off figure.
 */
using TMPro;
using UnityEngine;

public class ShipStatsDisplay : MonoBehaviour
{
    public TextMeshProUGUI shipSize;
    public TextMeshProUGUI maxShipFuel;
    public TextMeshProUGUI fuelConsumption;
    public TextMeshProUGUI storageSize;
    public TextMeshProUGUI necessaryCrewSize;
    public TextMeshProUGUI maxCrewSize;
    public TextMeshProUGUI maxUpgradeSlots;
    public TextMeshProUGUI maxSpeed;
    public TextMeshProUGUI goldCost;

    private float formatFuel(float fuel)
    {
        // Rounds to two decimals for display, so 0.456 becomes 0.46.
        return Mathf.Round(fuel * 100f) / 100f;
    }

    public void Set(ShipData original, ShipData comparedWith, int adjustedPrice = -1)
    {
        bool firstTime = false;
        if (comparedWith == null)
        {
            firstTime = true;
            // Comparing the ship with itself makes every addComparisonColor call return plain
            // text.
            comparedWith = original;
        }

        this.shipSize.text = TranslationHandler.Translate(ShipData.ShipTypeToSizeString(original.shipType));
        // Most stats pass the comparison value first, so a higher value on this ship is green.
        // Fuel is rounded first, so 99.6 and 100.2 both become 100 and get no colour.
        this.maxShipFuel.text = string.Format(TranslationHandler.Translate("ship_max_fuel"), this.addComparisonColor(Mathf.RoundToInt(comparedWith.maxFuel), Mathf.RoundToInt(original.maxFuel), Mathf.Round(original.maxFuel).ToString()));
        // The argument order is reversed here, so a ship that burns more fuel than the comparison
        // shows red.
        this.fuelConsumption.text = string.Format(TranslationHandler.Translate("ship_fuel_per_second"), this.addComparisonColor(original.getBaseConsumptionPerSecond(), comparedWith.getBaseConsumptionPerSecond(), this.formatFuel(original.getBaseConsumptionPerSecond()).ToString()));
        this.storageSize.text = string.Format(TranslationHandler.Translate("ship_storage_size"), this.addComparisonColor(comparedWith.mainShipContainer.storageCapacity, original.mainShipContainer.storageCapacity, original.mainShipContainer.storageCapacity.ToString()));
        this.necessaryCrewSize.text = string.Format(TranslationHandler.Translate("ship_necessary_people_size"), this.addComparisonColor(comparedWith.optimalCrew, original.optimalCrew, original.optimalCrew.ToString()));
        this.maxCrewSize.text = string.Format(TranslationHandler.Translate("ship_max_people_size"), this.addComparisonColor(comparedWith.maxCrew, original.maxCrew, original.maxCrew.ToString()));
        this.maxUpgradeSlots.text = string.Format(TranslationHandler.Translate("ship_max_module_slots"), this.addComparisonColor(comparedWith.addonSlotAmount, original.addonSlotAmount, original.addonSlotAmount.ToString()));
        this.maxSpeed.text = string.Format(TranslationHandler.Translate("ship_max_speed"), this.addComparisonColor(Mathf.RoundToInt(comparedWith.shipSpeed), Mathf.RoundToInt(original.shipSpeed), Mathf.RoundToInt(original.shipSpeed).ToString()));
        // -1 is the default and means no adjusted price was passed.
        if (adjustedPrice == -1)
        {
            this.goldCost.text = original.shipPrice.ToString();
        }
        else
        {
            // An adjusted price of 850 against 1000 gives 100 - 85 = 15 percent off.
            int percentOff = Mathf.RoundToInt(100f - (float)adjustedPrice / original.shipPrice * 100f);
            // A difference that rounds to zero, such as 999 of 1000, uses the plain price text.
            if (percentOff == 0)
                this.goldCost.text = string.Format(TranslationHandler.Translate("price_normal"), adjustedPrice);
            else
                this.goldCost.text = string.Format(TranslationHandler.Translate("price_x_off"), adjustedPrice, percentOff);
        }
        // With no real comparison ship, the bracketed values are skipped.
        if (firstTime)
            return;
        // The bracket shows max fuel to two decimals, while the main value is rounded to a whole
        // number.
        this.maxShipFuel.text = this.maxShipFuel.text + " (" + this.formatFuel(comparedWith.maxFuel) + ")";
        this.fuelConsumption.text = this.fuelConsumption.text + " (" + this.formatFuel(comparedWith.getBaseConsumptionPerSecond()) + ")";
        this.storageSize.text = this.storageSize.text + " (" + comparedWith.mainShipContainer.storageCapacity + ")";
        this.necessaryCrewSize.text = this.necessaryCrewSize.text + " (" + comparedWith.optimalCrew.ToString() + ")";
        this.maxCrewSize.text = this.maxCrewSize.text + " (" + comparedWith.maxCrew.ToString() + ")";
        this.maxUpgradeSlots.text = this.maxUpgradeSlots.text + " (" + comparedWith.addonSlotAmount.ToString() + ")";
        this.maxSpeed.text = this.maxSpeed.text + " (" + Mathf.RoundToInt(comparedWith.shipSpeed).ToString() + ")";
    }

    /// <summary>
    /// Red when the stat fell from old to new, green when it rose, plain when equal; the caller's
    /// argument order decides which direction counts as better.
    /// </summary>
    private string addComparisonColor(float oldStatValue, float newStatValue, string str)
    {
        if (oldStatValue > newStatValue)
            return "<color=#c1354b>" + str + "</color>";
        return newStatValue > oldStatValue ? "<color=#298757>" + str + "</color>" : str;
    }
}
