/*
 * Keeps a growable list of ships for an island building, saved as a count followed by each ship
 * after the base tile data. Capacity is derived from the building level. Callers add ships, remove
 * them by list position and count the ships that have no route.
 */
using System;
using System.Collections.Generic;
using System.IO;

public class ShippingOfficeTileStruct : IslandTileStruct
{
    public List<ShipData> availableShipList;

    public ShippingOfficeTileStruct()
    {
        this.availableShipList = new List<ShipData>();
    }

    public ShippingOfficeTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 25)
    {
        this.availableShipList = new List<ShipData>();
    }

    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        int shipCount = reader.ReadInt32();
        this.availableShipList = new List<ShipData>();
        for (int i = 0; i < shipCount; i++)
        {
            this.availableShipList.Add(new ShipData(reader, saveVer));
        }
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(this.availableShipList.Count);
        for (int i = 0; i < this.availableShipList.Count; i++)
        {
            this.availableShipList[i].Save(writer);
        }
    }

    public int GetMaxShips()
    {
        // Allows two ships per level step, with the level counted from zero: level 0 allows 2 and
        // level 2 allows 6.
        return (this.buildingLevel + 1) * SHIPS_PER_LEVEL;
    }

    public int GetFreeShipSlots()
    {
        // AddShip does not consult this, so the result goes below zero whenever the list holds
        // more ships than GetMaxShips allows.
        return this.GetMaxShips() - this.availableShipList.Count;
    }

    public void AddShip(ShipData ship)
    {
        this.availableShipList.Add(ship);
    }

    public void RemoveShip(int id)
    {
        // The argument is used as a list position, and every later entry shifts down one place.
        this.availableShipList.RemoveAt(id);
    }

    public int GetUnusedShips()
    {
        int unused = 0;
        foreach (ShipData shipData in this.availableShipList)
        {
            if (!shipData.HasRoute())
            {
                unused++;
            }
        }
        return unused;
    }

    private const int SHIPS_PER_LEVEL = 2;
}
