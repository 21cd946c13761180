/// <summary>
/// Customization item types; names equal the config item types. The first is the tab shown first.
/// </summary>
public enum CustomizeItemCategory
{
	sword,
	trail
}
