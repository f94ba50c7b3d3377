/*
 * Supplies a wheat farm tile's menu and its info panel. The menu holds only the title and no
 * actions. The panel is built from the generic production display prefab, filled with the tile's
 * title and produced goods.
 */
using UnityEngine;

public class WheatFarmProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{

    public static GameObject wheatGathererPrefab = null;

    public WheatFarmProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        // Loaded once and kept in a static field for all instances.
        if (wheatGathererPrefab == null)
        {
            wheatGathererPrefab = (GameObject)Resources.Load("buildinginfo/genericProductionBuildingDisplay", (typeof(GameObject)));
        }
    }

    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        BuildingProcessor.BuildingOptionList ol = new BuildingProcessor.BuildingOptionList(FormatTitle(this.tile), this.tile);
        return ol;
    }

    public GameObject getDescriptor()
    {
        GameObject ob = IxnenexPoolManager.Create(wheatGathererPrefab, Vector3.zero, Quaternion.identity);
        ob.GetComponentInChildren<ProductionBuildingDisplay>().Init(FormatTitle(this.tile), tile.getGoodsProduced());
        return ob;
    }
}
