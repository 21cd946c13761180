/// <summary>
/// Sources of match score; the names key MatchStats' score by type.
/// </summary>
public enum ScoreType
{
	Enemies,
	Treasure
}
