/*
 * Shows a cross-promotion popup with two buttons that each open a fixed store link, plus a home
 * button. Awake wires the buttons, fills the labels through Translator, registers the home handler
 * as the cancel action on InputManager and plays the intro animation. Closing removes the cancel
 * action and the listeners, destroys the popup and plays a sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUpXPromoUI : SingletonBehaviour<PopUpXPromoUI>
{
		[SerializeField]
		private Button homeButton;
		
		[SerializeField]
		private Text titleText;
		[SerializeField]
		private Button alphaBearButton;
		[SerializeField]
		private Text alphaBearButtonText;
	
		[SerializeField]
		private Button tripleTownButton;
		[SerializeField]
		private Text tripleTownButtonText;
		[SerializeField]
		private Text tripleTownDescriptionText;
	
		[SerializeField]
		private Animator animator;
	
		public static void InstantiateScreen ()
		{	
				UIManager.Instance.InstantiateOnScreensContainer ("Prefabs/UI/PopUpXPromo");
		}
		
		protected override void Awake ()
		{
				base.Awake ();
			
				homeButton.onClick.AddListener (HomeButtonClicked);
				InputManager.Instance.PushCancelAction (HomeButtonClicked, this);
			
				titleText.text = Translator.Instance.Translate (Translator.TranslatorKeys.XPromoTitle);
			
				alphaBearButton.onClick.AddListener (AlphaBearButtonClicked);
				alphaBearButtonText.text = Translator.Instance.Translate (Translator.TranslatorKeys.XPromoGetGame);
			
				tripleTownButton.onClick.AddListener (TripleTownButtonClicked);
				tripleTownButtonText.text = Translator.Instance.Translate (Translator.TranslatorKeys.XPromoGetGame);
			
				tripleTownDescriptionText.text = Translator.Instance.Translate (Translator.TranslatorKeys.XPromoTripleTown);
			
				animator.Play ("intro");
		}
	
		void HomeButtonClicked ()
		{
				InputManager.Instance.RemoveCancelAction (HomeButtonClicked);
			
				// Listeners are cleared so a second tap before Destroy takes effect at the end of
				// the frame does nothing.
				homeButton.onClick.RemoveAllListeners ();
			
				Destroy (gameObject);
			
				// The sound is played through AudioManager rather than this object, so the queued
				// Destroy doesn't cut it off.
				AudioManager.Instance.PlaySound (GameResources.Instance.GetAudioClip (GameResourceAudioName.sfxDojoCardFlipBack));
		}
	
		void AlphaBearButtonClicked ()
		{
				Application.OpenURL ("market://details?id=com.veldenia.alphabear");
		}
	
		void TripleTownButtonClicked ()
		{
				Application.OpenURL ("market://details?id=com.veldenia.tripletown");
		}
}
