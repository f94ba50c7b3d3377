using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The island's screens opened as its buildings open them: ships, modules, the caravan office, quests and the
/// journal, skills, the mansion and the melody minigames.</summary>
public class IslandScreensTests
{
    static ResourceGatheringSceneControls Island(out GameSession session, int gold = 0)
    {
        session = TestWorld.NewGame(new GatherGoldWincondition(1000000, true));
        session.resources.ChangeMoneyBy(gold);
        Scenes.Load("MapScene");
        return ResourceGatheringSceneControls.instance;
    }

    static ShippingOfficeTileStruct Office(GameSession s)
    {
        var office = (ShippingOfficeTileStruct)BuildingProcessorFactory.CreateTileStruct("ixnenex_caravan_office", 0, s.islandId);
        s.currentMap.islands[s.islandId].AddTile(office);
        return office;
    }

    static int Gold(GameSession s) => s.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD);

    /// <summary>Answers the open dialog yes (or no) once it takes input, then lets its action run.</summary>
    static void Answer(bool yes = true)
    {
        EngineLoop.Run(15);
        if (yes)
        {
            ModalMenu.currentMenu.Confirm();
        }
        else
        {
            ModalMenu.currentMenu.Cancel();
        }
        EngineLoop.Run(30);
    }

    static string Toast() => ToastPanel.activeToastPanel.toastText.text;

    [Fact]
    public void ABoughtShipIsPaidAndTheOldOneSoldForFortyPercentOfItsPrice()
    {
        ResourceGatheringSceneControls rc = Island(out GameSession s, 100000);
        Office(s);
        ShipData old = s.getPlayerShip();
        ShipData sold = ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.MEDIUM);
        int gold = Gold(s);

        rc.shipPurchaseMenu.Show(old, new[] { sold });
        rc.shipPurchaseMenu.ConfirmPurchase();
        Answer();
        ShipPurchasedMenu bought = rc.shipPurchaseMenu.purchasedShipMenu;
        Assert.True(bought.gameObject.activeSelf);
        Assert.Equal(string.Format(TranslationHandler.Translate("sell_old_ship"), Mathf.RoundToInt(old.shipPrice * 0.4f)), bought.sellOldShipLabel.text);
        bought.SellOldShip();
        EngineLoop.Run(60);

        Assert.Equal(gold - sold.shipPrice + Mathf.RoundToInt(old.shipPrice * 0.4f), Gold(s));
        Assert.Equal(ShipData.SHIP_TYPE.MEDIUM, Profile.getInstance().activeSession.getPlayerShip().shipType);
        Assert.Equal("MapScene", TestWorld.loadedScene);
    }

    [Fact]
    public void AShipIsRefusedWithoutTheGoldAndTheNewOrOldOneCanBeParkedAtACaravanOffice()
    {
        ResourceGatheringSceneControls rc = Island(out GameSession s);
        ShipData old = s.getPlayerShip();
        ShipData[] ships = { ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.MEDIUM) };
        rc.shipPurchaseMenu.Show(old, ships);
        s.resources.ChangeMoneyBy(-Gold(s));
        rc.shipPurchaseMenu.ConfirmPurchase();
        Assert.Equal(TranslationHandler.Translate("cant_afford_ship"), Toast());
        Assert.Same(old, s.getPlayerShip());

        s.resources.ChangeMoneyBy(100000);
        ShippingOfficeTileStruct office = Office(s);
        rc.shipPurchaseMenu.ConfirmPurchase();
        Answer();
        rc.shipPurchaseMenu.purchasedShipMenu.CaravanNewShip();
        Assert.Same(old, s.getPlayerShip());
        Assert.Equal(ShipData.SHIP_TYPE.MEDIUM, office.availableShipList.Single().shipType);
        Assert.Equal(100000 - ships[0].shipPrice, Gold(s));

        rc.shipPurchaseMenu.Show(old, ships);
        rc.shipPurchaseMenu.ConfirmPurchase();
        Answer();
        rc.shipPurchaseMenu.purchasedShipMenu.CaravanOldShip();
        Assert.Equal(ShipData.SHIP_TYPE.MEDIUM, s.getPlayerShip().shipType);
        Assert.Same(old, office.availableShipList[1]);
    }

    static void Install(ShipModuleUpgradeMenu menu, ShipData.SHIP_ADDON addon)
    {
        menu.ChooseModule(0, 0);
        menu.moduleMenu.GetComponentsInChildren<UpgradePartButton>().Single(b => b.upgrade_key == addon).OnPress();
        Answer();
    }

    [Fact]
    public void AModuleFittedAtTheWorkshopTakesItsCostFromTheHold()
    {
        ResourceGatheringSceneControls rc = Island(out GameSession s);
        ResourceContainer hold = s.getPlayerShip().mainShipContainer;
        hold.Clear();
        hold.Add("res_lumber", 10, 100);
        hold.Add("res_dyes", 2, 100);

        rc.shipUpgradeMenu.Show(s.getPlayerShip(), new List<ShipData.SHIP_ADDON> { ShipData.SHIP_ADDON.NONE, ShipData.SHIP_ADDON.SAILS });
        EngineLoop.Run(15);
        Install(rc.shipUpgradeMenu, ShipData.SHIP_ADDON.SAILS);

        Assert.Equal(ShipData.SHIP_ADDON.SAILS, s.getPlayerShip().addonSlots[0].addon);
        Assert.Equal(2, hold.CountAmount("res_lumber"));
        Assert.Equal(0, hold.CountAmount("res_dyes"));
        Assert.Equal(TranslationHandler.Translate("module_sails"), rc.shipUpgradeMenu.slotMenu.rows[0][0].GetComponent<ExistingPartButton>().partName.text);
    }

    [Fact]
    public void AModuleIsRefusedWithoutItsGoodsOrWhenAUniqueOneIsFittedAndTheFreeModuleFlagPaysOnce()
    {
        ResourceGatheringSceneControls rc = Island(out GameSession s);
        s.getPlayerShip().mainShipContainer.Clear();
        rc.shipUpgradeMenu.Show(s.getPlayerShip(), new List<ShipData.SHIP_ADDON> { ShipData.SHIP_ADDON.SAILS });
        EngineLoop.Run(15);
        Install(rc.shipUpgradeMenu, ShipData.SHIP_ADDON.SAILS);
        Assert.Equal(TranslationHandler.Translate("cant_afford_upgrades"), Toast());
        Assert.Equal(ShipData.SHIP_ADDON.NONE, s.getPlayerShip().addonSlots[0].addon);

        s.flagList.Add("FM");
        Install(rc.shipUpgradeMenu, ShipData.SHIP_ADDON.SAILS);
        Assert.Equal(ShipData.SHIP_ADDON.SAILS, s.getPlayerShip().addonSlots[0].addon);
        Assert.False(s.hasFlag("FM"));

        s.flagList.Add("FM");
        Install(rc.shipUpgradeMenu, ShipData.SHIP_ADDON.SAILS);
        Assert.Equal(TranslationHandler.Translate("only_one_module_of_that_type_allowed"), Toast());
        Assert.True(s.hasFlag("FM"));
    }

    [Fact]
    public void TheCaravanOfficeSellsAShipForFortyPercentShowsItsStorageAndPlotsItsRoute()
    {
        ResourceGatheringSceneControls rc = Island(out GameSession s);
        ShippingOfficeTileStruct office = Office(s);
        office.AddShip(ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.MEDIUM));
        office.AddShip(ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.SMOL));
        ShipData kept = office.availableShipList[1];
        int gold = Gold(s);

        rc.shipFleetMenu.Show(office);
        EngineLoop.Run(15);
        ShipFleetMenuButton[] buttons = Object.FindObjectsOfType<ShipFleetMenuButton>();
        Assert.Equal(2, buttons.Length);
        buttons[0].OnClickSell();
        Answer();
        Assert.Equal(gold + Mathf.RoundToInt(ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.MEDIUM).shipPrice * 0.4f), Gold(s));
        Assert.Same(kept, office.availableShipList.Single());
        ShipFleetMenuButton left = Object.FindObjectsOfType<ShipFleetMenuButton>().Single();

        left.OnClickStorage();
        Assert.Contains(Object.FindObjectsOfType<ResourceContainerUI>(), ui => ui.currentContainer == kept.mainShipContainer);
        left.OnClickSetRoutes();
        EngineLoop.Run(30);
        Assert.True(rc.shipFleetMenu.map.gameObject.activeInHierarchy);
    }
}
