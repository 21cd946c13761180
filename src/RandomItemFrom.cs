/// <summary>
/// Where a random item token is earned; names equal the config canBeEarnedAt strings.
/// </summary>
public enum RandomItemFrom
{
	quest,
	shrine
}
