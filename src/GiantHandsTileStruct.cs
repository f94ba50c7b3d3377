/*
 * Models the giant hands tile with a cooldown counter that NewDay lowers by one each day until it
 * reaches 0, which means ready. The counter is saved as a 16-bit value after the base tile fields.
 */
using System.IO;

[System.Serializable]
public class GiantHandsTileStruct : IslandTileStruct
{
    public const int RELOAD_TIME = 5;
    public short daysLeft = 0; //0 means ready, thats it

    public GiantHandsTileStruct()
    {

    }

    public GiantHandsTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 0)
    {
        daysLeft = 0;
    }

    public override void NewDay(int dayNum)
    {
        // The counter stops at zero. Starting a cooldown, for example with RELOAD_TIME, happens
        // outside this class.
        if (daysLeft > 0)
        {
            daysLeft--;
        }
    }

    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        daysLeft = reader.ReadInt16();
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(daysLeft);
    }
}
