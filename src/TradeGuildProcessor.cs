using UnityEngine;

/// <summary>
/// Trade guild handler: Ash's story quests, the guild's mailbox and the letters that come to it.
/// </summary>
public class TradeGuildProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    public TradeGuildProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
    }

    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        BuildingProcessor.BuildingOptionList ol = new BuildingProcessor.BuildingOptionList(FormatTitle(this.tile), this.tile);
        Profile p = Profile.getInstance();
        if (MedicineQuestAvailable(tile, p))
        {
            AddQuestOffer(ol, QuestGenerator.GenerateAshMedicineQuest(tile.islandId, tile.tileId, p.activeSession));
        }
        if (SupplyChainQuestAvailable(tile, p))
        {
            AddQuestOffer(ol, QuestGenerator.GenerateAshIslandBuyQuest(tile.islandId, tile.tileId, p.activeSession));
        }
        TradeGuildTileStruct guild = tile as TradeGuildTileStruct;
        if (guild.hasMailbox)
        {
            AddNewMail(ol);
        }
        else if (MailboxWanted(p.activeSession))
        {
            ol.options.Add(new BuildingProcessor.BuildingOption(BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("install_mailbox"), new BuildingOption.Callback(() => {
                BuildingInteractionMenu.activeMenu.CloseMenu(new MenuManager.OnActionCallback(() => {
                    guild.InstallMailbox();
                    SingletonTemplate<ObserverEngine>.instance.SendGameMessage("mail", new ObserverEngine.ObserverMessage("mailbox_built"));
                }));
            })));
        }
        return ol;
    }

    /// <summary>
    /// The mailbox quest's current step asks for mailboxes in this guild's biome.
    /// </summary>
    private bool MailboxWanted(GameSession session)
    {
        QuestGenerator.MultiLayerQuest mbx = session.GetQuest("mbx");
        QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP_MAILXBOX_BUILDING step = mbx == null ? null : mbx.GetCurrentStep() as QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP_MAILXBOX_BUILDING;
        return step != null && session.currentMap.islands[tile.islandId].tiles[0].biome == step.targetBiome;
    }

    /// <summary>
    /// Ash's medicine quest (special index "med"): offered in the campaign until taken (flag "5"),
    /// when the map has the wise men to fetch the medicine from.
    /// </summary>
    public static bool MedicineQuestAvailable(IslandTileStruct tile, Profile p)
    {
        GameSession session = p.activeSession;
        return session.isCampaign() && !session.hasFlag("5") && session.GetQuest("med") == null
            && session.currentMap.getIslandsWithBuilding("ixnenex_wisemen", -1).Count > 0;
    }

    /// <summary>
    /// Ash's supply chain quest ("sck": buy a sand island and build on it): offered after the
    /// medicine quest is over, until taken (flag "0"), when the map has a sand pit island.
    /// </summary>
    public static bool SupplyChainQuestAvailable(IslandTileStruct tile, Profile p)
    {
        GameSession session = p.activeSession;
        return session.isCampaign() && session.hasFlag("5") && session.GetQuest("med") == null
            && !session.hasFlag("0") && session.GetQuest("sck") == null
            && session.currentMap.getIslandsWithBuilding("ixnenex_sandpit", -1).Count > 0;
    }

    public GameObject getDescriptor()
    {
        return NamedDescriptor(FormatTitle(this.tile));
    }
}
