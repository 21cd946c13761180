/// <summary>
/// What KeepState restores if the app dies while an ad plays; saved by name.
/// </summary>
public enum KeepStateTypes
{
	none,
	replaceQuest,
	freeShrine,
	gameContinue
}
