using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Ships generated per type with their stats and module slots, and the modules' wear.</summary>
public class ShipTests
{
    public ShipTests()
    {
        TestWorld.Fresh();
    }

    [Fact]
    public void EveryTypeIsGeneratedWithItsStatsAndSlotsAndShowsItsModules()
    {
        // The starter and a zone ship in full (a zone ship counts its applicants from the negative end).
        ShipData starter = ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.STARTER);
        Assert.Equal((4, 1, 2, 4, 16), (starter.mainShipContainer.storageCapacity, starter.crew, starter.optimalCrew, starter.maxCrew, starter.maintenanceCost));
        Assert.Equal((0f, 3f, 0.22f, 1, 143, 45f), (starter.currentFuel, starter.maxFuel, starter.getBaseConsumptionPerSecond(), starter.addonSlotAmount, starter.shipPrice, starter.shipSpeed));
        ShipData red = ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.REDZONE);
        Assert.Equal((12, 0, 16, 32, 68, 100f, 5, 2940), (red.mainShipContainer.storageCapacity, red.crew, red.optimalCrew, red.maxCrew, red.maintenanceCost, red.maxFuel, red.addonSlotAmount, red.shipPrice));

        // The civil line holds more and costs more with its size.
        ShipData previous = null;
        foreach (ShipData.SHIP_TYPE type in Enum.GetValues(typeof(ShipData.SHIP_TYPE)))
        {
            ShipData ship = ShipGenerator.GenerateShip(type);
            Assert.True(ship.maxCrew > 0 && ship.maxFuel > 0 && ship.shipPrice > 0 && ship.shipSpeed > 0);
            if (type > ShipData.SHIP_TYPE.STARTER)
            {
                Assert.True(ship.mainShipContainer.storageCapacity > previous.mainShipContainer.storageCapacity, type + " holds no more than the smaller ship");
                Assert.True(ship.shipPrice > previous.shipPrice, type + " costs no more than the smaller ship");
            }
            previous = type >= ShipData.SHIP_TYPE.STARTER ? ship : null;
        }

        // The ship panels show each slot's module icon from UILookup; an empty slot shows NONE's.
        UILookup lookup = new GameObject("lookup").AddComponent<UILookup>();
        Sprite sails = (Sprite)Resources.Load("icons/sails", typeof(Sprite));
        Sprite empty = (Sprite)Resources.Load("icons/empty", typeof(Sprite));
        lookup.moduleSprites = new[]
        {
            new UILookup.ShipModuleSprite { addon = ShipData.SHIP_ADDON.NONE, sprite = empty },
            new UILookup.ShipModuleSprite { addon = ShipData.SHIP_ADDON.SAILS, sprite = sails },
        };
        ShipData medium = ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.MEDIUM);
        medium.InstallAddon(1, ShipData.SHIP_ADDON.SAILS);
        Assert.Equal(new[] { empty, sails, empty }, medium.addonSlots.Take(3).Select(s => UILookup.instance.GetModuleIcon(s.addon)));
        Assert.Null(UILookup.instance.GetModuleIcon(ShipData.SHIP_ADDON.SPYGLASS));
    }

    [Fact]
    public void ModulesWearBreakAndAreRepairedMostDamagedFirst()
    {
        ShipData ship = ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.MEDIUM);
        ShipData.ModuleUseResponse none = ship.takeModuleDurability(ShipData.SHIP_ADDON.SCYTHES, 0.5f);
        Assert.False(none.modulefound);
        Assert.Equal(ShipData.SHIP_ADDON.NONE, none.brokenModule);

        // Two scythes (not unique): wear goes to the first working one, and it breaks at 0.
        ship.InstallAddon(0, ShipData.SHIP_ADDON.SCYTHES);
        ship.InstallAddon(2, ShipData.SHIP_ADDON.SCYTHES);
        ship.InstallAddon(3, ShipData.SHIP_ADDON.SAILS);
        Assert.False(ship.ModuleNeedsRepairs());
        ShipData.ModuleUseResponse worn = ship.takeModuleDurability(ShipData.SHIP_ADDON.SCYTHES, 0.6f);
        Assert.True(worn.modulefound);
        Assert.Equal(ShipData.SHIP_ADDON.NONE, worn.brokenModule);
        ShipData.BrokenModuleObj broke = ship.takeModuleDurability(ShipData.SHIP_ADDON.SCYTHES, 0.6f);
        Assert.Equal(ShipData.SHIP_ADDON.SCYTHES, broke.brokenModule);
        Assert.Equal(0f, ship.addonSlots[0].durability);
        Assert.Equal(1f, ship.addonSlots[2].durability);

        // The broken one stays installed but no longer counts as working; the second takes the next use.
        Assert.True(ship.hasAddon(ShipData.SHIP_ADDON.SCYTHES));
        ship.takeModuleDurability(ShipData.SHIP_ADDON.SCYTHES, 0.25f);
        Assert.Equal(0.75f, ship.addonSlots[2].durability, 3);
        ship.takeModuleDurability(ShipData.SHIP_ADDON.SCYTHES, 1f);
        Assert.False(ship.hasAddon(ShipData.SHIP_ADDON.SCYTHES));
        Assert.True(ship.hasAddon(ShipData.SHIP_ADDON.SCYTHES, true));
        Assert.False(ship.takeModuleDurability(ShipData.SHIP_ADDON.SCYTHES, 0.1f).modulefound);

        // Repairs go to the most damaged module, capped at whole; the sails never needed any.
        ship.addonSlots[2].durability = 0.5f;
        Assert.True(ship.ModuleNeedsRepairs());
        Assert.True(ship.RestoreMostDamagedAddon(2));
        Assert.Equal(0.2f, ship.addonSlots[0].durability, 3);
        Assert.Equal(0.5f, ship.addonSlots[2].durability, 3);
        ship.RestoreMostDamagedAddon(10);
        ship.RestoreMostDamagedAddon(10);
        Assert.Equal(new[] { 1f, 1f, 1f }, new[] { ship.addonSlots[0].durability, ship.addonSlots[2].durability, ship.addonSlots[3].durability });
        Assert.False(ship.RestoreMostDamagedAddon(1));
    }
}
