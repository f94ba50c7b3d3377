using System.Linq;
using UnityEngine;

/// <summary>
/// Post office handler: the uncle's story quests and gifts, and the letters that come for the captain.
/// </summary>
public class PostOfficeProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    public PostOfficeProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
    }

    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        BuildingProcessor.BuildingOptionList ol = new BuildingProcessor.BuildingOptionList(FormatTitle(this.tile), this.tile);
        Profile p = Profile.getInstance();
        if (p.activeSession.tutorialStep == GameSession.TUTORIAL_STEP.GET_GUILD_TASK_WAIT)
        {
            AddQuestOffer(ol, TutorialQuest(p.activeSession));
        }
        if (MailQuestAvailable(p))
        {
            AddQuestOffer(ol, QuestGenerator.GenerateMailboxQuest(tile.islandId, tile.tileId));
        }
        if (GrietteVisitQuestAvailable(p))
        {
            AddQuestOffer(ol, QuestGenerator.GenerateLastGrietteQuest(tile.islandId, tile.tileId));
        }
        if (NewspaperArticleQuestAvailable(p))
        {
            AddQuestOffer(ol, QuestGenerator.GenerateIraTalesQuest(tile.islandId, tile.tileId));
        }
        if (SeedAvailable(p))
        {
            ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("collect_seed"), new BuildingOption.Callback(() => {
                BuildingInteractionMenu.activeMenu.CloseMenu(new MenuManager.OnActionCallback(() => {
                    p.activeSession.flagList.Add("S1");
                    LocalMapScene.instance.itemMenu.Show(LocalMapScene.instance.itemMenu.seed1Sprite, null);
                }));
            })));
        }
        AddNewMail(ol);
        return ol;
    }

    /// <summary>
    /// The tutorial's task: bring wood, which the capital's trade post stocks, to the nearest other trade post that a
    /// full tank of the ship reaches, one that trades wood first so that what is left can be sold there; past the
    /// reach only when no post is in it. Null when the map has no other post.
    /// </summary>
    private QuestGenerator.Quest TutorialQuest(GameSession session)
    {
        Vector2 here = session.currentMap.islands[tile.islandId].mapPos;
        ShipData ship = session.getPlayerShip();
        float reach = ship.maxFuel / ship.getFuelConsumptionPerSecond(Profile.getInstance()) * ship.shipSpeed * ship.getPerformanceRatio();
        TradePostTileStruct post = session.currentMap.islands.Where(i => i.islandId != tile.islandId)
            .OrderBy(i => Vector2.Distance(here, i.mapPos))
            .Select(i => i.GetFirstTileWithType("ixnenex_tradepost") as TradePostTileStruct)
            .Where(t => t != null)
            .OrderBy(t => Vector2.Distance(here, session.currentMap.islands[t.islandId].mapPos) > reach)
            .ThenBy(t => !t.tradeableItems.Any(item => item.key == "res_wood"))
            .FirstOrDefault();
        return post == null ? null : QuestGenerator.GenerateFetchQuest(tile.islandId, tile.tileId, post.islandId, post.tileId, QuestGenerator.COMPLEXITY.BASIC,
            new[] { new ResourceContainer.StoredItem("res_wood", 5) });
    }

    /// <summary>
    /// The uncle's mailbox quest ("mbx"): offered in the campaign until it is done (flag "8").
    /// </summary>
    public static bool MailQuestAvailable(Profile p)
    {
        GameSession session = p.activeSession;
        return session.isCampaign() && !session.hasFlag("8") && session.GetQuest("mbx") == null;
    }

    /// <summary>
    /// The visit to the last Griette statue ("gr4"): offered once the other three statues are done
    /// (G1 to G3) and until the last one is (G4), when the map has it.
    /// </summary>
    public static bool GrietteVisitQuestAvailable(Profile p)
    {
        GameSession session = p.activeSession;
        return session.isCampaign() && session.hasFlag("G1") && session.hasFlag("G2") && session.hasFlag("G3")
            && !session.hasFlag("G4") && session.GetQuest("gr4") == null
            && session.currentMap.getIslandsWithBuilding("ixnenex_griette_musician", -1).Count > 0;
    }

    /// <summary>
    /// Ira's tales for the newspaper ("ira"): offered once the statues' stage is done (BD), until
    /// taken (flag "14").
    /// </summary>
    public static bool NewspaperArticleQuestAvailable(Profile p)
    {
        GameSession session = p.activeSession;
        return session.isCampaign() && session.hasFlag("BD") && !session.hasFlag("14") && session.GetQuest("ira") == null;
    }

    /// <summary>
    /// The post office's seed (flag "S1"): waiting once the mailbox quest is done.
    /// </summary>
    public static bool SeedAvailable(Profile p)
    {
        GameSession session = p.activeSession;
        return session.isCampaign() && session.hasFlag("8") && !session.hasFlag("S1");
    }

    public GameObject getDescriptor()
    {
        return NamedDescriptor(FormatTitle(this.tile));
    }
}
