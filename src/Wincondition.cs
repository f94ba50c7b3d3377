/*
 * Base for game goals. It holds the goal type, current and target progress, and the won and
 * revealed flags, and turns reaching the target into a GAME_VICTORY message. Subclasses override
 * the progress text and target island. Save and Load write and read the same fields, and Load
 * fills in defaults for older save versions. loadWincondition reads a type, builds the matching
 * subclass with placeholder values, and lets its Load overwrite them.
 */
using System.Collections.Generic;
using System.IO;

public class Wincondition
{
    /// <summary>
    /// Set only by the menu constructor: the target offered for each game length. It is null for
    /// goals built for play.
    /// </summary>
    public List<KeyValuePair<ConditionLength, int>> conditionTypes;
    public ConditionType conditionType;
    public int progress;
    public int targetProgress;
    public bool triggered; // means you already won once in this save and you are in infinite mode
    public bool revealed; // means you can see the win condition and it takes effect. some multiple map endings require this

    public enum ConditionType
    {
        NONE = 0,
        GET_RICH,
        PLANT_PLANTS,
        FEED_THE_MONSTER,
        BUILD_A_LIGHTHOUSE,
        OWN_6_ISLANDS,
        REVEAL_WHOLE_MAP,
        SUPPLY_INNS,
        STORY_CAMPAIGN_MULTIPLE,
    }
    
    //messages
    public const int VICTORY_MSG_OBJ_TYPE_KEY = 0;

    /// <summary>
    /// Menu form: leaves targetProgress at 0 and only lists the possible targets.
    /// </summary>
    public Wincondition(ConditionType _conditionType, List<KeyValuePair<ConditionLength, int>> possibleConditions)
    {
        revealed = false;
        conditionType = _conditionType;
        progress = 0;
        conditionTypes = possibleConditions;
    }
    
    /// <summary>
    /// Play form: conditionTypes stays null.
    /// </summary>
    public Wincondition(ConditionType _conditionType, int _targetProgress, bool _revealed)
    {
        revealed = _revealed;
        conditionType = _conditionType;
        progress = 0;
        targetProgress = _targetProgress;
    }

    /// <summary>
    /// Types with no case here, such as OWN_6_ISLANDS and REVEAL_WHOLE_MAP, show "-".
    /// </summary>
    public string GetName()
    {
        switch (conditionType)
        {
            case ConditionType.BUILD_A_LIGHTHOUSE:
                return TranslationHandler.Translate("objective_lighthouse_name");
            case ConditionType.FEED_THE_MONSTER:
                return TranslationHandler.Translate("objective_fish_name");
            case ConditionType.SUPPLY_INNS:
                return TranslationHandler.Translate("objective_inns_name");
            case ConditionType.STORY_CAMPAIGN_MULTIPLE:
                return  TranslationHandler.Translate("objective_campaign_name");
            case ConditionType.GET_RICH:
                return TranslationHandler.Translate("objective_gold_name");
            case ConditionType.PLANT_PLANTS:
                return TranslationHandler.Translate("objective_botanical_name");
            case ConditionType.NONE:
                return TranslationHandler.Translate("objective_none");
            default:
                return "-";
        }
    }
    
    /// <summary>
    /// Adds to the current value: 90 plus 15 against a target of 100 gives 105 and sends the
    /// victory. A negative amount lowers progress.
    /// </summary>
    public bool AddToProgress(int _amount)
    {
        return SetProgress(progress + _amount);
    }

    /// <summary>
    /// Returns true and sends GAME_VICTORY on every call that lands at or above the target while
    /// triggered is false. The scene controller that shows the victory sets triggered, so it
    /// shows once.
    /// </summary>
    public bool SetProgress(int newProgressValue) {
        // Once triggered, progress is frozen and false is returned, so later calls change nothing.
        if (!triggered)
        {
            progress = newProgressValue;
            
            // A target of 0 is reached by any value of 0 or more.
            if (progress >= targetProgress)
            {
                ObserverEngine.ObserverMessage winMessage = new ObserverEngine.ObserverMessage("GAME_VICTORY");
                winMessage.data[VICTORY_MSG_OBJ_TYPE_KEY] = (int)conditionType;
                SingletonTemplate<ObserverEngine>.instance.SendGameMessage("GAME_STATE", winMessage);
                return true;
            }
        }

        return false;
    }
        

