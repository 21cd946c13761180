/*
 * Holds per-install identity and build metadata. On first run the constructor creates and saves a
 * random user ID and the install version. It records the first user ID as OriginalUserID once, and
 * fills the build fields from a Unity Cloud Build manifest resource or from fixed local values.
 * User IDs and the install version live in PlayerPrefs, so they persist across launches.
 * UserIDOverwritten reports the old and new ID when OverwriteUserID replaces an existing ID.
 */
using System;

using UnityEngine;

using LitJson;

using Semver;

using PreviousUserIDOverwrittenCallback = System.Action<string, string>; 

public class InstanceInfo
{
    /// <summary>
    /// Last ID replaced by the UserID setter; it is used to replay that change to handlers that
    /// subscribe later.
    /// </summary>
    private string previousUserID = null;

    public static readonly string PlatformIndependentVersion = CurrentBundleVersion.version;

    private static readonly string c_UIDKey = "phantasm-uid";
    private static readonly string c_originalUIDKey = "original-uid";
    private static readonly string c_installVersionKey = "phantasm-install-version";

    #region events
    
    private PreviousUserIDOverwrittenCallback userIDOverwrittenCallbacks;
    public event PreviousUserIDOverwrittenCallback UserIDOverwritten
    {
        // A handler added after an overwrite is called at once with the previous and current ID,
        // so it does not miss a change made before it subscribed.
        add
        {
            userIDOverwrittenCallbacks += value;

            bool hasPreviousUserID = !string.IsNullOrEmpty(previousUserID);
            if (hasPreviousUserID && value != null)
            {
                value(previousUserID, UserID);
            }
        }
        remove
        {
            userIDOverwrittenCallbacks -= value;
        }
    }

    #endregion

    #region inspectorious
    public string UserID
    {
        get
        {
            return PlayerPrefs.GetString(c_UIDKey, null);
        }
        private set
        {
            // The old value must be read before SetString; on first install it is empty, so no
            // callback fires.
            previousUserID = UserID;
            PlayerPrefs.SetString(c_UIDKey, value);
            bool hasPreviousUserID = !string.IsNullOrEmpty(previousUserID);
            if (hasPreviousUserID && userIDOverwrittenCallbacks != null)
            {
                userIDOverwrittenCallbacks(previousUserID, value);
            }
        }
    }

    /// <summary>
    /// Written only when empty, so it keeps the first ID of this install while UserID can change.
    /// </summary>
    public string OriginalUserID
    {
        get
        {
            return PlayerPrefs.GetString(c_originalUIDKey, null);
        }
        private set
        {
            PlayerPrefs.SetString(c_originalUIDKey, value);
        }
    }

    public void OverwriteUserID(string newUserID)
    {
        if (!string.IsNullOrEmpty(newUserID))
        {
            UserID = newUserID;
        }
        else
        {
            Debug.LogError("avoided writing empty user ID");
        }
    }

    public bool IsFirstInstall { get; private set; }
    public string Version { get; private set; }
    /// Firstinstallversion does not have a platform suffix for continuity
    public string PlatformIndependantInstallVersion
    {
        // Reading also migrates the stored value: one ending in a letter, such as 2.0g, is trimmed
        // to 2.0 and written back, so later reads return it unchanged.
        get
        {
            string version = PlayerPrefs.GetString(c_installVersionKey, string.Empty);
            bool hasPlatformSuffix = version.Length > 0 && Char.IsLetter(version[version.Length - 1]);
            if (hasPlatformSuffix)
            {
                version = version.Substring(0, version.Length - 1);
                PlayerPrefs.SetString(c_installVersionKey, version);
            }
            return version;
        }
    }
    public string InstallVersion { get { return PlatformIndependantInstallVersion + PlatformVersionSuffix; } }
    public string PlatformVersionSuffix
    {
        get
        {
            return
                Application.platform == RuntimePlatform.IPhonePlayer
                ? ".i"
                : Application.platform == RuntimePlatform.Android
                ? ".g"
                : string.Empty;
        }
    }

    public SemVersion SemanticVersion { get; private set; }

    public bool IsCloudBuild { get; private set; }

    public string BuildNumber { get; private set; }

    public DateTime BuildTime { get; private set; }

    public string CommitID { get; private set; }
    #endregion

    public InstanceInfo()
    {
        Phantasm.MachineIdGenerator = GUIDUtils.GenerateMachineID;

        string platformSuffix = PlatformVersionSuffix;

        Version = PlatformIndependentVersion + platformSuffix;
        SemanticVersion = SemVersion.Parse(PlatformIndependentVersion, SemVersionStyles.Any);

        IsFirstInstall = string.IsNullOrEmpty(UserID);
        if (IsFirstInstall)
        {
            UserID = Phantasm.GenerateRandomId();
            PlayerPrefs.SetString(c_installVersionKey, PlatformIndependentVersion);
            PlayerPrefs.Save();
        }
        if (string.IsNullOrEmpty(OriginalUserID))
        {
            OriginalUserID = UserID;
        }

        // Resources.Load returns null when the manifest asset is absent; that marks a local build
        // and selects the fixed build values.
        var buildManifestText = Resources.Load<TextAsset>("UnityCloudBuildManifest.json");
        IsCloudBuild = buildManifestText != null;
        if (!IsCloudBuild)
        {
            BuildNumber = "manual";
            BuildTime = DateTime.Now;
            CommitID = "0";
        }
        else
        {
            Debug.Log("build manifest:\n" + buildManifestText.text);
            var manifest = JsonMapper.ToObject<BuildManifest>(buildManifestText.text);
            // buildNumber is typed object so the JSON may hold a string or a number; ToString
            // handles both before the platform suffix is added.
            BuildNumber = manifest.buildNumber.ToString() + platformSuffix;
            BuildTime = DateTime.Parse(manifest.buildStartTime);
            CommitID = manifest.scmCommitId;
        }
    }

    class BuildManifest
    {
        public object buildNumber = "99";
        public string scmCommitId = "abc999";
        public string buildStartTime = "2014-12-08T17:17:12.000Z";
    }
}
