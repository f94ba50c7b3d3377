/*
 * Models a house that holds people available for hire at a cost, grows its population once per
 * cycle on its own growth day, and can be marked abandoned. Saves older than version 15 contain no
 * abandoned flag.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class HouseTileStruct : IslandTileStruct
{
    public byte costToHire;
    public int growthDay;
    public int peoplePresent;
    public bool abandoned;

    public const int MAX_PEOPLE = 10;

    public HouseTileStruct()
    {

    }

    public HouseTileStruct(string _buildingType, int _buildingLevel, int _islandId, byte _costToHire, int _growthDay, bool _abandoned) : base(_buildingType, _buildingLevel, _islandId, 0)
    {
        costToHire = _costToHire;
        growthDay = _growthDay;
        abandoned = _abandoned;
    }

    public override void NewDay(int dayNum)
    {
        // Growth happens only when the day number equals growthDay, so each house has one growth
        // day per cycle of day numbers.
        if (dayNum == growthDay)
        {
            // The integer Random.Range excludes its upper bound, so 1 or 2 people arrive, capped
            // at MAX_PEOPLE (10).
            peoplePresent += Random.Range(1, 3);
            if (peoplePresent > MAX_PEOPLE)
            {
                peoplePresent = MAX_PEOPLE;
            }
        }
    }

    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        costToHire = reader.ReadByte();
        growthDay = reader.ReadInt32();
        peoplePresent = reader.ReadInt32();
        // For older saves the flag is not read from the stream and defaults to not abandoned; Save
        // always writes it.
        if (saveVer < 15)
        {
            abandoned = false;
        }
        else
        {
            abandoned = reader.ReadBoolean();
        }
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(costToHire);
        writer.Write(growthDay);
        writer.Write(peoplePresent);
        writer.Write(abandoned);
    }
}
