/*
 * Runs social sign-in and reports authentication state through static events. A CancellationToken
 * marks whether an attempt started by AttemptAuthenticate is still open: cancelled means idle.
 * Each result is saved to PlayerPrefs as sign-in history, which decides auto sign-in on later
 * launches.
 */
using UnityEngine;
using CUDLR;
using UnityEngine.SocialPlatforms;
using System;

public class SocialController : MonoBehaviour
{
	public static event System.Action<bool> AuthenticationChanged
	{
		add
		{
			// A new subscriber is called at once with the current state, so it needs no separate
			// initial query.
			authenticationChanged += value;
			value(Social.localUser.authenticated);
		}
		remove
		{
			authenticationChanged -= value;
		}
	}
	static System.Action<bool> authenticationChanged;
	
	public static event System.Action AuthenticationStarted;
	public static event System.Action<bool> AuthenticationCompleted;

	bool prePauseState = false;

	CancellationToken activeSignIn = new CancellationToken();

	public void AttemptAuthenticate()
	{
		if (!PlatformSpecifics.HasSocial())
		{
			return;
		}
		
		// An uncancelled token means an earlier attempt has not returned, so a second one is not
		// started.
		if (!activeSignIn.IsCancelled)
		{
			// There's already an authentication in progress
			return;
		}

		activeSignIn.Reset();
		StartAuthentication();
	}

	public void AttemptSignout()
	{
		var playGamesPlatform = ((GooglePlayGames.PlayGamesPlatform)Social.Active);
		playGamesPlatform.SignOut();

		// Saving SignedOut makes IsAutoSignedIn and CanTryAutoSignIn false on later launches.
		PlayerPrefs.SetInt(s_authenticationHistoryPref, (int)AuthenticationHistory.SignedOut);

		if (authenticationChanged != null)
		{
			authenticationChanged(false);
		}
	}

	static readonly string s_authenticationHistoryPref = "social-wasSignedIn";
	enum AuthenticationHistory
	{
		Unknown = 0,
		SignedIn = 1,
		SignedOut = 2
	}

	public static bool IsAutoSignedIn
	{
		get
		{
			AuthenticationHistory history = (AuthenticationHistory)PlayerPrefs.GetInt(s_authenticationHistoryPref, (int)AuthenticationHistory.Unknown);
			return history == AuthenticationHistory.SignedIn;
		}
	}

	public static bool CanTryAutoSignIn
	{
		get
		{
			AuthenticationHistory history = (AuthenticationHistory)PlayerPrefs.GetInt(s_authenticationHistoryPref, (int)AuthenticationHistory.Unknown);
			// Unlike IsAutoSignedIn, this is also true when nothing has been recorded yet.
			return history == AuthenticationHistory.SignedIn || history == AuthenticationHistory.Unknown;
		}
	}

	public void AdoptAuthenticationResult(bool isSuccess)
	{
		OnAuthenticationResult(isSuccess);
	}

	void Awake()
	{
		// The token starts cancelled, so the first AttemptAuthenticate can run.
		activeSignIn.Cancel();

		if (Social.localUser.authenticated)
		{
			AdoptAuthenticationResult(true);
		}
	}

	void Start()
	{
	}
	
	void OnApplicationPause(bool isPausing)
	{
		if (isPausing)
		{
			// The state before the pause is compared on resume, so sign-ins or sign-outs that
			// happen outside the app are reported.
			prePauseState = Social.localUser != null && Social.localUser.authenticated;
		}
		else
		{
			// Check if the user state has changed
			bool postPauseState = Social.localUser != null && Social.localUser.authenticated;
			if (postPauseState != prePauseState)
			{
				if (authenticationChanged != null)
				{
					authenticationChanged(postPauseState);
				}
			}
		}
	}
    
    void StartAuthentication()
    {
		Social.localUser.Authenticate(OnAuthenticationResult);

		if (AuthenticationStarted != null)
		{
			AuthenticationStarted();
		}
		else
		{
			Debug.Log ("No SocialController object could be found (3)");
		}
	}
	
	void OnAuthenticationResult(bool isSuccess)
	{
		// An open token means this result answers AttemptAuthenticate. Results from
		// AdoptAuthenticationResult arrive with the token already cancelled.
		var wasCancelledBefore = activeSignIn.IsCancelled;
		var wasCancelledNow = !wasCancelledBefore;
		if (wasCancelledNow)
		{
			// Stop the invokation of all the OnSignInTimeout methods
			activeSignIn.Cancel();
		}

		if (wasCancelledNow && !isSuccess)
		{
			string msg = Translator.Instance.Translate(Translator.TranslatorKeys.YouCouldNotBeSignedIn);
			string msg2 = Translator.Instance.Translate(Translator.TranslatorKeys.YouCouldNotBeSignedInContinue);
			UIManager.Instance.InstantiateDefaultPopup(msg, msg2);
		}

		// Success saves SignedIn. A failed attempt of our own saves SignedOut, and any other
		// failure saves Unknown, which still allows auto sign-in.
		AuthenticationHistory history = isSuccess ? AuthenticationHistory.SignedIn
		: (wasCancelledNow ? AuthenticationHistory.SignedOut : AuthenticationHistory.Unknown);
		PlayerPrefs.SetInt(s_authenticationHistoryPref, (int)history);
		PlayerPrefs.Save();

		if (authenticationChanged != null)
		{
			authenticationChanged(isSuccess);
		}

		if (AuthenticationCompleted != null)
		{
			AuthenticationCompleted(isSuccess);
		}
		Debug.Log("completed social sign-in with success " + isSuccess);
    }
}
