/// <summary>
/// Saved state of one quest. A struct, so a fresh quest's data can be filled in without creating it.
/// </summary>
public struct QuestData
{
	public QuestConfig config;
	public QuestRewards rewards;
	public int currentAmount;
	public bool completed;
	public int numInSet;
}
