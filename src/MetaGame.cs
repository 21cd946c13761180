using UnityEngine;
using LitJson;
using System;
using System.Collections.Generic;

/// <summary>
/// The player's saved progress. Lazily created like ConfigData; GameManager calls Init, AttemptLoad
/// and TestAll once the config has loaded. Every change is written at once to PlayerPrefs under the
/// save key, unless avoidSaving is set (anti-cheat).
/// </summary>
public class MetaGame {
	public const string defaultCharacter = "bear";
	const int gamesBetweenEnjoyingPopups = 10;
	const int maxEnjoyingPopups = 3;

	static MetaGame _instance;

	public static MetaGame Instance {
		get {
			if (_instance == null) {
				_instance = new MetaGame();
			}
			return _instance;
		}
	}

	public static bool HasInstance { get { return _instance != null; } }

	public event Action OnCashUpdated;
	public event Action OnNumGamesStartedChanged;
	public event Action OnNumGamesCompletedChanged;
	public event Action<string> OnCharacterUnlocked;
	public event Action<string> OnItemUnlocked;

	public bool avoidSaving;

	string saveKey;
	MetaGameData data = new MetaGameData();

	MetaGame() {
	}

	#region Save and load

	public void Init(string saveKey) {
		this.saveKey = saveKey;
		avoidSaving = false;
	}

	/// <summary>
	/// A missing or unreadable save starts a new profile.
	/// </summary>
	public void AttemptLoad() {
		data = new MetaGameData();
		string json = PlayerPrefs.GetString(saveKey, string.Empty);
		if (json == string.Empty) {
			return;
		}
		try {
			data = JsonMapper.ToObject<MetaGameData>(json) ?? new MetaGameData();
		} catch (Exception e) {
			Debug.LogError("MetaGame: unreadable save, starting a new profile: " + e.Message);
		}
	}

	/// <summary>
	/// Drops what the loaded profile names and the config no longer has, so such a profile still
	/// boots.
	/// </summary>
	public void TestAll() {
		var config = ConfigData.Instance.data;
		if (data.character == null || !config.characters.ContainsKey(data.character)) {
			Debug.LogWarning("MetaGame: unknown character '" + data.character + "', using " + defaultCharacter);
			data.character = defaultCharacter;
		}
		if (data.latestCharacterUsedToStartMatch != null && !config.characters.ContainsKey(data.latestCharacterUsedToStartMatch)) {
			data.latestCharacterUsedToStartMatch = null;
		}
		if (data.latestSelectedStage == null || !config.stages.ContainsKey(data.latestSelectedStage)) {
			Debug.LogWarning("MetaGame: unknown stage '" + data.latestSelectedStage + "', using main");
			data.latestSelectedStage = "main";
		}
		if (!string.IsNullOrEmpty(data.powerupAtGameStart) && !config.powerUpTypes.ContainsKey(data.powerupAtGameStart)) {
			data.powerupAtGameStart = null;
		}
		foreach (CharacterProgress progress in data.characters.Values) {
			foreach (string category in new List<string>(progress.items.Keys)) {
				if (!config.customization.ContainsKey(progress.items[category])) {
					Debug.LogWarning("MetaGame: unknown item '" + progress.items[category] + "' unequipped");
					progress.items.Remove(category);
				}
			}
		}
	}

	void Save() {
		if (avoidSaving || saveKey == null) {
			return;
		}
		// Each saved version gets its own id, reported with cloud loads.
		data.saveID = Guid.NewGuid().ToString();
		PlayerPrefs.SetString(saveKey, JsonMapper.ToJson(data));
		PlayerPrefs.Save();
	}

	public string SaveID { get { return data.saveID; } }
	public string SocialID { get { return Social.localUser.id; } }
	public string PlayfabID { get { return GameManager.Instance.info.UserID; } }

	#endregion

	#region Coins and statistics

