using UnityEngine;

public class AppStore : SingletonBehaviour<AppStore>
{
	/// <summary>
	/// Opens the game's page in the device's app store.
	/// </summary>
	public void OpenAppStore()
	{
		Application.OpenURL("https://play.google.com/store/apps/details?id=" + CurrentBundleVersion.bundleIdentifier);
	}
}
