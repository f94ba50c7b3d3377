/*
 * Carries a single boolean for the workshop that is written after the base tile fields.
 */
using System.IO;

[System.Serializable]
public class OrasWorkshopTileStruct : IslandTileStruct
{
    public bool isBuilt;

    public OrasWorkshopTileStruct()
    {

    }

    public OrasWorkshopTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 0)
    {
        isBuilt = false;
    }

    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        // The boolean is read so the stream position stays in step with what Save writes.
        bool toIgnore = reader.ReadBoolean();
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(isBuilt);
    }
}
