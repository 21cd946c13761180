/// <summary>
/// Unlock rules for a quest. Any threshold left at DEFAULT_INT is skipped, so only the rules that
/// were set apply.
/// </summary>
public class QuestConditionals
{
    /// <summary>
    /// Marks an unset threshold. Because of this, -1 can never be used as a real threshold. Not public, so the
    /// saved quest configs (LitJson writes public fields, static ones too) don't hold it.
    /// </summary>
    internal static readonly int DEFAULT_INT = -1;

    public string stageUnlocked;
    public string condition;
    public string[] parameters;

    // condition numbers
    public int maxRepelledWavesBiggerThan = DEFAULT_INT;
    public int maxRepelledWavesSmallerThan = DEFAULT_INT;
    public int maxRepelledWavesForThisStageBiggerThan = DEFAULT_INT;
    public int maxRepelledWavesForThisStageSmallerThan = DEFAULT_INT;

    /// <summary>
    /// Returns true only if every set rule passes. With nothing set, it always returns true.
    /// </summary>
    public bool conditionsMet(QuestConfig questConfig)
    {
        // The "BiggerThan" limits are exclusive. For example, a value of 5 requires the best
        // record to be at least 5, and a record of 4 fails.
        if (maxRepelledWavesBiggerThan != DEFAULT_INT && maxRepelledWavesBiggerThan > MetaGame.Instance.maxRepelledWaves)
        {
            return false;
        }

        // The "SmallerThan" limits are inclusive too. A value of 5 allows records up to 5.
        if (maxRepelledWavesSmallerThan != DEFAULT_INT && maxRepelledWavesSmallerThan < MetaGame.Instance.maxRepelledWaves)
        {
            return false;
        }

        // Uses the quest's own mustCompleteOnStage, so these per-stage limits depend on that
        // field.
        if (maxRepelledWavesForThisStageBiggerThan != DEFAULT_INT && maxRepelledWavesForThisStageBiggerThan > MetaGame.Instance.GetMaxRepelledWavesForStage(questConfig.mustCompleteOnStage))
        {
            return false;
        }

        if (maxRepelledWavesForThisStageSmallerThan != DEFAULT_INT && maxRepelledWavesForThisStageSmallerThan < MetaGame.Instance.GetMaxRepelledWavesForStage(questConfig.mustCompleteOnStage))
        {
            return false;
        }

        // A null stageUnlocked skips the unlock check.
        if (stageUnlocked != null && StageManager.IsStageAvailableAndUnlocked(stageUnlocked) == false)
        {
            return false;
        }

        return true;
    }
}
