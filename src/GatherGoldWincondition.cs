/*
 * Describes the gold-gathering goal. Its menu constructor lists a target for each game length, and
 * its progress text shows the current amount against the target, or only the target once the goal
 * is won. It names no target island, so the base returns -1.
 */
using System.Collections.Generic;
using UnityEngine;

public class GatherGoldWincondition : Wincondition
{
    /// <summary>
    /// The mode as the new-game menu lists it, with a target for each length.
    /// </summary>
    public GatherGoldWincondition() : base(ConditionType.GET_RICH, new List<KeyValuePair<ConditionLength, int>>
        {
            new KeyValuePair<ConditionLength, int>(ConditionLength.SHORT, 5000),
            new KeyValuePair<ConditionLength, int>(ConditionLength.MEDIUM, 10000),
            new KeyValuePair<ConditionLength, int>(ConditionLength.LONG, 15000),
            new KeyValuePair<ConditionLength, int>(ConditionLength.VERY_LONG, 25000)
        })
    {
    }

    /// <summary>
    /// The campaign builds this goal with 15000 through this constructor.
    /// </summary>
    public GatherGoldWincondition(int targetAmount, bool _revealed) : base(ConditionType.GET_RICH, targetAmount, _revealed)
    {
    }

    public override string getProgress(GameSession session)
    {
        if (this.triggered)
            return string.Format(TranslationHandler.Translate("gold_goal_progress_done"), targetProgress);
        return string.Format(TranslationHandler.Translate("gold_goal_progress") , progress, targetProgress);
    }
}
