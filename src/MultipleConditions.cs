/*
 * Combines several goals into one campaign. It owns a list of sub-goals and forwards progress
 * text, target island and goal-island checks to the sub-goal at the selected index. Its mode
 * description counts the sub-goals that have been won. Save writes its own base fields, then the
 * index, then each sub-goal preceded by its type. Load rebuilds the list in that order through
 * Wincondition.loadWincondition.
 */
using System;
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Linq;

public class MultipleConditions : Wincondition
{
    public Wincondition currentlySelectedCondition;
    public List<Wincondition> allConditions;
    public int currentlySelectedConditionIndex;
    
    public const int MAX_LIGHTHOUSE_STEP_PROGRESS = 5;
    
    public const int PROGRESS_IDX = 0; // not to be changed
    public const string LIGHTHOUSE_CHANNEL = "lighthouse";
    public const string BUILD_PROGRESS_KEY = "buildprogress";
    
    /// <summary>
    /// The mode as the new-game menu lists it, with no length.
    /// </summary>
    public MultipleConditions() : base(ConditionType.STORY_CAMPAIGN_MULTIPLE, null)
    {
    }

    /// <summary>
    /// Builds the five campaign goals in a fixed order, and only the gold goal starts revealed.
    /// duration becomes this object's own targetProgress.
    /// </summary>
    public MultipleConditions(int duration) : base(ConditionType.STORY_CAMPAIGN_MULTIPLE, duration, true)
    {
        allConditions = new List<Wincondition>();
        allConditions.Add(new BuildLighthouseWincondition(MAX_LIGHTHOUSE_STEP_PROGRESS, false));
        allConditions.Add(new SupplyInnsCondition(4, false));
        allConditions.Add(new FeedTheMonsterCondition(800, false));
        allConditions.Add(new GatherGoldWincondition(15000, true));
        allConditions.Add(new RestoreBotanicalCondition(false));

        // With five goals, Count - 2 is index 3, the gold goal; adding or reordering goals changes
        // which goal this picks.
        currentlySelectedConditionIndex = allConditions.Count - 2; // select gold by default
    }

    public override string getProgress(GameSession session)
    {
        return allConditions[currentlySelectedConditionIndex].getProgress(session);
    }

    public override int GetTargetIslandId(GameSession session)
    {
        return allConditions[currentlySelectedConditionIndex].GetTargetIslandId(session);
    }

    public override string getModeDescription(GameSession session)
    {
        int triggeredConds = 0;
        for (int i = 0; i < allConditions.Count; i++)
        {
            if (allConditions[i].triggered)
            {
                triggeredConds++;
            }
        }

        // Gives the campaign name followed by won/total, such as "(2/5)" when two of five
        // sub-goals are triggered.
        return GetName() + " (" + triggeredConds + "/" + allConditions.Count + ")";
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        // The index is written before the list and read back first, so it must refer to a position
        // in the list saved after it.
        writer.Write(currentlySelectedConditionIndex);
        writer.Write(allConditions.Count);
        for (int i = 0; i < allConditions.Count; i++)
        {
            // The type goes ahead of each sub-goal because loadWincondition reads a type to choose
            // the class to build. The sub-goal's own Save writes its type again, and its Load
            // reads that second copy.
            writer.Write((int)allConditions[i].conditionType);
            allConditions[i].Save(writer);
        }
    }

    public override void Load(BinaryReader reader, int loadedSaveVer)
    {
        base.Load(reader, loadedSaveVer); // in this case should be never triggered
        currentlySelectedConditionIndex = reader.ReadInt32();
        int totalWincons = reader.ReadInt32();
        // Replaces the default list that the (0) constructor built when loadWincondition created
        // this object.
        allConditions = new List<Wincondition>();
        for (int i = 0; i < totalWincons; i++)
        {
            allConditions.Add(Wincondition.loadWincondition(reader, loadedSaveVer));
        }
    }

    public override bool IsGoalIsland(GameSession session, IslandMapStruct its, bool trueIfRevealed)
    {
        return allConditions[currentlySelectedConditionIndex].IsGoalIsland(session, its, trueIfRevealed);
    }
}
