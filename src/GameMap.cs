/*
 * Holds a session's world map: a width-by-height grid of zone codes, the islands, the capital
 * island, faction relations, an origin tile for each trade resource, and an optional fog-of-war
 * reveal map. The BinaryReader constructor reads these fields in the same order Save writes them.
 * For older save versions it branches and fills in defaults instead. Once ConnectToTimeEvents
 * subscribes the map, Receive passes day and month ticks down to every island tile, moves orbiting
 * Wisemen islands, and credits the player's produced resources and money. Query helpers find
 * islands by building type, visit state, distance and biome.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;

public class GameMap : ObserverEngine.ObserverListener
{
    /// <summary>
    /// List order matters: saves store the capital as a position in this list, and Receive indexes
    /// it directly with a source id.
    /// </summary>
    public List<IslandMapStruct> islands;

    /// <summary>
    /// Size in tiles, not world units; GetMapW and GetMapH multiply by the MapGenerator tile size.
    /// </summary>
    public int mapTileWidth;
    public int mapTileHeight;

    /// <summary>
    /// Stays null unless a save that contains one is loaded or it is assigned elsewhere; Save
    /// writes a presence flag for it.
    /// </summary>
    public FogOfWar.RevealMap revealMap;
    public IslandMapStruct capitalIsland;

    public FactionRelationship factions;

    /// <summary>
    /// Maps a resource id to the tile coordinates of its origin; filled by GenerateResourceOrigins
    /// or read from a save.
    /// </summary>
    public Dictionary<string, Vector2> resourceOriginDictionary;

    /// <summary>
    /// Indexed as tileTypes[x][y], with x below mapTileWidth and y below mapTileHeight; values are
    /// TileType codes.
    /// </summary>
    public int[][] tileTypes;
    public MapSettings gamemodeSettings;

    public struct MapSettings
    {
        public bool extraBig;
        public Wincondition wincondition;

        /// <summary>
        /// Returns the top-level condition if its type matches. If the top-level condition is a
        /// STORY_CAMPAIGN_MULTIPLE, it searches that condition's direct children one level deep and
        /// returns the first child with the type. Otherwise it returns null, which also covers the
        /// case where no condition is set.
        /// </summary>
        public Wincondition GetCondition(Wincondition.ConditionType condType)
        {
            if (wincondition != null)
            {
                if (wincondition.conditionType == condType) return wincondition;
                if (wincondition.conditionType == Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE)
                {
                    MultipleConditions m = wincondition as MultipleConditions;
                    for (int i = 0; i < m.allConditions.Count; i++)
                    {
                        if (m.allConditions[i].conditionType == condType)
                        {
                            return m.allConditions[i];
                        }
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// These codes are stored in tileTypes and saved as raw ints, so renumbering them changes how
    /// existing saves read; codes 10 and 11 are combined masks that none of the TileIsXZone helpers
    /// match.
    /// </summary>
    public struct TileType
    {
        public const int BASIC = 0;
        public const int RED_ZONE_BOTTOM_RIGHT = 1;
        public const int RED_ZONE_BORDER = 2;
        public const int RED_ZONE_MASK = 3;
        public const int YELLOW_ZONE_TOP_LEFT = 4;
        public const int YELLOW_ZONE_BORDER = 5;
        public const int YELLOW_ZONE_MASK = 6;
        public const int LIGHTBLUE_ZONE_TOP_RIGHT = 7;
        public const int LIGHTBLUE_ZONE_BORDER = 8;
        public const int LIGHTBLUE_ZONE_MASK = 9;
        public const int LIGHTBLUE_YELLOW_ZONE_MASK = 10;
        public const int LIGHTBLUE_RED_ZONE_MASK = 11;
    }

    /// <summary>
    /// Every tile starts as BASIC; islands, capital and reveal map are left empty or null for the
    /// generator to fill.
    /// </summary>
    public GameMap(int W, int H, MapSettings _gamemodeSettings)
    {
        this.mapTileWidth = W;
        this.mapTileHeight = H;

        tileTypes = new int[W][];
        for (int x = 0; x < mapTileWidth; x++)
        {
            tileTypes[x] = new int[mapTileHeight];
            for (int y = 0; y < mapTileHeight; y++)
            {
                tileTypes[x][y] = TileType.BASIC;
            }
        }

        gamemodeSettings = _gamemodeSettings;

        resourceOriginDictionary = new Dictionary<string, Vector2>();

        islands = new List<IslandMapStruct>();
        factions = new FactionRelationship();
        revealMap = null;
        capitalIsland = null;
    }

    public const int PRE_MAP_EXPANSION_W = 4;
    public const int PRE_MAP_EXPANSION_H = 4;

    /// <summary>
    /// Reads fields in exactly the order Save writes them; any change to one method must be
    /// mirrored in the other or every later field is read misaligned.
    /// </summary>
    public GameMap(BinaryReader reader, int loadedSaveVer)
    {
        mapTileWidth = reader.ReadInt32();
        mapTileHeight = reader.ReadInt32();

        // Saves before version 9 still store a width and height, but they are overridden to the
        // fixed 4x4 size and no tile grid is read.
        if (loadedSaveVer < 9)
        {
            mapTileWidth = PRE_MAP_EXPANSION_W;
            mapTileHeight = PRE_MAP_EXPANSION_H;
        }

        tileTypes = new int[mapTileWidth][];

        if (loadedSaveVer < 9)
        {
            for (int x = 0; x < mapTileWidth; x++)
            {
                tileTypes[x] = new int[mapTileHeight];
                for (int y = 0; y < mapTileHeight; y++)
                {
                    tileTypes[x][y] = TileType.BASIC;
                }
            }
        }
        else
        {
            for (int x = 0; x < mapTileWidth; x++)
            {
                tileTypes[x] = new int[mapTileHeight];
                for (int y = 0; y < mapTileHeight; y++)
                {
                    tileTypes[x][y] = reader.ReadInt32();
                }
            }
        }

        // Mirrors Save's presence flag; when false the settings keep a null win condition.
        bool _hasGameModeSettings = reader.ReadBoolean();
        gamemodeSettings = new MapSettings();
        if (_hasGameModeSettings)
        {
            gamemodeSettings.wincondition = Wincondition.loadWincondition(reader, loadedSaveVer);
        }

        islands = new List<IslandMapStruct>();
        int islandCount = reader.ReadInt32();
        Debug.LogWarning("Reading " + islandCount + " island data");
        for (int i = 0; i < islandCount; i++)
        {
            islands.Add(new IslandMapStruct(reader, loadedSaveVer));
        }

        // Save stored this as islands.IndexOf(capitalIsland), so the capital must be one of the
        // listed islands for this lookup to succeed.
        int capitalIndex = reader.ReadInt32();
        capitalIsland = islands[capitalIndex];

        factions = new FactionRelationship();
        factions.Load(reader, loadedSaveVer);

        Debug.LogWarning("Reading price dictionary");
        resourceOriginDictionary = new Dictionary<string, Vector2>();
        // Saves before version 7 have no origin table, so a new random one is generated; later
        // saves read a count followed by name, x, y triples.
        if (loadedSaveVer < 7)
        {
            GenerateResourceOrigins();
        }
        else
        {
            int buyDicCount = reader.ReadInt32();
            for (int i = 0; i < buyDicCount; i++)
            {
                string resourceName = reader.ReadString();
                float x = reader.ReadSingle();
                float y = reader.ReadSingle();
                resourceOriginDictionary.Add(resourceName, new Vector2(x, y));
            }
        }

        Debug.LogWarning("Reading reveal map data");

        bool _hasRevealMap = reader.ReadBoolean();
        if (_hasRevealMap)
        {
            // Created with zero size and then given its contents by Load from the stream.
            revealMap = new FogOfWar.RevealMap(0, 0);
            revealMap.Load(reader, loadedSaveVer);
        }
    }

    public int GetVisitedIslandCount()
    {
        int sum = 0;
        foreach (var island in islands)
        {
            if (island.visited)
            {
                sum++;
            }
        }
        return sum;
    }

    /// <summary>
    /// Converts a world position to grid cells by floor division by the tile size. For example, a
    /// position 2.5 tiles across lands in column 2. Positions outside the grid, including negative
    /// ones, throw an index exception.
    /// </summary>
    public int GetTileIdByMapCoords(Vector2 mapPos)
    {
        int x = (int)Mathf.Floor(mapPos.x / MapGenerator.TILE_W);
        int y = (int)Mathf.Floor(mapPos.y / MapGenerator.TILE_H);
        return tileTypes[x][y];
    }

    /// <summary>
    /// Grid cells are written column by column (x outer, y inner), which matches the read loop in
    /// the loading constructor.
    /// </summary>
    public void Save(BinaryWriter writer)
    {
        writer.Write(mapTileWidth);
        writer.Write(mapTileHeight);
        for (int x = 0; x < mapTileWidth; x++)
        {
            for (int y = 0; y < mapTileHeight; y++)
            {
                writer.Write(tileTypes[x][y]);
            }
        }

        if (gamemodeSettings.wincondition != null)
        {
            writer.Write(true);
            // The condition type is written ahead of the condition's own data so the loader can
            // tell which kind of condition to rebuild.
            writer.Write((int)gamemodeSettings.wincondition.conditionType);
            gamemodeSettings.wincondition.Save(writer);
        }
        else
        {
            writer.Write(false);
        }

        writer.Write(islands.Count);
        for (int i = 0; i < islands.Count; i++)
        {
            islands[i].Save(writer);
        }

        writer.Write(islands.IndexOf(capitalIsland));

        factions.Write(writer);

        writer.Write(resourceOriginDictionary.Count);
        foreach (var keyVal in resourceOriginDictionary)
        {
            writer.Write(keyVal.Key);
            writer.Write(keyVal.Value.x);
            writer.Write(keyVal.Value.y);
        }

        if (revealMap != null)
        {
            writer.Write(true);
            revealMap.Save(writer);
        }
        else
        {
            writer.Write(false);
        }
    }

    //#############
    // FUNCTIONS //
    //#############

    public void AddIsland(IslandMapStruct island)
    {
        islands.Add(island);
    }

    /// <summary>
    /// Runs once per in-game day: orbits Wisemen islands, ticks every tile, warns about full player
    /// storage, signals moving fish-god islands and refreshes any inn-supply win condition.
    /// </summary>
    public void NewDay(int dayNum)
    {
        foreach (IslandMapStruct island in islands)
        {
            if (island.islandType == IslandMapStruct.IslandType.Wisemen)
            {
                WisemenTileStruct wise = island.tiles[0] as WisemenTileStruct;
                // The angle advances by a random step and wraps into 0 to 360; the orbit is an
                // ellipse around the center, with sin driving x and cos driving y. At 90 degrees,
                // for example, the island sits one full x-radius right of the center, at the
                // center's y.
                wise.angle += UnityEngine.Random.Range(WisemenTileStruct.ANGLE_SPEED_MIN, WisemenTileStruct.ANGLE_SPEED_MAX);
                wise.angle = wise.angle % (360f);

                island.mapPos = new Vector2(wise.centerPosX + Mathf.Sin(wise.angle * Mathf.Deg2Rad) * wise.rotationRadiusX, wise.centerPosY + Mathf.Cos(wise.angle * Mathf.Deg2Rad) * wise.rotationRadiusY);

                // Send an island on map reposition message
                ObserverEngine.ObserverMessage msg = new ObserverEngine.ObserverMessage("MAP_REPOSITION_MESSAGE");
                // Data key 2 carries the island id; this message's key is not one Receive handles,
                // so the map ignores its own reposition messages.
                msg.data.Add(2, wise.islandId);
                SingletonTemplate<ObserverEngine>.instance.SendGameMessage("ISLAND_DATA", msg);
            }

            // for all tiles call new day
            foreach (IslandTileStruct building in island.tiles)
            {
                building.NewDay(dayNum);
                // The cast assumes every ixnenex_storage tile is a StorageTileStruct.
                if (island.ownership == IslandMapStruct.Ownership.ByPlayer && building.buildingType == "ixnenex_storage" && (building as StorageTileStruct).inventory.CountFreeSlots() == 0)
                {
                    building.SendMapMessage(TranslationHandler.Translate("storage_full_map_warning"));
                }
            }

            // Only a signal is sent here; mapPos of the fish-god island is not changed in this
            // method.
            if (island.islandType == IslandMapStruct.IslandType.HugeFish)
            {
                FishGodTileStruct fishGod = island.tiles[0] as FishGodTileStruct;
                if (!fishGod.stopMovement)
                {
                    // Send an island on map reposition message
                    ObserverEngine.ObserverMessage msg = new ObserverEngine.ObserverMessage("MAP_REPOSITION_MESSAGE");
                    msg.data.Add(2, fishGod.islandId);
                    SingletonTemplate<ObserverEngine>.instance.SendGameMessage("ISLAND_DATA", msg);
                }
            }
        }

        // GetCondition also finds the condition inside a multiple-condition campaign; progress is
        // refreshed against the active session every day.
        if (gamemodeSettings.wincondition != null && gamemodeSettings.GetCondition(Wincondition.ConditionType.SUPPLY_INNS) != null)
        {
            (gamemodeSettings.GetCondition(Wincondition.ConditionType.SUPPLY_INNS) as SupplyInnsCondition).RefreshProgress(Profile.getInstance().activeSession);
        }
    }

    /// <summary>
    /// Only forwards the month tick to every tile of every island, in list order.
    /// </summary>
    public void NewMonth(int monthNum)
    {
        foreach (IslandMapStruct island in islands)
        {
            // for all tiles call new month
            foreach (IslandTileStruct building in island.tiles)
            {
                building.NewMonth(monthNum);
            }
        }
    }

    /// <summary>
    /// Must be called before Receive gets any ticks; the constructors do not subscribe the map.
    /// </summary>
    public void ConnectToTimeEvents()
    {
        SingletonTemplate<ObserverEngine>.instance.AddListener("IN_GAME_DAY_TIMER", this);
        SingletonTemplate<ObserverEngine>.instance.AddListener("ISLAND_DATA", this);
    }

    /// <summary>
    /// Payload layout used here: data[0] is the day or month number, or the resource id; data[1] is
    /// the amount; data[2] is the source island; data[4] flags the player as owner.
    /// </summary>
    public void Receive(ObserverEngine.ObserverMessage message)
    {
        if (message.key == "IN_GAME_TIMER_NEW_DAY")
        {
            NewDay((int)message.data[0]);
        }
        else if (message.key == "IN_GAME_TIMER_NEW_MONTH")
        {
            NewMonth((int)message.data[0]);
        }
        else if (message.key == "RESOURCE_PRODUCED")
        {
            bool isPlayers = (bool)message.data[4];
            if (isPlayers)
            {

                // The id is used as a position in islands, not matched against islandId; -1 means
                // there is no source island, and the resource is dropped.
                int sourceId = (int)message.data[2];
                if (sourceId != -1)
                {
                    StorageTileStruct storage = null;
                    // Only the first storage tile on the island receives the goods; islands
                    // without one get nothing.
                    foreach (IslandTileStruct tile in islands[sourceId].tiles)
                    {
                        if (tile.buildingType == "ixnenex_storage")
                        {
                            storage = tile as StorageTileStruct;
                            break;
                        }
                    }
                    if (storage != null)
                    {
                        string resID = (string)message.data[0];
                        int amt = (int)message.data[1];
                        // Stack size comes from the resource definition; AutoArrange then
                        // reorganises the slots after the insert.
                        storage.inventory.Add(resID, amt, ResourceLoader.GetMaxStackSize(resID));
                        storage.inventory.AutoArrange();
                    }
                }
            }
        }
        else if (message.key == "MONEY_MADE")
        {
            // Only the amount in data[1] is used; money made by non-player owners is ignored.
            bool isPlayers = (bool)message.data[4];
            if (isPlayers)
            {
                Profile.getInstance().activeSession.resources.ChangeMoneyBy((int)message.data[1]);
            }
        }
    }

    /// <summary>
    /// Linear search by islandId rather than list position; returns null when no island has that
    /// id.
    /// </summary>
    public IslandMapStruct GetIslandWithId(int targetIsland)
    {
        for (int i = 0; i < islands.Count; i++)
        {
            if (islands[i].islandId == targetIsland)
            {
                return islands[i];
            }
        }
        return null;
    }

    /// <summary>
    /// A negative allowedDist or allowedBiome switches that filter off. Distance must be strictly
    /// below allowedDist. The biome is taken from an island's first tile, so islands without tiles
    /// fail any biome filter. Each matching island is added at most once.
    /// </summary>
    public List<IslandMapStruct> getUnvisitedIslandsWithBuilding(string buildingType, Vector2 shipPos, float allowedDist = -1, int allowedBiome = -1)
    {
        List<IslandMapStruct> returnIslands = new List<IslandMapStruct>();
        for (int i = 0; i < islands.Count; i++)
        {
            if (!islands[i].visited)
            {
                if (allowedDist < 0 || Vector2.Distance(shipPos, islands[i].mapPos) < allowedDist)
                {
                    if (allowedBiome < 0 || (islands[i].tiles.Count > 0 && islands[i].tiles[0].biome == allowedBiome))
                    {
                        foreach (IslandTileStruct tile in islands[i].tiles)
                        {
                            if (tile.buildingType == buildingType)
                            {
                                returnIslands.Add(islands[i]);
                                break;
                            }
                        }
                    }
                }
            }
        }
        return returnIslands;
    }

    /// <summary>
    /// Unlike the unvisited search, this ignores visited state and skips tile-less islands even
    /// when no biome filter is set; only exactly -1 disables the biome filter.
    /// </summary>
    public List<IslandMapStruct> getIslandsWithBuilding(string buildingType, int allowedBiome = -1)
    {
        List<IslandMapStruct> returnIslands = new List<IslandMapStruct>();
        for (int i = 0; i < islands.Count; i++)
        {
            if (islands[i].tiles.Count > 0)
            {
                if (allowedBiome == -1 || allowedBiome == islands[i].tiles[0].biome)
                {
                    foreach (IslandTileStruct tile in islands[i].tiles)
                    {
                        if (tile.buildingType == buildingType)
                        {
                            returnIslands.Add(islands[i]);
                            break;
                        }
                    }
                }
            }
        }
        return returnIslands;
    }

    /// <summary>
    /// Returns every matching tile across all islands, so an island with two such buildings
    /// contributes both.
    /// </summary>
    public List<IslandTileStruct> getAllBuildingsOfType(string buildingType)
    {
        List<IslandTileStruct> buildings = new List<IslandTileStruct>();
        for (int i = 0; i < islands.Count; i++)
        {
            foreach (IslandTileStruct tile in islands[i].tiles)
            {
                if (tile.buildingType == buildingType)
                {
                    buildings.Add(tile);
                }
            }
        }
        return buildings;
    }

    /// <summary>
    /// Assigns each trade resource an origin tile chosen by an even random spread over all grid
    /// cells; dictionary Add throws if a resource already has an entry, so this expects an empty
    /// dictionary.
    /// </summary>
    public void GenerateResourceOrigins()
    {
        List<int> originTiles = Util.RandomEvenDistribution(TradePostTileStruct.possible_resource_ids.Length, mapTileWidth * mapTileHeight);
        for (int i = 0; i < originTiles.Count; i++)
        {
            if (TradePostTileStruct.possible_resource_ids[i] == "res_wheat")
            {
                resourceOriginDictionary.Add(TradePostTileStruct.possible_resource_ids[i], new Vector2(mapTileWidth - 1, 0)); // The only exception
            }
            else
            {
                // The flat cell index is split by the map width. With a width of 4, for example,
                // index 6 becomes (1, 2).
                resourceOriginDictionary.Add(TradePostTileStruct.possible_resource_ids[i], new Vector2(originTiles[i] / mapTileWidth, originTiles[i] % mapTileWidth));
            }
        }
    }

    public int GetMapW()
    {
        return mapTileWidth * MapGenerator.TILE_W;
    }

    public int GetMapH()
    {
        return mapTileHeight * MapGenerator.TILE_H;
    }

    /// <summary>
    /// Each zone has three codes (corner, border, mask); the combined lightblue masks count for no
    /// single zone.
    /// </summary>
    public static bool TileIsRedZone(int tileType)
    {
        return tileType == TileType.RED_ZONE_BORDER || tileType == TileType.RED_ZONE_BOTTOM_RIGHT || tileType == TileType.RED_ZONE_MASK;
    }

    public static bool TileIsYellowZone(int tileType)
    {
        return tileType == TileType.YELLOW_ZONE_TOP_LEFT || tileType == TileType.YELLOW_ZONE_BORDER || tileType == TileType.YELLOW_ZONE_MASK;
    }

    public static bool TileIsLightblueZone(int tileType)
    {
        return tileType == TileType.LIGHTBLUE_ZONE_TOP_RIGHT || tileType == TileType.LIGHTBLUE_ZONE_BORDER || tileType == TileType.LIGHTBLUE_ZONE_MASK;
    }
}
