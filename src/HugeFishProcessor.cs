using UnityEngine;

/// <summary>
/// The huge fish island. Its name (Sam) is told in the fish's clarification dialogue, which sets
/// session flag "16". The captain feeds it the apples in the hold; each apple is one step of the
/// feed-the-monster goal.
/// </summary>
public class HugeFishProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    public const string NAME_REVEALED_FLAG = "16";

    public HugeFishProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
    }

    /// <summary>
    /// False without a session: the save slots describe a fish game before any game is active.
    /// </summary>
    public static bool NameRevealed(GameSession session)
    {
        return session != null && session.hasFlag(NAME_REVEALED_FLAG);
    }

    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        GameSession session = Profile.getInstance().activeSession;
        BuildingProcessor.BuildingOptionList ol = new BuildingProcessor.BuildingOptionList(TranslationHandler.Translate(NameRevealed(session) ? "sam_name" : tile.buildingType), this.tile);
        Wincondition goal = session.GetMajorGoal(Wincondition.ConditionType.FEED_THE_MONSTER);
        int apples = session.getPlayerShip().mainShipContainer.CountAmount("res_apple");
        if (goal != null && !goal.triggered && apples > 0)
        {
            ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.TRADE, string.Format(TranslationHandler.Translate("feed_fish"), apples), new BuildingOption.Callback(() => {
                BuildingInteractionMenu.activeMenu.CloseMenu(new MenuManager.OnActionCallback(() => {
                    int fed = session.getPlayerShip().mainShipContainer.RemoveItem("res_apple", apples);
                    goal.AddToProgress(fed);
                }));
            })));
        }
        return ol;
    }

    public GameObject getDescriptor()
    {
        return NamedDescriptor(TranslationHandler.Translate(tile.buildingType));
    }
}
