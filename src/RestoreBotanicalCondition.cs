/*
 * Describes the goal of restoring a botanical building, with a target of a single step. The first
 * island holding that building supplies both the progress text and the target island id. Until
 * that island is visited, the text gives its direction from the capital.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class RestoreBotanicalCondition : Wincondition
{
    public const int MAX_BOTANICAL_PROGRESS = 1;
    
    public const int PROGRESS_IDX = 0; // not to be changed
    public const string BOTANICAL_CHANNEL = "botanical";
    public const string BOTANICAL_RESTORED_KEY = "br";
    
    /// <summary>
    /// There is no menu constructor with lengths; the target is always MAX_BOTANICAL_PROGRESS.
    /// </summary>
    public RestoreBotanicalCondition(bool _revealed) : base(ConditionType.PLANT_PLANTS, MAX_BOTANICAL_PROGRESS, _revealed)
    {
    }

    public override string getProgress(GameSession session)
    {
        List<IslandMapStruct> botanicalIsland = session.currentMap.getIslandsWithBuilding("ixnenex_botanical");

        if (botanicalIsland.Count > 0)
        {
            if (this.triggered)
                return TranslationHandler.Translate("botanical_progress_done");
            if (botanicalIsland[0].visited)
            {
                return String.Format(TranslationHandler.Translate("botanical_progress"), progress, targetProgress);
            }
            else
            {
                // Uses the lighthouse goal's direction text key.
                return String.Format(TranslationHandler.Translate("lighthouse_island_progress"),
                    session.currentMap.capitalIsland.RelativePositionOfOtherCoordinatesAgainstThisIsle(botanicalIsland[0].mapPos.x, botanicalIsland[0].mapPos.y));    
            }
        }
        return "Not found";
    }
    
    public override int GetTargetIslandId(GameSession session)
    {
        List<IslandMapStruct> botanicalIsland = session.currentMap.getIslandsWithBuilding("ixnenex_botanical");

        if (botanicalIsland != null && botanicalIsland.Count > 0)
        {
            return botanicalIsland[0].islandId;
        }

        return -1;
    }
}
