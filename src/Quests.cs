/*
 * Runs the player's daily quest sets. Start checks the quest config, loads saved quests from
 * MetaGame and re-creates them. CheckGenerateNewQuests builds a new set only when the list is
 * empty and the reset time has passed. A new set comes from a fixed series of initial sets,
 * counted by numQuest, and after that from a weighted random draw of up to three quests that skips
 * recently used ones through randomQuestsToIgnore. Completed quests are queued and shown one popup
 * at a time from Update. Save copies every quest's data into metagameData, and static Action
 * events report each change.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Rewards a quest declares, given as counts: coins, plus how many character and item tokens to
/// hand out. ComputeTotalRewards sums these across the current set.
/// </summary>
public struct QuestRewards
{
		public int coins;
		public int characterTokens;
		public int itemTokens;
}

/// <summary>
/// What ComputeAndGiveRealRewards actually granted: total coins, including the fallback coins, plus
/// the id of each token given, with one list entry per token.
/// </summary>
public struct QuestRealRewards
{
		public int coins;
		public List<string> characterTokens;
		public List<string> itemTokens;
}

public class Quests : SingletonBehaviour<Quests>
{
		public static Action OnQuestRewardsStart;
		/// <summary>
		/// Raised once per granted reward with (reward name, amount, reason). The name is a token
		/// id with '_token' or '_item_token' appended, or 'coins'. The reason is null except for
		/// the 50-coin fallbacks.
		/// </summary>
		public static Action<string, int, string> OnQuestRewardGiven;
		public static Action<QuestBase> OnQuestAdded;
		/// <summary>
		/// Arguments are (new quest, quest being replaced, location passed to
		/// ReplaceQuestWithRandomQuest).
		/// </summary>
		public static Action<QuestBase, QuestBase, string> OnQuestReplaced;
		public static Action<QuestBase> OnQuestCompleted;
		public static Action<List<QuestBase>> OnQuestsGenerated;

		/// <summary>
		/// Stays true for the whole ShowCompletedQuest coroutine, so Update starts at most one
		/// popup at a time from the popupCompletedQuest queue.
		/// </summary>
		private bool showingCompletedQuestPopup;
		private List<QuestBase> popupCompletedQuest = new List<QuestBase> ();
		public List<QuestBase> currentQuests = new List<QuestBase> ();

		public int questIndexWeAreTryingToReplace;
		public string locationFromWhereWeAreTryingToReplaceQuest;

		/// <summary>
		/// Persisted quest state shared with MetaGame. Start loads it and Save writes it back.
		/// </summary>
		public QuestsMetagameData metagameData { get; private set; }

		private void Start ()
		{
				// Validation only logs errors, so a bad config does not stop loading.
				ValidateConfigData ();
				this.metagameData = MetaGame.Instance.GetQuestsMetagameData ();
				if (this.metagameData == null) {
						this.metagameData = new QuestsMetagameData ();
				}

				QuestData[] storedQuests = this.metagameData.currentQuests;
				if (storedQuests != null && storedQuests.Length > 0) {
						foreach (QuestData questData in storedQuests) {
								// AddNewQuest rebuilds the quest from its stored config and
								// appends it to the list. SetValues is then given the stored data.
								QuestBase newQuest = this.AddNewQuest (questData.config);
								newQuest.SetValues (questData);

								// Only incomplete quests are initialised. DeinitCurrentQuests and
								// QuestCompleted also Deinit only incomplete quests, which keeps
								// Init and Deinit paired.
								if (!questData.completed) {
										newQuest.Init ();
								}
						}

				}
		}

		/// <summary>
		/// Returns true only when there is a connection and a known server time, and the local
		/// clock is within 26 hours of that time in either direction. For example, a local clock 30
		/// hours ahead gives |30| &gt; 26, so the result is false.
		/// </summary>
		public bool IsConnectedAndLocalTimeMakesSense ()
		{
				if (!InternetConnectionMonitor.HasInstance || !InternetConnectionMonitor.Instance.IsConnected || !InternetConnectionMonitor.Instance.IsLastServerTimeAvailable) {
						return false;
				}

				float diffHours = (float)(DateTime.Now - InternetConnectionMonitor.Instance.LastServerTime).TotalHours;

				if (Mathf.Abs (diffHours) > 26) {
						return false;
				}
				return true;
		}

		/// <summary>
		/// Without a connection or with a suspect clock, this only sets a flag so that
		/// CheckGenerateNewQuests retries later. Otherwise a stored time before today becomes
		/// tomorrow at midnight, and any other stored time moves one day later. For example, a time
		/// three days ago becomes tomorrow. A time equal to today also becomes tomorrow, because
		/// Today &gt; it is false and one day is added.
		/// </summary>
		private void TryToGenerateQuestsResetTime ()
		{
				if (!this.IsConnectedAndLocalTimeMakesSense ()) {
						this.metagameData.hasToGenerateQuestsResetTime = true;
						return;
				}

				if (DateTime.Today > this.metagameData.currentQuestsResetTime) {
						this.metagameData.currentQuestsResetTime = DateTime.Today.AddDays (1);
				} else {
						this.metagameData.currentQuestsResetTime = this.metagameData.currentQuestsResetTime.AddDays (1);
				}

				this.metagameData.hasToGenerateQuestsResetTime = false;
				this.Save ();
		}

		/// <summary>
		/// Polled entry point that does nothing unless the quest list is empty. If the reset time
		/// still has to be computed, it is computed and the method returns, so generation waits for
		/// a later call even when that time has already passed.
		/// </summary>
		public void CheckGenerateNewQuests ()
		{
				if (!this.isWaitingForNextQuests) {
						return;
				}

				if (!IsConnectedAndLocalTimeMakesSense ()) {
						return;
				}

				if (this.metagameData.hasToGenerateQuestsResetTime) {
						this.TryToGenerateQuestsResetTime ();
						return;
				}

				if (DateTime.Now >= this.metagameData.currentQuestsResetTime) {
						this.GenerateNewQuests ();
				}
		}

		/// <summary>
		/// Takes one completed quest per popup. The flag set inside ShowCompletedQuest blocks the
		/// next one until the coroutine ends.
		/// </summary>
		private void Update ()
		{
				if (this.showingCompletedQuestPopup) {
						return;
				}

				if (popupCompletedQuest.Count > 0) {
						StartCoroutine (ShowCompletedQuest (popupCompletedQuest[0]));
						popupCompletedQuest.RemoveAt (0);
				}

		}

		/// <summary>
		/// The popup stays up for 3 seconds and Deinit then gets 1 more second, so each queued
		/// quest takes 4 seconds before the next can show.
		/// </summary>
		private IEnumerator ShowCompletedQuest (QuestBase quest)
		{
				this.showingCompletedQuestPopup = true;
				QuestPopupUI popup = UIManager.Instance.InstantiateOnHighPriorityPopups ("Prefabs/UI/QuestPopupUI").GetComponent<QuestPopupUI> ();
				popup.Init (quest);
				yield return new WaitForSeconds (3f);
				popup.Deinit ();
				yield return new WaitForSeconds (1f);
				this.showingCompletedQuestPopup = false;
		}

		/// <summary>
		/// The loop does not stop at the first change, so every changed quest refreshes its
		/// saved-amount snapshot. A single Save then covers all of them.
		/// </summary>
		public void SaveIfChanged ()
		{
				bool changed = false;
				foreach (QuestBase quest in this.currentQuests) {
						if (quest.AmountsChanged ()) {
								quest.UpdatePreviouslySavedAmounts ();
								changed = true;
						}
				}
				if (changed) {
						Save ();
				}
		}

		private void Save ()
		{
				// Rebuilds the array in list order so the saved quests always match currentQuests,
				// including when the list is empty.
				this.metagameData.currentQuests = new QuestData[this.currentQuests.Count];
				for (int i = 0; i < this.currentQuests.Count; i++) {
						this.metagameData.currentQuests [i] = this.currentQuests [i].data;
				}

				MetaGame.Instance.SaveQuestsMetagameData (this.metagameData);

				// Stage unlocking is rechecked only when a non-empty set is fully completed.
				if (this.allCurrentQuestsCompleted) {
						StageManager.CheckAllStagesForUnlocking ();
				}
		}

		protected override void OnDestroy ()
		{
				DeinitCurrentQuests ();
		}

		#region Public methods

		/// <summary>
		/// An empty list counts as zero left and zero completed rather than as finished.
		/// allCurrentQuestsCompleted is also false in that case.
		/// </summary>
		public int numQuestsLeft {
				get {
						if (this.isWaitingForNextQuests) {
								return 0;
						}
						return this.currentQuests.Count - this.numQuestsCompleted;
				}
		}

		public int numQuestsCompleted {
				get {
						if (this.isWaitingForNextQuests) {
								return 0;
						}

						int completed = 0;
						foreach (QuestBase quest in this.currentQuests) {
								if (quest.data.completed) {
										completed++;
								}
						}
						return completed;
				}
		}

		public bool allCurrentQuestsCompleted {
				get {
						if (this.isWaitingForNextQuests) {
								return false;
						}
						return this.numQuestsLeft <= 0;
				}
		}

		public bool isWaitingForNextQuests {
				get {
						return this.currentQuests == null || this.currentQuests.Count == 0;
				}
		}

		/// <summary>
		/// Sums the declared rewards of every current quest, completed or not. For example, coin
		/// rewards of 100, 50 and 0 give 150 coins.
		/// </summary>
		public QuestRewards ComputeTotalRewards ()
		{
				QuestRewards totalRewards;
				totalRewards.coins = 0;
				totalRewards.characterTokens = 0;
				totalRewards.itemTokens = 0;

				foreach (QuestBase quest in this.currentQuests) {
						totalRewards.coins += quest.data.rewards.coins;
						totalRewards.characterTokens += quest.data.rewards.characterTokens;
						totalRewards.itemTokens += quest.data.rewards.itemTokens;
				}

				return totalRewards;
		}

		/// <summary>
		/// Grants rewards immediately through MetaGame and returns what was granted. Coins are
		/// given as one lump. Each character-token slot tries a character token, then an item
		/// token, then 50 coins; item slots try the two token kinds in the opposite order. For
		/// example, {coins 200, characterTokens 2} with no tokens of either kind available gives
		/// 300 coins over three OnQuestRewardGiven calls.
		/// </summary>
		public QuestRealRewards ComputeAndGiveRealRewards (QuestRewards rewards)
		{
				if (Quests.OnQuestRewardsStart != null) {
						Quests.OnQuestRewardsStart ();
				}

				QuestRealRewards realRewards;
				realRewards = new QuestRealRewards ();

				realRewards.coins = 0;
				realRewards.characterTokens = new List<string> ();
				realRewards.itemTokens = new List<string> ();

				if (rewards.coins > 0) {
						this.RewardCoins (ref realRewards, rewards.coins, null);
				}

				for (int i = 0; i < rewards.characterTokens; i++) {
						if (!this.RewardCharacterToken (ref realRewards) && !this.RewardItemToken (ref realRewards)) {
								this.RewardCoins (ref realRewards, 50, "no_character_token");
						}
				}

				for (int i = 0; i < rewards.itemTokens; i++) {
						if (!this.RewardItemToken (ref realRewards) && !this.RewardCharacterToken (ref realRewards)) {
								this.RewardCoins (ref realRewards, 50, "no_item_token");
						}
				}

				return realRewards;
		}

		private bool RewardCharacterToken (ref QuestRealRewards realRewards)
		{
				string token = MetaGame.Instance.GetRandomCharacterToken ();
				// A null token means none can be given. The method returns false without granting
				// anything, so the caller falls back.
				if (token == null) {
						return false;
				}

				realRewards.characterTokens.Add (token);

				MetaGame.Instance.AddCharacterToken (token);

				if (Quests.OnQuestRewardGiven != null) {
						Quests.OnQuestRewardGiven (token + "_token", 1, null);
				}
				return true;
		}

		private bool RewardItemToken (ref QuestRealRewards realRewards)
		{
				string token = MetaGame.Instance.GetRandomItemToken (RandomItemFrom.quest);
				if (token == null) {
						return false;
				}

				realRewards.itemTokens.Add (token);

				// Item tokens are stored as counts per id, so granting one adds 1 to the current
				// count.
				MetaGame.Instance.SetItemTokens (token, MetaGame.Instance.GetItemTokens (token) + 1);

				if (Quests.OnQuestRewardGiven != null) {
						Quests.OnQuestRewardGiven (token + "_item_token", 1, null);
				}
				return true;
		}

		private void RewardCoins (ref QuestRealRewards realRewards, int coinsToGive, string reason)
		{
				realRewards.coins += coinsToGive;
				MetaGame.Instance.cash += coinsToGive;
				if (Quests.OnQuestRewardGiven != null) {
						Quests.OnQuestRewardGiven ("coins", coinsToGive, reason);
				}
		}

		private void DeinitCurrentQuests ()
		{
				if (this.currentQuests == null) {
						return;
				}

				foreach (QuestBase quest in this.currentQuests) {
						if (!quest.data.completed) {
								quest.Deinit ();
						}
				}

		}

		/// <summary>
		/// Zeroes the progress of incomplete quests marked mustCompleteOnSingleGame; completed
		/// quests keep their state. Nothing is saved here.
		/// </summary>
		public void ResetQuestsThatHaveToBeCompletedOnASingleGame ()
		{
				foreach (QuestBase quest in this.currentQuests) {
						if (!quest.data.completed && quest.data.config.mustCompleteOnSingleGame) {
								quest.data.currentAmount = 0;
						}
				}
		}

		public List<QuestBase> GetCurrentQuests ()
		{
				// Returns the live list, not a copy.
				return this.currentQuests;
		}

		/// <summary>
		/// Leaves the list empty, so isWaitingForNextQuests becomes true. It then schedules the
		/// next reset time, or flags it for retry when offline.
		/// </summary>
		public void ClearCurrentQuestsAndWaitBeforeGeneratingNewOnes ()
		{
				this.DeinitCurrentQuests ();
				this.currentQuests = new List<QuestBase> ();
				TryToGenerateQuestsResetTime ();
				this.Save ();
		}

		/// <summary>
		/// numQuest selects the next fixed initial set until those run out, and random sets follow
		/// after that. For example, with two initial sets, numQuest 0 and 1 use sets 0 and 1, and 2
		/// onward are random. The reset time is not changed here.
		/// </summary>
		public void GenerateNewQuests ()
		{
				this.DeinitCurrentQuests ();

				if (this.metagameData.numQuest < ConfigData.Instance.data.initialQuests.Length) {
						GenerateInitialQuests (this.metagameData.numQuest);
				} else {
						GenerateRandomQuests ();
				}

				this.metagameData.numQuest++;
				// A new set cancels any remaining daily bonus games.
				this.metagameData.dailyBonusGamesLeft = 0;
				this.Save ();

				if (Quests.OnQuestsGenerated != null) {
						Quests.OnQuestsGenerated (this.currentQuests);
				}
		}

		public void GenerateInitialQuests (int numQuest)
		{
				this.currentQuests = new List<QuestBase> ();
				foreach (QuestConfig questConfig in ConfigData.Instance.data.initialQuests [numQuest]) {

						// Entries whose conditionals fail are skipped. A set can therefore yield
						// fewer quests, or none, which leaves the manager waiting.
						if (questConfig.conditionals != null && !questConfig.conditionals.conditionsMet (questConfig)) {
								continue;
						}

						QuestBase quest = this.AddNewQuest (questConfig);
						quest.Init ();

						if (Quests.OnQuestAdded != null) {
								Quests.OnQuestAdded (quest);
						}
				}

		}

		public void GenerateRandomQuests ()
		{
				List<QuestConfig> possibleQuests;
				int totalSpawnCount;
				// Candidates are gathered before the ignore list is cleared, so quests from the
				// previous random set and its replacements are excluded. The new picks then refill
				// the ignore list.
				this.GenerateListOfPossibleRandomQuestsTryingToAvoidTheLatestUsedOnes (out possibleQuests, out totalSpawnCount);
				this.currentQuests = new List<QuestBase> ();
				this.metagameData.randomQuestsToIgnore.Clear ();
				this.PickSomeRandomQuestsAndAddThemToCurrentQuests (possibleQuests, totalSpawnCount);
		}

		private void GenerateListOfPossibleRandomQuestsTryingToAvoidTheLatestUsedOnes (out List<QuestConfig> possibleQuests, out int totalSpawnCount)
		{
				// If excluding recently used quests leaves nothing, the pool is rebuilt without
				// that filter so a set can still be produced.
				this.GenerateListOfPossibleQuests (out possibleQuests, out totalSpawnCount, true);
				if (possibleQuests.Count == 0) {
						this.GenerateListOfPossibleQuests (out possibleQuests, out totalSpawnCount, false);
				}
		}

		public void ReplaceQuestWithRandomQuest (int index, string location)
		{
				// Without a connection or with a suspect clock, shows a popup naming which problem
				// applies and changes nothing.
				if (!this.IsConnectedAndLocalTimeMakesSense ()) {

						string text = string.Empty;
						if (!InternetConnectionMonitor.HasInstance || !InternetConnectionMonitor.Instance.IsConnected || !InternetConnectionMonitor.Instance.IsLastServerTimeAvailable) {
								text = Translator.Instance.Translate (Translator.TranslatorKeys.PleaseConnectToGenerateQuestsResetTime);
						} else {
								text = Translator.Instance.Translate (Translator.TranslatorKeys.CheckDeviceTimeToGenerateQuestsResetTime);
						}

						UIManager.Instance.InstantiateDefaultPopup (text, Translator.Instance.Translate (Translator.TranslatorKeys.OK), null);
						return;
				}

				QuestBase questToReplace = this.currentQuests [index];

				List<QuestConfig> possibleQuests;
				int totalSpawnCount;
				this.GenerateListOfPossibleRandomQuestsTryingToAvoidTheLatestUsedOnes (out possibleQuests, out totalSpawnCount);

				QuestConfig newQuestConfig = this.PickOneRandomQuest (possibleQuests, totalSpawnCount);
				if (newQuestConfig != null) {

						// Advances the replacement reset time the same way
						// TryToGenerateQuestsResetTime advances the quest reset time.
						if (DateTime.Today > this.metagameData.resetTimeForUsingQuestReplacementAgain) {
								this.metagameData.resetTimeForUsingQuestReplacementAgain = DateTime.Today.AddDays (1);
						} else {
								this.metagameData.resetTimeForUsingQuestReplacementAgain = this.metagameData.resetTimeForUsingQuestReplacementAgain.AddDays (1);
						}

						questToReplace.Deinit ();

						// Built without AddNewQuest so the new quest takes the replaced quest's
						// slot. Its numInSet comes from the length of the ignore list instead of
						// its list position.
						QuestBase newQuest = this.CreateQuestFromConfig (newQuestConfig);
						this.metagameData.randomQuestsToIgnore.Add (newQuestConfig.index);
						newQuest.data.numInSet = this.metagameData.randomQuestsToIgnore.Count;

						newQuest.Init ();
						// Fired while currentQuests[index] still holds the old quest.
						if (Quests.OnQuestReplaced != null) {
								Quests.OnQuestReplaced (newQuest, this.currentQuests [index], location);
						}

						this.currentQuests [index] = newQuest;

						this.Save ();
				}
		}

		/// <summary>
		/// Writes each random config's array position into its index field, which the ignore list
		/// relies on. A config becomes a candidate only if its conditionals pass, its spawnChance
		/// is positive and, when asked, its index is not ignored. totalSpawnCount is the sum of the
		/// candidates' weights.
		/// </summary>
		private void GenerateListOfPossibleQuests (out List<QuestConfig> possibleQuests, out int totalSpawnCount, bool checkIfInRandomQuestsToIgnore)
		{
				possibleQuests = new List<QuestConfig> ();
				totalSpawnCount = 0;

				for (int i = 0; i < ConfigData.Instance.data.randomQuests.Length; i++) {

						QuestConfig questConfig = ConfigData.Instance.data.randomQuests [i];
						questConfig.index = i;

						if (questConfig.conditionals != null && !questConfig.conditionals.conditionsMet (questConfig)) {
								continue;
						}

						if (questConfig.spawnChance <= 0) {
								continue;
						}

						if (checkIfInRandomQuestsToIgnore) {
								if (this.metagameData.randomQuestsToIgnore.IndexOf (questConfig.index) != -1) {
										continue;
								}
						}

						possibleQuests.Add (questConfig);
						totalSpawnCount += questConfig.spawnChance;
				}
		}

		private void PickSomeRandomQuestsAndAddThemToCurrentQuests (List<QuestConfig> possibleQuests, int totalSpawnCount)
		{
				// Picks at most three quests. Each pick is removed and its weight subtracted, so
				// the set has no duplicates. For example, weights 5, 3 and 2 total 10; picking the
				// 3 leaves 5 and 2, totalling 7.
				int numQuestsToGenerate = Mathf.Min (3, possibleQuests.Count);
				for (int i = 0; i < numQuestsToGenerate; i++) {
						QuestConfig questConfig = this.PickOneRandomQuest (possibleQuests, totalSpawnCount);
						if (questConfig != null) {
								QuestBase quest = this.AddNewQuest (questConfig);
								quest.Init ();
								if (Quests.OnQuestAdded != null) {
										Quests.OnQuestAdded (quest);
								}
								possibleQuests.Remove (questConfig);
								totalSpawnCount -= questConfig.spawnChance;
								this.metagameData.randomQuestsToIgnore.Add (questConfig.index);
						}
				}
		}

		private QuestConfig PickOneRandomQuest (List<QuestConfig> possibleQuests, int totalSpawnCount)
		{
				// Weighted pick. Random.Range on ints excludes the upper bound, so the number
				// falls in [0, total). With weights 5, 3 and 2, a number of 6 passes the first
				// entry at cumulative 5 and stops at the second when the sum reaches 8. An empty
				// list gives total 0, Range returns 0, and the method returns null.
				int pickedNumber = UnityEngine.Random.Range (0, totalSpawnCount);

				int currentSpawnCount = 0;
				foreach (QuestConfig questConfig in possibleQuests) {
						currentSpawnCount += questConfig.spawnChance;
						if (currentSpawnCount > pickedNumber) {
								return questConfig;
						}
				}
				return null;
		}

		private QuestBase AddNewQuest (QuestConfig config)
		{
				QuestBase quest = this.CreateQuestFromConfig (config);

				this.currentQuests.Add (quest);
				// numInSet is the quest's 1-based position in the list.
				quest.data.numInSet = this.currentQuests.Count;
				return quest;
		}

		private QuestBase CreateQuestFromConfig (QuestConfig config)
		{
				QuestBase quest = QuestFactory.Create (config);

				quest.data.config = config;
				// Rewards are computed once the config is attached.
				quest.ComputeRewards ();

				return quest;
		}

		/// <summary>
		/// Repeat calls for an already completed quest are ignored. Completing the last open quest
		/// grants the configured number of daily bonus games, and every completed quest is queued
		/// for its popup.
		/// </summary>
		public void QuestCompleted (QuestBase quest)
		{
				if (quest.data.completed) {
						return;
				}

				quest.data.completed = true;

				if (Quests.OnQuestCompleted != null) {
						Quests.OnQuestCompleted (quest);
				}

				quest.Deinit ();

				if (this.allCurrentQuestsCompleted) {
						this.metagameData.dailyBonusGamesLeft = ConfigData.Instance.data.questsDailyBonusNumGames;
				}

				this.popupCompletedQuest.Add (quest);

				Debug.Log ("completed quest: " + quest.data.config.questType);

				// Saving is skipped while a match is playing.
				if (!Match.HasInstance || !Match.Instance.isPlaying) {
						Save ();
				}
		}

		public string GetNoQuestsText ()
		{
				if (this.metagameData.dailyBonusGamesLeft > 0) {
						// The bonus text receives the percentage, the games left and the total
						// bonus games, in that order.
						return Translator.Instance.Translate (Translator.TranslatorKeys.QuestsDailyBonusGamesLeft, ConfigData.Instance.data.questsDailyBonusPercentage.ToString (), this.metagameData.dailyBonusGamesLeft.ToString (), ConfigData.Instance.data.questsDailyBonusNumGames.ToString ());
				}

				return Translator.Instance.Translate (Translator.TranslatorKeys.NewQuestsTomorrow);
		}

		public void ConsumeDailyBonusGameIfNecessary ()
		{
				// The count never drops below zero, and saving happens only when a game was
				// consumed.
				if (this.metagameData.dailyBonusGamesLeft > 0) {
						this.metagameData.dailyBonusGamesLeft--;
						Save ();
				}
		}

		public int NumDailyBonusGamesLeft ()
		{
				// Bonus games are reported only while the list is empty or fully completed;
				// otherwise the result is 0.
				if (this.isWaitingForNextQuests || this.allCurrentQuestsCompleted) {
						return this.metagameData.dailyBonusGamesLeft;
				}
				return 0;
		}

		#endregion

		#region Configdata validation code

		/// <summary>
		/// Checks every initial set and every random quest. Problems are only logged with
		/// Debug.LogError, each prefixed with the set or array position, so loading goes on.
		/// </summary>
		private void ValidateConfigData ()
		{
				Debug.Log ("------ Validating all quests config data");
				for (int j = 0; j < ConfigData.Instance.data.initialQuests.Length; j++) {
						foreach (QuestConfig questConfig in ConfigData.Instance.data.initialQuests [j]) {
								this.ValidateQuestConfigData (questConfig, "Initial quest # " + j);
						}
				}

				for (int i = 0; i < ConfigData.Instance.data.randomQuests.Length; i++) {
						this.ValidateQuestConfigData (ConfigData.Instance.data.randomQuests [i], "Random quest # " + i);
				}
		}

		private void ValidateQuestConfigData (QuestConfig quest, string msg)
		{
				// questType must exactly match a QuestTypes enum name.
				if (Array.IndexOf (Enum.GetNames (typeof(QuestTypes)), quest.questType) == -1) {
						Debug.LogError (msg + ": unknown quest type '" + quest.questType + "'");
				}

				if (quest.parameters == null) {
						Debug.LogError (msg + ": Missing parameters field");
				}

				if (quest.rewards == null) {
						Debug.LogError (msg + ": Missing rewards field");
						// Without rewards, the remaining checks are skipped, including the quest's
						// own validation.
						return;
				}

				foreach (PossibleRewards possibleRewards in quest.rewards) {
						// An error thrown by one reward's validation is logged, and the loop moves
						// on to the next reward.
						try {
								if (possibleRewards.powerups != null) {
										Debug.LogError (msg + ": cant have powerup rewards");
								}

								possibleRewards.ValidateData ();

						} catch (Exception e) {
								Debug.LogError (msg + ": " + e.Message);
						}
				}

				if (quest.mustCompleteOnStage != null) {
						StageData stageData = ConfigData.Instance.GetStageData (quest.mustCompleteOnStage);
						if (stageData == null) {
								Debug.LogError (msg + ": mustCompleteOnStage refers to a stage that doesnt exist: '" + quest.mustCompleteOnStage + "'");
						}
				}

				if (quest.conditionals != null) {

						if (quest.conditionals.stageUnlocked != null) {
								StageData stageData = ConfigData.Instance.GetStageData (quest.conditionals.stageUnlocked);
								if (stageData == null) {
										Debug.LogError (msg + ": stageUnlocked conditional refers to a stage that doesnt exist: '" + quest.conditionals.stageUnlocked + "'");
								}
						}

						if (quest.conditionals.maxRepelledWavesBiggerThan != QuestConditionals.DEFAULT_INT 
								&& quest.conditionals.maxRepelledWavesSmallerThan != QuestConditionals.DEFAULT_INT) {
								// Requires at least one whole number strictly between the bounds.
								// Bigger 3 and smaller 5 passes, since 4 fits; bigger 3 and
								// smaller 4 fails, since 3 >= 3.
								if (quest.conditionals.maxRepelledWavesBiggerThan >= quest.conditionals.maxRepelledWavesSmallerThan - 1) {
										Debug.LogError (msg + ": maxRepelledWavesBiggerThan >= maxRepelledWavesSmallerThan-1");
								}
						}

						// Per-stage wave bounds require mustCompleteOnStage to be set.
						if (quest.conditionals.maxRepelledWavesForThisStageBiggerThan != QuestConditionals.DEFAULT_INT 
								|| quest.conditionals.maxRepelledWavesForThisStageSmallerThan != QuestConditionals.DEFAULT_INT) {
								if (quest.mustCompleteOnStage == null) {
										Debug.LogError (msg + ": using maxRepelledWavesForThisStageBiggerThan or maxRepelledWavesForThisStageSmallerThan but mustCompleteOnStage is not defined");
								}
						}

						if (quest.conditionals.maxRepelledWavesForThisStageBiggerThan != QuestConditionals.DEFAULT_INT 
								&& quest.conditionals.maxRepelledWavesForThisStageSmallerThan != QuestConditionals.DEFAULT_INT) {
								if (quest.conditionals.maxRepelledWavesForThisStageBiggerThan >= quest.conditionals.maxRepelledWavesForThisStageSmallerThan - 1) {
										Debug.LogError (msg + ": maxRepelledWavesForThisStageBiggerThan >= maxRepelledWavesForThisStageSmallerThan-1");
								}
						}
				}

				// A throwaway quest is built so its type-specific ValidateConfigData can run. It
				// is never added to the list or initialised.
				QuestBase newQuest = QuestFactory.Create (quest);

				if (newQuest == null) {
						Debug.LogError (msg + ": cant create quest??!");
						return;
				}

				newQuest.data.config = quest;

				try {
						newQuest.ValidateConfigData ();
				} catch (Exception e) {
						Debug.LogError (msg + ": " + newQuest.data.config.questType + ": " + e.Message);
				}
		}

		#endregion
}
