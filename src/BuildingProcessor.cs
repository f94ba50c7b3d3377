using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The base of a building's menu handler: the tile it serves, its title, and the quests that
/// can be handed in there.
/// </summary>
public abstract class BuildingProcessor
{
    /// <summary>
    /// What a building's menu asks of its handler.
    /// </summary>
    public interface BuildingInteractor
    {
        BuildingOptionList getBuildingOptions();
        GameObject getDescriptor();
    }

    /// <summary>
    /// One line of a building's menu: an icon, a text, what a press does and what hovering
    /// explains. A line marked as a label only shows its text.
    /// </summary>
    public class BuildingOption
    {
        public enum ICON_TYPE { TRADE, TALK, QUEST, WATER }

        public delegate void Callback();
        public delegate void HoverCallback();

        public ICON_TYPE icon;
        public string text;
        public Callback callback;
        public HoverCallback hoverCallback;
        public bool labelOnly;

        public BuildingOption(ICON_TYPE _icon, string _text, Callback _callback, HoverCallback _hoverCallback = null, bool _labelOnly = false)
        {
            icon = _icon;
            text = _text;
            callback = _callback;
            hoverCallback = _hoverCallback;
            labelOnly = _labelOnly;
        }
    }

    /// <summary>
    /// A building's menu. It starts with a line for each quest that can be handed in at the
    /// tile; the handler adds the building's own lines after them.
    /// </summary>
    public class BuildingOptionList
    {
        public string title;
        public List<BuildingOption> options = new List<BuildingOption>();

        public BuildingOptionList(string _title, IslandTileStruct _tile)
        {
            title = _title;
            Profile p = Profile.getInstance();
            List<QuestGenerator.Quest> quests = p.activeSession.GetQuest(_tile.islandId, _tile.tileId);
            if (quests == null)
            {
                return;
            }
            foreach (QuestGenerator.Quest quest in quests)
            {
                if (quest.CanComplete(p) != QuestGenerator.Quest.COMPLETION_STATUS.NONE)
                {
                    options.Add(new BuildingOption(BuildingOption.ICON_TYPE.QUEST, quest.GetName(), () => HandIn(quest)));
                }
            }
        }

        /// <summary>
        /// A multi-step quest moves on by one step; a finished quest is completed and pays its
        /// gold, guild tickets and experience. A multi-step quest's step is animated here first;
        /// its dialogue and reward item follow.
        /// </summary>
        private static void HandIn(QuestGenerator.Quest quest)
        {
            Profile p = Profile.getInstance();
            QuestGenerator.MultiLayerQuest ml = quest as QuestGenerator.MultiLayerQuest;
            QuestAnimator.AnimateQuestStage(quest);
            if (quest.CanComplete(p) == QuestGenerator.Quest.COMPLETION_STATUS.COMPLETE_CURRENT_STEP)
            {
                ml.CompleteStep(p);
                QuestAnimator.OnQuestStepProcessor(ml.specialIndex, ml.currentStep - 1);
            }
            else
            {
                quest.Complete(p);
                p.activeSession.resources.ChangeMoneyBy(quest.goldReward);
                p.activeSession.resources.ChangeResourceBy(ResourceHolder.RESOURCE_TYPE.GUILD_TICKET, -quest.ticketReward);
                p.activeSession.captain.captainExp.GainExp(quest.expReward);
                if (ml != null)
                {
                    QuestAnimator.OnQuestOverProcessor(ml.specialIndex);
                }
            }
            BuildingInteractionMenu.activeMenu.CloseMenuNoCallback();
        }
    }

    public IslandTileStruct tile;

    public BuildingProcessor(IslandTileStruct relatedStruct)
    {
        tile = relatedStruct;
    }

    /// <summary>
    /// The building's name and its level, counted from 1.
    /// </summary>
    public static string FormatTitle(IslandTileStruct tile)
    {
        return string.Format(TranslationHandler.Translate("building_title_level"), TranslationHandler.Translate(tile.buildingType), tile.buildingLevel + 1);
    }

