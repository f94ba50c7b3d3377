using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// One ship: the player's (GameSession.ships[0]), a caravan in a shipping office or one for sale.
/// Holds its stats, cargo, fuel, water, installed modules and caravan route.
/// </summary>
public class ShipData
{
    /// <summary>
    /// Ship classes; the zone ships are negative, which ShipGenerator uses for their applicant count.
    /// </summary>
    public enum SHIP_TYPE
    {
        LIGHTBLUEZONE = -3, YELLOWZONE = -2, REDZONE = -1,
        STARTER = 0, TINY, VERY_SMOL, SMOL, MEDIUM, LARGE, YUGE
    }

    public enum SHIP_ADDON { NONE, SAILS, SAILS_2, SCRAP_MAGNET, SCYTHES, SPYGLASS, WATER_BARREL }

    /// <summary>
    /// A module slot; durability runs from 1 (new) to 0 (broken).
    /// </summary>
    public class ShipAddonSlot
    {
        public SHIP_ADDON addon;
        public float durability;

        public ShipAddonSlot(SHIP_ADDON _addon, float _durability)
        {
            addon = _addon;
            durability = _durability;
        }
    }

    /// <summary>
    /// The module a use broke, NONE when nothing broke.
    /// </summary>
    public class BrokenModuleObj
    {
        public SHIP_ADDON brokenModule = SHIP_ADDON.NONE;
    }

    /// <summary>
    /// Result of using a module: whether a working one was found, and what broke.
    /// </summary>
    public class ModuleUseResponse : BrokenModuleObj
    {
        public bool modulefound;
    }

    /// <summary>
    /// What installing a module costs; name is its translation key (name + "_desc" its description).
    /// A unique module may be installed once per ship.
    /// </summary>
    public class ModulePurchaseRequirement
    {
        public string name;
        public ResourceCostHint.ResourceCostRecord[] costs;
        public bool unique;

        public ModulePurchaseRequirement(string _name, bool _unique, params ResourceCostHint.ResourceCostRecord[] _costs)
        {
            name = _name;
            unique = _unique;
            costs = _costs;
        }
    }

    /// <summary>
    /// NONE is the menu's back entry and costs nothing; its empty cost is shown for a free module ("FM" flag).
    /// </summary>
    public static Dictionary<SHIP_ADDON, ModulePurchaseRequirement> MODULE_PURCHASE_REQUIREMENTS = new Dictionary<SHIP_ADDON, ModulePurchaseRequirement>
    {
        { SHIP_ADDON.NONE, new ModulePurchaseRequirement("module_none", false) },
        { SHIP_ADDON.SAILS, new ModulePurchaseRequirement("module_sails", true, Item(8, "res_lumber"), Item(2, "res_dyes")) },
        { SHIP_ADDON.SAILS_2, new ModulePurchaseRequirement("module_sails_2", true, Item(12, "res_lumber"), Item(4, "res_dyes"), Item(2, "res_gear")) },
        { SHIP_ADDON.SCRAP_MAGNET, new ModulePurchaseRequirement("module_scrap_magnet", true, Item(4, "res_iron_ingot"), Item(2, "res_gear")) },
        { SHIP_ADDON.SCYTHES, new ModulePurchaseRequirement("module_scythes", false, Item(3, "res_iron_ingot"), Item(2, "res_lumber")) },
        { SHIP_ADDON.SPYGLASS, new ModulePurchaseRequirement("module_spyglass", true, Item(2, "res_glass"), Item(2, "res_iron_ingot")) },
        { SHIP_ADDON.WATER_BARREL, new ModulePurchaseRequirement("module_water_barrel", true, Item(6, "res_lumber"), Item(2, "res_iron_ingot")) },
    };

    /// <summary>
    /// Durability one repair point restores (a scrap gives 1 point, 2 with the scrap magnet).
    /// </summary>
    private const float DURABILITY_PER_REPAIR_POINT = 0.1f;
    /// <summary>
    /// Water carried per storage slot: 4 slots hold 60.
    /// </summary>
    private const int WATER_PER_STORAGE_SLOT = 15;
    /// <summary>
    /// Cargo item burnt as fuel when the tank runs dry, one fuel each.
    /// </summary>
    private const string FUEL_ITEM = "res_battery";

