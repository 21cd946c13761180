using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Quest menu UI.
/// </summary>
public class QuestMenuUI : SingletonBehaviour<QuestMenuUI> {
	public Text titleText;
	public Text subtitleText;
	public Button homeButton;
	public Button collectRewardsButton;
	public Text collectRewardsButtonText;
	public GameObject rewardsContainer;
	public GameObject itemsContainer;
	public Animator animator;
	public GameObject coinsReward;
	public Text coinsAmount;
	public GameObject characterTokensReward;
	public Text characterTokensAmount;
	public GameObject itemTokensReward;
	public Text itemTokensAmount;
	public GameObject currentQuests;
	public GameObject noQuests;
	public Text noQuestsText;
	public Text noQuestsCountdown;
	public QuestSetUI.QuestSetLookSettings questLookSettings;

	private bool keepWaiting;
	private bool interstitial;
	private bool isCollectingRewards;

	/// <summary>
	/// Checks for new quests before the screen is built so Init sees the current waiting state.
	/// </summary>
	public static QuestMenuUI InstantiateScreen(bool interstitial) {
		Quests.Instance.CheckGenerateNewQuests();
		QuestMenuUI questMenu = UIManager.Instance.InstantiateOnScreensContainer("Prefabs/UI/QuestMenuUI").GetComponent<QuestMenuUI>();
		questMenu.Init(interstitial);
		return questMenu;
	}

	/// <summary>
	/// Used as an interstitial to wait for the user to close the quest menu before proceeding.
	/// </summary>
	/// <returns>The wait for click.</returns>
	public Coroutine WaitForClick() {
		return StartCoroutine(WaitForClickCoroutine());
	}

	/// <summary>
	/// Destruction is left to this coroutine while interstitial so the caller's yield ends only
	/// after the menu closes.
	/// </summary>
	private IEnumerator WaitForClickCoroutine() {
		keepWaiting = true;
		while(keepWaiting) {
			yield return null;
		}
		Destroy(gameObject);
	}

	/// <summary>
	/// Shows the time left before the next quests appear, unless the time has gone negative.
	/// </summary>
	private IEnumerator NewQuestsCountdownCoroutine() {
		while(true) {
			System.TimeSpan dif = Quests.Instance.metagameData.currentQuestsResetTime - System.DateTime.Now;
			if(dif.Ticks <= 0) {
				noQuestsCountdown.text = "---";
			} else {
				// Hours ignores whole days, so a span of 1 day 2:05:09 shows as "2:05:09".
				noQuestsCountdown.text = dif.Hours + ":" + dif.Minutes.ToString("00") + ":" + dif.Seconds.ToString("00");
			}
			yield return null;
		}
	}

	private string ConnectToInternetText() {
		if(InternetConnectionMonitor.HasInstance && InternetConnectionMonitor.Instance.IsConnected && InternetConnectionMonitor.Instance.IsLastServerTimeAvailable) {
			return Translator.Instance.Translate(Translator.TranslatorKeys.CheckDeviceTimeToGenerateQuestsResetTime);
		} else {
			return Translator.Instance.Translate(Translator.TranslatorKeys.PleaseConnectToGenerateQuestsResetTime);
		}
	}

	private void Init(bool interstitial) {
		this.interstitial = interstitial;
		homeButton.onClick.AddListener(HomeButtonClicked);
		homeButton.gameObject.SetActive(!interstitial);
		InputManager.Instance.PushCancelAction(HomeButtonClicked, this);
		if(Quests.Instance.isWaitingForNextQuests) {
			noQuests.SetActive(true);
			currentQuests.SetActive(false);

			if(Quests.Instance.metagameData.hasToGenerateQuestsResetTime) {
				// We haven't generated a new reset time for the quests because we don't have internet
				noQuestsText.text = ConnectToInternetText();
				noQuestsCountdown.text = string.Empty;
			} else {
				// We have the reset time
				noQuestsText.text = Quests.Instance.GetNoQuestsText();
				// A reset time already in the past means the new quests could not be generated
				// yet, so a connection hint replaces the countdown.
				if(Quests.Instance.metagameData.currentQuestsResetTime < System.DateTime.Now) {
					noQuestsCountdown.text = ConnectToInternetText();
				} else {
					StartCoroutine(NewQuestsCountdownCoroutine());
				}
			}
		} else {
			currentQuests.SetActive(true);
			noQuests.SetActive(false);

			titleText.text = Translator.Instance.Translate(Translator.TranslatorKeys.QuestMenuTitle, Quests.Instance.metagameData.numQuest.ToString());
			subtitleText.text = Translator.Instance.Translate(Translator.TranslatorKeys.QuestMenuRewardsTitle);
			
			collectRewardsButton.gameObject.SetActive(false);
			collectRewardsButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.QuestMenuCollectRewards);

			UpdateCurrentQuestsList();
			ShowRewardsOrCollectButton();
		}

