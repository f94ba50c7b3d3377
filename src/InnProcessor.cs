/*
 * Builds the inn's menu from its stored bread and juice and from the ship's hold. Two rows report
 * each stock against its maximum and consumption. A delivery option appears for each good the hold
 * has while the inn's stock is below its maximum. A delivery hands the hold to the inn's Provide
 * method, then rebuilds the option list into the open menu. getDescriptor fills a pooled info
 * panel with the stocks and trust rating.
 */
using UnityEngine;

/// <summary>
/// Inn handler: the captain delivers bread and apple juice from the hold; the inn sells them day by day.
/// </summary>
public class InnProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    private InnTileStruct inn;

    public InnProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        inn = relatedStruct as InnTileStruct;
    }

    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        BuildingProcessor.BuildingOptionList ol = new BuildingProcessor.BuildingOptionList(FormatTitle(this.tile), this.tile);
        // The delivery lambdas capture this same container, so they act on the hold that was read
        // when the menu was built.
        ResourceContainer hold = Profile.getInstance().activeSession.getPlayerShip().mainShipContainer;
        // These two rows pass no callback, so they only report the values.
        ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.TRADE, string.Format(TranslationHandler.Translate("inn_bread_left"), inn.breadStored, InnTileStruct.MAX_BREAD, InnTileStruct.BREAD_CONSUMPTION), null, null, true));
        ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.TRADE, string.Format(TranslationHandler.Translate("inn_juice_left"), inn.juiceStored, InnTileStruct.MAX_JUICE, InnTileStruct.JUICE_CONSUMPTION), null, null, true));
        if (hold.hasItem("res_bread") && inn.breadStored < InnTileStruct.MAX_BREAD)
        {
            // Rebuilding through getBuildingOptions checks the conditions again, so the option
            // disappears once the inn is full or the hold runs out.
            ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("deliver_bread"), new BuildingOption.Callback(() => { inn.ProvideBread(hold); BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions()); })));
        }
        if (hold.hasItem("res_apple_juice") && inn.juiceStored < InnTileStruct.MAX_JUICE)
        {
            ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("deliver_juice"), new BuildingOption.Callback(() => { inn.ProvideJuice(hold); BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions()); })));
        }
        return ol;
    }

    public GameObject getDescriptor()
    {
        GameObject ob = IxnenexPoolManager.Create((GameObject)Resources.Load("buildinginfo/inn", typeof(GameObject)), Vector3.zero, Quaternion.identity);
        ob.GetComponentInChildren<InnInfoDisplay>().Init(FormatTitle(this.tile), inn.juiceStored, inn.breadStored, string.Format(TranslationHandler.Translate("inn_trust"), inn.trustRating, InnTileStruct.TRUST_RATING_MAX));
        return ob;
    }
}
