/*
 * Models a market whose customer turnout depends on the day. Init fills a five-entry table with
 * the values 1 to 5 in shuffled order, and GetPeopleAmountAt turns one entry into a customer count
 * with a small random reduction. The table is saved as five integers after the base tile fields.
 */
using System.IO;
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MarketTileStruct : IslandTileStruct
{
    public const int PEOPLE_PER_INDEX = 10;
    public const int MAX_INDICATOR_VALUE = 5;

    public int[] peopleIndicator;

    public MarketTileStruct()
    {

    }

    public MarketTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 0)
    {
        Init();
    }

    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        // Always reads exactly MAX_INDICATOR_VALUE integers, matching the fixed count Save writes.
        peopleIndicator = new int[MarketTileStruct.MAX_INDICATOR_VALUE];
        for (int i = 0; i < MarketTileStruct.MAX_INDICATOR_VALUE; i++)
        {
            peopleIndicator[i] = reader.ReadInt32();
        }
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        for (int i = 0; i < MarketTileStruct.MAX_INDICATOR_VALUE; i++)
        {
            writer.Write(peopleIndicator[i]);
        }
    }

    public void Init()
    {
        peopleIndicator = new int[MAX_INDICATOR_VALUE];
        List<int> indexList = new List<int>();
        for (int i = 0; i < peopleIndicator.Length; i++)
        {
            // With a table size equal to MAX_INDICATOR_VALUE, this list holds each of 1 to 5
            // exactly once before shuffling.
            indexList.Add((i % MAX_INDICATOR_VALUE) + 1); //So its always cycle 1-5.
        }

        Util.ShuffleList<int>(ref indexList);

        for (int i = 0; i < peopleIndicator.Length; i++)
        {
            peopleIndicator[i] = indexList[i];
        }
    }

    public int GetPeopleAmountAt(int day)
    {
        // day indexes the five-entry table, so it must be 0 to 4. Random.Range(3, 6) subtracts 3,
        // 4 or 5; an entry of 3 gives 27, 26 or 25 people.
        return peopleIndicator[day] * MarketTileStruct.PEOPLE_PER_INDEX - UnityEngine.Random.Range(3, 6); //To create some randomness and slight difference between it being ideal and not ideal
    }
}
