/*
 * Shows a sign-in button only when the player isn't already auto-signed in. Each click runs one
 * authentication attempt with the game paused behind a please-wait popup.
 */
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class StandaloneSignInButton : MonoBehaviour {


	[SerializeField] Image iconAndroid;
	[SerializeField] Image iconIOs;
	[SerializeField] bool showOnIOs;
	[SerializeField] Button button;

	void Awake () {
		bool signedIn = SocialController.IsAutoSignedIn;

		iconIOs.gameObject.SetActive(false);
		if (signedIn) {
			Destroy(this.gameObject);
		} else {
			button.onClick.AddListener( SignIn);
			button.gameObject.SetActive(true);
		}
	}
		
	void SignIn () {
		string pleaseWait = Translator.Instance.Translate( Translator.TranslatorKeys.PleaseWait );
		var thisCurtain = UIManager.Instance.InstantiateDefaultPopup( pleaseWait, null, null);
		// Declared before it is assigned so the lambda can unsubscribe itself; on completion it
		// restores time scale, removes the popup, and drops the button only on success.
		System.Action<bool> onAuthCompleted = null;
		onAuthCompleted = (bool signedIn) => {
			Time.timeScale = 1;
			Destroy( thisCurtain.gameObject );
			if (signedIn) {
				Destroy( this.gameObject);
			}
			SocialController.AuthenticationCompleted -= onAuthCompleted;
		};
		SocialController.AuthenticationCompleted += onAuthCompleted;
		Time.timeScale = 0;
		GameManager.Instance.socialControl.AttemptAuthenticate();
	}

}
