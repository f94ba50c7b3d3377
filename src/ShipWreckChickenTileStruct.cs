/*
 * Tracks a chicken project on an island tile through a status and stage pair, stored wheat, stored
 * eggs and progress toward the next egg, all saved after the base tile data. ProvideWheat moves
 * wheat from a ship container into the tile. While the status is CHICKEN and the egg store has
 * room, NewDay builds egg progress and lays eggs. In the WAITING_FOR_CHICKEN status with the
 * GROWING stage, NewDay grows the chicken instead, and a map message is posted when an egg is laid
 * or the chicken grows up.
 */
using System.IO;
using UnityEngine;

public class ShipWreckChickenTileStruct : IslandTileStruct
{
    public ISLAND_STATUS status;
    public CHICKEN_STAGE chickenStage;
    public int chickenGrowth;
    public const int MAX_WHEAT = 15;
    public const int MAX_EGGS_STORED = 5;
    public const int MAX_CHICKEN_GROWTH = 15;
    public int wheatStored;
    public int eggsStored;
    /// <summary>
    /// eggCompletion climbs toward this mark each day, and reaching it yields one egg.
    /// </summary>
    public const int EGG_COMPLETION_FILL = 30;
    public int eggCompletion;

    public ShipWreckChickenTileStruct()
    {
    }

    public ShipWreckChickenTileStruct(string _buildingType, int _buildingLevel, int _islandId)
        : base(_buildingType, _buildingLevel, _islandId, 0)
    {
        status = ISLAND_STATUS.NORMAL;
        wheatStored = 0;
        chickenStage = CHICKEN_STAGE.NEEDS_WHEAT;
        eggsStored = 0;
        eggCompletion = 0;
        chickenGrowth = 0;
    }

    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        // Both enums are written as 16-bit values to match their short underlying type, so these
        // reads must stay paired with the casts in Save.
        status = (ISLAND_STATUS)reader.ReadInt16();
        chickenStage = (CHICKEN_STAGE)reader.ReadInt16();
        wheatStored = reader.ReadInt32();
        eggsStored = reader.ReadInt32();
        eggCompletion = reader.ReadInt32();
        chickenGrowth = reader.ReadInt32();
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write((short)status);
        writer.Write((short)chickenStage);
        writer.Write(wheatStored);
        writer.Write(eggsStored);
        writer.Write(eggCompletion);
        writer.Write(chickenGrowth);
    }

    public int ProvideWheat(ResourceContainer mainShipContainer)
    {
        var amount = mainShipContainer.CountAmount("res_wheat");
        if (amount > 0)
        {
            // Only the free room up to MAX_WHEAT is requested, then capped by what the ship holds;
            // e.g. with 12 stored and 10 on the ship, toMove is 3.
            var toMove = MAX_WHEAT - wheatStored;
            if (amount < toMove)
                toMove = amount;
            // Wheat is credited only when RemoveItem returns a positive value; otherwise the
            // method falls through and returns 0.
            if (mainShipContainer.RemoveItem("res_wheat", toMove, true) > 0)
            {
                wheatStored += toMove;
                return toMove;
            }
        }

        return 0;
    }

    public override void NewDay(int dayNum)
    {
        if (status == ISLAND_STATUS.CHICKEN && eggsStored < MAX_EGGS_STORED)
        {
            // Progress grows only while below the fill mark, by 6 on a day that eats one wheat and
            // by 3 otherwise, so from zero an egg takes 5 fed days or 10 unfed days.
            if (eggCompletion < EGG_COMPLETION_FILL)
                if (wheatStored > 0)
                {
                    --wheatStored;
                    eggCompletion += 6;
                }
                else
                {
                    eggCompletion += 3;
                }

            // Progress resets to 0 after each egg, so the leftover from a day that overshoots 30
            // is dropped.
            if (eggCompletion >= EGG_COMPLETION_FILL && eggsStored < MAX_EGGS_STORED)
            {
                ++eggsStored;
                eggCompletion = 0;
                SendMapMessage(TranslationHandler.Translate("new_egg_laid"));
            }
        }
        else
        {
            // A CHICKEN tile whose egg store is full also reaches this branch and returns here;
            // only a WAITING_FOR_CHICKEN tile in the GROWING stage keeps going.
            if (status != ISLAND_STATUS.WAITING_FOR_CHICKEN ||
                chickenStage != CHICKEN_STAGE.GROWING)
                return;
            ++chickenGrowth;
            // After 15 growing days the status flips to CHICKEN, and chickenStage is left as it
            // was.
            if (chickenGrowth < MAX_CHICKEN_GROWTH)
                return;
            status = ISLAND_STATUS.CHICKEN;
            SendMapMessage(TranslationHandler.Translate("chicken_grew_up"));
        }
    }

    public enum ISLAND_STATUS : short
    {
        NORMAL = 0,
        SHIPWRECKED = 1,
        WAITING_FOR_CHICKEN = 2,
        CHICKEN = 3
    }

    public enum CHICKEN_STAGE : short
    {
        NEEDS_WHEAT = 0,
        NEEDS_EGG = 1,
        GROWING = 2
    }
}
