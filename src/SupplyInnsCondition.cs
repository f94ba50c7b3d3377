/*
 * Describes the goal of bringing inns to full trust. Its text first counts visited inn islands
 * against the target, then shows progress once enough inns are visited. RefreshProgress recounts
 * visited inns at maximum trust and passes that count to SetProgress, which can send the victory.
 * Every island with an inn counts as a goal island.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SupplyInnsCondition : Wincondition
{
    public const string SUPPLY_INNS_KEY = "INNS_SUPPLIED";
    
    /// <summary>
    /// The mode as the new-game menu lists it, with a target for each length.
    /// </summary>
    public SupplyInnsCondition() : base(ConditionType.SUPPLY_INNS, new List<KeyValuePair<ConditionLength, int>>
        {
            new KeyValuePair<ConditionLength, int>(ConditionLength.SHORT, 2),
            new KeyValuePair<ConditionLength, int>(ConditionLength.MEDIUM, 3),
            new KeyValuePair<ConditionLength, int>(ConditionLength.LONG, 4),
            new KeyValuePair<ConditionLength, int>(ConditionLength.VERY_LONG, 5)
        })
    {
    }

    public SupplyInnsCondition(int targetAmount, bool _revealed) : base(ConditionType.SUPPLY_INNS, targetAmount, _revealed)
    {
    }

    public override string getProgress(GameSession session)
    {
        List<IslandMapStruct> focusedInns = session.currentMap.getIslandsWithBuilding("ixnenex_inn");
        
        if (focusedInns.Count > 0)
        {
            if (this.triggered)
                return TranslationHandler.Translate("inn_progress_done");
            
            int visitedInns = 0;
            
            for (int i = 0; i < focusedInns.Count; i++)
            {
                if (focusedInns[i].visited)
                {
                    visitedInns++;
                }
            }

            // With a target of 4 and 3 visited inns, the text still asks the player to find inns;
            // at 4 it switches to the trust count.
            if (visitedInns >= targetProgress)
            {
                return String.Format(TranslationHandler.Translate("inn_progress"), progress, targetProgress);    
            }
            else
            {
                return String.Format(TranslationHandler.Translate("find_inns_island_progress"), visitedInns, targetProgress);    
            }
        }
        
        return "Not found";
    }

    /// <summary>
    /// Recomputes progress from scratch instead of adding to it, so a falling trust rating lowers
    /// progress. With no inn islands at all, progress is left unchanged.
    /// </summary>
    public void RefreshProgress(GameSession session)
    {
        List<IslandMapStruct> focusedInns = session.currentMap.getIslandsWithBuilding("ixnenex_inn");
        if (focusedInns.Count > 0)
        {
            int goodPrayerInns = 0;

            for (int i = 0; i < focusedInns.Count; i++)
            {
                if (focusedInns[i].visited)
                {
                    InnTileStruct innTileStruct = focusedInns[i].GetFirstTileWithType("ixnenex_inn") as InnTileStruct;
                    // An inn counts only at exactly the maximum rating.
                    if (innTileStruct.trustRating == InnTileStruct.TRUST_RATING_MAX)
                        goodPrayerInns++;
                }
            }
            
            SetProgress(goodPrayerInns);
        }
    }
    public override bool IsGoalIsland(GameSession session, IslandMapStruct its, bool trueIfRevealed)
    {
        // When only revealed goals are wanted, an inn island counts only if this goal is revealed.
        // The base id comparison is not used because any inn island is a goal.
        if (trueIfRevealed)
        {
            return revealed && its.HasTile("ixnenex_inn");    
        }
        return its.HasTile("ixnenex_inn");
    }
}
