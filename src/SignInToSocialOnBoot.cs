/*
 * Signs in to the Google Play Games platform at boot. The static constructor activates the
 * platform once, before the type is first used. Awake starts a silent sign-in only when
 * SocialController's saved history says the user was signed in and no local user is authenticated
 * yet. The static callback passes the result to any SocialController in the scene and clears
 * IsAuthenticationInProgress. A separate coroutine asks for an editor username, reads it from
 * typed keys, stores it in EditorLocalUser and then authenticates through the same callback.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SignInToSocialOnBoot : MonoBehaviour
{
	static SignInToSocialOnBoot()
	{
		GooglePlayGames.PlayGamesPlatform.Activate();
	}
	
	public bool IsAuthenticationInProgress { get; private set; }
	
	/// <summary>
	/// Being static, it finds both objects by scene search when the result arrives, so it does not
	/// need a reference to the instance that started the sign-in.
	/// </summary>
	static void OnStaticAuthComplete(bool isSuccess)
	{
		SocialController controller = FindObjectOfType<SocialController>();
		if (controller)
		{
			controller.AdoptAuthenticationResult(isSuccess);
		}
		else
		{
			Debug.Log ("No SocialController object could be found (1)");
		}

		SignInToSocialOnBoot bootObj = FindObjectOfType<SignInToSocialOnBoot>();
		if (bootObj != null)
		{
			bootObj.IsAuthenticationInProgress = false;
		}
	}

	void Awake()
	{
		bool autoIn = SocialController.IsAutoSignedIn;
		bool hasLocal = Social.localUser.authenticated;
		bool autoSign = autoIn && !hasLocal;
		IsAuthenticationInProgress = autoSign;
		if (autoSign)
		{
			Social.localUser.Authenticate(OnStaticAuthComplete);
		}
	}

	void GetEditorDevUsername()
	{
		StartCoroutine(_GetEditorDevUsername());
	}

	IEnumerator _GetEditorDevUsername()
	{
		// Wait for the main menu or a match to be displayed
		while (!MainMenuUI.HasInstance && !Match.HasInstance)
		{
			yield return null;
		}

		// Wait a second
		yield return new WaitForSeconds(1f);

		// Wait until the tutorialPopups are closed
		while (UIManager.Instance.tutorialPopups.activeSelf)
		{
			yield return null;
		}

		// The flag is saved before the question appears, so the question is shown at most once per
		// PlayerPrefs store, whatever the answer.
		bool askedDevUsername = PlayerPrefs.GetInt("askedDevUsername", 0) == 1;
		if (askedDevUsername)
		{
			yield break;
		}
		else
		{
			PlayerPrefs.SetInt("askedDevUsername", 1);
			PlayerPrefs.Save();
		}

		bool wantsUsername = true;
		bool doneAskingUsername = false;
		DefaultPopup questionPopup = UIManager.Instance.InstantiateQuestionPopup(Translator.TranslatorKeys.CloudSaveDevUsername, choice =>
		{
			doneAskingUsername = true;
			if (choice != ConfirmationPopup.Choice.Yes)
			{
				wantsUsername = false;
			}
			return;
		}, false, Translator.TranslatorKeys.Yes, Translator.TranslatorKeys.No, Translator.TranslatorKeys.Maybe);
		while (!doneAskingUsername)
		{
			if (questionPopup != null)
			{
				// The question popup is moved to the last sibling every frame so that it stays
				// drawn on top.
				questionPopup.transform.SetAsLastSibling();
			}
			yield return null;
		}

		if (!wantsUsername)
		{
			yield break;
		}

		// Now show the input popup
		DefaultPopup popup = null;
		string devUsername = string.Empty;
		string msg = "Please, type in your username - look at the console log to check if your're doing it right, for I haz no UI to show it to ya.";
		popup = UIManager.Instance.InstantiateDefaultPopup(msg,
			"Done!", () =>
		{
			// After Destroy, Unity's null check on popup becomes true, which ends the input loop
			// below.
			Destroy(popup.gameObject);

			EditorLocalUser.EditorUsername = devUsername;

			DefaultPopup popup2 = null;
			msg = string.Format("Jolly good Mr. {0}!\nYou can now enjoy real cloud-saves in the editor!", devUsername);
			popup2 = UIManager.Instance.InstantiateDefaultPopup(msg,
				"Hurray!!", () =>
			{
				Destroy(popup2.gameObject);

				// This authenticates with the username that was just stored.
				Social.localUser.Authenticate(OnStaticAuthComplete);

				StandaloneSignInButton button = FindObjectOfType<StandaloneSignInButton>();
				if (button != null)
				{
					Destroy(button.gameObject);
				}
			});
		});

		while (popup != null)
		{
			yield return null;

			// Input.inputString holds only the characters typed this frame. Backspace removes the
			// last character, and Enter or Return characters are ignored.
			string inputString = Input.inputString;
			for (int i = 0; i < inputString.Length; i++)
			{
				char nextChar = inputString[i];
				if (nextChar == "\b"[0])
				{
					if (devUsername.Length > 0)
					{
						devUsername = devUsername.Substring(0, devUsername.Length - 1);
						Debug.Log("Username: " + devUsername);
					}
				}
				else if (nextChar != "\n"[0] && nextChar != "\r"[0])
				{
					devUsername += nextChar;
				}
			}

			// The name is logged once per frame in which anything was typed, because there is no
			// text field to show it.
			if (Input.inputString.Length > 0)
			{
				Debug.Log("Username: " + devUsername);
			}
		}
	}
}
