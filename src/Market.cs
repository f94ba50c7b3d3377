/// <summary>
/// The player's own market stall: the goods put up for sale and the sale price of each slot.
/// </summary>
public class Market
{
    public ResourceContainer resourceContainer;
    private int[] prices;

    public Market(ResourceContainer _resourceContainer)
    {
        resourceContainer = _resourceContainer;
        prices = new int[resourceContainer.storageCapacity];
    }

    /// <summary>
    /// The slot sells at the price chosen in the price dialog.
    /// </summary>
    public void SetPrice(int slot, PriceSetter.PriceSetting setting)
    {
        prices[slot] = setting.salePrice;
    }

    public int GetPrice(int slot)
    {
        return prices[slot];
    }
}
