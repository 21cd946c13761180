// Stands in for the rewarded-video ad network behind AdsManager: a video plays for a few seconds of unscaled engine time, then reports watched.
using System;
using System.Collections;
using UnityEngine;

public static class AdNetwork {
	public const string provider = "StandInAds";

	/// <summary>Test settings (kept across Engine.Reset): whether a video can start and whether it is watched to the end.</summary>
	public static bool videoReady = true, watchToEnd = true;
	public static float videoSeconds = 3f;

	public static bool IsVideoReady() => videoReady;

	/// <summary>Run as a coroutine; calls closed(watched) when the video ends.</summary>
	public static IEnumerator PlayRewardedVideo(string placement, Action<bool> closed) {
		Debug.Log("AdNetwork: playing a rewarded video at " + placement);
		float end = Time.unscaledTime + videoSeconds;
		while (Time.unscaledTime < end) yield return null;
		Debug.Log("AdNetwork: video " + (watchToEnd ? "watched" : "skipped"));
		closed(watchToEnd);
	}
}
