/*
 * Builds the menu for a trade post tile. An abandoned post gets a titled list with no options, and
 * any other post gets a single trade option. Choosing it closes the menu, stops the docking
 * animation, binds the post's scene object to this tile and opens the trade exchange with the
 * player's ship. The info card prefab is kept in a static field shared by all instances.
 */
using UnityEngine;

/// <summary>
/// Trade post handler: buying and selling with the post's merchant; an abandoned post offers nothing.
/// </summary>
public class TradePostProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    private TradePostTileStruct tradePost;

    public static GameObject tradePostDescPrefab = null;

    public TradePostProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        tradePost = relatedStruct as TradePostTileStruct;
        // Only the first processor built loads the prefab. Later ones, and getDescriptor, reuse
        // it.
        if (tradePostDescPrefab == null)
        {
            tradePostDescPrefab = (GameObject)Resources.Load("buildinginfo/tradePost", (typeof(GameObject)));
        }
    }

    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        if (tradePost.abandoned)
        {
            // Returns early, so an abandoned post never reaches the trade option.
            return new BuildingProcessor.BuildingOptionList(TranslationHandler.Translate("abandoned_tradepost"), this.tile);
        }
        BuildingProcessor.BuildingOptionList ol = new BuildingProcessor.BuildingOptionList(FormatTitle(this.tile), this.tile);
        ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("trade"), new BuildingOption.Callback(StartTrade)));
        return ol;
    }

    /// <summary>
    /// The trade panels open on the post's building, which carries the deal's pending goods.
    /// </summary>
    public void StartTrade()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(new MenuManager.OnActionCallback(() => {
            LocalMapScene.instance.StopDockingAnimation();
            TradePost post = LocalMapScene.instance.islandRenderer.islandList[tile.tileId].GetComponent<TradePost>();
            // The scene object holds the pending buying and selling containers. Setting its tile
            // here ties the deal to this post before the panels open.
            post.tile = tradePost;
            // The panels sit at x 150, 432 and 715, and both completion callbacks do nothing.
            LocalMapScene.instance.sceneControls.containerControls.OpenTradeExchange(Profile.getInstance().activeSession.getPlayerShip(), new Vector3(150, -200), post,
                new Vector3(432, -200), new Vector3(715, -200), (TradePost p, ShipData ship) => { }, (TradePost p, ShipData ship) => { });
        }));
    }

    public GameObject getDescriptor()
    {
        GameObject ob = IxnenexPoolManager.Create(tradePostDescPrefab, Vector3.zero, Quaternion.identity);
        // The card is built from the post and the session's price discovery.
        ob.GetComponentInChildren<TradePostMapSceneInfoDisplay>().Init(tradePost, Profile.getInstance().activeSession.priceDiscovery);
        return ob;
    }
}
