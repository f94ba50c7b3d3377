/*
 * Builds a bank building's menu and info card: a deposit line moves all the captain's gold into
 * the tile's investment, a withdraw line takes its whole-gold part back, and each press rebuilds
 * the menu from the new amounts.
 */
using UnityEngine;

/// <summary>
/// Bank handler: all of the captain's gold goes in to earn interest, or what is in comes out.
/// </summary>
public class BankProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    private BankTileStruct bank;

    public BankProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        bank = relatedStruct as BankTileStruct;
    }

    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        BuildingProcessor.BuildingOptionList ol = new BuildingProcessor.BuildingOptionList(FormatTitle(this.tile), this.tile);
        ResourceHolder purse = Profile.getInstance().activeSession.resources;
        int gold = purse.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD);
        if (gold > 0)
        {
            // The amount is fixed when the list is built; the refresh after a press replaces these
            // lines, so the next press uses the new totals.
            ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.TRADE, string.Format(TranslationHandler.Translate("bank_deposit"), gold), new BuildingOption.Callback(() => {
                bank.investment += gold;
                purse.ChangeMoneyBy(-gold);
                BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions());
            })));
        }
        // Only whole gold can come out: an investment of 12.7 offers 12 and leaves 0.7 invested.
        int saved = (int)System.Math.Floor(bank.investment);
        if (saved > 0)
        {
            ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.TRADE, string.Format(TranslationHandler.Translate("bank_withdraw"), saved), new BuildingOption.Callback(() => {
                bank.investment -= saved;
                purse.ChangeMoneyBy(saved);
                BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions());
            })));
        }
        return ol;
    }

    public GameObject getDescriptor()
    {
        GameObject ob = IxnenexPoolManager.Create((GameObject)Resources.Load("buildinginfo/bank", typeof(GameObject)), Vector3.zero, Quaternion.identity);
        // The rate is a multiplier, so 1.05 shows as 5 percent; the investment is shown cut to
        // whole gold.
        ob.GetComponentInChildren<BankInfoDisplay>().Init(FormatTitle(this.tile), string.Format(TranslationHandler.Translate("bank_interest"), Mathf.RoundToInt((bank.interestRate - 1) * 100)), (int)bank.investment);
        return ob;
    }
}
