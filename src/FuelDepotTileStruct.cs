/*
 * Stores a fuel depot's per-unit fuel cost, which is saved and loaded as a single byte after the
 * base tile fields.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class FuelDepotTileStruct : IslandTileStruct
{
    public byte costPerFuel;

    public FuelDepotTileStruct()
    {

    }

    public FuelDepotTileStruct(string _buildingType, int _buildingLevel, int _islandId, byte _costPerFuel) : base(_buildingType, _buildingLevel, _islandId, 0)
    {
        costPerFuel = _costPerFuel;
    }

    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        // Because the cost is a byte, it ranges from 0 to 255.
        costPerFuel = reader.ReadByte();
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(costPerFuel);
    }
}
