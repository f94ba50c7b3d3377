using UnityEngine;

/// <summary>
/// Lighthouse handler for the lighthouse goal: the captain donates goods from the hold; each time the donation
/// covers a restoration step's cost, the step is paid from it and the goal's build progress rises by one. What is
/// left goes back to the hold.
/// </summary>
public class LighthouseProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    /// <summary>
    /// The goods one restoration step takes.
    /// </summary>
    public static readonly ResourceCostHint.ResourceCostRecord[] STEP_COSTS = new[]
    {
        new ResourceCostHint.ResourceCostRecord(20, ResourceCostHint.ResourceCostRecord.resType.item, "res_lumber"),
        new ResourceCostHint.ResourceCostRecord(10, ResourceCostHint.ResourceCostRecord.resType.item, "res_brick"),
        new ResourceCostHint.ResourceCostRecord(5, ResourceCostHint.ResourceCostRecord.resType.item, "res_glass"),
    };

    public LighthouseProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
    }

    /// <summary>
    /// The lighthouse goal while it is still to be reached, else null.
    /// </summary>
    private static Wincondition OpenGoal()
    {
        Wincondition goal = Profile.getInstance().activeSession.GetMajorGoal(Wincondition.ConditionType.BUILD_A_LIGHTHOUSE);
        return goal != null && !goal.triggered ? goal : null;
    }

    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        BuildingProcessor.BuildingOptionList ol = new BuildingProcessor.BuildingOptionList(FormatTitle(this.tile), this.tile);
        if (OpenGoal() != null)
        {
            ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("donate_goods"), new BuildingOption.Callback(() => {
                BuildingInteractionMenu.activeMenu.CloseMenu(new MenuManager.OnActionCallback(() => {
                    ResourceContainer donation = new ResourceContainer(TradePostTileStruct.CONTAINER_SIZE);
                    ResourceContainer hold = Profile.getInstance().activeSession.getPlayerShip().mainShipContainer;
                    LocalMapScene.instance.sceneControls.containerControls.OpenDonationExchange(hold, new Vector3(150, -200), new Vector3(600, -200), donation, () => Restore(donation, hold));
                }));
            })));
        }
        return ol;
    }

    /// <summary>
    /// Pays as many steps as the donation covers, up to the goal, then returns the rest to the hold.
    /// </summary>
    public static void Restore(ResourceContainer donation, ResourceContainer hold)
    {
        ResourceHolder purse = Profile.getInstance().activeSession.resources;
        Wincondition goal = OpenGoal();
        while (goal != null && ResourceCostHint.CanAfford(STEP_COSTS, purse, donation))
        {
            ResourceCostHint.Purchase(STEP_COSTS, purse, donation);
            if (goal.AddToProgress(1))
            {
                break;
            }
        }
        donation.MoveItems(hold);
    }

    public GameObject getDescriptor()
    {
        GameObject ob = IxnenexPoolManager.Create((GameObject)Resources.Load("buildinginfo/lighthouse", typeof(GameObject)), Vector3.zero, Quaternion.identity);
        ob.GetComponentInChildren<LighthouseInfoDisplay>().Init(FormatTitle(this.tile), OpenGoal() != null ? STEP_COSTS : null);
        return ob;
    }
}
