/*
 * Shows a pack of rewards as icons that the player opens one at a time. InstantiateScreen spawns
 * the prefab and calls Init, which copies the rewards into rewardsLeftToBeOpened and makes one
 * icon per reward. An icon click runs OpenReward, which is guarded by isOpeningReward and starts a
 * coroutine that picks a random remaining reward, shows it and removes it. When none remain the
 * close button appears, and closing shows one popup per newly unlocked character, waiting for each
 * one, before the screen is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One reward: a non-null characterToken is shown as a character token with characterTokenNum,
/// otherwise itemToken and itemTokenNum are used; if both are null nothing is shown.
/// </summary>
public class PackReward
{
		public string characterToken;
		public int characterTokenNum;
		
		public string itemToken;
		public int itemTokenNum;

}

public class PackRewardsUI : SingletonBehaviour<PackRewardsUI>
{
		public GameObject itemsContainer;
		public Button closeButton;
		public GameObject rewardsObject;
		public GameObject rewardsContainer;
		public Button rewardsFullscreenButton;
	
		/// <summary>
		/// Characters found unlocked after their reward was shown, each listed once;
		/// CloseScreenCoroutine reads it.
		/// </summary>
		List<string> charactersUnlocked = new List<string>();
	
		bool isOpeningReward = false;
		/// <summary>
		/// A separate copy of the passed list, so the removals made while opening don't touch the
		/// caller's list.
		/// </summary>
		List<PackReward> rewardsLeftToBeOpened;
	
		public static void InstantiateScreen(List<PackReward> rewards)
		{
				PackRewardsUI p = UIManager.Instance.InstantiateOnScreensContainer ("Prefabs/UI/PackRewardsUI").GetComponent<PackRewardsUI> ();
				p.Init (rewards);
		}
	
		void Init (List<PackReward> rewards)
		{
				rewardsObject.SetActive (false);
			
				rewardsLeftToBeOpened = new List<PackReward> ();
				foreach (PackReward reward in rewards) {
						rewardsLeftToBeOpened.Add (reward);
					
						QuestRewardItemUI itemIcon = UIManager.Instance.InstantiateAsChildOf ("Prefabs/UI/QuestRewardItemUI", itemsContainer.transform).GetComponent<QuestRewardItemUI> ();
						// An icon is not tied to a particular reward: each one gets OpenReward,
						// which draws a random remaining reward, plus a check that returns false
						// while another reward is opening.
						itemIcon.Init (OpenReward, delegate() {
								// tell the reward it cant open while we're opening another one
								return !isOpeningReward;
						});
				}
			
				closeButton.onClick.AddListener (CloseButtonClicked); 
				// An empty pack shows the close button at once.
				closeButton.gameObject.SetActive (rewardsLeftToBeOpened.Count == 0);
			
				rewardsFullscreenButton.onClick.AddListener (RewardsFullscreenButtonClicked);
		}
	
		void OpenReward ()
		{
				// user clicked while already opening? ignore it
				if (isOpeningReward) {
						return;
				}
		
				isOpeningReward = true;
				StartCoroutine (OpenRewardCoroutine ());
		}
	
		IEnumerator OpenRewardCoroutine ()
		{
				// Clears the previously shown reward before the next one appears.
				foreach (Transform child in rewardsContainer.transform) {
						Destroy (child.gameObject);
				}
			
				yield return new WaitForSeconds (0.6f);
			
				rewardsObject.SetActive (true);
			
				// The int overload of Random.Range excludes the maximum, so with 3 rewards left
				// the index is 0, 1 or 2.
				int randRewardIndex = Random.Range (0, rewardsLeftToBeOpened.Count);
				PackReward reward = rewardsLeftToBeOpened [randRewardIndex];
			
				InstantiateReward (reward);
			
				rewardsLeftToBeOpened.RemoveAt (randRewardIndex);
			
				AudioManager.Instance.PlaySound (GameResources.Instance.GetAudioClip (GameResourceAudioName.sfxShrineCollect));
			
				yield return new WaitForSeconds (0.35f);
			
				// The flag stays true for 0.6 s plus 0.35 s, which blocks the other icons and the
				// fullscreen dismiss for that time.
				isOpeningReward = false;
				if (rewardsLeftToBeOpened.Count == 0) {
						closeButton.gameObject.SetActive (true);
				}
		}
	
		void InstantiateReward (PackReward reward)
		{
				if (reward.characterToken != null) {
					RewardCharacterTokenUI rewardUI = UIManager.Instance.InstantiateAsChildOf ("Prefabs/UI/RewardCharacterTokenUI", rewardsContainer.transform).GetComponent<RewardCharacterTokenUI> ();
						rewardUI.Init (reward.characterToken, reward.characterTokenNum);
					
						// Checked after the reward is shown, so only characters now reported as
						// unlocked are recorded; Contains keeps duplicates out.
						if (!charactersUnlocked.Contains(reward.characterToken) && MetaGame.Instance.IsCharacterUnlocked(reward.characterToken)){
								charactersUnlocked.Add(reward.characterToken);
						}
				} else if (reward.itemToken != null) {
				   RewardItemTokenUI rewardUI = UIManager.Instance.InstantiateAsChildOf ("Prefabs/UI/RewardItemTokenUI", rewardsContainer.transform).GetComponent<RewardItemTokenUI> ();
						rewardUI.Init (reward.itemToken, reward.itemTokenNum);
				}
		}
	
		void CloseButtonClicked ()
		{
				// we want to only allow clicking once even if we coroutine until we make the panel go away
				closeButton.onClick.RemoveAllListeners ();
				closeButton.interactable = false;
			
				StartCoroutine (CloseScreenCoroutine ());
		}
	
		IEnumerator CloseScreenCoroutine ()
		{
				// Each popup is awaited in turn so they appear one after another; with none
				// recorded, the screen is destroyed at once.
				foreach(string bear in charactersUnlocked){
						Popup_NewBearUnlocked popup = Popup_NewBearUnlocked.InstantiateScreen (bear);
						yield return popup.WaitForClick ();
				}
				
				Destroy (gameObject);
		}
	
		void RewardsFullscreenButtonClicked ()
		{
				// The dismiss is ignored while a reward is being revealed.
				if (isOpeningReward) {
						return;
				}
		
				rewardsObject.SetActive (false);
		}
}
