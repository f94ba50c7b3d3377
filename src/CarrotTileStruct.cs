/*
 * Models a carrot tile with a cooldown counter that NewDay lowers by one each day until it reaches
 * 0, which means ready. The counter is stored as a 16-bit value after the base tile fields.
 */
using System.IO;

[System.Serializable]
public class CarrotTileStruct : IslandTileStruct
{
    public const int RELOAD_TIME = 3;
    public short daysLeft = 0; //0 means ready, thats it

    public CarrotTileStruct()
    {

    }

    public CarrotTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 0)
    {
        daysLeft = 0;
    }

    public override void NewDay(int dayNum)
    {
        // Stops at zero so the counter never goes negative. Setting it, for example to
        // RELOAD_TIME, is left to other code.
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
