/// <summary>
/// Identifier and version strings for the build.
/// </summary>
public  class CurrentBundleVersion{
	public readonly static  string bundleIdentifier = "com.veldenia.GiantSword"; 
	public static string version = "01.03.00";
}