	/// <summary>
	/// Every decrease counts as coins spent.
	/// </summary>
	public int cash {
		get { return data.cash; }
		set {
			if (value < data.cash) {
				data.lifetimeCoinsSpent += data.cash - value;
			}
			data.cash = value;
			Save();
			if (OnCashUpdated != null) OnCashUpdated();
		}
	}

	public int lifetimeCoinsSpent { get { return data.lifetimeCoinsSpent; } }

	public int PointsToCoins(int score) {
		return (int)(score * ConfigData.Instance.data.pointsToCoinsRatio);
	}

	public int numGamesStarted {
		get { return data.numGamesStarted; }
		set {
			data.numGamesStarted = value;
			Save();
			if (OnNumGamesStartedChanged != null) OnNumGamesStartedChanged();
		}
	}

	public int numGamesCompleted {
		get { return data.numGamesCompleted; }
		set {
			data.numGamesCompleted = value;
			Save();
			if (OnNumGamesCompletedChanged != null) OnNumGamesCompletedChanged();
		}
	}

	public double GetTotalPlaytime() {
		return data.totalPlaytime;
	}

	/// <summary>
	/// Called every match frame, so it is written with the next saved change rather than at once.
	/// </summary>
	public void SetTotalPlaytime(double seconds) {
		data.totalPlaytime = seconds;
	}

	#endregion

	#region Characters

	public string character { get { return data.character; } set { data.character = value; Save(); } }
	public string latestCharacterUsedToStartMatch { get { return data.latestCharacterUsedToStartMatch; } set { data.latestCharacterUsedToStartMatch = value; Save(); } }

	public PlayerData currentCharacterData { get { return ConfigData.Instance.GetCharacterData(data.character); } }

	public Dictionary<string, ItemData> currentCharacterStore { get { return currentCharacterData.store; } }

	CharacterProgress Progress(string characterName) {
		CharacterProgress progress;
		if (!data.characters.TryGetValue(characterName, out progress)) {
			progress = new CharacterProgress();
			data.characters[characterName] = progress;
		}
		return progress;
	}

	/// <summary>
	/// 0 for a skill never raised.
	/// </summary>
	public int GetCharacterSkill(string characterName, string skill) {
		CharacterProgress progress;
		int value;
		if (data.characters.TryGetValue(characterName, out progress) && progress.skills.TryGetValue(skill, out value)) {
			return value;
		}
		return 0;
	}

	public void SetCharacterSkill(string characterName, string skill, int value) {
		Progress(characterName).skills[skill] = value;
		Save();
	}

	public int GetCurrentCharacterSkill(string skill) {
		return GetCharacterSkill(data.character, skill);
	}

	public void SetCurrentCharacterSkill(string skill, int value) {
		SetCharacterSkill(data.character, skill, value);
	}

	/// <summary>
	/// Unlocked once its tokens reach the config's numTokensToUnlock (0: from the start) or its
	/// isUnlocked skill is set; unknown characters are locked.
	/// </summary>
	public bool IsCharacterUnlocked(string characterName) {
		PlayerData characterData;
		if (characterName == null || !ConfigData.Instance.data.characters.TryGetValue(characterName, out characterData)) {
			return false;
		}
		return GetCharacterSkill(characterName, SkillTypes.isUnlocked) > 0
			|| GetCharacterSkill(characterName, SkillTypes.numTokens) >= characterData.numTokensToUnlock;
	}

	/// <summary>
	/// A character that has already lost a life in the running match is "defeated": a continue
	/// needs another one.
	/// </summary>
	public bool IsCharacterSelectable(string characterName) {
		return IsCharacterUnlocked(characterName)
			&& !(Match.HasInstance && Match.Instance.matchStats != null && Match.Instance.matchStats.IsUsedCharacter(characterName));
	}

	public int numUnlockedCharacters {
		get { return ConfigData.Instance.data.characters.Count - GetLockedCharacters().Count; }
	}

