using UnityEngine;

/// <summary>
/// Handler of the map's sights and wild sites (statues, hands, deposits, groves...): the quests handed in there; at
/// the giants also the captain's skills.
/// </summary>
public class LandmarkProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    public LandmarkProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
    }

    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        BuildingProcessor.BuildingOptionList ol = new BuildingProcessor.BuildingOptionList(TranslationHandler.Translate(tile.buildingType), this.tile);
        if (tile.buildingType == "ixnenex_giants")
        {
            ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.TALK, TranslationHandler.Translate("learn_skills"), new BuildingOption.Callback(() => {
                BuildingInteractionMenu.activeMenu.CloseMenu(new MenuManager.OnActionCallback(() => LocalMapScene.instance.sceneControls.characterPerkWindow.Show(true)));
            })));
        }
        return ol;
    }

    public GameObject getDescriptor()
    {
        return NamedDescriptor(TranslationHandler.Translate(tile.buildingType));
    }
}
