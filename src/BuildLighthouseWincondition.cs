/*
 * Describes a win goal tied to the first island that carries a lighthouse building. The progress
 * text gives a direction from the capital until that island is visited, then a step count, and a
 * fixed message once the goal is won. The same island's id is reported as the goal's target
 * island. progress, targetProgress and triggered come from the Wincondition base.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class BuildLighthouseWincondition : Wincondition
{
    public const int MAX_LIGHTHOUSE_STEP_PROGRESS = 5;
    
    public const int PROGRESS_IDX = 0; // not to be changed
    public const string LIGHTHOUSE_CHANNEL = "lighthouse";
    public const string BUILD_PROGRESS_KEY = "buildprogress";
    
    /// <summary>
    /// The mode as the new-game menu lists it, with no length.
    /// </summary>
    public BuildLighthouseWincondition() : base(ConditionType.BUILD_A_LIGHTHOUSE, null)
    {
    }

    /// <summary>
    /// maxBuildSteps becomes targetProgress; _revealed sets whether the base IsGoalIsland reports
    /// the island when only revealed goals are asked for.
    /// </summary>
    public BuildLighthouseWincondition(int maxBuildSteps, bool _revealed) : 
        base(ConditionType.BUILD_A_LIGHTHOUSE, maxBuildSteps, _revealed) { }

    public override string getProgress(GameSession session)
    {
        List<IslandMapStruct> lighthouseIslands = session.currentMap.getIslandsWithBuilding("ixnenex_lighthouse");

        // Only the first island in the list is used; with none found, the untranslated "Not found"
        // is returned.
        if (lighthouseIslands.Count > 0)
        {
            if (this.triggered)
                return TranslationHandler.Translate("lighthouse_island_progress_done");
            
            if (lighthouseIslands[0].visited)
            {
                return String.Format(TranslationHandler.Translate("lighthouse_progress"), progress, targetProgress, lighthouseIslands[0].name);
            }
            else
            {
                // Before a visit, the text holds the island's position relative to the capital
                // island instead of a count.
                return String.Format(TranslationHandler.Translate("lighthouse_island_progress"),
                    session.currentMap.capitalIsland.RelativePositionOfOtherCoordinatesAgainstThisIsle(lighthouseIslands[0].mapPos.x, lighthouseIslands[0].mapPos.y));    
            }
        }
        return "Not found";
    }


    /// <summary>
    /// Gives -1 when no lighthouse island exists.
    /// </summary>
    public override int GetTargetIslandId(GameSession session)
    {
        List<IslandMapStruct> lighthouseIslands = session.currentMap.getIslandsWithBuilding("ixnenex_lighthouse");
        if (lighthouseIslands != null && lighthouseIslands.Count > 0)
        {
            return lighthouseIslands[0].islandId;
        }

        return -1;
    }
}
