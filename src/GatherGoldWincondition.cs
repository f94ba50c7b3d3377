using UnityEngine;

/// <summary>
/// Win by collecting targetProgress gold; progress holds the gold counted so far.
/// </summary>
public class GatherGoldWincondition : Wincondition
{
    public GatherGoldWincondition(int targetAmount, bool _revealed) : base(ConditionType.GET_RICH, targetAmount, _revealed)
    {
    }

    /// <summary>
    /// The finished text shows only the target.
    /// </summary>
    public override string getProgress(GameSession session)
    {
        if (this.triggered)
            return string.Format(TranslationHandler.Translate("gold_goal_progress_done"), targetProgress);
        return string.Format(TranslationHandler.Translate("gold_goal_progress") , progress, targetProgress);
    }
}