	public List<string> GetLockedCharacters() {
		return new List<string>(ConfigData.Instance.data.characters.Keys).FindAll(c => !IsCharacterUnlocked(c));
	}

	public void AddCharacterToken(string characterName) {
		AddManyCharacterTokens(characterName, 1);
	}

	/// <summary>
	/// Reaching the character's numTokensToUnlock unlocks it for good and raises OnCharacterUnlocked.
	/// </summary>
	public void AddManyCharacterTokens(string characterName, int count) {
		bool wasUnlocked = IsCharacterUnlocked(characterName);
		CharacterProgress progress = Progress(characterName);
		progress.skills[SkillTypes.numTokens] = GetCharacterSkill(characterName, SkillTypes.numTokens) + count;
		bool unlocked = !wasUnlocked && IsCharacterUnlocked(characterName);
		if (unlocked) {
			progress.skills[SkillTypes.isUnlocked] = 1;
		}
		Save();
		if (unlocked && OnCharacterUnlocked != null) OnCharacterUnlocked(characterName);
	}

	/// <summary>
	/// A random locked character among the keys of config randomCharacterTokens whose listed
	/// characters are all unlocked; null when there is none.
	/// </summary>
	public string GetRandomCharacterToken() {
		var candidates = new List<string>();
		foreach (var entry in ConfigData.Instance.data.randomCharacterTokens) {
			if (ConfigData.Instance.data.characters.ContainsKey(entry.Key) && !IsCharacterUnlocked(entry.Key)
				&& (entry.Value == null || Array.TrueForAll(entry.Value, IsCharacterUnlocked))) {
				candidates.Add(entry.Key);
			}
		}
		return candidates.Count > 0 ? candidates[UnityEngine.Random.Range(0, candidates.Count)] : null;
	}

	#endregion

	#region Customization items

	public int GetItemTokens(string item) {
		int tokens;
		return data.itemTokens.TryGetValue(item, out tokens) ? tokens : 0;
	}

	/// <summary>
	/// Raises OnItemUnlocked when the new count unlocks the item.
	/// </summary>
	public void SetItemTokens(string item, int tokens) {
		bool wasUnlocked = IsItemUnlocked(item);
		data.itemTokens[item] = tokens;
		Save();
		if (!wasUnlocked && IsItemUnlocked(item) && OnItemUnlocked != null) OnItemUnlocked(item);
	}

	/// <summary>
	/// Unlocked once its tokens reach the config's numTokensToUnlock (0: from the start).
	/// </summary>
	public bool IsItemUnlocked(string item) {
		CustomizeItemData itemData;
		return ConfigData.Instance.data.customization.TryGetValue(item, out itemData) && GetItemTokens(item) >= itemData.numTokensToUnlock;
	}

	public int TokensLeftForItem(string item) {
		return ConfigData.Instance.data.customization[item].numTokensToUnlock - GetItemTokens(item);
	}

	public List<string> GetAllLockedItems() {
		return new List<string>(ConfigData.Instance.data.customization.Keys).FindAll(i => !IsItemUnlocked(i));
	}

	/// <summary>
	/// A random locked item earnable there (canBeEarnedAt) whose unlockIf items are all unlocked;
	/// null when there is none.
	/// </summary>
	public string GetRandomItemToken(RandomItemFrom from) {
		var candidates = new List<string>();
		foreach (var entry in ConfigData.Instance.data.customization) {
			CustomizeItemData item = entry.Value;
			if (!IsItemUnlocked(entry.Key) && item.canBeEarnedAt != null && Array.IndexOf(item.canBeEarnedAt, from.ToString()) >= 0
				&& (item.unlockIf == null || Array.TrueForAll(item.unlockIf, IsItemUnlocked))) {
				candidates.Add(entry.Key);
			}
		}
		return candidates.Count > 0 ? candidates[UnityEngine.Random.Range(0, candidates.Count)] : null;
	}

