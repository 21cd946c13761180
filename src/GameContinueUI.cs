using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Continue screen shown when the player is beaten. It offers a free or ad-gated continue, a
/// give-up button and a character picker. Whichever button resolves first disables both buttons and
/// destroys the screen.
/// </summary>
public class GameContinueUI : SingletonBehaviour<GameContinueUI> {
	public Button continueButton;
	public Text continueButtonText;
	public Button gameEndButton;
	public Text gameEndButtonText;
	public GameObject characterSelectContainer;
	public System.Action OnContinueButtonClicked; //will be consumed by the game manager to continue the game.
	public System.Action OnGiveUpButtonClicked; //will be consumed by the game manager to end the match.

	private CharacterSelectUI characterSelectUI;
	public GameObject LifeIconsContainer;
	public GameObject noAdsUpsell;
	public Text noAdsUpsellText;
	public Button noAdsUpsellButton;
	public Text noAdsUpsellButtonText;

	public static GameContinueUI InstantiateScreen() {
		return UIManager.Instance.InstantiateOnScreensContainer("Prefabs/UI/GameContinueUI").GetComponent<GameContinueUI>();
	}

	// Returns true if this continue option will be done through an ad.
	// Initially there will be one free continue and then an ad so people can try the game but later want them to see the Ad Shrine. When buying the different continue packs, first continue will be always free regardless, and there will be as many ads after the free continue as it has purchased through in-app purchases.
	private bool IsAdContinue() {
		// Owning the ads-free continues purchase turns every continue into a free one.
		if (MetaGame.Instance.GetAdsFreeContinues()) {
			return false;
		}
		// An ad is asked for only when two or more continues exist and exactly one is left. With 3
		// in total, the first two are free and the last needs an ad. With only 1 in total, it is
		// always free.
		return Match.Instance.matchStats.numContinuesTotal >= 2 && Match.Instance.matchStats.numContinuesLeft == 1;
	}

	protected override void Awake() {
		base.Awake();

		continueButton.onClick.AddListener(ContinueButtonClicked);
		UpdateUpsellAndContinueButtonText();

		gameEndButton.onClick.AddListener(GameEndButtonClicked);
		gameEndButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.GameEndButtonText);

		noAdsUpsellButton.onClick.AddListener(NoAdsUpsellButtonClicked);
		noAdsUpsellText.text = Translator.Instance.Translate(Translator.TranslatorKeys.GameContinueUpsellText);
		// The price is held in cents and shown with two decimals, so 199 becomes "$1.99".
		noAdsUpsellButtonText.text = "$" + (SoomlaExtensions.GetDefaultCentsPrice(Market.ADS_FREE_CONTINUES)/100f).ToString("n2");


		// This draws numContinuesTotal + 1 icons. Icons with index above (total - left) are live
		// and the rest are defeated. With total 3 and left 1, icons 0 to 2 are defeated and icon 3
		// is live.
		for (int i = 0; i <= Match.Instance.matchStats.numContinuesTotal; i++) {
			string prefabPath = i > Match.Instance.matchStats.numContinuesTotal - Match.Instance.matchStats.numContinuesLeft ? "Prefabs/UI/BearLive" : "Prefabs/UI/BearLiveDefeated";
			UIManager.Instance.InstantiateAsChildOf(prefabPath, LifeIconsContainer.transform);
		}

		characterSelectUI = UIManager.Instance.InstantiateAsChildOf("Prefabs/UI/CharacterSelectUI", characterSelectContainer.transform).GetComponent<CharacterSelectUI>();
		characterSelectUI.OnCharacterChanged += OnCharacterChanged;
	}

	protected override void OnDestroy() {
		base.OnDestroy();
	}

	/// <summary>
	/// Called again from outside after a purchase or character change. This refreshes the label and
	/// hides the upsell once continues no longer need an ad.
	/// </summary>
	public void UpdateUpsellAndContinueButtonText() {
		continueButtonText.text = Translator.Instance.Translate(IsAdContinue() ? Translator.TranslatorKeys.AdContinueButtonText : Translator.TranslatorKeys.GameContinueButtonText, MetaGame.Instance.currentCharacterData.name);
		noAdsUpsell.SetActive(IsAdContinue());
	}

#region Event Listeners

	// if you click during ad/sending analytics, noting will happen because you can't continue game while the ad is still running.
	private void ContinueButtonClicked() {
		if (!CanClickButton()) {
			return;
		}

		//if character selected is currently locked or not available, remove it from savegame and set a new random character choice among all available ones.
		if (!MetaGame.Instance.IsCharacterSelectable(MetaGame.Instance.character)) {
			characterSelectUI.ForceValidRandomCharacter();
		} else {
			if (IsAdContinue()) {
				// Set before PlayAVideo so a second tap while the ad is loading or playing is
				// ignored by CanClickButton.
				isTryingToWatchAd = true;
				AdsManager.Instance.OnAdFinished += OnAdFinished;
				if (!AdsManager.Instance.PlayAVideo("GameContinue", KeepStateTypes.gameContinue)) {
					// If the ad could not start, this goes through the same failure path, so the
					// handler is unsubscribed and the flag is cleared.
					OnAdFinished(false, String.Empty, String.Empty);
				}
			} else {
				ContinueGame();
			}
		}
	}

	private void NoAdsUpsellButtonClicked() {
		MarketUI.backToGame = true;
		MarketUI.InstantiateScreen();
	}

	private void ContinueGame() {
		// Buttons are disabled first so that no second handler can fire before the destroy takes
		// effect. Unity defers Destroy to the end of the frame, so the callback below still runs.
		DisableButtons();
		Destroy(gameObject);
		if (OnContinueButtonClicked != null) {
			OnContinueButtonClicked();
		}
	}
	
	private void OnAdFinished(bool success, string adProvider, string location) {
		// Unsubscribed on every outcome so a later ad from elsewhere does not reach this screen.
		AdsManager.Instance.OnAdFinished -= OnAdFinished;
		if (success) {
			ContinueGame ();
		} else {
			// A failed or skipped ad leaves the screen usable again, and no continue is granted.
			isTryingToWatchAd = false;
		}
	}

	// if you click during ad/sending analytics, noting will happen because you can't continue game while the ad is still running
	private void GameEndButtonClicked() {
		if (!CanClickButton()) {
			return;
		}

		DisableButtons();
		Destroy(gameObject);
		if (OnGiveUpButtonClicked != null) {
			OnGiveUpButtonClicked();
		}
	}

	private void OnCharacterChanged(string characterName) {
		MetaGame.Instance.character = characterName;
		UpdateUpsellAndContinueButtonText();
	}

#endregion

#region UI Specific

	private bool areButtonsEnabled = true;
	private bool isTryingToWatchAd;

	/// <summary>
	/// Both flags must be clear. One covers a choice already made and the other covers an ad in
	/// progress.
	/// </summary>
	private bool CanClickButton() {
		if (!areButtonsEnabled) {
			return false;
		}
		if (isTryingToWatchAd) {
			return false;
		}
		return true;
	}

	private void DisableButtons() {
		areButtonsEnabled = false;
		continueButton.onClick.RemoveAllListeners();
		continueButton.interactable = false;
		gameEndButton.onClick.RemoveAllListeners();
		gameEndButton.interactable = false;
	}

#endregion
}
