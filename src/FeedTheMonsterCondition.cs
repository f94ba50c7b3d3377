/*
 * Describes the goal of feeding a large fish building, tracked through the first island that has
 * one. The text gives that island's direction until it is visited, then the fed amount against the
 * target. The wording changes once the creature's name is revealed, and a fixed message replaces
 * it after the goal is won. That island's id is the goal's target.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class FeedTheMonsterCondition : Wincondition
{
    public const string FEED_CHANNEL = "monster";
    public const string FEED_MESSAGE_KEY = "apples";
    
    public const int APPLE_AMOUNT = 0;

    /// <summary>
    /// The mode as the new-game menu lists it, with a target for each length.
    /// </summary>
    public FeedTheMonsterCondition() : base(ConditionType.FEED_THE_MONSTER, new List<KeyValuePair<ConditionLength, int>>
        {
            new KeyValuePair<ConditionLength, int>(ConditionLength.SHORT, 400),
            new KeyValuePair<ConditionLength, int>(ConditionLength.MEDIUM, 800),
            new KeyValuePair<ConditionLength, int>(ConditionLength.LONG, 1200),
            new KeyValuePair<ConditionLength, int>(ConditionLength.VERY_LONG, 2000)
        })
    {
    }

    /// <summary>
    /// Used for a running game: conditionTypes stays null and targetAmount becomes targetProgress
    /// directly.
    /// </summary>
    public FeedTheMonsterCondition(int targetAmount, bool _revealed) : base(ConditionType.FEED_THE_MONSTER, targetAmount, _revealed)
    {
    }

    public override string getProgress(GameSession session)
    {
        // Only the first island found is used; without one, the untranslated "Not found" is
        // returned.
        List<IslandMapStruct> fishIslands = session.currentMap.getIslandsWithBuilding("ixnenex_hugefish");

        if (fishIslands.Count > 0)
        {
            if (this.triggered)
                return TranslationHandler.Translate("fish_goal_progress_done_new");
            if (fishIslands[0].visited)
            {
                // Whether the name is revealed is read from the profile's active session, not from
                // the session parameter.
                if (HugeFishProcessor.NameRevealed(Profile.getInstance().activeSession))
                {
                    return String.Format(TranslationHandler.Translate("fish_goal_progress_sam"), progress, targetProgress);
                }
                else
                {
                    return String.Format(TranslationHandler.Translate("fish_goal_progress"), progress, targetProgress );
                }
                
            }
            else
            {
                return String.Format(TranslationHandler.Translate("find_god_island_progress"),
                    session.currentMap.capitalIsland.RelativePositionOfOtherCoordinatesAgainstThisIsle(fishIslands[0].mapPos.x, fishIslands[0].mapPos.y));    
            }
        }
        return "Not found";
    }
    
    /// <summary>
    /// Gives -1 when no such island exists.
    /// </summary>
    public override int GetTargetIslandId(GameSession session)
    {
        List<IslandMapStruct> fishIslands = session.currentMap.getIslandsWithBuilding("ixnenex_hugefish");
        if (fishIslands != null && fishIslands.Count > 0)
        {
            return fishIslands[0].islandId;
        }

        return -1;
    }
}
