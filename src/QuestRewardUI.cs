/*
 * Presents the rewards actually granted as openable items and keeps the screen up until the player
 * closes it. InstantiateScreen builds the items through Init; the caller then yields on
 * WaitForClick, which polls keepWaiting each frame and destroys the object once the close button
 * clears it. Every item shares the OpenReward callback, which counts openings and shows the close
 * button when none are left.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Quest reward UI.
/// </summary>
public class QuestRewardUI : SingletonBehaviour<QuestRewardUI> {
	public GameObject itemsContainer;
	public Button closeButton;

	private QuestRealRewards rewards;
	/// <summary>
	/// Items not yet opened; the close button stays hidden while this is above zero.
	/// </summary>
	private int numUnopenedRewards;
	private bool keepWaiting;

    public static QuestRewardUI InstantiateScreen(QuestRealRewards rewards) {
        QuestRewardUI questRewardUI = UIManager.Instance.InstantiateOnScreensContainer("Prefabs/UI/QuestRewardUI").GetComponent<QuestRewardUI>();
        questRewardUI.Init(rewards);
        return questRewardUI;
	}

	public Coroutine WaitForClick() {
		return StartCoroutine(WaitForClickCoroutine());
	}

	private IEnumerator WaitForClickCoroutine() {
		// Set here rather than in Init, so a close tap before WaitForClick is called is not
		// remembered.
		keepWaiting = true;
		while(keepWaiting) {
			yield return null;
		}
		Destroy(gameObject);
	}

	private void Init(QuestRealRewards rewards) {
		numUnopenedRewards = 0;

		if(rewards.coins > 0) {
			// Coins
			numUnopenedRewards++;
			QuestRewardItemUI questRewardItemUI = UIManager.Instance.InstantiateAsChildOf("Prefabs/UI/QuestRewardItemUI", itemsContainer.transform).GetComponent<QuestRewardItemUI>();
			questRewardItemUI.Init(OpenReward);
			RewardCoinsUI rewardCoinsUI = UIManager.Instance.InstantiateAsChildOf("Prefabs/UI/RewardCoinsUI", questRewardItemUI.rewardsContainer.transform).GetComponent<RewardCoinsUI>();
			rewardCoinsUI.Init(rewards.coins);
		}

		if(rewards.characterTokens.Count > 0) {
			// Character tokens
			System.Collections.Generic.Dictionary<string, int> rewardsCharacterTokens = rewards.characterTokens.CountElementsByType();
			// Each dictionary entry becomes one item, shown with its key as the name and its value
			// as the count.
			foreach(System.Collections.Generic.KeyValuePair<string, int> item in rewardsCharacterTokens) {
				string characterName = item.Key;
				numUnopenedRewards++;
				QuestRewardItemUI questRewardItemUI = UIManager.Instance.InstantiateAsChildOf("Prefabs/UI/QuestRewardItemUI", itemsContainer.transform).GetComponent<QuestRewardItemUI>();
				questRewardItemUI.Init(OpenReward);
				RewardCharacterTokenUI rewardCharacterTokenUI = UIManager.Instance.InstantiateAsChildOf("Prefabs/UI/RewardCharacterTokenUI", questRewardItemUI.rewardsContainer.transform).GetComponent<RewardCharacterTokenUI>();
				rewardCharacterTokenUI.Init(characterName, item.Value);
			}
		}

		if(rewards.itemTokens.Count > 0) {
			// Item tokens
			System.Collections.Generic.Dictionary<string, int> rewardsItemTokensCount = rewards.itemTokens.CountElementsByType();
			foreach(System.Collections.Generic.KeyValuePair<string, int> item in rewardsItemTokensCount) {
				string itemName = item.Key;
				numUnopenedRewards++;
				QuestRewardItemUI questRewardItemUI = UIManager.Instance.InstantiateAsChildOf("Prefabs/UI/QuestRewardItemUI", itemsContainer.transform).GetComponent<QuestRewardItemUI>();
				questRewardItemUI.Init(OpenReward);
				RewardItemTokenUI rewardItemTokenUI = UIManager.Instance.InstantiateAsChildOf("Prefabs/UI/RewardItemTokenUI", questRewardItemUI.rewardsContainer.transform).GetComponent<RewardItemTokenUI>();
				rewardItemTokenUI.Init(itemName, item.Value);
			}
		}

		closeButton.onClick.AddListener(CloseButtonClicked);
		// With no rewards at all the close button shows at once, since no OpenReward call will
		// ever reveal it.
		closeButton.gameObject.SetActive(numUnopenedRewards == 0);
	}

	private void OpenReward() {
		numUnopenedRewards--;
		// Each QuestRewardItemUI calls its open callback at most once, so with coins and two token
		// names the count goes 3, 2, 1, 0 and the button appears on the third opening.
		if(numUnopenedRewards <= 0) {
			closeButton.gameObject.SetActive(true);
		}
		AudioManager.Instance.PlaySound(GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxShrineCollect));
	}

	private void CloseButtonClicked() {
		// The waiting loop sees this on its next frame and destroys the screen.
		keepWaiting = false;
	}
}
