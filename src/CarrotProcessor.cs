/*
 * Builds the carrots' menu from the tile's rest counter and the session's campaign state. Each
 * option first closes the menu and then applies its effect in the close callback, so the scene
 * reacts only after the menu is gone.
 */
using UnityEngine;

/// <summary>
/// The carrots' handler: the captain plays them their melody when they are rested, and in the campaign takes their
/// seed once they are the best of friends.
/// </summary>
public class CarrotProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    private CarrotTileStruct carrot;

    public CarrotProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        // The as-cast gives null for any other struct type. Only ixnenex_carrot is routed here,
        // and for that key CreateTileStruct makes a CarrotTileStruct.
        carrot = relatedStruct as CarrotTileStruct;
    }

    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        BuildingProcessor.BuildingOptionList ol = new BuildingProcessor.BuildingOptionList(TranslationHandler.Translate(tile.buildingType), this.tile);
        GameSession session = Profile.getInstance().activeSession;
        // The melody is offered only while the counter is exactly 0. Playing resets it to
        // RELOAD_TIME, so the option stays hidden until the counter is brought back to 0.
        if (carrot.daysLeft == 0)
        {
            ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.TALK, TranslationHandler.Translate("play_for_carrots"), new BuildingOption.Callback(() => {
                BuildingInteractionMenu.activeMenu.CloseMenu(new MenuManager.OnActionCallback(() => {
                    carrot.daysLeft = CarrotTileStruct.RELOAD_TIME;
                    LocalMapScene.instance.WakeUpCarrot();
                }));
            })));
        }
        FactionRelationship.Faction faction;
        // The seed needs a campaign, the S4 flag still unset, a faction stored under this
        // building's key, and a relationship level at or past the tier count. Adding S4 on
        // collection makes the option appear only once.
        if (session.isCampaign() && !session.hasFlag("S4") && session.currentMap.factions.availableFactions.TryGetValue(tile.buildingType, out faction) && faction.relationshipLevel >= faction.relationshipTiers.Count)
        {
            ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("collect_seed"), new BuildingOption.Callback(() => {
                BuildingInteractionMenu.activeMenu.CloseMenu(new MenuManager.OnActionCallback(() => {
                    session.flagList.Add("S4");
                    LocalMapScene.instance.itemMenu.Show(LocalMapScene.instance.itemMenu.seed4Sprite, null);
                }));
            })));
        }
        return ol;
    }

    public GameObject getDescriptor()
    {
        return NamedDescriptor(TranslationHandler.Translate(tile.buildingType));
    }
}
