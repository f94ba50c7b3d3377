/*
 * Lets the player switch a windmill tile's flour and dye production on and off, and shows its
 * production panel. Each toggle flips the flag on the WindmillTileStruct and rebuilds the open
 * menu from getBuildingOptions so the on/off label updates. It then re-runs the matching Explain
 * method so the hover text reflects the new state.
 */
using UnityEngine;

public class WindmillProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    private WindmillTileStruct windmillTile;

    /// <summary>
    /// Uses the same Resources path as the wheat farm's prefab, but is cached in its own static
    /// field on first construction.
    /// </summary>
    public static GameObject windmillDescPrefab = null;

    public WindmillProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        windmillTile = relatedStruct as WindmillTileStruct;
        if (windmillDescPrefab == null)
        {
            windmillDescPrefab = (GameObject)Resources.Load("buildinginfo/genericProductionBuildingDisplay", (typeof(GameObject)));
        }
    }

    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        BuildingProcessor.BuildingOptionList ol = new BuildingProcessor.BuildingOptionList(FormatTitle(this.tile), this.tile);
        // Each option's label shows the current state; clicking toggles it and hovering explains
        // it.
        ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.TRADE, string.Format(TranslationHandler.Translate("flour_production_status"), ((this.tile as WindmillTileStruct).flourProductionTurnedOn) ? TranslationHandler.Translate("on") : TranslationHandler.Translate("off")), new BuildingOption.Callback(ToggleFlour),new BuildingOption.HoverCallback(ExplainFlour))) ;
        ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.TRADE, string.Format(TranslationHandler.Translate("dye_production_status"), ((this.tile as WindmillTileStruct).dyeProductionTurnedOn) ? TranslationHandler.Translate("on") : TranslationHandler.Translate("off")), new BuildingOption.Callback(ToggleDyes), new BuildingOption.HoverCallback(ExplainDyes)));
        return ol;
    }


    public void ToggleFlour()
    {
        windmillTile.flourProductionTurnedOn = !windmillTile.flourProductionTurnedOn;
        // Refresh must come after the flip so the rebuilt labels read the new value.
        BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions());
        ExplainFlour();
    }


    public void ToggleDyes()
    {
        windmillTile.dyeProductionTurnedOn = !windmillTile.dyeProductionTurnedOn;
        BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions());
        ExplainDyes();
    }

    public void ExplainFlour()
    {
        // The title offers the opposite of the current state. The description is formatted with 7
        // and 2 times (level + 1), so level 0 gives 7 and 2, and level 2 gives 21 and 6.
        ExplainAction(string.Format((windmillTile.flourProductionTurnedOn)?TranslationHandler.Translate("turn_item_production_off"):TranslationHandler.Translate("turn_item_production_on"), TranslationHandler.Translate("res_flour")), string.Format(TranslationHandler.Translate("flour_production_description"),7*(this.tile.buildingLevel+1), (this.tile.buildingLevel+1)*2));
    }

    public void ExplainDyes()
    {
        // Same as flour but with 3 in place of 7: level 1 gives 6 and 4.
        ExplainAction(string.Format((windmillTile.dyeProductionTurnedOn) ? TranslationHandler.Translate("turn_item_production_off") : TranslationHandler.Translate("turn_item_production_on"), TranslationHandler.Translate("res_dyes")), string.Format(TranslationHandler.Translate("dye_production_description"), 3 * (this.tile.buildingLevel + 1), (this.tile.buildingLevel + 1) * 2));
    }

    public GameObject getDescriptor()
    {
        GameObject ob = IxnenexPoolManager.Create(windmillDescPrefab, Vector3.zero, Quaternion.identity);
        ob.GetComponentInChildren<ProductionBuildingDisplay>().Init(FormatTitle(this.tile), tile.getGoodsProduced());
        return ob;
    }

}