		AudioManager.Instance.PlaySound(GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxDojoCardFlipOver), 1.0f, 1.0f, 0.25f);
	}

	public void UpdateCurrentQuestsList() {
		foreach(Transform child in itemsContainer.transform) {
			Destroy(child.gameObject);
		}
		System.Collections.Generic.List<QuestBase> quests = Quests.Instance.GetCurrentQuests();
		foreach(QuestBase quest in quests) {
			QuestItemUI questItemUI = UIManager.Instance.InstantiateAsChildOf("Prefabs/UI/QuestItemUI", itemsContainer.transform).GetComponent<QuestItemUI>();
			QuestSetUI.QuestSetLookSettings questLookSettings = this.questLookSettings;
			// The swap button appears only after the initial scripted quests; with 3 initial
			// quests it shows from quest set 4 on.
			questLookSettings.showSwapButton = Quests.Instance.metagameData.numQuest > ConfigData.Instance.data.initialQuests.Length;
			// Passes a rebuild of this list as the refresh so a swapped quest shows straight away.
			questItemUI.Init(quest, questLookSettings, () => UpdateCurrentQuestsList(), "ReplaceQuestFromQuestMenu");
		}
	}

	private void ShowRewardsOrCollectButton() {
		if(Quests.Instance.allCurrentQuestsCompleted == false) {
			QuestRewards totalRewards = Quests.Instance.ComputeTotalRewards();
			coinsAmount.text = "x" + totalRewards.coins.ToString();
			coinsReward.SetActive(totalRewards.coins > 0);
			characterTokensAmount.text = "x" + totalRewards.characterTokens.ToString();
			characterTokensReward.SetActive(totalRewards.characterTokens > 0);
			itemTokensAmount.text = "x" + totalRewards.itemTokens.ToString();
			itemTokensReward.SetActive(totalRewards.itemTokens > 0);
		} else {
			collectRewardsButton.gameObject.SetActive(true);
			rewardsContainer.SetActive(false);
			subtitleText.gameObject.SetActive(false);
			// Only added once all quests are completed; the rewards preview is hidden then because
			// the button replaces it.
			collectRewardsButton.onClick.AddListener(CollectRewardsButtonClicked);
		}
	}

	private void HomeButtonClicked() {
		InputManager.Instance.RemoveCancelAction(HomeButtonClicked);
		homeButton.onClick.RemoveAllListeners();
		animator.SetTrigger("exit");
		AudioManager.Instance.PlaySound(GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxDojoCardFlipBack), 1.0f, 1.0f, 0.0f);
	}

	private void CollectRewardsButtonClicked() {
		// Guards against a second tap before the listener removal takes effect, which would grant
		// rewards twice.
		if(isCollectingRewards) {
			return;
		}
		// Back/cancel is disabled so the menu cannot close in the middle of collecting.
		InputManager.Instance.RemoveCancelAction(HomeButtonClicked);
		isCollectingRewards = true;
		collectRewardsButton.interactable = false;
		collectRewardsButton.onClick.RemoveAllListeners();
		StartCoroutine(CollectRewardsCoroutine());
	}

	private IEnumerator CollectRewardsCoroutine() {
		// Compute the total rewards
		QuestRewards rewards = Quests.Instance.ComputeTotalRewards();
		// Rewards are granted and the quests cleared before the popup shows, so closing the app
		// during the popup does not lose them.
		QuestRealRewards realRewards = Quests.Instance.ComputeAndGiveRealRewards(rewards);
		Quests.Instance.ClearCurrentQuestsAndWaitBeforeGeneratingNewOnes();

		// Show a popup with the rewards obtained and wait for the user to tap a confirmation button
		QuestRewardUI questRewardUI = QuestRewardUI.InstantiateScreen(realRewards);
		yield return questRewardUI.WaitForClick();

		// Show newsletter signup if the user hasn't signed up yet
		if(!MetaGame.Instance.IsNewsletterSignedUp) {
			if(Quests.Instance.metagameData.numQuest == 2) { // 2nd quest done
				NewsletterUI.InstantiateScreen(false);
				while(NewsletterUI.HasInstance) {
					yield return null;
				}
			}
		}
		// Reuses the normal close path so the exit animation and interstitial wait finish as
		// usual.
		HomeButtonClicked();
	}

	/// <summary>
	/// Called at the end of the exit animation. If we are interstitial, stop waiting, but don't destroy ourselves,
	/// because the waiting coroutine will do that.
	/// 
	/// If we aren't interstitial, just close (destroy) self.
	/// </summary>
	private void ExitAnimationDone() {
		if(interstitial == true) {
			keepWaiting = false;
		} else {
			Destroy(gameObject);
		}
	}

	protected override void OnDestroy() {
		// Only a non-interstitial menu that showed the "no quests" state releases the notification
		// blocker.
		if(!interstitial && noQuests.activeSelf && GameManager.HasInstance) {
			// the player didn't have quests to play and closed this menu, clear the notification blocker
			GameManager.Instance.notifications.notificationSender.UnblockConfirmationCheck();
		}
		base.OnDestroy();
	}
}
