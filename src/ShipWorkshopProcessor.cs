using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Ship workshop handler (also Ora's workshop): fitting ship modules, and Yvo's story quest.
/// </summary>
public class ShipWorkshopProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    public ShipWorkshopProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
    }

    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        BuildingProcessor.BuildingOptionList ol = new BuildingProcessor.BuildingOptionList(FormatTitle(this.tile), this.tile);
        if (tile.buildingType == "ixnenex_ship_workshop" && YvaOraQuestAvailable())
        {
            AddQuestOffer(ol, QuestGenerator.GenerateYvoOraQuest(tile.islandId, tile.tileId, Profile.getInstance().activeSession));
        }
        ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("install_modules"), new BuildingOption.Callback(() => {
            BuildingInteractionMenu.activeMenu.CloseMenu(new MenuManager.OnActionCallback(() => {
                List<ShipData.SHIP_ADDON> addons = System.Enum.GetValues(typeof(ShipData.SHIP_ADDON)).Cast<ShipData.SHIP_ADDON>().Where(a => a != ShipData.SHIP_ADDON.NONE).ToList();
                LocalMapScene.instance.sceneControls.shipUpgradeMenu.Show(Profile.getInstance().activeSession.getPlayerShip(), addons);
            }));
        })));
        return ol;
    }

    /// <summary>
    /// Yvo's quest to bring Ora to her new workshop ("yv1"): offered in the campaign until it is
    /// done (flag "9").
    /// </summary>
    public static bool YvaOraQuestAvailable()
    {
        GameSession session = Profile.getInstance().activeSession;
        return session.isCampaign() && !session.hasFlag("9") && session.GetQuest("yv1") == null;
    }

    public GameObject getDescriptor()
    {
        return NamedDescriptor(FormatTitle(this.tile));
    }
}
