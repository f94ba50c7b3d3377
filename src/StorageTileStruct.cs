/*
 * Gives an island building its own resource container: the full constructor creates it with 4
 * slots, it is saved after the base data, and it grows on each upgrade.
 */
using System.IO;
using UnityEngine;

public class StorageTileStruct : IslandTileStruct
{
    public StorageTileStruct()
    {
    }

    public StorageTileStruct(
      string _buildingType,
      int _buildingLevel,
      int _islandId)
      : base(_buildingType, _buildingLevel, _islandId, 0) =>
      inventory = new ResourceContainer(4);

    public ResourceContainer inventory;

    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        inventory = new ResourceContainer(reader, saveVer);
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        inventory.Save(writer);
    }

    public override void Upgrade()
    {
        base.Upgrade();
        // Uses buildingLevel as it stands after base.Upgrade; e.g. a level of 1 passes 6 and a
        // level of 2 passes 8.
        inventory.Expand(4 + buildingLevel * 2);
    }
}
