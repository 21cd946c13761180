/*
 * Works out whether the running player came from a cloud build by trying to load a manifest text
 * asset from Resources as soon as an instance is constructed. When that asset is absent, the build
 * number, time and commit fields get fixed local placeholder values. When it is present, its text
 * is written to the log. PlatformVersionSuffix gives iOS and Android players a short suffix, and
 * every other platform an empty one.
 */
using UnityEngine;

public class BuildInfo
{
    public bool IsCloudBuild;
    public string BuildNumber;
    public System.DateTime BuildTime;
    public string CommitID;

    /// <summary>
    /// Initializes a new instance of the <see cref="BuildInfo"/> class.
    /// </summary>
    public BuildInfo()
    {
        UpdateBuildInfo();
    }

    private void UpdateBuildInfo()
    {
        var manifest = Resources.Load<TextAsset>("UnityCloudBuildManifest.json");

        IsCloudBuild = manifest != null;

        if (!IsCloudBuild)
        {
            BuildNumber = "manual";
            BuildTime = System.DateTime.Now;
            CommitID = "0";
        }
        else
        {
            Debug.Log("build manifest:\n" + manifest.text);
        }
    }

    public string PlatformVersionSuffix
    {
        get
        {
            return Application.platform == RuntimePlatform.IPhonePlayer ? ".i" : Application.platform == RuntimePlatform.Android ? ".g" : string.Empty;
        }
    }
}

internal class BuildManifest
{
    public string buildNumber = "99";

    public string scmCommitId = "abc999";

    public string buildStartTime = "2014-12-08T17:17:12.000Z";
}
