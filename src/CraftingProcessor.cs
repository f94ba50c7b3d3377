/*
 * Gives each crafting building one on/off switch per good, bound to that tile's own bool fields by
 * closures made in the constructor. The menu lists one option per switch, labelled with its
 * current state. Choosing one flips the bool and rebuilds the whole list, because each label is a
 * fixed string made when the list is built.
 */
using System;
using UnityEngine;

/// <summary>
/// Handler of the crafting buildings (lumber mill, oven, forge, alchemist, tool workshop): each of the building's
/// goods can be switched on and off, as the windmill's are.
/// </summary>
public class CraftingProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    /// <summary>
    /// One switchable good: its key, and how to read and set its switch on the tile.
    /// </summary>
    private class Product
    {
        /// <summary>
        /// Translation key of the good, used both for its label and for its switch.
        /// </summary>
        public string key;
        /// <summary>
        /// Reads the tile's current switch for this good.
        /// </summary>
        public Func<bool> isOn;
        /// <summary>
        /// Writes the tile's switch for this good.
        /// </summary>
        public Action<bool> set;

        public Product(string _key, Func<bool> _isOn, Action<bool> _set)
        {
            key = _key;
            isOn = _isOn;
            set = _set;
        }
    }

    private Product[] products;

    public CraftingProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        // The match binds the cast tile to a local that each lambda captures, so the getters and
        // setters act on that same tile object. Any other struct type leaves products null.
        switch (relatedStruct)
        {
            case LumberMillTileStruct mill: products = new[] { new Product("res_lumber", () => mill.lumberProductionTurnedOn, on => mill.lumberProductionTurnedOn = on) }; break;
            case OvenTileStruct oven: products = new[] { new Product("res_brick", () => oven.brickProductionOn, on => oven.brickProductionOn = on), new Product("res_bread", () => oven.breadProductionOn, on => oven.breadProductionOn = on) }; break;
            case ForgeTileStruct forge: products = new[] { new Product("res_iron_ingot", () => forge.ingotProductionOn, on => forge.ingotProductionOn = on), new Product("res_glass", () => forge.glassProductionOn, on => forge.glassProductionOn = on) }; break;
            case AlchemistTileStruct alchemist: products = new[] { new Product("res_medicine", () => alchemist.medicineProductionOn, on => alchemist.medicineProductionOn = on), new Product("res_apple_juice", () => alchemist.appleJuiceProductionOn, on => alchemist.appleJuiceProductionOn = on) }; break;
            case ToolWorkshopTileStruct workshop: products = new[] { new Product("res_bottle", () => workshop.bottleProductionOn, on => workshop.bottleProductionOn = on), new Product("res_gear", () => workshop.gearProductionOn, on => workshop.gearProductionOn = on) }; break;
        }
    }

    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        BuildingProcessor.BuildingOptionList ol = new BuildingProcessor.BuildingOptionList(FormatTitle(this.tile), this.tile);
        foreach (Product product in products)
        {
            // The label joins the translated good name with the translated "on" or "off" state,
            // read at the moment the list is built.
            ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.TRADE, string.Format(TranslationHandler.Translate("production_status"), TranslationHandler.Translate(product.key), TranslationHandler.Translate(product.isOn() ? "on" : "off")), new BuildingOption.Callback(() => {
                // The flip is followed by a fresh list from getBuildingOptions, since the old
                // labels still show the previous state.
                product.set(!product.isOn());
                BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions());
            })));
        }
        return ol;
    }

    public GameObject getDescriptor()
    {
        GameObject ob = IxnenexPoolManager.Create((GameObject)Resources.Load("buildinginfo/genericProductionBuildingDisplay", typeof(GameObject)), Vector3.zero, Quaternion.identity);
        // The pooled generic production display shows the title and the goods the tile reports,
        // not the on/off switches.
        ob.GetComponentInChildren<ProductionBuildingDisplay>().Init(FormatTitle(this.tile), tile.getGoodsProduced());
        return ob;
    }
}
