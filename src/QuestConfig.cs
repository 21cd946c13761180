/// <summary>
/// One quest's configured type, string parameters, rewards, conditionals and stage limits;
/// spawnChance defaults to 100.
/// </summary>
public class QuestConfig
{
    public int index { get; set; }
    public string questType;
    public string[] parameters;
    public PossibleRewards[] rewards;
    public QuestConditionals conditionals;
    public bool mustCompleteOnSingleGame;
    public string mustCompleteOnStage;
    public int spawnChance = 100;
}
