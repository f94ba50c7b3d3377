/*
 * An island building holding a fixed stock of four goods, plus a centre point, two radii and an
 * angle. The stock is cleared and refilled when the building is created and whenever NewDay
 * reaches the stored refresh day. A map notice is sent at restock if the island has been visited.
 * Save and Load write and read its fields after the base tile's, in the same order.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;


public class WisemenTileStruct : IslandTileStruct
{
    /// <summary>
    /// The goods held here; Refresh replaces them all.
    /// </summary>
    public ResourceContainer ownedItems;
    /// <summary>
    /// NewDay restocks only on the day equal to this value; nothing here changes it after
    /// construction.
    /// </summary>
    public int refreshDay;

    public const int CONTAINER_SIZE = 6;
    private Dictionary<string, int> priceTable;

    public float centerPosX;
    public float centerPosY;
    public float rotationRadiusX;
    public float rotationRadiusY;
    public float angle;

    public const float ANGLE_SPEED_MIN = 10f;
    public const float ANGLE_SPEED_MAX = 20f;

    private const int MIN_ITEMS_FOR_TRADE = 3;
    private const int MAX_ITEMS_FOR_TRADE = 5;
    private const int MAX_POSSIBLE_TAX = 25;
    private const int MIN_POSSIBLE_TAX = 15;

    /// <summary>
    /// Starts at 9999 for new tiles; Load overwrites it with the saved value.
    /// </summary>
    public int moneyleft = 9999;

    public static List<string> remainingItemsToSell = new List<string>();

    public struct ItemSaleRecord
    {
        public string key;
        public int priceIndex;
    }

    /// <summary>
    /// Leaves ownedItems null until Load creates it.
    /// </summary>
    public WisemenTileStruct()
    {

    }
    public WisemenTileStruct(string _buildingType, int _buildingLevel, int _islandId, ResourceContainer _container, int _refreshDay, Vector2 center, Vector2 rotationRadius)
    : base(_buildingType, _buildingLevel, _islandId)
    {
        ownedItems = _container;
        refreshDay = _refreshDay;

        // The integer overload of Range excludes 360, so the starting angle is a whole degree from
        // 0 to 359.
        angle = UnityEngine.Random.Range(0, 360);
        centerPosX = center.x;
        centerPosY = center.y;
        rotationRadiusX = rotationRadius.x;
        rotationRadiusY = rotationRadius.y;

        // Refresh clears the given container, so _container must not be null.
        Refresh();
    }



    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);

        // The read order mirrors Save: base fields, items, refresh day, money, then the five
        // floats.
        ownedItems = new ResourceContainer(reader, saveVer);
        refreshDay = reader.ReadInt32();
        moneyleft = reader.ReadInt32();
        centerPosX = reader.ReadSingle();
        centerPosY = reader.ReadSingle();
        rotationRadiusX = reader.ReadSingle();
        rotationRadiusY = reader.ReadSingle();
        angle = reader.ReadSingle();
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);

        ownedItems.Save(writer);
        writer.Write(refreshDay);
        writer.Write(moneyleft);
        writer.Write(centerPosX);
        writer.Write(centerPosY);
        writer.Write(rotationRadiusX);
        writer.Write(rotationRadiusY);
        writer.Write(angle);
    }

    /// <summary>
    /// A gold cost record for each of the four goods that Refresh stocks, keyed the same way.
    /// </summary>
    public static readonly Dictionary<string, ResourceCostHint.ResourceCostRecord[]> COSTS = new Dictionary<string, ResourceCostHint.ResourceCostRecord[]>
    {
        { "res_medicine", new []{ new ResourceCostHint.ResourceCostRecord(200, ResourceCostHint.ResourceCostRecord.resType.resource, "gold") } },
        { "res_gem",      new []{ new ResourceCostHint.ResourceCostRecord( 75, ResourceCostHint.ResourceCostRecord.resType.resource, "gold") } },
        { "res_brick",    new []{ new ResourceCostHint.ResourceCostRecord(150, ResourceCostHint.ResourceCostRecord.resType.resource, "gold") } },
        { "res_lumber",   new []{ new ResourceCostHint.ResourceCostRecord( 60, ResourceCostHint.ResourceCostRecord.resType.resource, "gold") } },

    };

    /// <summary>
    /// Throws away any remaining stock and adds the same fixed amounts each time, for example 20
    /// lumber no matter how much was left.
    /// </summary>
    public void Refresh(float extra = 0, bool capital = false)
    {
        ownedItems.Clear();
        ownedItems.Add("res_medicine", 5   , ResourceLoader.GetMaxStackSize("res_medicine"));
        ownedItems.Add("res_gem",      5  , ResourceLoader.GetMaxStackSize("res_gem"    ));
        ownedItems.Add("res_brick",    6  , ResourceLoader.GetMaxStackSize("res_brick"  ));
        ownedItems.Add("res_lumber",   20  , ResourceLoader.GetMaxStackSize("res_lumber" ));
    }

    public override void NewDay(int dayNum)
    {
        if (dayNum == refreshDay)
        {
            // The upgrade skill's value is passed as extra, and the new-stock notice is sent only
            // if the island has been visited.
            Refresh(1 + Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.UPGRADE_EFFICIENCY_SKILL_ID].getPercentageBasedOnLevelEffects());
            if (Profile.getInstance().activeSession.currentMap.islands[islandId].visited) SendMapMessage(TranslationHandler.Translate("new_stock_map_warning"));
        }
    }
}