    /// <summary>
    /// Shows what the hovered line does and what comes of it.
    /// </summary>
    public void ExplainAction(string action, string description)
    {
        BuildingInteractionMenu.activeMenu.Explain(action, description);
    }

    /// <summary>
    /// Wild goods can be scouted on islands the player does not own; the player's own buildings are worked with
    /// the ship's tools.
    /// </summary>
    public bool canScout()
    {
        return Profile.getInstance().activeSession.currentMap.islands[tile.islandId].ownership != IslandMapStruct.Ownership.ByPlayer;
    }

    /// <summary>
    /// Scouted goods can be gathered while some are left and today's action is free; otherwise a line says why not.
    /// </summary>
    public bool scoutingValidityPassed(BuildingOptionList ol, ResourceContainer scouted)
    {
        if (Profile.getInstance().activeSession.dailyActionTaken)
        {
            return Refuse(ol, TranslationHandler.Translate("daily_action_taken"));
        }
        if (scouted.IsEmpty())
        {
            return Refuse(ol, TranslationHandler.Translate("nothing_left_to_gather"));
        }
        return true;
    }

    /// <summary>
    /// Working the building takes today's action and the ship's module; otherwise a line says why not.
    /// </summary>
    public bool craftingValidityPassed(BuildingOptionList ol, string resource, ShipData.SHIP_ADDON module)
    {
        if (Profile.getInstance().activeSession.dailyActionTaken)
        {
            return Refuse(ol, TranslationHandler.Translate("daily_action_taken"));
        }
        if (!Profile.getInstance().activeSession.getPlayerShip().hasAddon(module))
        {
            return Refuse(ol, string.Format(TranslationHandler.Translate("module_missing"), TranslationHandler.Translate(ShipData.MODULE_PURCHASE_REQUIREMENTS[module].name)));
        }
        return true;
    }

    /// <summary>
    /// A line offering the quest, while the journal has room for it; a press shows the quest offer window.
    /// </summary>
    public static void AddQuestOffer(BuildingOptionList ol, QuestGenerator.Quest quest)
    {
        if (quest != null && Profile.getInstance().activeSession.CanAddQuest())
        {
            ol.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.QUEST, quest.GetName(), () => BuildingInteractionMenu.activeMenu.CloseMenu(() => LocalMapScene.instance.questOfferWindow.Show(quest))));
        }
    }

    /// <summary>
    /// A line for the oldest unread letter, if there is one; a press shows it.
    /// </summary>
    public static void AddNewMail(BuildingOptionList ol)
    {
        Mail mail = Profile.getInstance().activeSession.getNewMail();
        if (mail != null)
        {
            ol.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TALK, TranslationHandler.Translate("read_new_letter"), () => BuildingInteractionMenu.activeMenu.CloseMenu(() => LocalMapScene.instance.letterDisplay.Show(mail))));
        }
    }

    /// <summary>
    /// An info card that only names the building.
    /// </summary>
    public static GameObject NamedDescriptor(string name)
    {
        GameObject ob = IxnenexPoolManager.Create((GameObject)Resources.Load("buildinginfo/genericBuilding", typeof(GameObject)), Vector3.zero, Quaternion.identity);
        ob.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = name;
        return ob;
    }

    private static bool Refuse(BuildingOptionList ol, string reason)
    {
        ol.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, reason, null, null, true));
        return false;
    }

    /// <summary>
    /// Closes the menu, then moves what fits of the scouted goods into the ship's hold; that takes today's action.
    /// </summary>
    public void StartExplorationGathering(ResourceContainer scouted)
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(() =>
        {
            GameSession session = Profile.getInstance().activeSession;
            scouted.MoveItems(session.getPlayerShip().mainShipContainer);
            session.dailyActionTaken = true;
        });
    }
}