	/// <summary>
	/// The equipped item of that category, or null when none is.
	/// </summary>
	public string GetCharacterItem(string characterName, CustomizeItemCategory category) {
		CharacterProgress progress;
		string item;
		if (data.characters.TryGetValue(characterName, out progress) && progress.items.TryGetValue(category.ToString(), out item)) {
			return item;
		}
		return null;
	}

	/// <summary>
	/// Equips the item in its own category, replacing the one there.
	/// </summary>
	public void SetCharacterItem(string characterName, string itemName) {
		Progress(characterName).items[ConfigData.Instance.GetItemData(itemName).type] = itemName;
		Save();
	}

	#endregion

	#region Stages

	public string LatestSelectedStage { get { return data.latestSelectedStage; } set { data.latestSelectedStage = value; Save(); } }

	public bool IsStageUnlocked(string stageName) {
		return data.unlockedStages.Contains(stageName);
	}

	public void AddUnlockedStageIfNecessary(string stageName) {
		if (!IsStageUnlocked(stageName)) {
			data.unlockedStages.Add(stageName);
			Save();
		}
	}

	/// <summary>
	/// The horde a stage resumes from; 0 when it was never played.
	/// </summary>
	public int GetStageIndex(string stageName) {
		int index;
		return data.stageIndexes.TryGetValue(stageName, out index) ? index : 0;
	}

	public void SetStageIndex(string stageName, int index) {
		data.stageIndexes[stageName] = index;
		Save();
	}

	/// <summary>
	/// 0 for a stage never played, and for no stage (null).
	/// </summary>
	public int GetMaxRepelledWavesForStage(string stageName) {
		int waves;
		return stageName != null && data.maxRepelledWaves.TryGetValue(stageName, out waves) ? waves : 0;
	}

	public void SetMaxRepelledWavesForStage(string stageName, int waves) {
		data.maxRepelledWaves[stageName] = waves;
		Save();
	}

	/// <summary>
	/// The best over all stages.
	/// </summary>
	public int maxRepelledWaves {
		get {
			int max = 0;
			foreach (int waves in data.maxRepelledWaves.Values) {
				max = Mathf.Max(max, waves);
			}
			return max;
		}
	}

	#endregion

	#region Shrine, ads and purchases

	public int shrineDonationCost { get { return ConfigData.Instance.data.shrineDonationCost; } }

	/// <summary>
	/// Past the end of config shrineAdRewards the last payout repeats.
	/// </summary>
	public int shrineAdPayoutNum {
		get { return Mathf.Min(data.shrineAdPayoutNum, ConfigData.Instance.data.shrineAdRewards.Length - 1); }
		set { data.shrineAdPayoutNum = value; Save(); }
	}

	public DateTime latestShrineAdsUsageTime { get { return data.latestShrineAdsUsageTime; } set { data.latestShrineAdsUsageTime = value; Save(); } }

	/// <summary>
	/// Available again once config minutesBetweenAdsShrine have passed since the last use.
	/// </summary>
	public bool IsAdShrineAvailable() {
		return (DateTime.Now - data.latestShrineAdsUsageTime).TotalMinutes >= ConfigData.Instance.data.minutesBetweenAdsShrine;
	}

	public int numDojoVisitsSinceLatestShrineUse { get { return data.numDojoVisitsSinceLatestShrineUse; } set { data.numDojoVisitsSinceLatestShrineUse = value; Save(); } }
	public int latestDojoShrineReminder { get { return data.latestDojoShrineReminder; } set { data.latestDojoShrineReminder = value; Save(); } }

	/// <summary>
	/// A power-up name applied at the next match start; null or empty for none.
	/// </summary>
	public string powerupAtGameStart { get { return data.powerupAtGameStart; } set { data.powerupAtGameStart = value; Save(); } }

	public bool GetAdsFreeContinues() {
		return data.adsFreeContinues;
	}

