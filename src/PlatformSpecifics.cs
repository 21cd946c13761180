using UnityEngine;
using System;

#if UNITY_IPHONE // for Raygun
#endif

public class PlatformSpecifics {
	public PlatformSpecifics() {		
	}

	
	public static readonly string[] PingURLS = new string[] {
		"https://www.google.com/blank.html",
		"https://cdn.example/blank",
	};

	public static bool HasSocial() {
		return true;
	}


	public static bool NativeSharingSupport() {
		return true;
	}
	
	public static bool DoesIAP() {
		return true;

	}
	
	public static bool AllowsLandscape() {
		return false;
	}
	
	public static bool IsDemo() {
		return false;
	}
	
	
	public static bool RunsInBackground() {
		return false;
	}
	
	public static string GetPingURL() {
		return "https://www.google.com";

	}

	public static string TapStringFix(ref string text) {
		text = text.Replace("Click", "Tap").Replace("click", "tap");
		return text;
	}
	
	public static bool UsesRaygun() {
		return true;
	}

	public static bool IsFacebook() {
		return false;
	}

	public static bool SignInWantsPrompt() {
		return true;
	}

	public static bool IsUserSignedIn() {
		return Social.localUser.authenticated;
	}
	
	public static void ProperQuit() {
		Debug.Log ("Application.Quit()");
#if UNITY_ANDROID
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
		currentActivity.Call<bool>("moveTaskToBack", true);

#else
#if UNITY_EDITOR
		UnityEditor.EditorApplication.isPlaying = false;
#endif
#endif
	}
	
	public static bool ShowReplayKit() {
		return false;
	}
	
	public static bool DoesNotifications() {
		return true;
	}
	
	public static bool WantsNotificationConfirmation() {
		return false;
	}
}
