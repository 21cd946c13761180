/*
 * Builds the options screen: Awake wires each button to a handler, fills the labels through
 * Translator and registers HomeButtonClicked as the cancel action on InputManager. The sound,
 * music and notification buttons each pair a click handler that flips a setting with an Update
 * method that rewrites the label from the current value. Start then refreshes the social buttons
 * from Social.localUser every 0.3 seconds, so a sign-in done elsewhere shows up here. The home,
 * language and tutorial paths remove the cancel action first, and home and tutorial destroy the
 * screen inside a fade callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SocialPlatforms;
using System;

public class OptionsUI : SingletonBehaviour<OptionsUI>
{
		public Text titleText;
		
		public Text userIDText;
		public Button titleButton;

		public Text versionText;
	
		public Button soundButton;
		public Text soundButtonText;

		public Button musicButton;
		public Text musicButtonText;
	
		public Button tutorialButton;
		public Text tutorialButtonText;
	
		public Button gpgsButton;
		public Text gpgsButtonText;
		
		public Button gamecenterButton;
		public Text gamecenterButtonText;
	
		public Button leaderboardsButton;
		public Text leaderboardsButtonText;
		
		public Button achievementsButton;
		public Text achievementsButtonText;

		public Button notificationsButton;
		public Text notificationsButtonText;

		public Button languageButton;
		public Text languageButtonText;
	
		public Button newsletterButton;
		public Text newsletterButtonText;
	
		public Button homeButton;

		static UnityAction soundChangedHandler;
		static UnityAction musicChangedHandler;

		/// <summary>
		/// Spawns the prefab under the screens container; the instance's own Awake does all the
		/// setup, so nothing needs to be returned or initialised here.
		/// </summary>
		public static void InstantiateScreen(){
				UIManager.Instance.InstantiateOnScreensContainer("Prefabs/UI/OptionsUI"); 
		} 
		
		protected override void Awake ()
		{
				base.Awake ();
			
				// The user ID stays blank until the title is tapped (see TitleButtonClicked).
				userIDText.text = string.Empty;
				titleText.text = Translator.Instance.Translate(Translator.TranslatorKeys.OptionsTitle);
				titleButton.onClick.AddListener (TitleButtonClicked);
			
				versionText.text = "v " + GameManager.Instance.info.Version;
			
				soundButton.onClick.AddListener (SoundButtonClicked);
				// Called right after wiring so the label matches the stored volume before the
				// first click.
				UpdateSoundButton ();
			
				musicButton.onClick.AddListener (MusicButtonClicked);
				UpdateMusicButton ();

				notificationsButton.onClick.AddListener (NotificationsButtonClicked);
				UpdateNotificationsButton ();

				// these two buttons are pretty useless, since usually you can just use the social UI
				gamecenterButton.gameObject.SetActive (false);
				gpgsButton.gameObject.SetActive (false);
		
				// Only the gpgs button carries the sign-in toggle; UpdateSocialButtons may hide it
				// again straight away when the platform has no social support.
				gpgsButton.onClick.AddListener (ToggleSignIn);
				gpgsButton.gameObject.SetActive (true);
			
				// Runs once here so labels and interactable states are right from the start; Start
				// repeats it afterwards.
				UpdateSocialButtons ();
			
				leaderboardsButton.onClick.AddListener (LeaderboardsButtonClicked);
				leaderboardsButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.Leaderboards);
			
				achievementsButton.onClick.AddListener (AchievementsButtonClicked);
				achievementsButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.Achievements);
			
				// The cancel action is removed before the languages screen opens so the cancel
				// input no longer reaches this screen; this screen itself is not destroyed here.
				languageButton.onClick.AddListener (delegate {
						InputManager.Instance.RemoveCancelAction (HomeButtonClicked);
						LanguagesUI.InstantiateScreen();
				});			
				languageButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.Language);
			
				newsletterButton.onClick.AddListener (delegate {
						NewsletterUI.InstantiateScreen(true);
				});
				newsletterButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.NewsletterSignup);
				// Hidden once the player has signed up, so the signup is offered only to those who
				// haven't.
				newsletterButton.gameObject.SetActive (!MetaGame.Instance.IsNewsletterSignedUp);
			
				tutorialButton.onClick.AddListener (TutorialButtonClicked);
				tutorialButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.Tutorial);
			
				homeButton.onClick.AddListener (HomeButtonClicked);

				// Pushed last, with this screen as owner, so the cancel input acts like the home
				// button; the home, language and tutorial handlers remove it again.
				InputManager.Instance.PushCancelAction (HomeButtonClicked, this);
		}
	
		/// <summary>
		/// The string form of InvokeRepeating looks the method up by name, so renaming
		/// UpdateSocialButtons stops the refresh without a compile error; the first call is at 0 s,
		/// then every 0.3 s.
		/// </summary>
		void Start ()
		{
				// we need to update the menu contents if the user is signed in by other means 
				InvokeRepeating ("UpdateSocialButtons", 0, 0.3f);
		}

		/// <summary>
		/// The label names the action a click would take: at volume 1 it shows SoundOff, at any
		/// other value SoundOn.
		/// </summary>
		void UpdateSoundButton ()
		{
				soundButtonText.text = Translator.Instance.Translate (AudioManager.Instance.SfxVolume == 1 ? Translator.TranslatorKeys.SoundOff : Translator.TranslatorKeys.SoundOn);
		}

		void SoundButtonClicked ()
		{
				// Toggles between two values only: 0 becomes 1, and any other value becomes 0.
				AudioManager.Instance.SfxVolume = AudioManager.Instance.SfxVolume == 0 ? 1 : 0;
				UpdateSoundButton ();
		}

		void UpdateMusicButton ()
		{
				// Same rule as the sound label: volume 1 shows MusicOff, anything else MusicOn.
				musicButtonText.text = Translator.Instance.Translate (AudioManager.Instance.MusicVolume == 1 ? Translator.TranslatorKeys.MusicOff : Translator.TranslatorKeys.MusicOn);
		}

		void MusicButtonClicked ()
		{
				AudioManager.Instance.MusicVolume = AudioManager.Instance.MusicVolume == 0 ? 1 : 0;
				UpdateMusicButton ();
		}

		void UpdateNotificationsButton ()
		{
				// Reads the live state from the notification sender; the label names the opposite
				// action, so enabled shows NotificationsOff.
				bool notificationsEnabled = GameManager.Instance.notifications.notificationSender.NotificationsEnabled ();
				notificationsButtonText.text = Translator.Instance.Translate (notificationsEnabled ? Translator.TranslatorKeys.NotificationsOff : Translator.TranslatorKeys.NotificationsOn);
		}

		void NotificationsButtonClicked ()
		{
				bool notificationsEnabled = GameManager.Instance.notifications.notificationSender.NotificationsEnabled ();
				// Flips the current state, then the update re-reads it to redraw the label.
				GameManager.Instance.notifications.notificationSender.EnableNotifications (!notificationsEnabled);
				UpdateNotificationsButton ();
		}

		void UpdateSocialButtons ()
		{
				// Without social support all four social buttons are hidden and the method
				// returns, leaving their texts as they were.
				if (!PlatformSpecifics.HasSocial ()) {
						gpgsButton.gameObject.SetActive (false);
						gamecenterButton.gameObject.SetActive (false);
						leaderboardsButton.gameObject.SetActive (false);
						achievementsButton.gameObject.SetActive (false);
						return;
				}
	
				// Both sign-in labels share one key, SignOut when authenticated and SignIn
				// otherwise; leaderboards and achievements are clickable only while signed in.
				bool signedIn = Social.localUser.authenticated;
				Translator.TranslatorKeys tx = signedIn ? Translator.TranslatorKeys.SignOut : Translator.TranslatorKeys.SignIn;
				gpgsButtonText.text = Translator.Instance.Translate (tx);
				gamecenterButtonText.text = Translator.Instance.Translate (tx);
				leaderboardsButton.interactable = signedIn;
				achievementsButton.interactable = signedIn;
	
				// disabled for now, because the auth callback doesn't seem to happen unless you do it in the main screen
				if (Application.platform == RuntimePlatform.IPhonePlayer && signedIn) {
						// Once signed in on iPhone the Game Center button is locked, matching the
						// early return in ToggleSignIn.
						gamecenterButton.interactable = false;
				}
		}
	
		void LeaderboardsButtonClicked ()
		{
				// Checked again at click time because the interactable flag is refreshed only
				// every 0.3 seconds.
				bool signedIn = Social.localUser.authenticated;
				if (signedIn) {
						Social.ShowLeaderboardUI ();
				}	
		}
	
		void AchievementsButtonClicked ()
		{
				bool signedIn = Social.localUser.authenticated;
				if (signedIn) {
						Social.ShowAchievementsUI ();
				}	
		}
	
		void HomeButtonClicked ()
		{
				// Removed before the fade so the cancel input no longer reaches this screen while
				// it is fading.
				InputManager.Instance.RemoveCancelAction (HomeButtonClicked);

				// The screen swap runs in the callback passed to FadeIn: the main menu is created,
				// this screen is destroyed, then FadeOut is started with 0.6.
				ScreenTransitions.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, delegate
			                                          { 
														  	MainMenuUI.InstantiateScreen ();
							
						                              	// or these guys will be getting triggered
						                              	Destroy (gameObject);
							
						                              	ScreenTransitions.Instance.FadeOut (ScreenTransitions.ScreenTransitionType.fade, null, 0.6f);
					                              }, 0.15f);
		}
	
		void TitleButtonClicked ()
		{
				// Reveals the user ID that Awake blanked.
				userIDText.text = GameManager.Instance.info.UserID;
		}
	
		void TutorialButtonClicked ()
		{
				InputManager.Instance.RemoveCancelAction (HomeButtonClicked);

				// Same cancel removal and fade as HomeButtonClicked, but the callback starts a
				// tutorial-stage match instead of the main menu and starts no FadeOut.
				ScreenTransitions.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, delegate
			                                          { 
						                              	// or these guys will be getting triggered
						                              	Destroy (gameObject);
							
						                              	Match.InstantiateNewMatch (StageManager.StageGroup.tutorial, false);
					                              		}, 0.15f);
		}
	
		void ToggleSignIn ()
		{
				// A signed-in iPhone user can't toggle here, matching the locked Game Center
				// button.
				if (Application.platform == RuntimePlatform.IPhonePlayer && Social.localUser.authenticated) {
						return;
				}
		
				string message = Translator.Instance.Translate (Translator.TranslatorKeys.PleaseWait);
				// The wait popup stays up until an authentication event arrives; only
				// onAuthCompleted destroys it.
				DefaultPopup thisCurtain = UIManager.Instance.InstantiateDefaultPopup (message);
		
				// Declared as null first so the delegate can refer to itself when unsubscribing.
				Action<bool> onAuthCompleted = null;
		
				// Whichever subscribed event fires first closes the popup, redraws the social
				// buttons and unsubscribes from both events, so a later event doesn't run it
				// again; removing a handler that was never added does nothing.
				onAuthCompleted = delegate(bool signedIn) {
						Destroy (thisCurtain.gameObject);
						UpdateSocialButtons ();
			
						// unsubscribe
						SocialController.AuthenticationCompleted -= onAuthCompleted;
						SocialController.AuthenticationChanged -= onAuthCompleted;
				};
		
				SocialController.AuthenticationCompleted += onAuthCompleted;
		
				if (Social.localUser.authenticated) {
						// When signing out, AuthenticationChanged also ends the wait; when signing
						// in, only AuthenticationCompleted does.
						SocialController.AuthenticationChanged += onAuthCompleted;
						GameManager.Instance.socialControl.AttemptSignout ();
				}else{
						GameManager.Instance.socialControl.AttemptAuthenticate ();
				}
		}
}
