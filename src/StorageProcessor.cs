/*
 * Builds the menu for a storage tile or a mansion tile. Each one gets a trade option that opens an
 * exchange between the player ship's main container and the tile's inventory, and a mansion also
 * gets a redesign option. The inventory is picked once in the constructor and then shared by the
 * exchange and the info card, so both always show the same container.
 */
using UnityEngine;

/// <summary>
/// Storage handler (also the mansion's): moving goods between the ship's hold and the island's storage; the mansion
/// also opens its redesign.
/// </summary>
public class StorageProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    private ResourceContainer inventory;

    public StorageProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        // The tile must be a mansion or a storage tile. Any other type makes the `as` cast return
        // null, and reading inventory then throws a NullReferenceException.
        inventory = relatedStruct is MansionTileStruct ? (relatedStruct as MansionTileStruct).inventory : (relatedStruct as StorageTileStruct).inventory;
    }

    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        BuildingProcessor.BuildingOptionList ol = new BuildingProcessor.BuildingOptionList(FormatTitle(this.tile), this.tile);
        ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("storage_tooltip"), new BuildingOption.Callback(() => {
            // The exchange opens inside the close callback, so it starts only after the menu has
            // closed. The ship's hold sits at (150, -200) and the storage at (600, -200).
            BuildingInteractionMenu.activeMenu.CloseMenu(new MenuManager.OnActionCallback(() => {
                LocalMapScene.instance.StopDockingAnimation();
                LocalMapScene.instance.sceneControls.containerControls.OpenStorageExchange(Profile.getInstance().activeSession.getPlayerShip().mainShipContainer, new Vector3(150, -200), new Vector3(600, -200), inventory, null);
            }));
        })));
        if (tile is MansionTileStruct)
        {
            ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.TALK, TranslationHandler.Translate("redesign_mansion"), new BuildingOption.Callback(() => {
                BuildingInteractionMenu.activeMenu.CloseMenu(new MenuManager.OnActionCallback(() => {
                    // The mansion's rendered object is found at index tileId in the island
                    // renderer's list. It is given this tile before the selector shows it.
                    MansionDisplay display = LocalMapScene.instance.islandRenderer.islandList[tile.tileId].GetComponent<MansionDisplay>();
                    display.mansion = tile as MansionTileStruct;
                    LocalMapScene.instance.sceneControls.mansionTileSelector.Show(display, true);
                }));
            })));
        }
        return ol;
    }

    public GameObject getDescriptor()
    {
        GameObject ob = IxnenexPoolManager.Create((GameObject)Resources.Load("buildinginfo/storage", typeof(GameObject)), Vector3.zero, Quaternion.identity);
        // Uses the same inventory and title as the menu.
        ob.GetComponentInChildren<StorageInfoDisplay>().Init(inventory, FormatTitle(this.tile));
        return ob;
    }
}
