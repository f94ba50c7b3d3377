/*
 * Represents one island: its map position, ordered building tiles, visited flag, type, ownership
 * and name. Save writes each tile's building type string before the tile's data, so the loading
 * constructor can choose the matching tile subclass before calling its Load. AddTile and
 * RemoveTile keep each tile's tileId equal to its position in tiles, and tile lookups use those
 * ids. The query methods report which buildings are present and usable, and which ship-route
 * actions the island's tiles offer.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class IslandMapStruct
{
    public string name;
    public int islandId;
    public Vector2 mapPos;
    public List<IslandTileStruct> tiles;
    public bool visited;
    public IslandType islandType;
    public Ownership ownership;

    /// <summary>
    /// Saved as an int, so reordering or inserting members changes how existing saves read; the
    /// same holds for Ownership.
    /// </summary>
    public enum IslandType
    {
        None, Market, City, Forest, LumberCamp, GemMine, StoneMine, Giants, Lake,
        IronMine, HugeFish, Apples, Sand, Bank, Carrot, GiantHands, TradeHub,
        Wheat, Tea, Spices, Mansion, Wisemen, HiddenTreasure, Shipwreck, Botanical, MagicIsland, GooseMafiaArea
    }

    public enum Ownership { Purchasable, ByPlayer, ByAiNonPurchasable, ByAiPurchasable }

    public IslandMapStruct(Vector2 _mapPos, int _islandId, IslandType _islandType, Ownership _islandOwnership)
    {
        this.tiles = new List<IslandTileStruct>();
        this.mapPos = _mapPos;
        this.visited = false;
        this.islandId = _islandId;
        this.islandType = _islandType;
        this.ownership = _islandOwnership;
    }

    /// <summary>
    /// Reads fields in the same order Save writes them: tiles, position, visited flag, id, type,
    /// ownership, name.
    /// </summary>
    public IslandMapStruct(BinaryReader reader, int loadedSaveVer)
    {
        int tileCount = reader.ReadInt32();
        this.tiles = new List<IslandTileStruct>();
        for (int i = 0; i < tileCount; i++)
        {
            string buildingType = reader.ReadString();
            switch (buildingType)
            {
                case "ixnenex_tradepost": tiles.Add(new TradePostTileStruct()); break;
                case "ixnenex_storage": tiles.Add(new StorageTileStruct()); break;
                case "ixnenex_market": tiles.Add(new MarketTileStruct()); break;
                case "ixnenex_shipshop": tiles.Add(new ShipVendorTileStruct()); break;
                case "ixnenex_lumbermill": tiles.Add(new LumberMillTileStruct()); break;
                case "ixnenex_windmill": tiles.Add(new WindmillTileStruct()); break;
                case "ixnenex_lumberjack": tiles.Add(new LumberjackTileStruct()); break;
                case "ixnenex_house": tiles.Add(new HouseTileStruct()); break;
                case "ixnenex_fueldepot": tiles.Add(new FuelDepotTileStruct()); break;
                case "ixnenex_tradeguild": tiles.Add(new TradeGuildTileStruct()); break;
                case "ixnenex_apple_garden": tiles.Add(new AppleGathererTileStruct()); break;
                case "ixnenex_oven": tiles.Add(new OvenTileStruct()); break;
                case "ixnenex_forge": tiles.Add(new ForgeTileStruct()); break;
                case "ixnenex_alchemist": tiles.Add(new AlchemistTileStruct()); break;
                case "ixnenex_tool_workshop": tiles.Add(new ToolWorkshopTileStruct()); break;
                case "ixnenex_iron_quarry": tiles.Add(new IronQuarryTileStruct()); break;
                case "ixnenex_stone_quarry": tiles.Add(new StoneQuarryTileStruct()); break;
                case "ixnenex_gem_quarry": tiles.Add(new GemQuarryTileStruct()); break;
                case "ixnenex_sand_digging": tiles.Add(new SandMineTileStruct()); break;
                case "ixnenex_wheat_farm": tiles.Add(new WheatFarmTileStruct()); break;
                case "ixnenex_tea_gatherer": tiles.Add(new TeaGathererTileStruct()); break;
                case "ixnenex_spice_gatherer": tiles.Add(new SpiceGathererTileStruct()); break;
                case "ixnenex_inn": tiles.Add(new InnTileStruct()); break;
                case "ixnenex_shipwreck": tiles.Add(new ShipWreckChickenTileStruct()); break;
                case "ixnenex_bank": tiles.Add(new BankTileStruct()); break;
                case "ixnenex_hugefish": tiles.Add(new FishGodTileStruct()); break;
                case "ixnenex_carrot": tiles.Add(new CarrotTileStruct()); break;
                case "ixnenex_hands": tiles.Add(new GiantHandsTileStruct()); break;
                case "ixnenex_botanical": tiles.Add(new BotanicalGardenTileStruct()); break;
                case "ixnenex_wisemen": tiles.Add(new WisemenTileStruct()); break;
                case "ixnenex_caravan_office": tiles.Add(new ShippingOfficeTileStruct()); break;
                case "ixnenex_mansion": tiles.Add(new MansionTileStruct()); break;
                case "ixnenex_ora_workshop": tiles.Add(new OrasWorkshopTileStruct()); break;
                case "ixnenex_watertower": tiles.Add(new WaterTowerTileStruct()); break;
                // Unrecognised building strings fall back to the base tile class, so a new tile
                // subclass needs its own case here or it loads without its extra data.
                default: tiles.Add(new IslandTileStruct()); break;
            }
            tiles[i].Load(reader, loadedSaveVer);
        }
        mapPos = new Vector2(reader.ReadSingle(), reader.ReadSingle());
        visited = reader.ReadBoolean();
        islandId = reader.ReadInt32();
        islandType = (IslandType)reader.ReadInt32();

        if (loadedSaveVer < 11 && islandType == IslandType.Mansion) islandType = IslandType.GemMine; // The mansion this large in previous versions would cause UB

        ownership = (Ownership)reader.ReadInt32();
        name = reader.ReadString();
    }

    // MAP FUNCTIONS
    public void AddTile(IslandTileStruct tile)
    {
        // The id is the count before insertion, which makes it equal to the tile's index.
        tile.tileId = tiles.Count;
        tiles.Add(tile);
    }

    /// <summary>
    /// Only the first tile of the given type is checked: an abandoned trade post, house or ship
    /// shop yields false even if a later one of the same type is intact.
    /// </summary>
    public bool HasTile(string islandIndicator)
    {
        for (int i = 0; i < tiles.Count; i++)
        {
            if (tiles[i].buildingType == islandIndicator)
            {
                if (islandIndicator == "ixnenex_tradepost") return !(tiles[i] as TradePostTileStruct).abandoned;
                if (islandIndicator == "ixnenex_house") return !(tiles[i] as HouseTileStruct).abandoned;
                if (islandIndicator == "ixnenex_shipshop") return !(tiles[i] as ShipVendorTileStruct).abandoned;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// An abandoned trade post ends the search with null. Abandoned houses and ship shops are
    /// skipped, so a later intact one can still be returned. includeAbandoned turns all three
    /// checks off.
    /// </summary>
    public IslandTileStruct GetFirstTileWithType(string buildingType, bool includeAbandoned = false)
    {
        for (int i = 0; i < tiles.Count; i++)
        {
            if (tiles[i].buildingType == buildingType)
            {
                if (buildingType == "ixnenex_tradepost")
                {
                    if ((tiles[i] as TradePostTileStruct).abandoned && !includeAbandoned) { return null; }
                }
                else if (buildingType == "ixnenex_house")
                {
                    if ((tiles[i] as HouseTileStruct).abandoned && !includeAbandoned) { continue; }
                }
                else if (buildingType == "ixnenex_shipshop")
                {
                    if ((tiles[i] as ShipVendorTileStruct).abandoned && !includeAbandoned) { continue; }
                }
                return tiles[i];
            }
        }
        return null;
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(tiles.Count);
        for (int i = 0; i < tiles.Count; i++)
        {
            writer.Write(tiles[i].buildingType);
            tiles[i].Save(writer);
        }
        writer.Write(mapPos.x);
        writer.Write(mapPos.y);
        writer.Write(visited);
        writer.Write(islandId);
        writer.Write((int)islandType);
        writer.Write((int)ownership);
        writer.Write(name);
    }

    /// <summary>
    /// Names the compass direction from this island toward the point, treating larger y as north.
    /// For example, an island at (5,5) and a point at (2,2) gives southwest. An empty string comes
    /// back when either coordinate is equal.
    /// </summary>
    public string RelativePositionOfOtherCoordinatesAgainstThisIsle(float x, float y)
    {
        if (mapPos.x > x)
        {
            if (mapPos.y > y)
            {
                return TranslationHandler.Translate("direction_southwest");
            }
            else if (mapPos.y < y)
            {
                return TranslationHandler.Translate("direction_northwest");
            }
        }
        else if (mapPos.x < x)
        {
            if (mapPos.y > y)
            {
                return TranslationHandler.Translate("direction_southeast");
            }
            else if (mapPos.y < y)
            {
                return TranslationHandler.Translate("direction_northeast");
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Actions from every tile are appended without removing duplicates. An island with both a
    /// trade post and a storage, for example, lists WAIT twice. Building types without a case add
    /// nothing.
    /// </summary>
    public List<ShipRoute.PointType> getPossibleActions()
    {
        List<ShipRoute.PointType> returnActions = new List<ShipRoute.PointType>();
        for (int i = 0; i < tiles.Count; i++)
        {
            switch (tiles[i].buildingType)
            {
                case "ixnenex_tradepost":
                    returnActions.Add(ShipRoute.PointType.SELL);
                    returnActions.Add(ShipRoute.PointType.BUY);
                    returnActions.Add(ShipRoute.PointType.WAIT);
                    break;
                case "ixnenex_storage":
                    returnActions.Add(ShipRoute.PointType.LOAD);
                    returnActions.Add(ShipRoute.PointType.UNLOAD);
                    returnActions.Add(ShipRoute.PointType.WAIT);
                    break;
                case "ixnenex_inn":
                    returnActions.Add(ShipRoute.PointType.UNLOAD_BREAD_AND_JUICE);
                    returnActions.Add(ShipRoute.PointType.WAIT);
                    break;
                case "ixnenex_market":
                    returnActions.Add(ShipRoute.PointType.BAZAAR_SELL);
                    returnActions.Add(ShipRoute.PointType.WAIT);
                    break;
                case "ixnenex_mansion":
                    returnActions.Add(ShipRoute.PointType.LOAD);
                    break;
                case "ixnenex_shipwreck":
                    // A shipwreck accepts wheat only while its status is CHICKEN.
                    if ((tiles[i] as ShipWreckChickenTileStruct).status == ShipWreckChickenTileStruct.ISLAND_STATUS.CHICKEN)
                    {
                        returnActions.Add(ShipRoute.PointType.UNLOAD_WHEAT);
                    }
                    break;
                case "ixnenex_lake_island":
                    returnActions.Add(ShipRoute.PointType.TAKE_WATER);
                    break;
                case "ixnenex_watertower":
                    returnActions.Add(ShipRoute.PointType.TAKE_WATER);
                    returnActions.Add(ShipRoute.PointType.DELIVER_WATER);
                    break;
            }
        }
        return returnActions;
    }

    /// <summary>
    /// Expects tileId to be the tile's current index, which AddTile and earlier removals keep true.
    /// Removing id 1 from ids 0 to 3, for example, leaves ids 0, 1, 2.
    /// </summary>
    public void RemoveTile(int tileId)
    {
        tiles.RemoveAt(tileId);
        for (int i = tileId; i < tiles.Count; i++)
        {
            tiles[i].tileId--; // Because we took away a tile we need to lower the id in front by 1
        }
    }
}