    public SHIP_TYPE shipType;
    public ResourceContainer mainShipContainer;
    public int crew;
    public int optimalCrew;
    public int maxCrew;
    public int maintenanceCost;
    public float currentFuel;
    public float maxFuel;
    private float fuelConsumption;
    public int addonSlotAmount;
    public ShipAddonSlot[] addonSlots;
    public int shipPrice;
    public float shipSpeed;
    public bool docked;
    public Vector2 mapPosition;
    public int waterStored;
    public ShipRoute activeCaravanRoute;

    public ShipData(SHIP_TYPE _shipType, int _storageSize, int _crew, int _optimalCrew, int _maxCrew, int _maintenanceCost,
        float _currentFuel, float _maxFuel, float _fuelConsumption, int _addonSlotAmount, float _shipPrice, float _shipSpeed)
    {
        shipType = _shipType;
        mainShipContainer = new ResourceContainer(_storageSize);
        crew = _crew;
        optimalCrew = _optimalCrew;
        maxCrew = _maxCrew;
        maintenanceCost = _maintenanceCost;
        currentFuel = _currentFuel;
        maxFuel = _maxFuel;
        fuelConsumption = _fuelConsumption;
        addonSlotAmount = _addonSlotAmount;
        addonSlots = new ShipAddonSlot[addonSlotAmount];
        for (int i = 0; i < addonSlotAmount; i++)
            addonSlots[i] = new ShipAddonSlot(SHIP_ADDON.NONE, 0f);
        shipPrice = Mathf.RoundToInt(_shipPrice);
        shipSpeed = _shipSpeed;
    }

    /// <summary>
    /// Reads a ship in the order Save writes it.
    /// </summary>
    public ShipData(BinaryReader reader, int loadedSaveVer)
    {
        shipType = (SHIP_TYPE)reader.ReadInt32();
        crew = reader.ReadInt32();
        optimalCrew = reader.ReadInt32();
        maxCrew = reader.ReadInt32();
        maintenanceCost = reader.ReadInt32();
        currentFuel = reader.ReadSingle();
        maxFuel = reader.ReadSingle();
        fuelConsumption = reader.ReadSingle();
        shipPrice = reader.ReadInt32();
        shipSpeed = reader.ReadSingle();
        docked = reader.ReadBoolean();
        mapPosition = new Vector2(reader.ReadSingle(), reader.ReadSingle());
        waterStored = reader.ReadInt32();
        addonSlotAmount = reader.ReadInt32();
        addonSlots = new ShipAddonSlot[addonSlotAmount];
        for (int i = 0; i < addonSlotAmount; i++)
            addonSlots[i] = new ShipAddonSlot((SHIP_ADDON)reader.ReadInt32(), reader.ReadSingle());
        mainShipContainer = new ResourceContainer(reader, loadedSaveVer);
        if (reader.ReadBoolean())
            activeCaravanRoute = new ShipRoute(reader, loadedSaveVer);
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write((int)shipType);
        writer.Write(crew);
        writer.Write(optimalCrew);
        writer.Write(maxCrew);
        writer.Write(maintenanceCost);
        writer.Write(currentFuel);
        writer.Write(maxFuel);
        writer.Write(fuelConsumption);
        writer.Write(shipPrice);
        writer.Write(shipSpeed);
        writer.Write(docked);
        writer.Write(mapPosition.x);
        writer.Write(mapPosition.y);
        writer.Write(waterStored);
        writer.Write(addonSlotAmount);
        for (int i = 0; i < addonSlotAmount; i++)
        {
            writer.Write((int)addonSlots[i].addon);
            writer.Write(addonSlots[i].durability);
        }
        mainShipContainer.Save(writer);
        writer.Write(activeCaravanRoute != null);
        if (activeCaravanRoute != null)
            activeCaravanRoute.Save(writer);
    }

    private static ResourceCostHint.ResourceCostRecord Item(int amount, string key)
    {
        return new ResourceCostHint.ResourceCostRecord(amount, ResourceCostHint.ResourceCostRecord.resType.item, key);
    }

    /// <summary>
    /// Translation key of the ship's size class, e.g. "ship_size_very_smol".
    /// </summary>
    public static string ShipTypeToSizeString(SHIP_TYPE type)
    {
        return "ship_size_" + type.ToString().ToLowerInvariant();
    }

