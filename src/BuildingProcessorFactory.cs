/// <summary>
/// Makes the saved data of a newly built building from its name, and a building's menu handler.
/// </summary>
public static class BuildingProcessorFactory
{
    /// <summary>
    /// A name with no building class of its own gets a plain tile, as loading does.
    /// </summary>
    public static IslandTileStruct CreateTileStruct(string name, int buildingLevel, int islandId)
    {
        // The tile's subclass is picked by an exact, case-sensitive match on name, and name, level
        // and island id are passed on unchanged.
        switch (name)
        {
            case "ixnenex_storage": return new StorageTileStruct(name, buildingLevel, islandId);
            case "ixnenex_market": return new MarketTileStruct(name, buildingLevel, islandId);
            case "ixnenex_lumbermill": return new LumberMillTileStruct(name, buildingLevel, islandId);
            case "ixnenex_windmill": return new WindmillTileStruct(name, buildingLevel, islandId);
            case "ixnenex_lumberjack": return new LumberjackTileStruct(name, buildingLevel, islandId);
            case "ixnenex_apple_garden": return new AppleGathererTileStruct(name, buildingLevel, islandId);
            case "ixnenex_oven": return new OvenTileStruct(name, buildingLevel, islandId);
            case "ixnenex_forge": return new ForgeTileStruct(name, buildingLevel, islandId);
            case "ixnenex_alchemist": return new AlchemistTileStruct(name, buildingLevel, islandId);
            case "ixnenex_tool_workshop": return new ToolWorkshopTileStruct(name, buildingLevel, islandId);
            case "ixnenex_iron_quarry": return new IronQuarryTileStruct(name, buildingLevel, islandId);
            case "ixnenex_stone_quarry": return new StoneQuarryTileStruct(name, buildingLevel, islandId);
            case "ixnenex_gem_quarry": return new GemQuarryTileStruct(name, buildingLevel, islandId);
            case "ixnenex_sand_digging": return new SandMineTileStruct(name, buildingLevel, islandId);
            case "ixnenex_wheat_farm": return new WheatFarmTileStruct(name, buildingLevel, islandId);
            case "ixnenex_tea_gatherer": return new TeaGathererTileStruct(name, buildingLevel, islandId);
            case "ixnenex_spice_gatherer": return new SpiceGathererTileStruct(name, buildingLevel, islandId);
            case "ixnenex_inn": return new InnTileStruct(name, buildingLevel, islandId);
            case "ixnenex_shipwreck": return new ShipWreckChickenTileStruct(name, buildingLevel, islandId);
            case "ixnenex_bank": return new BankTileStruct(name, buildingLevel, islandId);
            case "ixnenex_carrot": return new CarrotTileStruct(name, buildingLevel, islandId);
            case "ixnenex_hands": return new GiantHandsTileStruct(name, buildingLevel, islandId);
            case "ixnenex_botanical": return new BotanicalGardenTileStruct(name, buildingLevel, islandId);
            case "ixnenex_caravan_office": return new ShippingOfficeTileStruct(name, buildingLevel, islandId);
            case "ixnenex_mansion": return new MansionTileStruct(name, buildingLevel, islandId);
            case "ixnenex_ora_workshop": return new OrasWorkshopTileStruct(name, buildingLevel, islandId);
            case "ixnenex_watertower": return new WaterTowerTileStruct(name, buildingLevel, islandId);
            // Names that have a handler below but no case here, such as ixnenex_house or
            // ixnenex_tradepost, also end up here as plain tiles.
            default: return new IslandTileStruct(name, buildingLevel, islandId, 0);
        }
    }

    /// <summary>
    /// The menu handler of the tile's building; sights and wild sites share one that offers their quests.
    /// </summary>
    public static BuildingProcessor.BuildingInteractor GetTileProcessor(IslandTileStruct tile)
    {
        // The handler is chosen by the tile's buildingType string, not by the struct's runtime
        // type, and several keys share one handler.
        switch (tile.buildingType)
        {
            case "ixnenex_windmill": return new WindmillProcessor(tile);
            case "ixnenex_wheat_farm":
            case "ixnenex_lumberjack":
            case "ixnenex_apple_garden":
            case "ixnenex_iron_quarry":
            case "ixnenex_stone_quarry":
            case "ixnenex_gem_quarry":
            case "ixnenex_sand_digging":
            case "ixnenex_tea_gatherer":
            // All nine gathering buildings share the wheat farm's handler.
            case "ixnenex_spice_gatherer": return new WheatFarmProcessor(tile);
            case "ixnenex_lumbermill":
            case "ixnenex_oven":
            case "ixnenex_forge":
            case "ixnenex_alchemist":
            // These five keys are the ones CreateTileStruct makes into the five struct types the
            // CraftingProcessor constructor matches. A tile of another type under these keys would
            // get no product list.
            case "ixnenex_tool_workshop": return new CraftingProcessor(tile);
            case "ixnenex_watertower": return new WaterTowerProcessor(tile);
            case "ixnenex_wheat_field": return new WheatFieldProcessor(tile);
            case "ixnenex_wisemen": return new WisemenProcessor(tile);
            case "ixnenex_tradepost": return new TradePostProcessor(tile);
            case "ixnenex_market": return new MarketProcessor(tile);
            case "ixnenex_storage":
            // The mansion has its own MansionTileStruct but opens the storage menu.
            case "ixnenex_mansion": return new StorageProcessor(tile);
            case "ixnenex_tradeguild": return new TradeGuildProcessor(tile);
            case "ixnenex_postoffice": return new PostOfficeProcessor(tile);
            case "ixnenex_ship_workshop":
            // The ora workshop shares the ship workshop's handler.
            case "ixnenex_ora_workshop": return new ShipWorkshopProcessor(tile);
            case "ixnenex_house": return new HouseProcessor(tile);
            case "ixnenex_shipwreck": return new ShipWreckProcessor(tile);
            case "ixnenex_inn": return new InnProcessor(tile);
            case "ixnenex_bank": return new BankProcessor(tile);
            case "ixnenex_fueldepot": return new FuelDepotProcessor(tile);
            case "ixnenex_shipshop":
            // The caravan office is made as a ShippingOfficeTileStruct but uses the ship shop's
            // handler.
            case "ixnenex_caravan_office": return new ShipShopProcessor(tile);
            // CarrotProcessor casts the tile to CarrotTileStruct, which CreateTileStruct makes for
            // this key.
            case "ixnenex_carrot": return new CarrotProcessor(tile);
            case "ixnenex_hugefish": return new HugeFishProcessor(tile);
            case "ixnenex_lighthouse": return new LighthouseProcessor(tile);
            // Any unlisted key lands here, including ixnenex_hands and ixnenex_botanical, which
            // have their own tile structs above but no handler case.
            default: return new LandmarkProcessor(tile);
        }
    }
}
