/*
 * Builds the mansion's tile catalogue when the component wakes. ReadDefinitions splits the text
 * asset into lines and turns each data line into a MansionTileImage with its sprite, optional
 * prefab and costs from ReadCosts. It files the tile under its integer key in the dictionary that
 * GetLayer picks from the line's first field, so the five public dictionaries are only filled
 * after Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The mansion's tile kinds, one dictionary per layer keyed by the tile key that the saved
/// mansion layout (MansionTileStruct.layerTiles) stores; read from Resources/mansion_tiles.
/// </summary>
public class MansionTileLoader : SingletonTemplate<MansionTileLoader>
{
    public const string DEFINITIONS_PATH = "mansion_tiles";

    public Dictionary<int, MansionTileImage> structTileImages;
    public Dictionary<int, MansionTileImage> structureDecorTileImages;
    public Dictionary<int, MansionTileImage> facadeTileImages;
    public Dictionary<int, MansionTileImage> columnTileImages;
    public Dictionary<int, MansionTileImage> groundDecorImages;

    private void Awake()
    {
        ReadDefinitions();
    }

    /// <summary>
    /// Lines are layer|key|group|sprite|new line (0/1)|prefab or -|costs; lines starting with #
    /// are comments. The file's order is the selector's order.
    /// </summary>
    private void ReadDefinitions()
    {
        // Fresh dictionaries on each read, so reading again replaces the catalogue instead of
        // hitting duplicate keys on Add.
        structTileImages = new Dictionary<int, MansionTileImage>();
        structureDecorTileImages = new Dictionary<int, MansionTileImage>();
        facadeTileImages = new Dictionary<int, MansionTileImage>();
        columnTileImages = new Dictionary<int, MansionTileImage>();
        groundDecorImages = new Dictionary<int, MansionTileImage>();

        TextAsset definitions = Resources.Load(DEFINITIONS_PATH, typeof(TextAsset)) as TextAsset;
        foreach (string rawLine in definitions.text.Split('\n'))
        {
            // Trim also drops a trailing carriage return, so the last fields compare exactly.
            string line = rawLine.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            // A line needs seven fields, and fewer throws IndexOutOfRangeException; a tile with no
            // costs still ends in a bar, as in "column|4|walls|tiles/col4|0|-|".
            string[] parts = line.Split('|');
            MansionTileImage tile = new MansionTileImage
            {
                subGroupIndex = parts[2],
                tileSprite = Resources.Load(parts[3], typeof(Sprite)) as Sprite,
                newLine = parts[4] == "1",
                hasPrefab = parts[5] != "-",
                costs = ReadCosts(parts[6])
            };
            if (tile.hasPrefab)
            {
                tile.alternativePrefab = Resources.Load(parts[5], typeof(GameObject)) as GameObject;
            }
            // Within one layer a repeated key throws on Add, and a non-numeric key throws from
            // int.Parse; the same key may appear in different layers.
            GetLayer(parts[0]).Add(int.Parse(parts[1]), tile);
        }
    }

    private Dictionary<int, MansionTileImage> GetLayer(string layer)
    {
        switch (layer)
        {
            case "structure":
                return structTileImages;
            case "structure_decor":
                return structureDecorTileImages;
            case "facade":
                return facadeTileImages;
            case "column":
                return columnTileImages;
            case "ground_decor":
                return groundDecorImages;
            default:
                // Reading stops here, and only the lines before the bad one stay loaded.
                throw new FormatException("Unknown mansion layer: " + layer);
        }
    }

    /// <summary>
    /// type:id:amount records joined by commas; an empty field costs nothing.
    /// </summary>
    private static ResourceCostHint.ResourceCostRecord[] ReadCosts(string field)
    {
        List<ResourceCostHint.ResourceCostRecord> costs = new List<ResourceCostHint.ResourceCostRecord>();
        // RemoveEmptyEntries turns an empty field, or stray commas, into no records instead of a
        // parse error.
        foreach (string record in field.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] parts = record.Split(':');
            ResourceCostHint.ResourceCostRecord.resType rType = (ResourceCostHint.ResourceCostRecord.resType)Enum.Parse(typeof(ResourceCostHint.ResourceCostRecord.resType), parts[0]);
            // The field order differs from the constructor's, so "item:wood:3" becomes amount 3,
            // type item, id wood.
            costs.Add(new ResourceCostHint.ResourceCostRecord(int.Parse(parts[2]), rType, parts[1]));
        }
        return costs.ToArray();
    }
}
