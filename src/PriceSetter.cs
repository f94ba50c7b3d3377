/*
 * Lets the player pick a sale price with a slider between a minimum and a maximum, then reports
 * the choice through callbacks. Init must run first: it stores the range, index and callbacks,
 * sets the slider, refreshes the label and fill, and opens the menu. Slider changes go to
 * ChangedValue, which maps the 0 to 1 value to a price. Confirm or cancel hands the stored index
 * and a PriceSetting to the matching callback, then closes the menu.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PriceSetter : MonoBehaviour
{
    public TextMeshProUGUI valueText;
    public Slider priceSlider;
    public Image demandSlider;
    public Image resourceIcon;
    public GamepadMultiRowMenu menu;
    private int basePrice = 0;
    private int minPrice;
    private int maxPrice;
    public delegate void PriceSelected(int index, PriceSetting newSettings);

    private PriceSelected callback;
    private PriceSelected cancelCallback;

    private int index;

    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// Linear interpolation rounded to the nearest whole number; min 10, max 30 and 0.5 give 10 +
    /// round(20 * 0.5) = 20.
    /// </summary>
    private int calculateNewPrice(int minP, int maxP, float percentage)
    {
        return minP + (int)Mathf.Round((maxP - minP) * percentage);
    }

    public void ChangedValue(float newVal)
    {
        // The demand fill moves opposite to the price, so a slider value of 0.25 gives a fill of
        // 0.75.
        this.demandSlider.fillAmount = 1f - newVal;
        this.valueText.text = this.calculateNewPrice(this.minPrice, this.maxPrice, newVal).ToString();
    }

    public void Init(float basePercentage, int _minPrice, int _maxPrice, int _index, Sprite _iconImage, PriceSelected _priceConfirmCallback, PriceSelected _priceCancelCallback)
    {
        this.minPrice = _minPrice;
        this.maxPrice = _maxPrice;
        this.priceSlider.value = basePercentage;
        this.callback = _priceConfirmCallback;
        this.cancelCallback = _priceCancelCallback;
        // The base price is the integer midpoint of the range and does not depend on
        // basePercentage; 10 and 31 give 41 / 2 = 20.
        this.basePrice = (_maxPrice + _minPrice) / 2;
        this.index = _index;
        // Called directly so the label and fill match the start value even when the slider already
        // held it and raised no change event.
        this.ChangedValue(basePercentage);
        MenuManager.AttemptOpen(this.menu, false);
        this.resourceIcon.sprite = _iconImage;
    }

    public void ValueConfirmed()
    {
        if (callback != null)
        {
            // salePercentage is one minus the slider value, clamped to 0.1 to 0.95: a slider value
            // of 0.95 gives 0.1, and a value of 0 gives 0.95.
            this.callback(this.index, new PriceSetting { 
                basePrice = this.basePrice,
                percentage = this.priceSlider.value,
                salePrice = this.calculateNewPrice(this.minPrice, this.maxPrice, this.priceSlider.value),
                salePercentage = Mathf.Min(0.95f, Mathf.Max(1f - this.priceSlider.value, 0.1f))
            });
        }
        MenuManager.AttemptClose(this.menu);
    }

    public void ValueCancelled()
    {
        if (cancelCallback != null)
        {
            // Cancel passes an all-default PriceSetting, so the receiver gets only the index.
            this.cancelCallback(this.index, new PriceSetting { });
        }
        MenuManager.AttemptClose(this.menu);
    }

    public struct PriceSetting
    {
        public string key;
        public int basePrice;
        public int salePrice;
        public float percentage;
        public float salePercentage;
    }

}
