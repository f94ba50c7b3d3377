/*
 * Holds the ships an island building offers and an abandoned flag, and saves both after the base
 * tile data. Load must read in Save's order: the ship count, each ship record, then the flag,
 * which is read only from save version 15 onward.
 */
using System.IO;

public class ShipVendorTileStruct : IslandTileStruct
{
    public ShipVendorTileStruct()
    {
    }

    public ShipVendorTileStruct(
        string _buildingType,
        int _buildingLevel,
        int _islandId,
        ShipData[] _availableShipList,
        bool _abandoned)
        : base(_buildingType, _buildingLevel, _islandId, 0) =>
        (availableShipList, abandoned) = (_availableShipList, _abandoned);

    public ShipData[] availableShipList;

    public bool abandoned;

    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        // Save writes this count from the array length, so a count of zero loads as an empty array
        // rather than null.
        var shipCount = reader.ReadInt32();
        availableShipList = new ShipData[shipCount];
        for (var index = 0; index < shipCount; ++index)
            availableShipList[index] = new ShipData(reader, saveVer);
        // Older saves hold no flag byte, so nothing is read and the tile loads as not abandoned.
        abandoned = saveVer < 15 ? false : reader.ReadBoolean();
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(availableShipList.Length);
        for (var index = 0; index < availableShipList.Length; ++index)
            availableShipList[index].Save(writer);
        writer.Write(abandoned);
    }
}
