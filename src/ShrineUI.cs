/*
 * Runs the shrine screen, where the player donates coins (paid shrine) or takes a free ad-based
 * try to get random rewards. The donate flow picks a reward table, applies coins, a power-up and
 * character or item tokens to MetaGame, creates a reward card for each, then charges and animates.
 * If nothing was granted it retries once with default rewards. Input is held off through
 * ignoreCallbacks from GiveRewards until the animator calls DonateAnimationDone. Characters
 * unlocked along the way are collected from a MetaGame event and shown as popups after the
 * animation. Closing fades to the main menu.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class ShrineUI : SingletonBehaviour<ShrineUI>
{
	public Text cashAmount;

	public Button donateButton;
	public Transform donateButtonPaidLabelContainer;
	public Text donateButtonDonateText;
	public Image donateButtonCoinIcon;
	public Text donateButtonCostText;
	public Text donateButtonToShrineText;
	public Text donateButtonAltLabel;
	public Button homeButton;
	public Button fullScreenButton;
	public Animator animator;
	public GameObject rewardsContainer;
	public Transform buttonsContainer;

	private bool isPaidShrine;

	private List<string> charactersUnlocked = new List<string>();

	public static System.Action<bool> OnShrineRewardsStart;
	public static System.Action<string, int, string> OnShrineRewardGiven;         // reward, number, note
	public static System.Action<int> OnShrinePay;         // amount of coins paid

	public static void InstantiateScreen(bool paidShrine)
	{
		var ui    = UIManager.Instance.InstantiateOnScreensContainer("Prefabs/UI/ShrineUI").GetComponent<ShrineUI>();
		// The flag is set after instantiation, so Awake has already run without it. Start runs
		// later and is the first place it can be read.
		ui.isPaidShrine = paidShrine;
	}

	protected override void Awake()
	{
		base.Awake();
		UpdateCash();

		// Names collected here are shown as popups in _DonateAnimationDone.
		MetaGame.Instance.OnCharacterUnlocked += OnCharacterUnlocked;
	}

	void Start()
	{
		if (isPaidShrine)
		{
			donateButtonPaidLabelContainer.gameObject.SetActive(true);
			donateButtonAltLabel.gameObject.SetActive(false);
			donateButtonDonateText.text = Translator.Instance.Translate(Translator.TranslatorKeys.ShrineDonate);
			donateButtonToShrineText.text = Translator.Instance.Translate(Translator.TranslatorKeys.ShrineToShrine);
			donateButtonCoinIcon.gameObject.SetActive(true);
			donateButtonCostText.gameObject.SetActive(true);
			// The "n0" format shows the cost with thousands separators and no decimals.
			donateButtonCostText.text = MetaGame.Instance.shrineDonationCost.ToString("n0");
			donateButton.interactable = CanClickDonateButton();
		}
		else
		{
			donateButtonPaidLabelContainer.gameObject.SetActive(false);
			donateButtonAltLabel.gameObject.SetActive(true);
			donateButtonAltLabel.text = Translator.Instance.Translate(Translator.TranslatorKeys.ShrineFreeTry);
			donateButton.interactable = true;
		}

		donateButton.onClick.AddListener(DonateButtonClicked);
		homeButton.onClick.AddListener(HomeButtonClicked);
		// The Home button, the cancel action and the full-screen button all lead to the same close
		// handler.
		InputManager.Instance.PushCancelAction(HomeButtonClicked, this);
		fullScreenButton.onClick.AddListener(HomeButtonClicked);

		if (MetaGame.Instance.IsShowShrineTutorial)
        {
			UIManager.Instance.InstantiateMultiStepMessage(Translator.TranslatorMultistepKeys.ShrineDonateTest, new GameObject[]{donateButton.gameObject}, null, GameResourceName.popupMaster);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// MetaGame is only touched if it still exists while this screen is being destroyed.
		if (MetaGame.HasInstance)
		{
			MetaGame.Instance.OnCharacterUnlocked -= OnCharacterUnlocked;
		}
	}

	void OnCharacterUnlocked(string characterName)
    {
		charactersUnlocked.Add(characterName);
		// This stays off until the donate animation finishes, when the coroutine turns it back on.
		fullScreenButton.interactable = false;
	}

	private void UpdateCash()
	{
		cashAmount.text = MetaGame.Instance.cash.ToString("n0");
	}

	PossibleRewards GetPossibleRewards(bool forceDefaultRewards, bool forceTutorialReward)
	{
		// The tutorial always yields exactly one token, with no coins or power-up.
		if (forceTutorialReward)
        {
			return new PossibleRewards()
			{
				tokens = new int[1] { 1 }
		    };
		}

		if (forceDefaultRewards)
        {
			return ConfigData.Instance.data.shrineDefaultRewards[Random.Range(0, ConfigData.Instance.data.shrineDefaultRewards.Length)];
		}

		if (isPaidShrine)
        {
			return ConfigData.Instance.data.shrinePaidRewards[Random.Range(0, ConfigData.Instance.data.shrinePaidRewards.Length)];
		}
		else
        {
			// The ad payout counter picks a reward tier and advances, so each free use reads the
			// next entry of shrineAdRewards. A random option is then chosen within that tier.
			var possibleRewards = ConfigData.Instance.data.shrineAdRewards[MetaGame.Instance.shrineAdPayoutNum++];
			return possibleRewards[Random.Range(0, possibleRewards.Length)];
		}
	}

	// Called from animator
	private void DonateAnimationDone()
	{
		// This is paired with the increment in GiveRewards, which only happens when rewards were
		// granted.
		InputManager.Instance.ignoreCallbacks--;          // adding one in GiveRewards

		UpdateRewardButtons();
		// The close button and the detail buttons are blocked until the delayed steps below have
		// run.
		fullScreenButton.interactable = false;
		foreach (Transform child in rewardsContainer.transform)
		{
			RewardBaseUI rewardUI = child.GetComponent<RewardBaseUI>();
			if (rewardUI)
			{
				rewardUI.detailButton.interactable = false;
			}
		}
		StartCoroutine(_DonateAnimationDone());
	}

	private IEnumerator _DonateAnimationDone()
	{
		yield return new WaitForSeconds(0.2f);

		// Cash is refreshed after the first delay. For the free shrine this is the first point
		// where coin rewards appear on screen.
		UpdateCash();

		yield return new WaitForSeconds(0.8f);

		fullScreenButton.interactable = true;

		foreach (Transform child in rewardsContainer.transform)
		{
			RewardBaseUI rewardUI = child.GetComponent<RewardBaseUI>();
			if (rewardUI)
			{
				rewardUI.detailButton.interactable = true;
			}
		}

		foreach (string bear in charactersUnlocked)
        {
			var bearUnlockedPopup = Popup_NewBearUnlocked.InstantiateScreen(bear);
			// The unlock popups are shown one at a time, each waiting for its click before the
			// next opens.
			yield return bearUnlockedPopup.WaitForClick();
		}
	}

	private bool CanClickDonateButton()
	{
		bool resultValue = true;

		// The paid shrine needs at least the donation cost in cash, and the free shrine needs an
		// available ad use.
		if (isPaidShrine && MetaGame.Instance.cash < MetaGame.Instance.shrineDonationCost)
		{
			resultValue = false;
		}

		if (!isPaidShrine && !MetaGame.Instance.IsAdShrineAvailable())
		{
			resultValue = false;
		}

		return resultValue;
	}

	private void DonateButtonClicked()
	{
		// The same check that set the button's interactable state is repeated here, because cash
		// or ad availability may have changed since Start.
		if (!CanClickDonateButton())
		{
			return;
		}

		bool isShrineTutorial = false;
		if (MetaGame.Instance.IsShowShrineTutorial)
		{
			UIManager.Instance.TutorialOffAndRemoveAll();
			MetaGame.Instance.IsShowShrineTutorial = false;
			// The completed-games count at the moment the tutorial ended is stored on MetaGame.
			MetaGame.Instance.NumGamesCompletedWhenShrineTutorialWasDone = MetaGame.Instance.numGamesCompleted;
			isShrineTutorial = true;
		}

		// Clean up UI, show rewards, etc...
		donateButton.gameObject.SetActive(false);

		foreach (Transform child in rewardsContainer.transform)
		{
			// Reward cards and buttons from an earlier donation are removed before new ones are
			// created.
			Destroy(child.gameObject);
		}
		foreach (Transform child in buttonsContainer.transform)
		{
			Destroy(child.gameObject);
		}

		GiveRewards(false, isShrineTutorial);
	}

	private void GiveRewards(bool forceDefaultRewards, bool forceTutorialReward)
    {
		bool gotRewards = false;

		if (OnShrineRewardsStart != null)
		{
			// In the fallback case this event fires twice, once per GiveRewards call.
			OnShrineRewardsStart(isPaidShrine);
		}

		// The note tags analytics events from the fallback pass.
		string note = forceDefaultRewards ? "using_default_rewards" : null;
		var possibleRewards = GetPossibleRewards(forceDefaultRewards, forceTutorialReward);

		// Donate coins
		if (possibleRewards.coins != null && possibleRewards.coins.Length > 0)
        {
			int rewardAmount = possibleRewards.coins[Random.Range(0, possibleRewards.coins.Length)];
			// A drawn coin amount of 0 counts as no coin reward.
			if (rewardAmount > 0)
            { 
			    gotRewards = true;
				MetaGame.Instance.cash += rewardAmount;
				if (OnShrineRewardGiven != null)
				{
					OnShrineRewardGiven("coins", rewardAmount, note);
				}

				var rewardUI = UIManager.Instance.InstantiateAsChildOf("Prefabs/UI/RewardCoinsUI", rewardsContainer.transform).GetComponent<RewardCoinsUI>();
				rewardUI.Init(rewardAmount);
			}
        }

		if (possibleRewards.powerups != null && possibleRewards.powerups.Length > 0)
        {
			string reward = possibleRewards.powerups[Random.Range(0, possibleRewards.powerups.Length)];
			// The string "null" and an empty string both mean no power-up was drawn.
			if (reward != "null" && reward != string.Empty)
            {
				MetaGame.Instance.powerupAtGameStart = reward;

				gotRewards = true;

				if (OnShrineRewardGiven != null)
				{
					OnShrineRewardGiven("powerup_" + reward, 1, note);
				}

				var rewardUI = UIManager.Instance.InstantiateAsChildOf("Prefabs/UI/RewardPowerUpUI", rewardsContainer.transform).GetComponent<RewardPowerUpUI>();
				rewardUI.Init(reward);
			}
		}

		if (possibleRewards.tokens != null && possibleRewards.tokens.Length > 0)
		{
			int rewardAmount = possibleRewards.tokens[Random.Range(0, possibleRewards.tokens.Length)];
			// Each drawn token first tries a character token and falls back to an item token when
			// none is returned. For example, drawing 3 with only one character token available
			// gives one character token and two item tokens.
			for (int i = 0; i < rewardAmount; i++)
            {
				if (!RewardCharacterToken(ref gotRewards, note))
                {
					RewardItemToken(ref gotRewards, note);
                }
			}
		}

		if (possibleRewards.itemTokens != null && possibleRewards.itemTokens.Length > 0)
		{
			int rewardAmount = possibleRewards.itemTokens[Random.Range(0, possibleRewards.itemTokens.Length)];
			for (int i = 0; i < rewardAmount; i++)
			{
				// This is the reverse preference: an item token first, then a character token.
				if (!RewardItemToken(ref gotRewards, note))
				{
					RewardCharacterToken(ref gotRewards, note);
				}
			}
		}

		if (gotRewards)
		{
			if (isPaidShrine)
			{
				MetaGame.Instance.numDojoVisitsSinceLatestShrineUse = 0;
				MetaGame.Instance.latestDojoShrineReminder		    = 0;
				// Payment is only taken when something was granted, after all rewards have been
				// applied.
				MetaGame.Instance.cash -= MetaGame.Instance.shrineDonationCost;
				UpdateCash();

				if (OnShrinePay != null)
				{
					OnShrinePay(MetaGame.Instance.shrineDonationCost);
				}

				animator.SetTrigger("donate");
				AudioManager.Instance.PlaySound(GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxShrineDonate), 1, 1, 0, false, true);
			}
			else
			{
				MetaGame.Instance.latestShrineAdsUsageTime = System.DateTime.Now;
				animator.SetTrigger("gift");
			}

			// Input stays ignored until the animator calls DonateAnimationDone, which subtracts
			// this again.
			InputManager.Instance.ignoreCallbacks++;               // Substracting one in DonateAnimationDone
			AudioManager.Instance.PlaySound(GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxShrineWarmUp), 1, 1, 0.6f, false, true);
			AudioManager.Instance.PlaySound(GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxShrineCollect), 1, 1, 2f, false, true);
		}
		else if (forceDefaultRewards)
		{
			// What rewards?!
			Debug.LogError("No rewards to donate, not discounting coins either");
		}
		else
		{
			// Do it again with default rewards
			GiveRewards(true, false);
		}

		if (MetaGame.Instance.numUnlockedCharacters > 99)
		{
			Debug.Log("pass");
		}
	}

	private bool RewardCharacterToken(ref bool gotRewards, string note)
    {
		string token = MetaGame.Instance.GetRandomCharacterToken();
		// A null token means no character token is available, which tells the caller to try an
		// item token instead.
		if (token == null)
		{
			return false;
		}

		gotRewards = true;
		MetaGame.Instance.AddCharacterToken(token);

		if (OnShrineRewardGiven != null)
		{
			OnShrineRewardGiven(token + "_token", 1, note);
		}

		var rewardUI = UIManager.Instance.InstantiateAsChildOf("Prefabs/UI/RewardCharacterTokenUI", rewardsContainer.transform).GetComponent<RewardCharacterTokenUI>();
		rewardUI.Init(token, 1);

		return true;
	}
	
	private bool RewardItemToken(ref bool gotRewards, string note)
	{
		// A null token here likewise lets the caller fall back to a character token.
		string token = MetaGame.Instance.GetRandomItemToken(RandomItemFrom.shrine);
		if (token == null)
		{
			return false;
		}

		gotRewards = true;
		MetaGame.Instance.SetItemTokens(token, MetaGame.Instance.GetItemTokens(token) + 1);

		if (OnShrineRewardGiven != null)
		{
			OnShrineRewardGiven(token + "_item_token", 1, note);
		}

		var rewardUI = UIManager.Instance.InstantiateAsChildOf("Prefabs/UI/RewardItemTokenUI", rewardsContainer.transform).GetComponent<RewardItemTokenUI>();
		rewardUI.Init(token, 1);
		return true;
	}

	private void UpdateRewardButtons()
	{
		// The layout is rebuilt first so the reward cards have their final positions when their
		// buttons are set up.
		Canvas.ForceUpdateCanvases();
		foreach (Transform child in rewardsContainer.transform)
		{
			RewardBaseUI rewardUI = child.GetComponent<RewardBaseUI>();
			if (rewardUI)
			{
				rewardUI.InitButton(buttonsContainer);
			}
		}
	}

	private void HomeButtonClicked()
	{
		// The cancel action is removed before the fade starts so it cannot trigger the close a
		// second time.
		InputManager.Instance.RemoveCancelAction(HomeButtonClicked);
		ScreenTransitions.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, () =>
		{
			// The swap happens inside the callback, while the overlay is fully opaque, and the
			// fade out then reveals the main menu.
			Destroy(gameObject);
			MainMenuUI.InstantiateScreen();
			ScreenTransitions.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade);
		});
	}
}

public class PossibleRewards
{
	public int[] coins;
	public int[] tokens;
	public string[] powerups;
	public int[] itemTokens;

	/// <summary>
	/// Validation throws when all four reward lists are null, or when a listed power-up has no
	/// localized name.
	/// </summary>
	public void ValidateData()
    {
		if (coins == null && itemTokens == null && powerups == null && tokens == null)
		{
			throw new System.Exception("PossibleRewards validation: empty rewards or wrong field naming");
		}

		if (powerups != null)
		{
			foreach (var p in powerups)
			{
				if (!Translator.Instance.HasDictionaryElement(Translator.TranslatorDictionaryKeys.PowerUpName, p))
				{
					throw new System.Exception("PossibleRewards validation: unknown powerup '" + p + "'");
				}
			}
		}
    }
}
