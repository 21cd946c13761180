using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Plays rewarded videos. While one plays, what it rewards is saved through KeepState, so the
/// next boot restores it if the app dies during the video.
/// </summary>
public class AdsManager : SingletonBehaviour<AdsManager>
{
	public Action<string, string> OnAdStarted;
	public Action<bool, string, string> OnAdFinished;
	public Action<string, string> OnAdFail;

	/// <summary>
	/// Cheat: the network is skipped and every video counts as watched at once.
	/// </summary>
	public bool showFakeAds;

	/// <summary>
	/// False when no video can start; the player is then told to try again later.
	/// </summary>
	public bool PlayAVideo(string location, KeepStateTypes keepStateType)
	{
		if (!showFakeAds && !AdNetwork.IsVideoReady()) {
			if (OnAdFail != null) OnAdFail(AdNetwork.provider, location);
			UIManager.Instance.InstantiateDefaultPopup(Translator.Instance.Translate(Translator.TranslatorKeys.NoAdsAvailable), Translator.Instance.Translate(Translator.TranslatorKeys.OK));
			return false;
		}

		KeepStateBase keepState = KeepState.Create(keepStateType);
		keepState.save();
		MetaGame.Instance.SetKeepStateData(keepState.data);
		StartCoroutine(PlayVideo(location));
		return true;
	}

	private IEnumerator PlayVideo(string location)
	{
		string provider = showFakeAds ? "FakeAds" : AdNetwork.provider;
		if (OnAdStarted != null) OnAdStarted(provider, location);

		bool watched = true;
		if (!showFakeAds) {
			yield return StartCoroutine(AdNetwork.PlayRewardedVideo(location, result => watched = result));
		}

		MetaGame.Instance.SetKeepStateData(null);
		if (OnAdFinished != null) OnAdFinished(watched, provider, location);
	}
}