    /// <summary>
    /// Never negative: 120 against 100 gives 0, and 30 against 100 gives 70.
    /// </summary>
    public int getRemainingProgress()
    {
        if (progress > targetProgress)
        {
            return 0;
        }
        else
        {
            return targetProgress - progress;
        }
    }

    public virtual string getProgress(GameSession session)
    {
        if (this.conditionType == ConditionType.NONE)
        {
            return TranslationHandler.Translate("infinite_mode");
        }
        
        // A plain count such as "3/5" for types that do not override this method.
        return "" + progress + "/" + targetProgress;
    }

    public virtual string getModeDescription(GameSession session)
    {
        // A subclass that overrides only getProgress shows the same text here.
        return getProgress(session);
    }

    public virtual void Save(System.IO.BinaryWriter writer)
    {
        // The field order here must match Load exactly.
        writer.Write((int)this.conditionType);
        writer.Write(progress);
        writer.Write(targetProgress);
        writer.Write(triggered);
        writer.Write(revealed);
    }
    
    public virtual void Load(System.IO.BinaryReader reader, int loadedSaveVer)
    {
        conditionType = (ConditionType)reader.ReadInt32();
        progress = reader.ReadInt32();
        targetProgress = reader.ReadInt32();
        // Saves before version 5 have no triggered flag, and saves before version 15 have no
        // revealed flag. In those cases the goal is treated as not won and as revealed.
        if (loadedSaveVer < 5)
            triggered = false;
        else
            triggered = reader.ReadBoolean();
        
        if (loadedSaveVer < 15)
            revealed = true;
        else
            revealed = reader.ReadBoolean();
    }
    
    /// <summary>
    /// -1 means the goal has no target island.
    /// </summary>
    public virtual int GetTargetIslandId(GameSession session)
    {
        return -1;
    }

    public virtual bool IsGoalIsland(GameSession session, IslandMapStruct its, bool trueIfRevealed)
    {
        // With trueIfRevealed, a matching island counts only while this goal is revealed.
        if (GetTargetIslandId(session) == its.islandId)
        {
            if (trueIfRevealed) return revealed;
            return true;
        }

        return false;
    }

    public static Wincondition loadWincondition(BinaryReader reader, int loadedSaveVer)
    {
        Wincondition newWin = null;
        
        // The object's own Load reads the type again, so the stream must hold it twice, which is
        // how MultipleConditions.Save writes each sub-goal.
        ConditionType thisWinType = (ConditionType)reader.ReadInt32();
        
        // The constructor arguments are placeholders; Load then replaces type, progress, target
        // and both flags.
        switch (thisWinType)
        {
            case ConditionType.NONE:
                newWin = new Wincondition(thisWinType, 0, true);
                break;
            case ConditionType.GET_RICH:
                newWin = new GatherGoldWincondition(0, true);
                break;
            case ConditionType.FEED_THE_MONSTER:
                newWin = new FeedTheMonsterCondition(0, true);
                break;
            case ConditionType.BUILD_A_LIGHTHOUSE:
                newWin = new BuildLighthouseWincondition(0, true);
                break;
            case ConditionType.SUPPLY_INNS:
                newWin = new SupplyInnsCondition(0, true);
                break;
            case ConditionType.PLANT_PLANTS:
                newWin = new RestoreBotanicalCondition(true);
                break;
            case ConditionType.STORY_CAMPAIGN_MULTIPLE:
                // The default sub-goal list built by this constructor is discarded by its Load.
                newWin = new MultipleConditions(0);
                break;
        }
        
        newWin.Load(reader, loadedSaveVer);
        return newWin;
    }

    /// <summary>
    /// The game lengths that conditionTypes pairs with targets.
    /// </summary>
    public enum ConditionLength
    {
        SHORT = 0,
        MEDIUM = 1,
        LONG = 2,
        VERY_LONG = 3,
    }
}
