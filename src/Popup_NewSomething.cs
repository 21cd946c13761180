/*
 * Base for celebration popups. A subclass calls Setup to fill the texts, swap in a bear prefab,
 * wire the continue, fullscreen, share and cancel inputs, play sounds and stop the music. A caller
 * then yields on WaitForClick, which after one second plays random fireworks until a continue sets
 * keepWaiting to false, then restarts the theme music, removes the cancel action and destroys the
 * popup. Sharing hides the buttons for a frame, calls the screenshot share, and shows them again
 * two frames later.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Popup_NewSomething : MonoBehaviour
{
		[SerializeField]
		private GameObject bear;
		[SerializeField]
		private Text tapAnywhereToContinue;
		[SerializeField]
		private Text newHighestWaveTitle;
		[SerializeField]
		private Text newHighestWaveSubtitle;
		[SerializeField]
		private Text stageName;
		[SerializeField]
		private Text percentagePlayersSurpased;
		[SerializeField]
		private Button fullscreenButton;
		[SerializeField]
		private Button continueButton;
		[SerializeField]
		private Text continueButtonText;
		[SerializeField]
		private Button shareButton;
		[SerializeField]
		private Text shareButtonText;
	
		/// <summary>
		/// Set to true only once WaitForClickCoroutine has waited its first second, so a continue
		/// during that second is overwritten and has no effect.
		/// </summary>
		bool keepWaiting = false;
		AudioSource fireworksAudioSource;
	
		GameResourceAudioName[] sfxFireworkNames = new GameResourceAudioName[] { GameResourceAudioName.sfxFirework1, GameResourceAudioName.sfxFirework2, GameResourceAudioName.sfxFirework3, GameResourceAudioName.sfxFirework4 };
		float lastFireworksTime = 0;
		string shareText;
	
		public Coroutine WaitForClick ()
		{
				return StartCoroutine (WaitForClickCoroutine ());
		}
	
		/// <summary>
		/// Must run before WaitForClick; GameResourceName.none keeps the prefab's existing bear,
		/// and a null stageName or a missing stage label leaves that label alone.
		/// </summary>
		protected void Setup (string title, string subTitle, string extra, GameResourceName bearPrefabRes = GameResourceName.none, string stageName = null, string shareText = "")
		{
				tapAnywhereToContinue.text = Translator.Instance.Translate (Translator.TranslatorKeys.NewHighestWaveContinue);
				newHighestWaveTitle.text = title;
				newHighestWaveSubtitle.text = subTitle;
				percentagePlayersSurpased.text = extra;
				this.shareText = shareText;
			
				if (this.stageName != null && stageName != null) {
						this.stageName.text = stageName;
				}
			
				if (bearPrefabRes != GameResourceName.none) {
						foreach (Transform t in bear.transform) {
								// Every child of bear except BearTrails is removed, so the new
								// instance replaces the old bear while the trails stay.
								if (t.name != "BearTrails") {
										Destroy (t.gameObject);
								}
						}
					
						GameObject bearInstance = GameResources.Instance.CreateInstance (bearPrefabRes);
						// Passing false keeps the instance's local position, rotation and scale
						// under its new parent.
						bearInstance.transform.SetParent (bear.transform, false);
				}
			
				//Setup shared button
				fullscreenButton.onClick.AddListener (ContinueButtonClicked);
				continueButton.onClick.AddListener (ContinueButtonClicked);
				continueButtonText.text = Translator.Instance.Translate (Translator.TranslatorKeys.GenericContinueButton);
				shareButton.onClick.AddListener (ShareButtonClicked);
				shareButtonText.text = Translator.Instance.Translate (Translator.TranslatorKeys.GenericShareButton);
			
				InputManager.Instance.PushCancelAction (ContinueButtonClicked, this);
		
		
				AudioManager.Instance.PlaySound (GameResources.Instance.GetAudioClip (GameResourceAudioName.sfxNewHighest));
				AudioManager.Instance.PlaySound (GameResources.Instance.GetAudioClip (GameResourceAudioName.sfxFirework3), Random.Range (0.2f, 0.3f), Random.Range (0.95f, 1.05f), Random.Range (0.25f, 0.5f));
				AudioManager.Instance.StopMusic ();
		}
	
		void ContinueButtonClicked ()
		{
				keepWaiting = false;
		}
	
		void ShareButtonClicked ()
		{
			// Without native sharing support the share button does nothing.
			if (!PlatformSpecifics.NativeSharingSupport()) {
				return;
			}

				StartCoroutine (ShareCoroutine ());
		}
	
		IEnumerator ShareCoroutine ()
		{
				#region hide buttons for Android and iOS
				continueButton.gameObject.SetActive (false);
				shareButton.gameObject.SetActive (false);
				// Waits one frame so the hidden buttons are gone before the share call runs.
				yield return null;
				#endregion
			
				GameManager.Instance.nativeShare.ShareScreenshotWithText (shareText);
			
				yield return null;
				yield return null;
			
				continueButton.gameObject.SetActive (true);
				shareButton.gameObject.SetActive (true);
		}
	
		IEnumerator WaitForClickCoroutine ()
		{ 
				yield return new WaitForSeconds (1);
		
				lastFireworksTime = Time.time;
				keepWaiting = true;
		
				while (keepWaiting) {
						// Checked every frame, so about every 0.75 s one of the four firework
						// clips is picked at random and played.
						if (Time.time - lastFireworksTime > 0.75f) {
								GameResourceAudioName randomClipName = sfxFireworkNames [Random.Range (0, sfxFireworkNames.Length)];
								AudioManager.Instance.PlaySound (GameResources.Instance.GetAudioClip (randomClipName), Random.Range (0.2f, 0.3f), Random.Range (0.95f, 1.05f), Random.Range (0.0f, 0.5f));
						
								lastFireworksTime = Time.time;
						}

						yield return null;
				} 
			
				// Restores the music that Setup stopped, once the player has continued.
				AudioManager.Instance.PlayMusic (GameResources.Instance.GetAudioClip (GameResourceAudioName.sfxThemeMusic), 0.2f, true);

				InputManager.Instance.RemoveCancelAction (ContinueButtonClicked);

					Destroy(gameObject);
		}
}
