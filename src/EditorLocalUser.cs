/// <summary>
/// The name a developer types in at boot to use real cloud saves from the editor.
/// </summary>
public static class EditorLocalUser
{
	public static string EditorUsername;
}