    /// <summary>
    /// True while a route has a point left to sail to; a finished one-shot route leaves the caravan unused.
    /// </summary>
    public bool HasRoute()
    {
        return activeCaravanRoute != null && activeCaravanRoute.currentPointTarget < activeCaravanRoute.routePoints.Count;
    }

    /// <summary>
    /// Whether a module of that type is installed; broken ones (durability 0) count only with includeBroken.
    /// </summary>
    public bool hasAddon(SHIP_ADDON addon, bool includeBroken = false)
    {
        for (int i = 0; i < addonSlots.Length; i++)
        {
            if (addonSlots[i].addon == addon && (includeBroken || addonSlots[i].durability > 0f))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Puts a new module at full durability into the slot, replacing what was there.
    /// </summary>
    public void InstallAddon(int slot, SHIP_ADDON addon)
    {
        addonSlots[slot] = new ShipAddonSlot(addon, 1f);
    }

    public bool ModuleNeedsRepairs()
    {
        for (int i = 0; i < addonSlots.Length; i++)
        {
            if (addonSlots[i].addon != SHIP_ADDON.NONE && addonSlots[i].durability < 1f)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Repairs the installed module with the lowest durability by the given repair points; false
    /// when every module is whole.
    /// </summary>
    public bool RestoreMostDamagedAddon(float repairPoints)
    {
        ShipAddonSlot worst = null;
        for (int i = 0; i < addonSlots.Length; i++)
        {
            if (addonSlots[i].addon != SHIP_ADDON.NONE && addonSlots[i].durability < 1f && (worst == null || addonSlots[i].durability < worst.durability))
                worst = addonSlots[i];
        }
        if (worst == null)
            return false;
        worst.durability = Mathf.Min(1f, worst.durability + repairPoints * DURABILITY_PER_REPAIR_POINT);
        return true;
    }

    /// <summary>
    /// Wears the first working module of that type; at 0 it breaks and is reported in brokenModule.
    /// Without a working one nothing is worn and modulefound is false.
    /// </summary>
    public ModuleUseResponse takeModuleDurability(SHIP_ADDON addon, float amount)
    {
        ModuleUseResponse response = new ModuleUseResponse();
        for (int i = 0; i < addonSlots.Length; i++)
        {
            if (addonSlots[i].addon == addon && addonSlots[i].durability > 0f)
            {
                response.modulefound = true;
                addonSlots[i].durability -= amount;
                if (addonSlots[i].durability <= 0f)
                {
                    addonSlots[i].durability = 0f;
                    response.brokenModule = addon;
                }
                break;
            }
        }
        return response;
    }

    public bool hasFuel()
    {
        return currentFuel > 0f;
    }

    public void RemoveFuel(float amount)
    {
        currentFuel = Mathf.Max(0f, currentFuel - amount);
    }

    /// <summary>
    /// Burns batteries from the cargo to refill the tank, one fuel each, as many as there is room
    /// for (room rounded up). Returns how many were used; 0 when there were none.
    /// </summary>
    public int TryTakeFuelFromStorage()
    {
        int wanted = (int)System.Math.Ceiling(maxFuel - currentFuel);
        if (wanted <= 0)
            return 0;
        int taken = mainShipContainer.RemoveItem(FUEL_ITEM, wanted);
        currentFuel = Mathf.Min(maxFuel, currentFuel + taken);
        return taken;
    }

    public float getBaseConsumptionPerSecond()
    {
        return fuelConsumption;
    }

    /// <summary>
    /// The base consumption, lowered by the captain's economical skill.
    /// </summary>
    public float getFuelConsumptionPerSecond(Profile profile)
    {
        return fuelConsumption * (1f - profile.activeSession.captain.gameSkills.availableSkills[GameSkills.ECONOMICAL_SKILL_ID].getPercentageBasedOnLevelEffects());
    }

    /// <summary>
    /// Crew against the optimal crew, between 0.5 (undermanned) and 1; it scales the sailing speed.
    /// </summary>
    public float getPerformanceRatio()
    {
        return Mathf.Max(0.5f, Mathf.Min(1f, (float)crew / optimalCrew));
    }

    public int getMaxWaterStored()
    {
        return mainShipContainer.storageCapacity * WATER_PER_STORAGE_SLOT;
    }

    public int getWaterNeeded()
    {
        return getMaxWaterStored() - waterStored;
    }
}
