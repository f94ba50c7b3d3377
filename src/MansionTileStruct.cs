/*
 * Models a mansion that owns its own item inventory and a per-layer map of placed tiles. The
 * inventory grows as parts are bought through LevelUp. Save writes the inventory, the parts count,
 * then each layer's entry count and key/value pairs, and Load reads the same order back.
 */
using System.Collections.Generic;
using System.IO;

[System.Serializable]
public class MansionTileStruct : IslandTileStruct
{
    /// <summary>
    /// LAYER_AMOUNT is not a layer; it sets how many layer dictionaries InitLayers creates (5).
    /// </summary>
    public enum MansionLayer
    {
        STRUCTURE_BASICS = 0,
        STRUCTURE_DECORATIONS = 1,
        STRUCTURE_FACADE = 2,
        FACADE_COLUMNS = 3,
        GROUND_DECOR = 4,

        LAYER_AMOUNT = 5,
    }

    public ResourceContainer inventory;
    public Dictionary<int, int>[] layerTiles;
    /// <summary>
    /// Starts at 3 parts; LevelUp raises it.
    /// </summary>
    public int partsBought = 3;

    public MansionTileStruct()
    {

    }

    public MansionTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 0)
    {
        InitLayers();
        // Starts with 16 slots.
        inventory = new ResourceContainer(4 * 4); //4 step 4 per one
    }

    private void InitLayers()
    {
        layerTiles = new Dictionary<int,int>[(int)MansionLayer.LAYER_AMOUNT];
        for (int i = 0; i < (int)MansionLayer.LAYER_AMOUNT; ++i)
        {
            layerTiles[i] = new Dictionary<int, int>();
        }
    }

    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        inventory = new ResourceContainer(reader, saveVer);
        partsBought = reader.ReadInt32();
        // Layers are always rebuilt empty, so saves older than version 12, which have no layer
        // data, load with every layer empty.
        InitLayers();
        if (saveVer >= 12)
        {
            for (int i = 0; i < layerTiles.Length; ++i)
            {
                int layerCount = reader.ReadInt32();
                for (int j = 0; j < layerCount; ++j)
                {
                    int key = reader.ReadInt32();
                    int value = reader.ReadInt32();
                    // Pairs whose value is 0 are not added, so an entry set to 0 disappears after
                    // a save and reload.
                    if (value != 0) layerTiles[i].Add(key, value);
                }
            }
        }
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        inventory.Save(writer);
        writer.Write(partsBought);

        for (int i = 0; i < layerTiles.Length; ++i)
        {
            writer.Write(layerTiles[i].Count);
            foreach (var tile in layerTiles[i])
            {
                writer.Write(tile.Key);
                writer.Write(tile.Value);
            }
        }
    }

    public void LevelUp()
    {
        ++partsBought;
        // The inventory grows only while partsBought is below 10. Example: going from 3 to 4 parts
        // expands it to 4 + 16 = 20 slots; at 10 or more parts it no longer grows.
        if (partsBought < 10)
        {
            inventory.Expand(4 + (partsBought * 4)); //step 4, ten steps
        }
    }
}
