/*
 * Stores a botanical garden's upgradeProgress counter, which is saved and loaded after the base
 * tile fields.
 */
using System.IO;

[System.Serializable]
public class BotanicalGardenTileStruct : IslandTileStruct
{
    public int upgradeProgress;

    public BotanicalGardenTileStruct()
    {

    }

    public BotanicalGardenTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 0)
    {
        upgradeProgress = 0;
    }

    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        upgradeProgress = reader.ReadInt32();
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(upgradeProgress);
    }
}