	public void SetAdsFreeContinues() {
		data.adsFreeContinues = true;
		Save();
	}

	#endregion

	#region Tutorials, hints and popups

	public bool IsCompletedTutorial { get { return data.isCompletedTutorial; } set { data.isCompletedTutorial = value; Save(); } }
	public bool IsFirstPlayDone { get { return data.isFirstPlayDone; } set { data.isFirstPlayDone = value; Save(); } }
	public bool IsInitialHintsDone { get { return data.isInitialHintsDone; } set { data.isInitialHintsDone = value; Save(); } }
	public int initialHintsIndex { get { return data.initialHintsIndex; } set { data.initialHintsIndex = value; Save(); } }
	public bool IsTutorialShrineCoinsDone { get { return data.isTutorialShrineCoinsDone; } set { data.isTutorialShrineCoinsDone = value; Save(); } }
	public bool IsShowShrineTutorial { get { return data.isShowShrineTutorial; } set { data.isShowShrineTutorial = value; Save(); } }
	public int NumGamesCompletedWhenShrineTutorialWasDone { get { return data.numGamesCompletedWhenShrineTutorialWasDone; } set { data.numGamesCompletedWhenShrineTutorialWasDone = value; Save(); } }
	public bool IsUpgradesTutorialDone { get { return data.isUpgradesTutorialDone; } set { data.isUpgradesTutorialDone = value; Save(); } }
	public bool IsShowUpgradesTutorial { get { return data.isShowUpgradesTutorial; } set { data.isShowUpgradesTutorial = value; Save(); } }
	public bool IsCharacterLimitTutorialDone { get { return data.isCharacterLimitTutorialDone; } set { data.isCharacterLimitTutorialDone = value; Save(); } }
	public bool IsNewsletterSignedUp { get { return data.isNewsletterSignedUp; } set { data.isNewsletterSignedUp = value; Save(); } }
	public int numGamesBeforeNextDontRunIntoEnemiesAlert { get { return data.numGamesBeforeNextDontRunIntoEnemiesAlert; } set { data.numGamesBeforeNextDontRunIntoEnemiesAlert = value; Save(); } }
	public int numCoinsWhenLastDrawAttentionToHomeButton { get { return data.numCoinsWhenLastDrawAttentionToHomeButton; } set { data.numCoinsWhenLastDrawAttentionToHomeButton = value; Save(); } }
	public int NumEnjoyingGamePopups { get { return data.numEnjoyingGamePopups; } set { data.numEnjoyingGamePopups = value; Save(); } }
	public int LatestEnjoyingGamePopup { get { return data.latestEnjoyingGamePopup; } set { data.latestEnjoyingGamePopup = value; Save(); } }
	public bool IsUserRatedTheGame { get { return data.isUserRatedTheGame; } set { data.isUserRatedTheGame = value; Save(); } }

	/// <summary>
	/// Asked every gamesBetweenEnjoyingPopups completed games, at most maxEnjoyingPopups times,
	/// and never again once the player has rated the game.
	/// </summary>
	public bool ShowEnjoyingTheGame() {
		return !data.isUserRatedTheGame && data.numEnjoyingGamePopups < maxEnjoyingPopups
			&& data.numGamesCompleted >= data.latestEnjoyingGamePopup + gamesBetweenEnjoyingPopups;
	}

	#endregion

	#region Quests and keep state

	/// <summary>
	/// Null until quests are first saved.
	/// </summary>
	public QuestsMetagameData GetQuestsMetagameData() {
		return data.quests;
	}

	public void SaveQuestsMetagameData(QuestsMetagameData quests) {
		data.quests = quests;
		Save();
	}

	/// <summary>
	/// Null when nothing is pending.
	/// </summary>
	public KeepStateData GetKeepStateData() {
		return data.keepState;
	}

	public void SetKeepStateData(KeepStateData keepState) {
		data.keepState = keepState;
		Save();
	}

	#endregion
}
