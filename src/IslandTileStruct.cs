using System.Collections.Generic;
using System.IO;

/// <summary>
/// One building on an island: its type, level, staff and place. Subclasses add their own data and
/// daily work; a plain IslandTileStruct is a building that does nothing by itself (a lighthouse,
/// a post office). Production is reported through the ObserverEngine on the "ISLAND_DATA"
/// channel, where GameMap puts the goods into storage and pays the gold.
/// </summary>
[System.Serializable]
public class IslandTileStruct
{
    public const string STORAGE_IDENTIFICATOR = "ixnenex_storage";
    public const string APPLE_GATHERER_IDENTIFICATOR = "ixnenex_apple_garden";
    public const string SPICE_GATHERER_IDENTIFICATOR = "ixnenex_spice_gatherer";
    public const string TEA_GATHERER_IDENTIFICATOR = "ixnenex_tea_gatherer";

    public string buildingType;
    public int buildingLevel;
    /// <summary>
    /// The island's position in the map's island list.
    /// </summary>
    public int islandId;
    /// <summary>
    /// The tile's position in its island's tile list (IslandMapStruct keeps it in step).
    /// </summary>
    public int tileId;
    public int biome;
    public int peopleAssigned;
    public int peopleToOperate;

    /// <summary>
    /// A crafting recipe: the goods one craft takes and how many units it makes.
    /// </summary>
    private class Recipe
    {
        public Dictionary<string, int> ingredients;
        public int output;

        public Recipe(int _output, Dictionary<string, int> _ingredients)
        {
            output = _output;
            ingredients = _ingredients;
        }
    }

    /// <summary>
    /// Recipes by the key of the good they make (plus the variant name, "" for the standard one).
    /// Flour and dyes match the windmill's description: 7 flour and 3 dyes from 2 goods a level.
    /// </summary>
    private static readonly Dictionary<string, Recipe> RECIPES = new Dictionary<string, Recipe>
    {
        { "res_lumber", new Recipe(1, new Dictionary<string, int> { { "res_wood", 2 } }) },
        { "res_flour", new Recipe(7, new Dictionary<string, int> { { "res_wheat", 2 } }) },
        { "res_dyes", new Recipe(3, new Dictionary<string, int> { { "res_spices", 2 } }) },
        { "res_bread", new Recipe(3, new Dictionary<string, int> { { "res_flour", 2 } }) },
        { "res_brick", new Recipe(1, new Dictionary<string, int> { { "res_stone", 1 }, { "res_sand", 1 } }) },
        { "res_iron_ingot", new Recipe(1, new Dictionary<string, int> { { "res_iron", 2 } }) },
        { "res_glass", new Recipe(1, new Dictionary<string, int> { { "res_sand", 2 } }) },
        { "res_bottle", new Recipe(2, new Dictionary<string, int> { { "res_glass", 1 } }) },
        { "res_gear", new Recipe(2, new Dictionary<string, int> { { "res_iron_ingot", 1 } }) },
        { "res_medicine", new Recipe(1, new Dictionary<string, int> { { "res_tea", 2 }, { "res_spices", 1 } }) },
        { "res_apple_juice", new Recipe(1, new Dictionary<string, int> { { "res_apple", 3 }, { "res_bottle", 1 } }) },
    };

    /// <summary>
    /// For loading: Load fills the fields.
    /// </summary>
    public IslandTileStruct()
    {
    }

    public IslandTileStruct(string _buildingType, int _buildingLevel, int _islandId, int _peopleToOperate = 0)
    {
        buildingType = _buildingType;
        buildingLevel = _buildingLevel;
        islandId = _islandId;
        peopleToOperate = _peopleToOperate;
        peopleAssigned = 0;
    }

    public virtual void Save(BinaryWriter writer)
    {
        writer.Write(buildingType);
        writer.Write(buildingLevel);
        writer.Write(islandId);
        writer.Write(tileId);
        writer.Write(biome);
        writer.Write(peopleAssigned);
        writer.Write(peopleToOperate);
    }

    public virtual void Load(BinaryReader reader, int saveVer)
    {
        buildingType = reader.ReadString();
        buildingLevel = reader.ReadInt32();
        islandId = reader.ReadInt32();
        tileId = reader.ReadInt32();
        biome = reader.ReadInt32();
        peopleAssigned = reader.ReadInt32();
        peopleToOperate = reader.ReadInt32();
    }

    public virtual void NewDay(int dayNum)
    {
    }

    public virtual void NewMonth(int monthNum)
    {
    }

    public virtual void Upgrade()
    {
        buildingLevel++;
    }

