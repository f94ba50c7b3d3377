/*
 * Builds a game map as a W by H grid with one island per cell. Generate first stamps three
 * triangular corner zones into the map's tile types: red at high x and low y, yellow at low x and
 * high y, light blue at high x and high y. GetPreGeneratedTiles then builds a list of
 * PredefinedTile plans: fixed landmark islands, weighted resource islands, and finally a City for
 * every cell still free, each carrying string keys for the buildings it will hold. Generate then
 * walks every cell, looks up its plan with GetPredefinedTile, turns the keys into tile structs,
 * names the island and adds it to the map. The zones must be stamped before planning, because
 * getBiome reads them, and the static abandonedCity is written during planning and read while
 * islands are built.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Xml.Linq;

public static class MapGenerator
{
    /// <summary>
    /// Plan for one grid cell, made before any island exists. Generate turns tileType and ownership
    /// into the island itself, and turns the string keys in the two lists into building tiles.
    /// Entries are matched by x and y alone, so each cell should appear at most once in a plan
    /// list.
    /// </summary>
    public class PredefinedTile
    {
        /// <summary>
        /// Grid column, from 0 to W-1; y below is the row, from 0 to H-1.
        /// </summary>
        public int x;
        public int y;
        /// <summary>
        /// One of the BIOME_ constants. Cities made by FillRemainingTilesWithCities take it from
        /// getBiome, while the weighted and random placement helpers store BIOME_CENTRAL whatever
        /// zone the cell lies in.
        /// </summary>
        public int biome;
        public IslandMapStruct.IslandType tileType;
        public IslandMapStruct.Ownership ownership;
        /// <summary>
        /// Building keys that Generate matches in a switch. For City tiles these become building
        /// tiles whose order is reshuffled before the postfix tiles are added.
        /// </summary>
        public List<string> preDefinedTiles;
        /// <summary>
        /// Keys whose tiles Generate appends after the shuffle, so these always come last on the
        /// island. "ixnenex_shipshop" here also decides where ship vendors appear.
        /// </summary>
        public List<string> postfixTiles;
        public PredefinedTile(int _x, int _y, int _biome, IslandMapStruct.IslandType _tileType, IslandMapStruct.Ownership _ownership)
        {
            x = _x;
            y = _y;
            biome = _biome;
            tileType = _tileType;
            ownership = _ownership;
            preDefinedTiles = new List<string>();
            postfixTiles = new List<string>();
        }
    }

    /// <summary>
    /// Full map size for AddPredefinedTileToUniqueRandomCoordinates. When given, that method draws
    /// from the whole W by H grid and rejects points inside its rectangle, so the rectangle becomes
    /// an excluded area.
    /// </summary>
    public class InverseSettings
    {
        public int W;
        public int H;
        public InverseSettings(int _w, int _h)
        {
            W = _w;
            H = _h;
        }
    }

    /// <summary>
    /// Pixel margins added to every island's screen coordinate in Generate. The same values are
    /// also passed as plain numeric arguments to several Util.DistanceWeight entries.
    /// </summary>
    private const float BORDER_X = 50;
    private const float BORDER_Y = 25;

    /// <summary>
    /// 26 prefixes here and 27 postfixes below give 702 combined names, one per island. A grid with
    /// more than 702 cells would run past the end of the shuffled list in Generate.
    /// </summary>
    static readonly string[] NAME_PREFIX_LIST = { "Gold", "White", "Red", "Green", "Blue", "Sea", "Sky", "Land", "Raven", "South", "North", "Silver",
        "Copper", "Iron", "Mist", "Light", "Cloud", "Alder", "Brad", "Bright", "Castle", "Far", "Park", "Kings", "Stone", "Edge" };

    static readonly string[] NAME_POSTFIX_LIST = { "shire", "mount", "tree", "isle", "pole", "ham", "place", "hold", "bury", "burgh", "ford", "worth",
        "ville", "dale", "view", "port", "kirk", "field", "burn", "haven", "by", "lock", "low", "peak", "fell", "scar", "crag", };

    /// <summary>
    /// BIOME_ANY is only a wildcard for AddPredefinedTileToBiomeWeighted. The other four are the
    /// values getBiome returns.
    /// </summary>
    public const int BIOME_ANY = -1;
    public const int BIOME_CENTRAL = 0;
    public const int BIOME_RED = 1;
    public const int BIOME_YELLOW = 2;
    public const int BIOME_LIGHTBLUE = 3;

    /// <summary>
    /// Fraction of cities that get a ship vendor in FillRemainingTilesWithCities, with a floor of
    /// five vendor passes.
    /// </summary>
    public const float SHIP_VENDOR_RATIO = 0.0833f;

    /// <summary>
    /// Each ratio is multiplied by the cell count W*H and rounded to give an island count in
    /// GetPreGeneratedTiles. With a 12 by 9 grid of 108 cells, WHEAT gives round(3.96) = 4 islands
    /// and GEM gives round(3.024) = 3.
    /// </summary>
    private const float SAND_ISLAND_RATIO = .055f;
    private const float APPLE_ISLAND_RATIO = .055f;
    private const float FOREST_ISLAND_RATIO = .075f;
    private const float IRON_ISLAND_RATIO = .055f;
    private const float STONE_ISLAND_RATIO = .055f;
    private const float GEM_ISLAND_RATIO = .028f;
    private const float WHEAT_ISLAND_RATIO = 0.036666665f;
    private const float TEA_ISLAND_RATIO = 0.036666665f;
    private const float SPICE_ISLAND_RATIO = 0.036666665f;
    private const float WATER_ISLAND_RATIO = 0.02f;

    /// <summary>
    /// Size of one grid cell in map units. Generate multiplies cell indexes by it to place islands,
    /// and the story-campaign wisemen orbit is sized from it.
    /// </summary>
    public const int TILE_W = 198;
    public const int TILE_H = 198;

    /// <summary>
    /// Plan entry of the story campaign's purchasable city. GetPreGeneratedTiles sets it, and
    /// Generate compares its x and y against each cell to flag that city's trade post, house and
    /// ship vendors. Because it is static, it keeps the last map's value between calls.
    /// </summary>
    private static PredefinedTile abandonedCity = null;

    static Dictionary<string, int> ob;

    /// <summary>
    /// Maps a cell's zone tile type to a biome. Plain and mask tiles fall through to BIOME_CENTRAL.
    /// Border tiles come in pairs, and only the one whose outer neighbour is BASIC counts as
    /// central, so each pair splits into one zone cell and one central cell.
    /// </summary>
    private static int getBiome(GameMap map, int x, int y)
    {
        switch (map.tileTypes[x][y])
        {
            case GameMap.TileType.RED_ZONE_BOTTOM_RIGHT:
                return BIOME_RED;
            case GameMap.TileType.YELLOW_ZONE_TOP_LEFT:
                return BIOME_YELLOW;
            case GameMap.TileType.LIGHTBLUE_ZONE_TOP_RIGHT:
                return BIOME_LIGHTBLUE;
            case GameMap.TileType.RED_ZONE_BORDER:
                // Red borders lie left of the red triangle, so the left neighbour decides.
                // Example: row 0 of a 12-wide map has borders at x 7 and 6; x 6 has BASIC at x 5
                // and is central, while x 7 has a border at x 6 and is red.
                if (map.tileTypes[x - 1][y] == GameMap.TileType.BASIC)
                    return BIOME_CENTRAL;
                else
                    return BIOME_RED;
            case GameMap.TileType.YELLOW_ZONE_BORDER:
                // Yellow borders lie right of the yellow triangle, so here the right neighbour is
                // checked instead.
                if (map.tileTypes[x + 1][y] == GameMap.TileType.BASIC)
                    return BIOME_CENTRAL;
                else
                    return BIOME_YELLOW;
            case GameMap.TileType.LIGHTBLUE_ZONE_BORDER:
                if (map.tileTypes[x - 1][y] == GameMap.TileType.BASIC)
                    return BIOME_CENTRAL;
                else
                    return BIOME_LIGHTBLUE;
            // Covers BASIC, every mask type and anything else not listed above.
            default:
                return BIOME_CENTRAL;

        }
    }

    /// <summary>
    /// Turns every cell in the half-open rectangle that has no plan yet into an AI-owned City and
    /// hands out building keys among those new cities. Trade posts, guilds, houses, workshops,
    /// inns, ship vendors and an optional lighthouse are each placed in their own pass. Cities
    /// planned earlier, such as the capital, are not in remainingCities and get none of these keys.
    /// It mutates the shared plan list and may lower the SUPPLY_INNS target in settings.
    /// </summary>
    public static void FillRemainingTilesWithCities(GameMap map, GameMap.MapSettings settings, ref List<PredefinedTile> preDefinedTiles, int xMin, int xMaxNotIncluded, int yMin, int yMaxNotIncluded)
    {
        // Only the cities created here. Every later pass indexes into this list, not into
        // preDefinedTiles.
        List<PredefinedTile> remainingCities = new List<PredefinedTile>();
        for (int x = xMin; x < xMaxNotIncluded; x++)
        {
            for (int y = yMin; y < yMaxNotIncluded; y++)
            {
                PredefinedTile tile = GetPredefinedTile(preDefinedTiles, x, y);
                // Cells already holding a plan are left untouched, so earlier placements always
                // win.
                if (tile == null)
                {
                    tile = new PredefinedTile(x, y, getBiome(map, x, y), IslandMapStruct.IslandType.City, IslandMapStruct.Ownership.ByAiNonPurchasable);
                    preDefinedTiles.Add(tile);
                    remainingCities.Add(tile);
                }
            }
        }

        // Positions into remainingCities. Each pass below reshuffles this one list and takes a
        // prefix of it, so different passes pick independent random subsets.
        List<int> randomIndexes = Util.FillIndexList(remainingCities.Count);
        // The four prefix passes use integer division. With 37 new cities, 29 get a trade post, 22
        // a trade guild, 18 a house and 14 a ship workshop. A city can collect several of these or
        // none.
        Util.ShuffleList(ref randomIndexes);


        //Regular ixnenex
        for (int i = 0; i < randomIndexes.Count * 4 / 5; i++)
        {
            remainingCities[randomIndexes[i]].preDefinedTiles.Add("ixnenex_tradepost");
        }
        // Reshuffled so the guild subset does not simply repeat the trade-post subset.
        Util.ShuffleList(ref randomIndexes);
        for (int i = 0; i < randomIndexes.Count * 3 / 5; i++)
        {
            remainingCities[randomIndexes[i]].preDefinedTiles.Add("ixnenex_tradeguild");
        }
        Util.ShuffleList(ref randomIndexes);
        for (int i = 0; i < randomIndexes.Count / 2; i++)
        {
            remainingCities[randomIndexes[i]].preDefinedTiles.Add("ixnenex_house");
        }
        Util.ShuffleList(ref randomIndexes);
        for (int i = 0; i < randomIndexes.Count * 2 / 5; i++)
        {
            remainingCities[randomIndexes[i]].preDefinedTiles.Add("ixnenex_ship_workshop");
        }

        //Add Inns
        int maxInnCount = 2;
        // Two inns by default. A SUPPLY_INNS condition replaces that count with its target.
        if (settings.GetCondition(Wincondition.ConditionType.SUPPLY_INNS) != null)
            maxInnCount = settings.GetCondition(Wincondition.ConditionType.SUPPLY_INNS).targetProgress;
        // Counts inns actually placed. This can be fewer than maxInnCount when no city without an
        // inn is left.
        int innCount = 0;
        Util.ShuffleList(ref randomIndexes);
        // For each inn, pass i = 0 prefers a city in the region chosen by j % 4, and pass i = 1
        // takes any city without an inn. The i loop stops as soon as one pass places the inn.
        for (int j = 0; j < maxInnCount; j++)
        {
            bool innInsert = false;
            for (int i = 0; i < 2 && !innInsert; i++)
            {
                for (int k = 0; k < randomIndexes.Count; k++)
                {
                    if (i == 1)
                    {
                        // Fallback pass. The first city in shuffled order without an inn is taken.
                        innInsert = !remainingCities[randomIndexes[k]].preDefinedTiles.Contains("ixnenex_inn");
                    }
                    else
                    {
                        int x = remainingCities[randomIndexes[k]].x;
                        int y = remainingCities[randomIndexes[k]].y;
                        // Regions cycle with j: red cells right of the midline and below
                        // mid-height, yellow cells left and above, light blue cells right and
                        // above, then any biome in the low-x, low-y quarter. Inns 4 and up repeat
                        // the cycle.
                        switch (j % 4)
                        {
                            case 0:
                                // The midlines are half the rectangle's size, so they match the
                                // map centre only because xMin and yMin are 0 here. With a 12 by 9
                                // rectangle this needs x > 6, y < 4 and a red biome.
                                innInsert = (x > (xMaxNotIncluded - xMin) / 2 && y < (yMaxNotIncluded - yMin) / 2 && remainingCities[randomIndexes[k]].biome == BIOME_RED);
                                break;
                            case 1:
                                innInsert = (x < (xMaxNotIncluded - xMin) / 2 && y > (yMaxNotIncluded - yMin) / 2 && remainingCities[randomIndexes[k]].biome == BIOME_YELLOW);
                                break;
                            case 2:
                                innInsert = (x > (xMaxNotIncluded - xMin) / 2 && y > (yMaxNotIncluded - yMin) / 2 && remainingCities[randomIndexes[k]].biome == BIOME_LIGHTBLUE);
                                break;
                            case 3:
                                // The fourth region has no biome test, so any city in that quarter
                                // qualifies.
                                innInsert = (x < (xMaxNotIncluded - xMin) / 2 && y < (yMaxNotIncluded - yMin) / 2);
                                break;
                        }
                        // Keeps a city from receiving two inns.
                        innInsert &= !remainingCities[randomIndexes[k]].preDefinedTiles.Contains("ixnenex_inn");
                    }
                    if (innInsert)
                    {
                        // In the story campaign the first inn also hosts the merchant and the
                        // third inn the builder. Other inns get no extra key.
                        if (settings.GetCondition(Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE) != null)
                        {
                            if (j == 0)
                            {
                                remainingCities[randomIndexes[k]].preDefinedTiles.Add("ixnenex_griette_merchant");
                            }
                            else if (j == 2)
                            {
                                remainingCities[randomIndexes[k]].preDefinedTiles.Add("ixnenex_griette_builder");
                            }
                        }
                        innCount++;
                        remainingCities[randomIndexes[k]].preDefinedTiles.Add("ixnenex_inn");
                        // Leaves the k loop. innInsert is still true, so the i loop ends as well
                        // and the next inn starts.
                        break;
                    }
                }
            }
        }
        // Lowers the SUPPLY_INNS target to the number of inns that exist, so a map that ran short
        // of cities cannot demand more inns than it has. The target is never raised.
        Wincondition condition = settings.GetCondition(Wincondition.ConditionType.SUPPLY_INNS);
        if (condition != null && innCount < condition.targetProgress)
            condition.targetProgress = innCount;

        //Fill the rest with tradeposts and tradeguilds
        for (int i = 0; i < remainingCities.Count; i++)
        {
            // Any city still without keys gets one building, so no generated city is left empty.
            if (remainingCities[i].preDefinedTiles.Count == 0)
            {
                // The integer Random.Range excludes its upper bound, giving 0, 1 or 2: a
                // two-in-three chance of a trade post and one in three of a guild.
                switch (UnityEngine.Random.Range(0, 3))
                {
                    case 0:
                    case 1:
                        remainingCities[i].preDefinedTiles.Add("ixnenex_tradepost");
                        break;
                    case 2:
                        remainingCities[i].preDefinedTiles.Add("ixnenex_tradeguild");
                        break;
                }
            }
        }

        //Place the ship vendors!
        Util.ShuffleList(ref randomIndexes);
        // The int i is compared with a float bound. 100 cities give max(5, 8.33), so passes 0 to 8
        // run and up to 9 vendors are placed. 40 cities give max(5, 3.33), so 5 passes run.
        for (int i = 0; i < Mathf.Max(5f, randomIndexes.Count * SHIP_VENDOR_RATIO); i++)
        {
            for (int j = 0; j < randomIndexes.Count; j++)
            {
                // A city gets at most one ship vendor; cities already chosen are skipped.
                if (remainingCities[randomIndexes[j]].postfixTiles.Contains("ixnenex_shipshop"))
                    continue;

                // Pass 0 wants a red city, pass 1 yellow, pass 2 light blue, and all later passes
                // central. Every pass scans the same shuffled order and takes the first fitting
                // city. If no city fits, that pass places nothing.
                if (i == 0)
                {
                    // The red vendor's city also gets a trade guild if it has none. The other
                    // zones add nothing beyond the vendor.
                    if (remainingCities[randomIndexes[j]].biome == BIOME_RED)
                    {
                        if (!remainingCities[randomIndexes[j]].preDefinedTiles.Contains("ixnenex_tradeguild"))
                            remainingCities[randomIndexes[j]].preDefinedTiles.Add("ixnenex_tradeguild");
                        remainingCities[randomIndexes[j]].postfixTiles.Add("ixnenex_shipshop");
                        break;
                    }
                }
                else if (i == 1)
                {
                    if (remainingCities[randomIndexes[j]].biome == BIOME_YELLOW)
                    {
                        remainingCities[randomIndexes[j]].postfixTiles.Add("ixnenex_shipshop");
                        break;
                    }
                }
                else if (i == 2)
                {
                    if (remainingCities[randomIndexes[j]].biome == BIOME_LIGHTBLUE)
                    {
                        remainingCities[randomIndexes[j]].postfixTiles.Add("ixnenex_shipshop");
                        break;
                    }
                }
                else
                {
                    // Passes from 3 onward spread the extra vendors over central cities.
                    if (remainingCities[randomIndexes[j]].biome == BIOME_CENTRAL)
                    {
                        remainingCities[randomIndexes[j]].postfixTiles.Add("ixnenex_shipshop");
                        break;
                    }
                }
            }
        }

        Util.ShuffleList(ref randomIndexes);
        // With a BUILD_A_LIGHTHOUSE condition, the first central city in shuffled order gets the
        // lighthouse. If there is no central city, none is placed.
        if (settings.GetCondition(Wincondition.ConditionType.BUILD_A_LIGHTHOUSE) != null)
        {
            for (int i = 0; i < randomIndexes.Count; i++)
            {
                if (remainingCities[randomIndexes[i]].biome == BIOME_CENTRAL)
                {
                    remainingCities[randomIndexes[i]].preDefinedTiles.Add("ixnenex_lighthouse");
                    // Returning here only skips the rest of this loop, since the lighthouse is the
                    // method's last step.
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Picks up to amount distinct free cells uniformly at random from the whole map whose getBiome
    /// value equals biome, and plans an island of the given type on each. Unlike
    /// AddPredefinedTileToBiomeWeighted it records the requested biome on the tile and uses no
    /// distance weights.
    /// </summary>
    public static void DistributeIslandTypeOverGenome(GameMap map, ref List<PredefinedTile> preDefinedTiles, int biome, int amount, IslandMapStruct.IslandType islandType, IslandMapStruct.Ownership islandOwnership)
    {
        List<Vector2> possibleCoords = new List<Vector2>();
        for (int x = 0; x < map.mapTileWidth; x++)
        {
            for (int y = 0; y < map.mapTileHeight; y++)
            {
                if (getBiome(map, x, y) != biome)
                    continue;
                PredefinedTile tile = GetPredefinedTile(preDefinedTiles, x, y);
                if (tile == null)
                {
                    possibleCoords.Add(new Vector2(x, y));
                }
            }
        }
        // Stops early without error when the biome has fewer free cells than amount.
        for (int i = 0; i < amount && possibleCoords.Count > 0; i++)
        {
            int index = UnityEngine.Random.Range(0, possibleCoords.Count);
            Vector2 coord = possibleCoords[index];
            preDefinedTiles.Add(new PredefinedTile((int)coord.x, (int)coord.y, biome, islandType, islandOwnership));
            // Removing the chosen cell keeps the picks distinct.
            possibleCoords.RemoveAt(index);
        }
    }

    /// <summary>
    /// Plans one island on a random free cell by rejection sampling. Without inverse, it draws from
    /// the half-open rectangle. With inverse, it draws from the whole inverse.W by inverse.H grid
    /// and rejects points inside the rectangle. Drawing repeats until it lands on a cell with no
    /// plan, so the allowed area must contain at least one free cell. The tile is always stored as
    /// BIOME_CENTRAL.
    /// </summary>
    public static void AddPredefinedTileToUniqueRandomCoordinates(ref List<PredefinedTile> preDefinedTiles, int xMin, int xMaxNonIncluded, int yMin, int yMaxNonIncluded, IslandMapStruct.IslandType islandType, IslandMapStruct.Ownership islandOwnership, InverseSettings inverse = null)
    {
        int randomX;
        int randomY;
        PredefinedTile tile = null;
        do
        {
            // Inner loop: keeps drawing while the point lies inside the excluded rectangle.
            if (inverse != null)
            {
                do
                {
                    randomX = UnityEngine.Random.Range(0, inverse.W);
                    randomY = UnityEngine.Random.Range(0, inverse.H);
                } while (randomX >= xMin && randomX < xMaxNonIncluded && randomY >= yMin && randomY < yMaxNonIncluded);
            }
            else
            {
                randomX = UnityEngine.Random.Range(xMin, xMaxNonIncluded);
                randomY = UnityEngine.Random.Range(yMin, yMaxNonIncluded);
            }
            // Outer loop: keeps drawing while the cell already has a plan.
            tile = GetPredefinedTile(preDefinedTiles, randomX, randomY);
        } while (tile != null);

        // Only these three landmark types are logged with their chosen coordinates.
        if (islandType == IslandMapStruct.IslandType.Bank || islandType == IslandMapStruct.IslandType.Giants || islandType == IslandMapStruct.IslandType.GiantHands)
        {
            Debug.Log("Added pre-generated tile with island type " + islandType + " to coordinates " + randomX + ":" + randomY);
        }
        preDefinedTiles.Add(new PredefinedTile(randomX, randomY, MapGenerator.BIOME_CENTRAL, islandType, islandOwnership));
    }

    /// <summary>
    /// Plans amount islands of one type on free cells of the given biome, or of any biome for
    /// BIOME_ANY. Each cell is chosen by Util.RandomWeightedCoordinateDistributionAmongPoints from
    /// the remaining candidates, using the distance weights and centre point passed in. It returns
    /// only the tiles added by this call, so the caller can add keys to them.
    /// </summary>
    public static List<PredefinedTile> AddPredefinedTileToBiomeWeighted(ref List<PredefinedTile> predefinedTiles, GameMap map, IslandMapStruct.IslandType islandType, IslandMapStruct.Ownership islandOwnership, int amount, int biome, List<Util.DistanceWeight> distanceWeights, Vector2 centerPoint)
    {
        List<Vector2> possibleCoordinates = new List<Vector2>();
        for (int x = 0; x < map.mapTileWidth; x++)
        {
            for (int y = 0; y < map.mapTileHeight; y++)
            {
                // The biome test runs before the occupancy test, so only free cells of the wanted
                // biome become candidates.
                if (biome == BIOME_ANY || getBiome(map, x, y) == biome)
                {
                    PredefinedTile tile = GetPredefinedTile(predefinedTiles, x, y);
                    if (tile == null)
                    {
                        possibleCoordinates.Add(new Vector2(x, y));
                        continue;
                    }
                }
            }
        }

        List<PredefinedTile> addedIslands = new List<PredefinedTile>();
        // If there are too few candidates, it logs an error and places as many as it can instead
        // of failing. The returned list can then be shorter than requested, or even empty.
        if (possibleCoordinates.Count < amount)
        {
            Debug.LogError("Could not find enough biome of " + biome + " for island tile " + islandType + " possible tiles count?" + possibleCoordinates.Count + " necessary amount? " + amount);

            amount = possibleCoordinates.Count;
        }
        for (int i = 0; i < amount; i++)
        {
            Vector2 coordinates = Util.RandomWeightedCoordinateDistributionAmongPoints(possibleCoordinates,
                distanceWeights, centerPoint);

            int x = (int)coordinates.x;
            int y = (int)coordinates.y;
            // The biome is recorded as BIOME_CENTRAL even when the cell was picked from a zone
            // biome.
            PredefinedTile generatedTile = new PredefinedTile(x, y, BIOME_CENTRAL, islandType, islandOwnership);
            predefinedTiles.Add(generatedTile);
            addedIslands.Add(generatedTile);
            // Removing the chosen coordinate stops a later pick in this call from landing on the
            // same cell.
            possibleCoordinates.Remove(coordinates);
        }
        return addedIslands;
    }

    /// <summary>
    /// Builds the full plan list in a fixed order, so each placement sees the cells taken before
    /// it. Landmarks come first, then resource islands, then the story-campaign extras, and finally
    /// cities fill every remaining cell. This way every cell of the W by H grid ends up with
    /// exactly one entry. The map's zone tile types must already be set, because the biome-based
    /// placements read them through getBiome.
    /// </summary>
    public static List<PredefinedTile> GetPreGeneratedTiles(int W, int H, GameMap map, GameMap.MapSettings settings)
    {
        List<PredefinedTile> preDefinedTiles = new List<PredefinedTile>();
        // Only a story-campaign map has an abandoned city; the previous map's must not carry over.
        abandonedCity = null;

        // Giants always sit on cell (0, 0), and the capital on (W/2, H/2). Both are planned before
        // any random placement, so no later island can take their cells.
        preDefinedTiles.Add(new PredefinedTile(0, 0, BIOME_CENTRAL, IslandMapStruct.IslandType.Giants, IslandMapStruct.Ownership.ByAiNonPurchasable));
        // The capital's keys are fixed here. Because its plan already exists,
        // FillRemainingTilesWithCities gives it no inn, guild or vendor, and Generate adds its
        // starter ship vendor separately.
        PredefinedTile capitalIslandTile = new PredefinedTile(W / 2, H / 2, BIOME_CENTRAL, IslandMapStruct.IslandType.City, IslandMapStruct.Ownership.ByAiNonPurchasable);
        preDefinedTiles.Add(capitalIslandTile);
        capitalIslandTile.preDefinedTiles.Add("ixnenex_tradepost");
        capitalIslandTile.preDefinedTiles.Add("ixnenex_postoffice");
        // The trade hub is drawn from x in [0, W/3) and y in [H/2, H). For a 12 by 9 map that is x
        // 0 to 3 and y 4 to 8.
        AddPredefinedTileToUniqueRandomCoordinates(ref preDefinedTiles, 0, W / 3, H / 2, H, 
            IslandMapStruct.IslandType.TradeHub, IslandMapStruct.Ownership.ByAiNonPurchasable);
        // The carrot island comes from the middle third of both axes. For 12 by 9 that is x 4 to 8
        // and y 3 to 6.
        AddPredefinedTileToUniqueRandomCoordinates(ref preDefinedTiles, W / 3, W * 2 / 3 + 1, H / 3, H * 2 / 3 + 1, 
            IslandMapStruct.IslandType.Carrot, IslandMapStruct.Ownership.ByAiNonPurchasable);
        // The giant hands come from the middle band of columns, W/2 - W/3 up to W - W/3, over all
        // rows. For W = 12 that is x 2 to 7.
        AddPredefinedTileToUniqueRandomCoordinates(ref preDefinedTiles, W / 2 - W / 3, W - W / 3, 0, H,
            IslandMapStruct.IslandType.GiantHands, IslandMapStruct.Ownership.ByAiNonPurchasable);
        // The botanical garden is only planned when a PLANT_PLANTS condition exists, in the low-x,
        // low-y quarter.
        if (settings.wincondition != null && settings.GetCondition(Wincondition.ConditionType.PLANT_PLANTS) != null)
        {
            AddPredefinedTileToUniqueRandomCoordinates(ref preDefinedTiles, 0, W / 2, 0, H / 2,
            IslandMapStruct.IslandType.Botanical, IslandMapStruct.Ownership.ByAiNonPurchasable);
        }
        // Two markets, one in the high-x, low-y quarter and one in the low-x, high-y quarter.
        AddPredefinedTileToUniqueRandomCoordinates(ref preDefinedTiles, W / 2, W, 0, H / 2,
            IslandMapStruct.IslandType.Market, IslandMapStruct.Ownership.ByAiNonPurchasable);
        AddPredefinedTileToUniqueRandomCoordinates(ref preDefinedTiles, 0, W / 2, H / 2, H,
            IslandMapStruct.IslandType.Market, IslandMapStruct.Ownership.ByAiNonPurchasable);
        // The bank may land on any free cell of the map.
        AddPredefinedTileToUniqueRandomCoordinates(ref preDefinedTiles, 0, W, 0, H,
            IslandMapStruct.IslandType.Bank, IslandMapStruct.Ownership.ByAiNonPurchasable);

        if (settings.GetCondition(Wincondition.ConditionType.FEED_THE_MONSTER) != null)
        {
            // The huge fish is restricted to the first two columns, x 0 and 1.
            AddPredefinedTileToUniqueRandomCoordinates(ref preDefinedTiles, 0, 2, 0, H,
                IslandMapStruct.IslandType.HugeFish, IslandMapStruct.Ownership.ByAiNonPurchasable);
        }

        // From here on, each call passes its own Util.DistanceWeight list and centre point. The
        // zone crops are centred on their zone's corner: wheat on (W, 0), tea on (0, H) and spices
        // on (W, H).
        AddPredefinedTileToBiomeWeighted(ref preDefinedTiles, map, IslandMapStruct.IslandType.Sand, IslandMapStruct.Ownership.ByAiNonPurchasable,
            1, BIOME_CENTRAL,
            new List<Util.DistanceWeight>() { new Util.DistanceWeight(2, 10, 100) },
            new Vector2(0, 0));
        // Counts use a floor via Mathf.Max. With 108 cells, wheat gives max(2, round(3.96)) = 4
        // islands, all in red cells.
        AddPredefinedTileToBiomeWeighted(ref preDefinedTiles, map, IslandMapStruct.IslandType.Wheat, IslandMapStruct.Ownership.ByAiNonPurchasable,
            Mathf.Max(2, Mathf.RoundToInt(W * H * WHEAT_ISLAND_RATIO)), BIOME_RED,
            new List<Util.DistanceWeight>() { new Util.DistanceWeight(3, 1, BORDER_X),
                new Util.DistanceWeight(W / 3f + H / 3f, H / 2, BORDER_X)
            }, new Vector2(W, 0));
        AddPredefinedTileToBiomeWeighted(ref preDefinedTiles, map, IslandMapStruct.IslandType.Tea, IslandMapStruct.Ownership.ByAiNonPurchasable,
            Mathf.Max(2, Mathf.RoundToInt(W * H * TEA_ISLAND_RATIO)), BIOME_YELLOW,
            new List<Util.DistanceWeight>() { new Util.DistanceWeight(3, 1, 75),
                new Util.DistanceWeight(W / 3f + H / 3f, H / 2, BORDER_Y)
            }, new Vector2(0, H));
        AddPredefinedTileToBiomeWeighted(ref preDefinedTiles, map, IslandMapStruct.IslandType.Spices, IslandMapStruct.Ownership.ByAiNonPurchasable,
            Mathf.Max(2, Mathf.RoundToInt(W * H * SPICE_ISLAND_RATIO)), BIOME_LIGHTBLUE,
            new List<Util.DistanceWeight>() { new Util.DistanceWeight(3, 1, 75),
                new Util.DistanceWeight(W / 3f + H / 3f, H / 2, BORDER_Y)
            }, new Vector2(W, H));
        AddPredefinedTileToBiomeWeighted(ref preDefinedTiles, map, IslandMapStruct.IslandType.Forest, IslandMapStruct.Ownership.ByAiNonPurchasable,
            1, BIOME_CENTRAL,
            new List<Util.DistanceWeight>() { new Util.DistanceWeight(2, 1, BORDER_X) },
            new Vector2(W / 2, H / 2));
        AddPredefinedTileToBiomeWeighted(ref preDefinedTiles, map, IslandMapStruct.IslandType.StoneMine, IslandMapStruct.Ownership.ByAiNonPurchasable,
            1, BIOME_CENTRAL,
            new List<Util.DistanceWeight>() { new Util.DistanceWeight(3, 2, BORDER_X) },
            new Vector2(W / 2, H / 2));
        // Gem mines may use any biome. With 108 cells this gives max(1, round(3.024)) = 3.
        AddPredefinedTileToBiomeWeighted(ref preDefinedTiles, map, IslandMapStruct.IslandType.GemMine, IslandMapStruct.Ownership.ByAiNonPurchasable,
            Mathf.Max(1, Mathf.RoundToInt(W * H * GEM_ISLAND_RATIO)), BIOME_ANY,
            new List<Util.DistanceWeight>() {new Util.DistanceWeight(H / 3 + W / 3, H / 3, BORDER_Y),
                new Util.DistanceWeight(W / 2 + H / 2, H / 2, 75)
            }, new Vector2(W/2, H/2));
        AddPredefinedTileToBiomeWeighted(ref preDefinedTiles, map, IslandMapStruct.IslandType.Lake, IslandMapStruct.Ownership.ByAiPurchasable,
            Mathf.Max(2, Mathf.RoundToInt(W * H * WATER_ISLAND_RATIO)), BIOME_ANY,
            new List<Util.DistanceWeight>() {new Util.DistanceWeight(H / 3 + W / 3, H / 3, 10),
                new Util.DistanceWeight(W / 2 + H / 2, H / 2, 90)
            }, new Vector2(W/2, H/2));
        // The iron count is the rounded ratio minus one. With 108 cells, round(5.94) - 1 = 5.
        AddPredefinedTileToBiomeWeighted(ref preDefinedTiles, map, IslandMapStruct.IslandType.IronMine, IslandMapStruct.Ownership.ByAiNonPurchasable,
            Mathf.Max(1, Mathf.RoundToInt(W * H * IRON_ISLAND_RATIO)-1), BIOME_ANY,
            new List<Util.DistanceWeight>() { new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(2), Util.SqrtEvenSidedTriangle(0), 10),
                new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(3), Util.SqrtEvenSidedTriangle(2), 40),
                new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(5), Util.SqrtEvenSidedTriangle(4), 30),
                new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(6), Util.SqrtEvenSidedTriangle(5), 20) }, new Vector2(W/2, H/2));
        // MagicIsland and GooseMafiaArea take their counts from STONE_ISLAND_RATIO with a floor of
        // 2, so with 108 cells each gets 6 central islands.
        AddPredefinedTileToBiomeWeighted(ref preDefinedTiles, map, IslandMapStruct.IslandType.MagicIsland, IslandMapStruct.Ownership.ByAiNonPurchasable,
            Mathf.Max(2, Mathf.RoundToInt(W * H * STONE_ISLAND_RATIO)), BIOME_CENTRAL,
            new List<Util.DistanceWeight>() { new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(2), Util.SqrtEvenSidedTriangle(0), 20),
                new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(3), Util.SqrtEvenSidedTriangle(2), BORDER_Y) }, new Vector2(W*2/3, H/2));
        AddPredefinedTileToBiomeWeighted(ref preDefinedTiles, map, IslandMapStruct.IslandType.StoneMine, IslandMapStruct.Ownership.ByAiNonPurchasable,
            Mathf.Max(1, Mathf.RoundToInt(W * H * STONE_ISLAND_RATIO)-1), BIOME_ANY,
            new List<Util.DistanceWeight>() { new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(2), Util.SqrtEvenSidedTriangle(0), 20),
                new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(3), Util.SqrtEvenSidedTriangle(2), BORDER_Y),
                new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(5), Util.SqrtEvenSidedTriangle(4), 30),
                new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(6), Util.SqrtEvenSidedTriangle(5), 15) }, new Vector2(0, 0));
        AddPredefinedTileToBiomeWeighted(ref preDefinedTiles, map, IslandMapStruct.IslandType.GooseMafiaArea, IslandMapStruct.Ownership.ByAiNonPurchasable,
            Mathf.Max(2, Mathf.RoundToInt(W * H * STONE_ISLAND_RATIO)), BIOME_CENTRAL,
            new List<Util.DistanceWeight>() { new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(3), Util.SqrtEvenSidedTriangle(2), 20),
                new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(4), Util.SqrtEvenSidedTriangle(3), BORDER_Y),
                new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(6), Util.SqrtEvenSidedTriangle(5), 30),
                new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(7), Util.SqrtEvenSidedTriangle(6), 15) }, new Vector2(0, H));
        // Forest count for 108 cells is round(8.1) - 1 = 7, added to the single forest planned
        // near the centre above.
        AddPredefinedTileToBiomeWeighted(ref preDefinedTiles, map, IslandMapStruct.IslandType.Forest, IslandMapStruct.Ownership.ByAiNonPurchasable,
            Mathf.Max(1, Mathf.RoundToInt(W * H * FOREST_ISLAND_RATIO)-1),BIOME_ANY,
            new List<Util.DistanceWeight>() { new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(2), Util.SqrtEvenSidedTriangle(0), 20),
                new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(3), Util.SqrtEvenSidedTriangle(2), 40),
                new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(5), Util.SqrtEvenSidedTriangle(4), 20),
                new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(6), Util.SqrtEvenSidedTriangle(5), 10) }, new Vector2(W/2, H/2));
        // A second iron pass, with its count taken from SAND_ISLAND_RATIO. That is round(5.94) - 1
        // = 5 more with 108 cells.
        AddPredefinedTileToBiomeWeighted(ref preDefinedTiles, map, IslandMapStruct.IslandType.IronMine, IslandMapStruct.Ownership.ByAiNonPurchasable,
            Mathf.Max(1, Mathf.RoundToInt(W * H * SAND_ISLAND_RATIO)-1), BIOME_ANY,
            new List<Util.DistanceWeight>() { new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(2), Util.SqrtEvenSidedTriangle(0), 10),
                new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(3), Util.SqrtEvenSidedTriangle(2), 40),
                new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(5), Util.SqrtEvenSidedTriangle(4), 30),
                new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(6), Util.SqrtEvenSidedTriangle(5), 20) }, new Vector2(W/2, H/2));
        // Only when the main win condition is the story campaign: one purchasable central city,
        // recorded as abandonedCity, and a shipwreck.
        if (settings.wincondition != null && settings.wincondition.conditionType == Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE)
        {
            // A central cell must still be free here. The code reads element 0 of the returned
            // list, and that list is empty when no candidate was found.
            List<PredefinedTile> addedtiles= AddPredefinedTileToBiomeWeighted(ref preDefinedTiles, map, IslandMapStruct.IslandType.City, IslandMapStruct.Ownership.ByAiPurchasable,
            1, BIOME_CENTRAL, new List<Util.DistanceWeight>() { new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(2), Util.SqrtEvenSidedTriangle(0), 00),
                new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(3), Util.SqrtEvenSidedTriangle(2), BORDER_Y),
                new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(5), Util.SqrtEvenSidedTriangle(4), 45),
                new Util.DistanceWeight(Util.SqrtEvenSidedTriangle(6), Util.SqrtEvenSidedTriangle(5), 30) }, new Vector2(W / 2, H / 2));
            addedtiles[0].preDefinedTiles.Add("ixnenex_house");
            addedtiles[0].preDefinedTiles.Add("ixnenex_tradepost");
            addedtiles[0].postfixTiles.Add("ixnenex_shipshop");
            abandonedCity = addedtiles[0];

            // The shipwreck is drawn from the low-x, low-y quarter.
            AddPredefinedTileToUniqueRandomCoordinates(ref preDefinedTiles, 0, W / 2, 0, H / 2,
                IslandMapStruct.IslandType.Shipwreck, IslandMapStruct.Ownership.ByAiNonPurchasable);
        }

        // Must run last: it claims every cell still free, and any placement after it would find no
        // room.
        FillRemainingTilesWithCities(map, settings, ref preDefinedTiles, 0, W, 0, H);
        return preDefinedTiles;
    }

    /// <summary>
    /// Builds every prefix-plus-postfix combination, 26 × 27 = 702 names, in a random order.
    /// Generate then takes them one per cell in grid order.
    /// </summary>
    private static List<string> GeneratePossibleIslandNameList()
    {
        List<string> possibleNames = new List<string>();
        for (int i = 0; i < NAME_PREFIX_LIST.Length; i++)
        {
            for (int j = 0; j < NAME_POSTFIX_LIST.Length; j++)
            {
                possibleNames.Add(NAME_PREFIX_LIST[i] + NAME_POSTFIX_LIST[j]);
            }
        }

        Util.ShuffleList(ref possibleNames);
        return possibleNames;
    }

    private static void FillRedArea(GameMap currentMap, int W, int H)
    {
        // The zone size is H/3 rounded up to even. With H = 9 it is 3, bumped to 4. The same size
        // is used for all three zones.
        int redSize = H / 3;
        if (redSize % 2 == 1)
            redSize++;

        // Fills the 2 by 2 block of border cells just past the triangle's narrow tip, at x W-2 and
        // W-1, in rows redSize and redSize+1. For W = 12, H = 9 that is x 10 and 11, rows 4 and 5.
        currentMap.tileTypes[W - 1][redSize] = GameMap.TileType.RED_ZONE_BORDER;
        currentMap.tileTypes[W - 2][redSize] = GameMap.TileType.RED_ZONE_BORDER;
        currentMap.tileTypes[W - 1][redSize + 1] = GameMap.TileType.RED_ZONE_BORDER;
        currentMap.tileTypes[W - 2][redSize + 1] = GameMap.TileType.RED_ZONE_BORDER;

        // Row i fills red from column W - redSize + i to the right edge, so the triangle narrows
        // as y grows. For W = 12, H = 9: row 0 covers x 8 to 11, row 1 covers 9 to 11, row 2
        // covers 10 to 11, and row 3 covers only x 11.
        for (int i = 0; i < redSize; i++)
        {
            for (int j = i; j < redSize; j++)
            {
                if (j == i)
                {
                    // On the first red cell of each row, border cells go to its left. Odd rows
                    // leave a gap cell, marked as mask, before two borders, while even rows put
                    // two borders right beside it. Row 1 of the example gets borders at x 7 and 6
                    // and a mask at x 8. Row 1 needs W ≥ redSize + 2 to stay in range.
                    if (j % 2 == 1)
                    {
                        currentMap.tileTypes[W - redSize + j - 2][i] = GameMap.TileType.RED_ZONE_BORDER;
                        currentMap.tileTypes[W - redSize + j - 3][i] = GameMap.TileType.RED_ZONE_BORDER;
                        currentMap.tileTypes[W - redSize + j - 1][i] = GameMap.TileType.RED_ZONE_MASK;
                    }
                    else
                    {
                        currentMap.tileTypes[W - redSize + j - 1][i] = GameMap.TileType.RED_ZONE_BORDER;
                        currentMap.tileTypes[W - redSize + j - 2][i] = GameMap.TileType.RED_ZONE_BORDER;
                    }
                }
                // Paints the red interior cell itself; the border and mask cells were set beside
                // it above.
                currentMap.tileTypes[W - redSize + j][i] = GameMap.TileType.RED_ZONE_BOTTOM_RIGHT;
            }
        }
    }

    /// <summary>
    /// Mirror of FillRedArea for the low-x, high-y corner. Rows count down from y = H-1 and the
    /// triangle narrows to the right. With H = 9 and size 4: row 8 covers x 0 to 3, row 7 covers 0
    /// to 2, row 6 covers 0 to 1, and row 5 covers only x 0.
    /// </summary>
    private static void FillYellowArea(GameMap currentMap, int W, int H)
    {
        int yellowSize = H / 3;
        if (yellowSize % 2 == 1)
            yellowSize++;

        // The 2 by 2 border block sits below the triangle's tip, at x 0 and 1, in rows H-size-1
        // and H-size-2. For H = 9 these are rows 4 and 3.
        currentMap.tileTypes[0][H - yellowSize - 1] = GameMap.TileType.YELLOW_ZONE_BORDER;
        currentMap.tileTypes[1][H - yellowSize - 1] = GameMap.TileType.YELLOW_ZONE_BORDER;
        currentMap.tileTypes[0][H - yellowSize - 2] = GameMap.TileType.YELLOW_ZONE_BORDER;
        currentMap.tileTypes[1][H - yellowSize - 2] = GameMap.TileType.YELLOW_ZONE_BORDER;

        for (int i = 0; i < yellowSize; i++)
        {
            for (int j = 0; j < yellowSize - i; j++)
            {
                // Border cells go to the right of the last yellow cell in each row, with the same
                // odd and even pattern as red. Row 7 of the example gets a mask at x 3 and borders
                // at 4 and 5.
                if (j == (yellowSize - i - 1))
                {
                    if (i % 2 == 1)
                    {
                        currentMap.tileTypes[j + 2][H - i - 1] = GameMap.TileType.YELLOW_ZONE_BORDER;
                        currentMap.tileTypes[j + 3][H - i - 1] = GameMap.TileType.YELLOW_ZONE_BORDER;
                        currentMap.tileTypes[j + 1][H - i - 1] = GameMap.TileType.YELLOW_ZONE_MASK;
                    }
                    else
                    {
                        currentMap.tileTypes[j + 1][H - i - 1] = GameMap.TileType.YELLOW_ZONE_BORDER;
                        currentMap.tileTypes[j + 2][H - i - 1] = GameMap.TileType.YELLOW_ZONE_BORDER;
                    }
                }
                currentMap.tileTypes[j][H - i - 1] = GameMap.TileType.YELLOW_ZONE_TOP_LEFT;
            }
        }
    }

    /// <summary>
    /// Stamps the high-x, high-y triangle with the same shape as red, mirrored vertically. It must
    /// run after FillRedArea and FillYellowArea, because it reads their tiles and writes combined
    /// mask types where the zones meet. With W = 12, H = 9 and size 4, row 8 covers x 8 to 11.
    /// </summary>
    private static void FillLightBlueArea(GameMap currentMap, int W, int H)
    {
        int lightBlueSize = H / 3;
        if (lightBlueSize % 2 == 1)
            lightBlueSize++;

        // The tip block at x W-1 and W-2, rows H-size-1 and H-size-2, can overlap red's block.
        // With H = 9 red uses rows 4 and 5 and this block uses rows 3 and 4, so the cell at x W-1
        // in row 4 is tested. If GameMap.TileIsRedZone accepts it, the whole block becomes
        // LIGHTBLUE_RED masks instead of borders.
        if (GameMap.TileIsRedZone(currentMap.tileTypes[W - 1][H - lightBlueSize - 1]))
        {
            currentMap.tileTypes[W - 1][H - lightBlueSize - 1] = GameMap.TileType.LIGHTBLUE_RED_ZONE_MASK;
            currentMap.tileTypes[W - 2][H - lightBlueSize - 1] = GameMap.TileType.LIGHTBLUE_RED_ZONE_MASK;
            currentMap.tileTypes[W - 1][H - lightBlueSize - 2] = GameMap.TileType.LIGHTBLUE_RED_ZONE_MASK;
            currentMap.tileTypes[W - 2][H - lightBlueSize - 2] = GameMap.TileType.LIGHTBLUE_RED_ZONE_MASK;
        }
        else
        {
            currentMap.tileTypes[W - 1][H - lightBlueSize - 1] = GameMap.TileType.LIGHTBLUE_ZONE_BORDER;
            currentMap.tileTypes[W - 2][H - lightBlueSize - 1] = GameMap.TileType.LIGHTBLUE_ZONE_BORDER;
            currentMap.tileTypes[W - 1][H - lightBlueSize - 2] = GameMap.TileType.LIGHTBLUE_ZONE_BORDER;
            currentMap.tileTypes[W - 2][H - lightBlueSize - 2] = GameMap.TileType.LIGHTBLUE_ZONE_BORDER;
        }

        for (int i = 0; i < lightBlueSize; i++)
        {
            for (int j = i; j < lightBlueSize; j++)
            {

                // At the diagonal cell of each row, the two cells to its left are checked for
                // yellow tiles. If yellow is found, mask types are written there so the two zones'
                // edges do not overwrite each other with borders.
                if (j == i)
                {
                    if (GameMap.TileIsYellowZone(currentMap.tileTypes[W - lightBlueSize + j - 1][H - i - 1]))
                    {
                        currentMap.tileTypes[W - lightBlueSize + j - 2][H - i - 1] = GameMap.TileType.LIGHTBLUE_YELLOW_ZONE_MASK;
                        currentMap.tileTypes[W - lightBlueSize + j - 1][H - i - 1] = GameMap.TileType.LIGHTBLUE_YELLOW_ZONE_MASK;
                    }
                    else if (GameMap.TileIsYellowZone(currentMap.tileTypes[W - lightBlueSize + j - 2][H - i - 1]))
                    {
                        // Yellow found two cells to the left: that cell and the one beyond become
                        // LIGHTBLUE_YELLOW masks, and the gap cell becomes a light blue mask.
                        currentMap.tileTypes[W - lightBlueSize + j - 2][H - i - 1] = GameMap.TileType.LIGHTBLUE_YELLOW_ZONE_MASK;
                        currentMap.tileTypes[W - lightBlueSize + j - 3][H - i - 1] = GameMap.TileType.LIGHTBLUE_YELLOW_ZONE_MASK;
                        currentMap.tileTypes[W - lightBlueSize + j - 1][H - i - 1] = GameMap.TileType.LIGHTBLUE_ZONE_MASK;
                    }
                    else if (j % 2 == 1)
                    {
                        // No yellow nearby, so the red pattern applies: odd rows get a gap mask
                        // and two borders, even rows get two borders right beside the first light
                        // blue cell.
                        currentMap.tileTypes[W - lightBlueSize + j - 2][H - i - 1] = GameMap.TileType.LIGHTBLUE_ZONE_BORDER;
                        currentMap.tileTypes[W - lightBlueSize + j - 3][H - i - 1] = GameMap.TileType.LIGHTBLUE_ZONE_BORDER;
                        currentMap.tileTypes[W - lightBlueSize + j - 1][H - i - 1] = GameMap.TileType.LIGHTBLUE_ZONE_MASK;
                    }
                    else
                    {
                        currentMap.tileTypes[W - lightBlueSize + j - 1][H - i - 1] = GameMap.TileType.LIGHTBLUE_ZONE_BORDER;
                        currentMap.tileTypes[W - lightBlueSize + j - 2][H - i - 1] = GameMap.TileType.LIGHTBLUE_ZONE_BORDER;
                    }
                }
                // Paints the light blue interior cell itself.
                currentMap.tileTypes[W - lightBlueSize + j][H - i - 1] = GameMap.TileType.LIGHTBLUE_ZONE_TOP_RIGHT;
            }
        }
    }

    /// <summary>
    /// Creates the map, stamps the three zones, plans every cell, registers the trade-guild and
    /// ship factions, then builds one island per cell in x-major order. Story-campaign maps also
    /// get two extra islands after the grid. The grid may have at most 702 cells, since each takes
    /// one name from the shuffled list.
    /// </summary>
    public static GameMap Generate(int width, int height, GameMap.MapSettings gameSettings)
    {

        int W = width;
        int H = height;

        Debug.Log("Generating map with W:" + W + " and H:" + H);
        GameMap currentMap = new GameMap(W, H, gameSettings);

        // Order matters: FillLightBlueArea reads tiles written by the red and yellow passes.
        FillRedArea(currentMap, W, H);
        FillYellowArea(currentMap, W, H);
        FillLightBlueArea(currentMap, W, H);

        int landId = 0;

        List<string> possibleNames = GeneratePossibleIslandNameList();

        Debug.Log("Adding pre-generated tiles");
        // Planning needs the zones stamped above. It also resets and possibly sets abandonedCity,
        // which the island loop below reads.
        List<PredefinedTile> preDefinedTiles = GetPreGeneratedTiles(W, H, currentMap, gameSettings);
        Debug.Log("Done");


        // The integer product width * TILE_W is divided by W. Since width equals W, this gives
        // exactly TILE_W, 198, and offsetHeight likewise gives TILE_H.
        float offsetWidth = width * TILE_W / W;
        float offsetHeight = height * TILE_H / H;

        int capitalIslandX = W/2;
        int capitalIslandY = H/2;
        int shipLandsGenerated = 0;

        // Four trade-guild factions are registered with the same display name and keys
        // ixnenex_tradeguild_0..3. Adding a key twice would throw, so this assumes an empty
        // faction table.
        for (int guildIndex = 0; guildIndex < 4; guildIndex++)
        {
            string guildFactionName = String.Format(TranslationHandler.Translate("guild_faction_name"));
            string guildInternalName = "ixnenex_tradeguild_" + guildIndex;
            currentMap.factions.availableFactions.Add(guildInternalName, new FactionRelationship.Faction(guildInternalName, guildFactionName, new List<FactionRelationship.Faction.RelationshipLevel>() {
                new FactionRelationship.Faction.RelationshipLevel("trade_guild_rank_apprentice", "trade_guild_rank_apprentice_desc", 358),
                new FactionRelationship.Faction.RelationshipLevel("trade_guild_rank_journeyman", "trade_guild_rank_journeyman_desc", 600),
                new FactionRelationship.Faction.RelationshipLevel("trade_guild_rank_master", "trade_guild_rank_master_desc", 1000),
            }));
        }
        // One faction for all ship vendors, registered under the same key that the plans use for
        // vendor placement.
        string shipFactionName = String.Format(TranslationHandler.Translate("ship_faction_name"));
        string shipInternalName = "ixnenex_shipshop";
        currentMap.factions.availableFactions.Add(shipInternalName, new FactionRelationship.Faction(shipInternalName, shipFactionName, new List<FactionRelationship.Faction.RelationshipLevel>() {
            new FactionRelationship.Faction.RelationshipLevel("shipwright_rank_0", "shipwright_rank_0_desc", 120),
            new FactionRelationship.Faction.RelationshipLevel("shipwright_rank_1", "shipwright_rank_1_desc", 120),
        }));
        // Must run before the island loop, because every trade post built there receives
        // currentMap.resourceOriginDictionary.
        currentMap.GenerateResourceOrigins();

        for (int x = 0; x < W; x++)
        {
            for (int y = 0; y < H; y++)
            {
                // Odd columns are pushed down by about 0.3 of a cell: even x gives -0.2, odd x
                // gives -0.2 + 0.3 × 198 = 59.2.
                float heightFluctuation = -0.2f + (x % 2) * (0.3f * offsetHeight);
                // Each island gets a random offset inside its cell: 10% to 50% of the cell width
                // across, and 30% to 50% of the cell height down. For x = 1 that is 50 + 198 +
                // [19.8, 99].
                Vector2 coordinate = new Vector2(BORDER_X + offsetWidth * x + UnityEngine.Random.Range(offsetWidth * .1f, offsetWidth * .5f), BORDER_Y + heightFluctuation + offsetHeight * y + UnityEngine.Random.Range(offsetHeight * .3f, offsetHeight * .5f));

                int biome;
                IslandMapStruct.IslandType tileType;
                IslandMapStruct.Ownership islandOwnership;

                List<IslandTileStruct> islandTiles = new List<IslandTileStruct>();

                IslandMapStruct island;

                List<string> preDefinedTilesForTile = null;
                List<string> postFixedTilesForTile = null;
                PredefinedTile preDefinedTile = null;
                // The centre cell becomes the capital at most once. Its coordinate drops the
                // random offset and sits exactly mid-cell, and it is forced to an AI-owned central
                // City that starts visited.
                if (x == capitalIslandX && y == capitalIslandY && currentMap.capitalIsland == null)
                {
                    coordinate = new Vector2(BORDER_X + offsetWidth*(x + 0.5f), BORDER_Y + offsetHeight * (y + 0.5f));
                    tileType = IslandMapStruct.IslandType.City;
                    islandOwnership = IslandMapStruct.Ownership.ByAiNonPurchasable;
                    biome = BIOME_CENTRAL;
                    island = new IslandMapStruct(coordinate, currentMap.islands.Count, tileType, islandOwnership);
                    currentMap.capitalIsland = island;
                    island.visited = true; // The capital should be always visited, right?

                    // The capital's keys still come from its plan, which GetPreGeneratedTiles
                    // gives the trade post and post office.
                    preDefinedTile = GetPredefinedTile(preDefinedTiles, x, y);
                    if (preDefinedTile != null)
                    {
                        preDefinedTilesForTile = preDefinedTile.preDefinedTiles;
                        postFixedTilesForTile = preDefinedTile.postfixTiles;
                    }
                }
                else
                {
                    preDefinedTile = GetPredefinedTile(preDefinedTiles, x, y);
                    // With no plan for this cell, it falls back to an AI-owned City whose biome is
                    // read from the zone layout.
                    if (preDefinedTile == null)
                    {
                        tileType = IslandMapStruct.IslandType.City;
                        islandOwnership = IslandMapStruct.Ownership.ByAiNonPurchasable;
                        biome = getBiome(currentMap, x, y);
                    }
                    else
                    {
                        tileType = preDefinedTile.tileType;
                        islandOwnership = preDefinedTile.ownership;
                        preDefinedTilesForTile = preDefinedTile.preDefinedTiles;
                        postFixedTilesForTile = preDefinedTile.postfixTiles;
                        biome = preDefinedTile.biome;
                    }
                    // The island's id is the map's island count at creation, so ids follow the
                    // order in which islands are built.
                    island = new IslandMapStruct(coordinate, currentMap.islands.Count, tileType, islandOwnership);
                }

                // Names are used in order, one per island. Translated names set further down
                // replace this one for landmark types.
                island.name = possibleNames[landId++];
                IslandTileStruct tileStruct = null;
                if (tileType == IslandMapStruct.IslandType.Market)
                {
                    tileStruct = new MarketTileStruct("ixnenex_market", 0, island.islandId);
                    islandTiles.Add(tileStruct);
                }
                else if (tileType == IslandMapStruct.IslandType.City)
                {
                    if (biome == BIOME_CENTRAL)
                    {
                        // Central cities get a fuel depot whose value is 1 plus the grid distance
                        // to the centre, capped at 5. With W = 12 and H = 9 the capital gets 1,
                        // cell (8, 5) gets 1 + 1 + 2 = 4, and cell (1, 1) would give 9, so it is
                        // capped at 5.
                        tileStruct = new FuelDepotTileStruct("ixnenex_fueldepot", 0, island.islandId, (byte)Mathf.Min(5, 1 + Mathf.Abs(y - H / 2) + Mathf.Abs(x - W / 2)));
                        islandTiles.Add(tileStruct);
                    }
                    foreach (string preFixedTile in preDefinedTilesForTile)
                    {
                        switch (preFixedTile)
                        {
                            case "ixnenex_tradeguild":
                                tileStruct = new TradeGuildTileStruct("ixnenex_tradeguild", 0, island.islandId, biome);
                                islandTiles.Add(tileStruct);
                                break;
                            case "ixnenex_postoffice":
                                tileStruct = new IslandTileStruct("ixnenex_postoffice", 0, island.islandId, 0);
                                islandTiles.Add(tileStruct);
                                break;
                            case "ixnenex_tradepost":
                                // Each trade post gets a random weekday from 0 to DAYS_IN_WEEK -
                                // 1. It is also told whether this island is the capital and
                                // whether this cell holds the abandoned city.
                                tileStruct = new TradePostTileStruct("ixnenex_tradepost", 0, island.islandId, new ResourceContainer(TradePostTileStruct.CONTAINER_SIZE), UnityEngine.Random.Range(0, InGameTimer.DAYS_IN_WEEK), currentMap.resourceOriginDictionary, x, y, biome, currentMap.capitalIsland == island, abandonedCity != null && abandonedCity.x == x && abandonedCity.y == y);
                                islandTiles.Add(tileStruct);
                                break;
                            case "ixnenex_house":
                                // Rent is 5 plus the straight-line distance to the capital,
                                // truncated to a byte. Cell (9, 8) against centre (6, 4) gives
                                // sqrt(9 + 16) = 5, so the rent is 10.
                                byte houseRent = (byte)Mathf.Sqrt((Mathf.Abs(capitalIslandX - x)) * (Mathf.Abs(capitalIslandX - x)) + (Mathf.Abs(capitalIslandY - y)) * (Mathf.Abs(capitalIslandY - y)));
                                tileStruct = new HouseTileStruct("ixnenex_house", 0, island.islandId, (byte)(5 + houseRent), UnityEngine.Random.Range(0, InGameTimer.DAYS_IN_WEEK), abandonedCity != null && abandonedCity.x == x && abandonedCity.y == y);
                                islandTiles.Add(tileStruct);
                                break;
                            case "ixnenex_lighthouse":
                                tileStruct = new IslandTileStruct("ixnenex_lighthouse", 0, island.islandId, 0);
                                islandTiles.Add(tileStruct);
                                break;
                            case "ixnenex_ship_workshop":
                                tileStruct = new IslandTileStruct("ixnenex_ship_workshop", 0, island.islandId, 0);
                                islandTiles.Add(tileStruct);
                                break;
                            case "ixnenex_inn":
                                tileStruct = new InnTileStruct("ixnenex_inn", 0, island.islandId);
                                islandTiles.Add(tileStruct);
                                break;
                            case "ixnenex_griette_explorer":
                                tileStruct = new IslandTileStruct("ixnenex_griette_explorer", 0, island.islandId, 0);
                                islandTiles.Add(tileStruct);
                                break;
                            case "ixnenex_griette_builder":
                                tileStruct = new IslandTileStruct("ixnenex_griette_builder", 0, island.islandId, 0);
                                islandTiles.Add(tileStruct);
                                break;
                            case "ixnenex_griette_merchant":
                                tileStruct = new IslandTileStruct("ixnenex_griette_merchant", 0, island.islandId, 0);
                                islandTiles.Add(tileStruct);
                                break;
                            case "ixnenex_griette_musician":
                                tileStruct = new IslandTileStruct("ixnenex_griette_musician", 0, island.islandId, 0);
                                islandTiles.Add(tileStruct);
                                break;
                        }
                        // Tags the tile from this key with the island's biome. Keys not listed in
                        // the switch leave the previous tileStruct in place and just re-tag it.
                        if (tileStruct != null)
                            tileStruct.biome = biome;
                    }
                }
                else if (tileType == IslandMapStruct.IslandType.HugeFish)
                {
                    tileStruct = new FishGodTileStruct("ixnenex_hugefish", 0, island.islandId, coordinate);
                    islandTiles.Add(tileStruct);
                    island.name = TranslationHandler.Translate("ixnenex_hugefish");
                }
                else if (tileType == IslandMapStruct.IslandType.Mansion)
                {
                    tileStruct = new MansionTileStruct("ixnenex_mansion", 0, island.islandId);
                    islandTiles.Add(tileStruct);
                }
                else if (tileType == IslandMapStruct.IslandType.Carrot)
                {
                    string carrotFactionName = String.Format(TranslationHandler.Translate("carrot_faction_name"));
                    string carrotInternalName = "ixnenex_carrot";
                    // Registers the carrot faction when its island is built. Only one carrot
                    // island is planned, so this runs once per map.
                    currentMap.factions.availableFactions.Add(carrotInternalName, new FactionRelationship.Faction(carrotInternalName, carrotFactionName, new List<FactionRelationship.Faction.RelationshipLevel>() {
                        new FactionRelationship.Faction.RelationshipLevel("carrot_friend_acuaintance", "carrot_friend_acuaintance_desc", 30),
                        new FactionRelationship.Faction.RelationshipLevel("carrot_friend_friend", "carrot_friend_friend_desc", 60),
                    }));
                    tileStruct = new CarrotTileStruct("ixnenex_carrot", 0, island.islandId);
                    islandTiles.Add(tileStruct);
                    island.name = TranslationHandler.Translate("ixnenex_carrot");
                }
                else if(tileType==IslandMapStruct.IslandType.GiantHands)
                {
                    tileStruct = new GiantHandsTileStruct("ixnenex_hands", 0, island.islandId);
                    islandTiles.Add(tileStruct);
                    island.name = TranslationHandler.Translate("ixnenex_hands");
                }
                else if (tileType == IslandMapStruct.IslandType.Botanical)
                {
                    tileStruct = new BotanicalGardenTileStruct("ixnenex_botanical", 0, island.islandId);
                    islandTiles.Add(tileStruct);
                    island.name = TranslationHandler.Translate("ixnenex_botanical");
                }
                else if (tileType == IslandMapStruct.IslandType.TradeHub)
                {
                    tileStruct = new IslandTileStruct("ixnenex_special_workshop", 0, island.islandId, 0);
                    islandTiles.Add(tileStruct);
                    island.name = TranslationHandler.Translate("trade_hub_island");
                    // Adds the explorer key to the plan's own postfix list, so the postfix loop
                    // below adds the explorer tile to this trade hub.
                    postFixedTilesForTile.Add("ixnenex_griette_explorer");
                }
                else if (tileType == IslandMapStruct.IslandType.GemMine)
                {
                    tileStruct = new IslandTileStruct("ixnenex_gems", 0, island.islandId, 0);
                    islandTiles.Add(tileStruct);
                }
                else if (tileType == IslandMapStruct.IslandType.StoneMine)
                {
                    tileStruct = new IslandTileStruct("ixnenex_stone", 0, island.islandId, 0);
                    islandTiles.Add(tileStruct);
                }
                else if (tileType == IslandMapStruct.IslandType.Lake)
                {
                    tileStruct = new IslandTileStruct("ixnenex_lake_island", 0, island.islandId, 0);
                    islandTiles.Add(tileStruct);
                }
                else if (tileType == IslandMapStruct.IslandType.IronMine)
                {
                    tileStruct = new IslandTileStruct("ixnenex_iron", 0, island.islandId, 0);
                    islandTiles.Add(tileStruct);
                }
                else if (tileType == IslandMapStruct.IslandType.Forest)
                {
                    tileStruct = new IslandTileStruct("ixnenex_forest", 0, island.islandId, 0);
                    islandTiles.Add(tileStruct);
                }
                else if (tileType == IslandMapStruct.IslandType.Sand)
                {
                    tileStruct = new IslandTileStruct("ixnenex_sandpit", 0, island.islandId, 0);
                    islandTiles.Add(tileStruct);
                }
                else if (tileType == IslandMapStruct.IslandType.Wheat)
                {
                    tileStruct = new IslandTileStruct("ixnenex_wheat_field", 0, island.islandId, 0);
                    islandTiles.Add(tileStruct);
                }
                else if (tileType == IslandMapStruct.IslandType.Spices)
                {
                    tileStruct = new IslandTileStruct("ixnenex_spice_isle", 0, island.islandId, 0);
                    islandTiles.Add(tileStruct);
                }
                else if (tileType == IslandMapStruct.IslandType.Tea)
                {
                    tileStruct = new IslandTileStruct("ixnenex_tea_isle", 0, island.islandId, 0);
                    islandTiles.Add(tileStruct);
                }
                else if (tileType == IslandMapStruct.IslandType.Apples)
                {
                    tileStruct = new IslandTileStruct("ixnenex_apples", 0, island.islandId, 0);
                    islandTiles.Add(tileStruct);
                }
                else if (tileType == IslandMapStruct.IslandType.Giants)
                {
                    tileStruct = new IslandTileStruct("ixnenex_giants", 0, island.islandId, 0);
                    islandTiles.Add(tileStruct);
                    island.name = TranslationHandler.Translate("ixnenex_giants");
                }
                else if (tileType == IslandMapStruct.IslandType.Bank)
                {
                    tileStruct = new BankTileStruct("ixnenex_bank", 0, island.islandId);
                    islandTiles.Add(tileStruct);
                }
                else if (tileType == IslandMapStruct.IslandType.Shipwreck)
                {
                    tileStruct = new ShipWreckChickenTileStruct("ixnenex_shipwreck", 0, island.islandId);
                    islandTiles.Add(tileStruct);
                }
                // Only the tiles gathered so far are shuffled. Everything added in the postfix
                // pass below stays at the end, in key order.
                Util.ShuffleList(ref islandTiles);
                if (postFixedTilesForTile != null)
                {
                    foreach (string postFixedTile in postFixedTilesForTile)
                    {
                        switch (postFixedTile)
                        {
                            case "ixnenex_shipshop":
                                // Central vendors pick one of two catalogues at random: three
                                // small-to-medium ships, or the same three plus a large one.
                                if (biome == BIOME_CENTRAL)
                                {
                                    ShipData[] shipVendorCatalog = null;
                                    switch (UnityEngine.Random.Range(0, 2))
                                    {
                                        case 0:
                                            shipVendorCatalog = new ShipData[] { ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.VERY_SMOL), ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.SMOL), ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.MEDIUM) };
                                            break;
                                        case 1:
                                            shipVendorCatalog = new ShipData[] { ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.VERY_SMOL), ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.SMOL), ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.MEDIUM), ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.LARGE) };
                                            break;
                                    }
                                    islandTiles.Add(new ShipVendorTileStruct("ixnenex_shipshop", 0, island.islandId, shipVendorCatalog, abandonedCity != null && abandonedCity.x == x && abandonedCity.y == y));
                                }
                                else
                                {
                                    IslandTileStruct additionalShipVendor = null;
                                    // Zone vendors sell a large ship, the zone's own ship and a
                                    // huge one. If the city has no house, one is added with the
                                    // same distance-based rent as above.
                                    if (biome == BIOME_RED)
                                    {
                                        additionalShipVendor =  new ShipVendorTileStruct("ixnenex_shipshop", 0, island.islandId, new ShipData[] { ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.LARGE), ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.REDZONE), ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.YUGE) }, abandonedCity != null && abandonedCity.x == x && abandonedCity.y == y);
                                    }
                                    else if (biome == BIOME_YELLOW)
                                    {
                                        additionalShipVendor =  new ShipVendorTileStruct("ixnenex_shipshop", 0, island.islandId, new ShipData[] { ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.LARGE), ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.YUGE), ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.YELLOWZONE) }, abandonedCity != null && abandonedCity.x == x && abandonedCity.y == y);
                                    }
                                    else if (biome == BIOME_LIGHTBLUE)
                                    {
                                        additionalShipVendor =  new ShipVendorTileStruct("ixnenex_shipshop", 0, island.islandId, new ShipData[] { ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.LARGE), ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.LIGHTBLUEZONE), ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.YUGE) }, abandonedCity != null && abandonedCity.x == x && abandonedCity.y == y);
                                    }
                                    additionalShipVendor.biome = biome;
                                    if (!preDefinedTilesForTile.Contains("ixnenex_house"))
                                    {
                                        byte additionalHouseRent = (byte)Mathf.Sqrt((Mathf.Abs(capitalIslandX - x)) * (Mathf.Abs(capitalIslandX - x)) + (Mathf.Abs(capitalIslandY - y)) * (Mathf.Abs(capitalIslandY - y)));
                                        IslandTileStruct additionalHouse = new HouseTileStruct("ixnenex_house", 0, island.islandId, (byte)(5 + additionalHouseRent), UnityEngine.Random.Range(0, InGameTimer.DAYS_IN_WEEK), abandonedCity != null && abandonedCity.x == x && abandonedCity.y == y);
                                        additionalHouse.biome = biome;
                                        islandTiles.Add(additionalHouse);
                                    }
                                    islandTiles.Add(additionalShipVendor);
                                }
                                shipLandsGenerated++;
                                break;
                            case "ixnenex_hub_statue":
                                tileStruct = new IslandTileStruct("ixnenex_hub_statue", 0, island.islandId, 0);
                                islandTiles.Add(tileStruct);
                                break;
                            case "ixnenex_griette_explorer":
                                tileStruct = new IslandTileStruct("ixnenex_griette_explorer", 0, island.islandId, 0);
                                islandTiles.Add(tileStruct);
                                break;
                            case "ixnenex_griette_builder":
                                tileStruct = new IslandTileStruct("ixnenex_griette_builder", 0, island.islandId, 0);
                                islandTiles.Add(tileStruct);
                                break;
                            case "ixnenex_griette_merchant":
                                tileStruct = new IslandTileStruct("ixnenex_griette_merchant", 0, island.islandId, 0);
                                islandTiles.Add(tileStruct);
                                break;
                            case "ixnenex_griette_musician":
                                tileStruct = new IslandTileStruct("ixnenex_griette_musician", 0, island.islandId, 0);
                                islandTiles.Add(tileStruct);
                                break;
                        }
                    }

                    // The capital gets a starter vendor only when its plan has no ship vendor key.
                    // Its plan is made outside FillRemainingTilesWithCities, so normally it has
                    // none.
                    if (currentMap.capitalIsland == island && !postFixedTilesForTile.Contains("ixnenex_shipshop"))
                    {
                        islandTiles.Add(new ShipVendorTileStruct("ixnenex_shipshop", 0, island.islandId,
                            new ShipData[] { ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.STARTER), ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.TINY) }, false));
                    }
                }

                // Tiles are attached in the final list order, then the island is added to the map.
                foreach (IslandTileStruct tile in islandTiles)
                    island.AddTile(tile);
                currentMap.AddIsland(island);
            }
        }

        // Story-campaign maps get two islands outside the grid. Their ids follow the grid's, since
        // they are created after it.
        if (gameSettings.GetCondition(Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE) != null)
        {
            // The orbit's half-axes are a third of the map's size in map units. With W = 12 and H
            // = 9 that is 792 by 594, around the capital's cell corner at (1188, 792).
            float waveWidth = W * TILE_W / 3;
            float waveHeight = H * TILE_H / 3;
            WisemenTileStruct wiseMenTile = new WisemenTileStruct("ixnenex_wisemen", 0, currentMap.islands.Count, new ResourceContainer(WisemenTileStruct.CONTAINER_SIZE), 0,new Vector2(capitalIslandX*TILE_W, capitalIslandY*TILE_H), new Vector2(waveWidth, waveHeight));
            // The wisemen island is placed on an ellipse, using the tile's own centre and angle
            // fields. Sine drives x and cosine drives y.
            Vector2 wiseManCoordinates = new Vector2(wiseMenTile.centerPosX+Mathf.Sin(wiseMenTile.angle*Mathf.Deg2Rad)*waveWidth, wiseMenTile.centerPosY + Mathf.Cos(wiseMenTile.angle * Mathf.Deg2Rad) * waveHeight);
            IslandMapStruct wiseIsland = new IslandMapStruct(wiseManCoordinates, currentMap.islands.Count, IslandMapStruct.IslandType.Wisemen, IslandMapStruct.Ownership.ByAiNonPurchasable);
            wiseIsland.name = TranslationHandler.Translate("ixnenex_wisemen");
            wiseIsland.AddTile(wiseMenTile);
            currentMap.AddIsland(wiseIsland);

            // Fixed spot just past the top middle of the grid. With width = 12 the integer width/2
            // gives 6, so the island sits at 50 + 198 × 6.6 = 1356.8 and 25 + 198 × 0.4 = 104.2.
            wiseIsland = new IslandMapStruct(new Vector2( BORDER_X + offsetWidth*(width/2+0.6f), BORDER_Y + offsetHeight * (0.4f)), currentMap.islands.Count, IslandMapStruct.IslandType.HiddenTreasure, IslandMapStruct.Ownership.ByAiNonPurchasable);
            wiseIsland.name = TranslationHandler.Translate("ixnenex_griette_musician");
            wiseIsland.AddTile(new IslandTileStruct("ixnenex_griette_musician", 0, wiseIsland.islandId, 0));
            currentMap.AddIsland(wiseIsland);
        }
        return currentMap;
    }

    /// <summary>
    /// Linear scan over the plan list that returns the first entry at (x, y), or null when none
    /// exists. Each placement and the Generate loop call it, so planning cost grows with cells
    /// times plans.
    /// </summary>
    private static PredefinedTile GetPredefinedTile(List<PredefinedTile> preGeneratedTiles, int x, int y)
    {
        for (int i = 0; i < preGeneratedTiles.Count; i++)
        {
            if (preGeneratedTiles[i].x == x && preGeneratedTiles[i].y == y)
            {
                PredefinedTile tile = preGeneratedTiles[i];
                return tile;
            }
        }
        return null;
    }
}
