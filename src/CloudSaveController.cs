using System;
using System.Collections;
using LitJson;
using Semver;
using UnityEngine;

/// <summary>
/// Keeps a copy of MetaGame's save in the signed-in player's cloud account. Once boot and sign-in
/// have settled it reports whether the cloud is available; on each account it first offers a cloud
/// save with more play time than the local one (loading it reboots the game), then uploads every
/// change of the local save.
/// </summary>
public class CloudSaveController : MonoBehaviour
{
	public enum AvailabilityState
	{
		unavailable,
		available
	}

	public enum DownloadStep
	{
		offered,
		declined,
		versionConflict,
		downloaded
	}

	public Action<AvailabilityState> Initialised;
	public Action<string> UploadAttempting;
	public Action<string> UploadCompleted;
	public Action<DownloadStep> DownloadProgressed;

	const string cloudFile = "metagame";

	class CloudSave
	{
		public string saveID;
		public string version;
		public double playtime;
		public string userID;
		public string save;
	}

	private IEnumerator Start()
	{
		GameManager game = GameManager.Instance;
		while (game.social == null || game.social.IsAuthenticationInProgress || FindObjectOfType<LoadingController>()) {
			yield return null;
		}
		if (Initialised != null) Initialised(Account() == null ? AvailabilityState.unavailable : AvailabilityState.available);

		string checkedAccount = null;
		string uploadedSaveID = null;
		while (true) {
			string account = Account();
			if (account != null && account != checkedAccount) {
				checkedAccount = account;
				string json = CloudStorage.Read(account, cloudFile);
				CloudSave cloud = json == null ? null : JsonMapper.ToObject<CloudSave>(json);
				uploadedSaveID = cloud == null ? null : cloud.saveID;
				if (cloud != null && cloud.saveID != MetaGame.Instance.SaveID && cloud.playtime > MetaGame.Instance.GetTotalPlaytime()) {
					// A save from a newer game stays untouched in the cloud, so syncing stops here.
					if (SemVersion.ComparePrecedence(SemVersion.Parse(cloud.version, SemVersionStyles.Any), game.info.SemanticVersion) > 0) {
						Progress(DownloadStep.versionConflict);
						UIManager.Instance.InstantiateDefaultPopup(Translator.Instance.Translate(Translator.TranslatorKeys.CloudSaveVersionConflict),
							Translator.Instance.Translate(Translator.TranslatorKeys.CloudSaveGoToStore), () => AppStore.Instance.OpenAppStore());
						yield break;
					}
					yield return StartCoroutine(OfferCloudSave(cloud));
				}
			} else if (account != null && MetaGame.Instance.SaveID != null && MetaGame.Instance.SaveID != uploadedSaveID) {
				uploadedSaveID = MetaGame.Instance.SaveID;
				Upload(account);
			}
			yield return null;
		}
	}

	private IEnumerator OfferCloudSave(CloudSave cloud)
	{
		Progress(DownloadStep.offered);
		ConfirmationPopup.Choice? choice = null;
		UIManager.Instance.InstantiateQuestionPopup(Translator.TranslatorKeys.CloudSaveQuestion, c => choice = c, false,
			Translator.TranslatorKeys.CloudSaveYes, Translator.TranslatorKeys.CloudSaveNo);
		while (choice == null) {
			yield return null;
		}
		if (choice != ConfirmationPopup.Choice.Yes) {
			// The local save replaces the cloud one with the next upload.
			Progress(DownloadStep.declined);
			yield break;
		}

		UIManager.Instance.InstantiateDefaultPopup(Translator.Instance.Translate(Translator.TranslatorKeys.CloudSaveUpdating));
		// Nothing may overwrite the downloaded save before the reboot loads it.
		MetaGame.Instance.avoidSaving = true;
		PlayerPrefs.SetString(GameManager.Instance.saveMetaGameKey, cloud.save);
		PlayerPrefs.Save();
		if (cloud.userID != GameManager.Instance.info.UserID) GameManager.Instance.info.OverwriteUserID(cloud.userID);
		Progress(DownloadStep.downloaded);
		GameManager.Instance.Reboot();
		// The reboot destroys this component; until then nothing more is synced.
		while (true) {
			yield return null;
		}
	}

	private void Upload(string account)
	{
		string saveID = MetaGame.Instance.SaveID;
		if (UploadAttempting != null) UploadAttempting(saveID);
		CloudSave cloud = new CloudSave();
		cloud.saveID = saveID;
		cloud.version = InstanceInfo.PlatformIndependentVersion;
		cloud.playtime = MetaGame.Instance.GetTotalPlaytime();
		cloud.userID = GameManager.Instance.info.UserID;
		cloud.save = PlayerPrefs.GetString(GameManager.Instance.saveMetaGameKey);
		CloudStorage.Write(account, cloudFile, JsonMapper.ToJson(cloud));
		if (UploadCompleted != null) UploadCompleted(saveID);
	}

	private void Progress(DownloadStep step)
	{
		if (DownloadProgressed != null) DownloadProgressed(step);
	}

	private static string Account()
	{
		return Social.localUser.authenticated ? Social.localUser.id : null;
	}
}