    /// <summary>
    /// The goods a day's work makes, for the info panels; null for a building that makes none.
    /// </summary>
    public virtual ResourceCostHint.ResourceCostRecord[] getGoodsProduced()
    {
        return null;
    }

    /// <summary>
    /// Staffed with at least the people it needs.
    /// </summary>
    public bool canOperate()
    {
        return peopleAssigned >= peopleToOperate;
    }

    /// <summary>
    /// Units one craft of the good makes; 0 for a good with no recipe.
    /// </summary>
    public int GetRecipeOutput(string resourceKey, string variant = "")
    {
        return RECIPES.TryGetValue(resourceKey + variant, out Recipe recipe) ? recipe.output : 0;
    }

    /// <summary>
    /// Crafts the good up to times times from the ingredients in container, as long as they last
    /// and the output fits, and puts the output into the same container. extra (a skill bonus) is
    /// added, rounded, when at least one craft was made.
    /// </summary>
    public void CraftResource(string resourceKey, int times, ResourceContainer container, float extra = 0)
    {
        if (!RECIPES.TryGetValue(resourceKey, out Recipe recipe))
        {
            return;
        }
        int crafted = 0;
        // A craft whose output would not fit in the container is not made, so no ingredients are lost.
        while (crafted < times && HasIngredients(recipe, container) && container.CanAddItem(resourceKey, (crafted + 1) * recipe.output, ResourceLoader.GetMaxStackSize(resourceKey)))
        {
            foreach (KeyValuePair<string, int> ingredient in recipe.ingredients)
            {
                container.RemoveItem(ingredient.Key, ingredient.Value);
            }
            crafted++;
        }
        if (crafted == 0)
        {
            return;
        }
        int amount = crafted * recipe.output + UnityEngine.Mathf.RoundToInt(extra);
        container.Add(resourceKey, amount, ResourceLoader.GetMaxStackSize(resourceKey));
        // Already stored, so the report is for display only.
        ProduceResource(resourceKey, amount);
    }

    private static bool HasIngredients(Recipe recipe, ResourceContainer container)
    {
        foreach (KeyValuePair<string, int> ingredient in recipe.ingredients)
        {
            if (container.CountAmount(ingredient.Key) < ingredient.Value)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Reports goods made here (RESOURCE_PRODUCED: slot 0 the good, 1 the amount, 2 the island,
    /// 4 isPlayers). For the player's production GameMap puts them into the island's first
    /// storage; otherwise the report only shows on the map.
    /// </summary>
    public void ProduceResource(string resourceKey, int amount, bool isPlayers = false)
    {
        ObserverEngine.ObserverMessage msg = new ObserverEngine.ObserverMessage("RESOURCE_PRODUCED");
        msg.data[0] = resourceKey;
        msg.data[1] = amount;
        msg.data[2] = islandId;
        msg.data[4] = isPlayers;
        SingletonTemplate<ObserverEngine>.instance.SendGameMessage("ISLAND_DATA", msg);
    }

    /// <summary>
    /// Reports gold earned here (MONEY_MADE: slot 1 the amount, 2 the island, 4 isPlayers). For the
    /// player's earnings GameMap adds them to the player's gold; otherwise the report only shows
    /// on the map.
    /// </summary>
    public void MakeMoney(int amount, bool isPlayers = false)
    {
        ObserverEngine.ObserverMessage msg = new ObserverEngine.ObserverMessage("MONEY_MADE");
        msg.data[1] = amount;
        msg.data[2] = islandId;
        msg.data[4] = isPlayers;
        SingletonTemplate<ObserverEngine>.instance.SendGameMessage("ISLAND_DATA", msg);
    }

    /// <summary>
    /// Shows a text over this island on the world map (MAP_ISLAND_MESSAGE: slot 2 the island, 5 the
    /// text).
    /// </summary>
    public void SendMapMessage(string text)
    {
        ObserverEngine.ObserverMessage msg = new ObserverEngine.ObserverMessage("MAP_ISLAND_MESSAGE");
        msg.data[2] = islandId;
        msg.data[5] = text;
        SingletonTemplate<ObserverEngine>.instance.SendGameMessage("ISLAND_DATA", msg);
    }

    /// <summary>
    /// The production factor of the island's water tower (1 without one).
    /// </summary>
    public float getWaterBonus()
    {
        IslandMapStruct island = Profile.getInstance().activeSession.currentMap.islands[islandId];
        WaterTowerTileStruct tower = island.GetFirstTileWithType("ixnenex_watertower") as WaterTowerTileStruct;
        return tower != null ? tower.getBonus() : 1f;
    }
}
