/*
 * Records whether an island's trade guild has a mailbox. A guild built in biome 0 starts with one,
 * and InstallMailbox sets the flag later. The flag is saved after the base data, and saves older
 * than version 15 derive it from the loaded biome instead.
 */
using System.IO;

public class TradeGuildTileStruct : IslandTileStruct
{
    public bool hasMailbox;

    public TradeGuildTileStruct()
    {
    }

    public TradeGuildTileStruct(string _buildingType, int _buildingLevel, int _islandId, int _biome)
        : base(_buildingType, _buildingLevel, _islandId, 0)
    {
        biome = _biome;
        // Only biome 0 starts with a mailbox; the other biome values start without one until
        // InstallMailbox is called.
        hasMailbox = biome == 0;
    }

    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        hasMailbox = saveVer < 15 ? biome == 0 : reader.ReadBoolean();
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(hasMailbox);
    }

    public void InstallMailbox() => hasMailbox = true;
}
