/*
 * A lazily built singleton that holds localized strings, arrays, keyed dictionaries and multi-step
 * messages for every Language. On first access, LoadAll requests one config per language and logs
 * missing or mismatched keys. The current language then comes from PlayerPrefs or, if none is
 * saved, from the system language. Lookups index the current language's tables by the enum key's
 * name; setting language saves it and raises OnLanguageChanged.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Translator {
	private static Translator _instance;
	/// <summary>
	/// Raised on every language assignment, even to the same value; the assignment made during
	/// first Instance access happens before anyone can subscribe.
	/// </summary>
	public Action OnLanguageChanged;
	/// <summary>
	/// Member names double as config file names and saved PlayerPrefs values, so renaming one
	/// changes which file loads and how saved choices parse.
	/// </summary>
	[System.Serializable]
	public enum Language {
		english,
		spanish,
		french,
		german,
		italian,
		brazilian,
		russian,
		japanese,
		korean,
		chinese
	}

	private Language _language;
	/// <summary>
	/// Each table maps a language to its section, keyed by the name of a key enum member.
	/// </summary>
	private Dictionary<Language, Dictionary<string, string>> keys;
	private Dictionary<Language, Dictionary<string, string[]>> arrayKeys;
	/// <summary>
	/// Two levels: a section named by TranslatorDictionaryKeys, then free element strings.
	/// </summary>
	private Dictionary<Language, Dictionary<string, Dictionary<string, string>>> dictionaryKeys;
	private Dictionary<Language, Dictionary<string, MessageStep[]>> multiStepKeys;

	private Translator() {
		
	}

	public static Translator Instance {
		get {
			if (_instance == null) {
				_instance = new Translator();
				_instance.LoadAll ();

				if (PlayerPrefs.HasKey("language")) {
					string savedLanguage = PlayerPrefs.GetString("language");
					try {
						// The parse ignores case, so "French" also gives french; an unknown name
						// is logged and leaves the field at its default, english, without
						// rewriting PlayerPrefs.
						_instance.language = (Translator.Language) Enum.Parse(typeof(Language), savedLanguage, true);
					} catch (Exception) {
						Debug.LogError("Enable to parse savedLanguage: " + savedLanguage);
					}
				} else {
					// Only the listed system languages map, and any Portuguese becomes brazilian;
					// each branch goes through the setter, which saves the choice, so later
					// launches use the saved value.
					switch (Application.systemLanguage) {
					case SystemLanguage.Spanish:
						_instance.language = Language.spanish;
						break;
					case SystemLanguage.French:
						_instance.language = Language.french;
						break;
					case SystemLanguage.German:
						_instance.language = Language.german;
						break;
					case SystemLanguage.Italian:
						_instance.language = Language.italian;
						break;
					case SystemLanguage.Portuguese:
						_instance.language = Language.brazilian;
						break;
					case SystemLanguage.Russian:
						_instance.language = Language.russian;
						break;
					case SystemLanguage.Japanese:
						_instance.language = Language.japanese;
						break;
					case SystemLanguage.Korean:
						_instance.language = Language.korean;
						break;
					case SystemLanguage.Chinese:
						_instance.language = Language.chinese;
						break;
					default: // everything else is english for now
						_instance.language = Language.english;
						break;
					}
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// Replaces %0%, %1%, … with the matching argument, e.g. ("%0% of %1%", "3", "5") gives "3 of
	/// 5"; placeholders beyond the argument count stay literal, and because the replacements run in
	/// turn, an argument containing a later placeholder gets replaced too.
	/// </summary>
	public string ReplaceParameters(string text, params string[] p) {
		for (int i = 0; i < p.Length; i++) {
			text = text.Replace("%"+i+"%",p[i]);
		}
		return text;
	}

	public string Translate (TranslatorKeys key, params string[] p) {
		string keyAsString = key.ToString();

		// A missing key returns the key's name plus " is undefined" instead of throwing; a
		// language with no loaded table throws KeyNotFoundException here.
		if (keys[language].ContainsKey(keyAsString)) {
			return ReplaceParameters(keys[language][keyAsString], p);
		}
		return keyAsString + " is undefined";
	}

	public string[] GetArray(TranslatorArrayKeys key) {
		// Unlike Translate, a missing key or language throws KeyNotFoundException.
		return arrayKeys[language][key.ToString()];
	}

	public MessageStep[] GetMultiStep(TranslatorMultistepKeys key) {
		// Returns the stored array itself, so changes to it alter the cached steps; missing keys
		// throw as in GetArray.
		return multiStepKeys[language][key.ToString()];
	}

	public string TranslateDictionaryElement(TranslatorDictionaryKeys key, string element, params string[] p) {
		// Falls back to the element text plus " is undefined"; a section missing for the current
		// language still throws inside HasDictionaryElement.
		if (!HasDictionaryElement(key, element)) {
			return element + " is undefined";
		}

		string translatedElement = dictionaryKeys[language][key.ToString()][element];
		return ReplaceParameters(translatedElement, p);
	}

	public bool HasDictionaryElement(TranslatorDictionaryKeys key, string element) {
		return dictionaryKeys[language][key.ToString()].ContainsKey(element);
	}

	public Language language {
		get { return _language; }
		set {
			// Tables are not reloaded, since every language is already held in memory.
			_language = value;
			PlayerPrefs.SetString("language",value.ToString());

			if (OnLanguageChanged != null) OnLanguageChanged();
		}
	}

	private void LoadAll () {
		keys = new Dictionary<Language, Dictionary<string, string>>();
		arrayKeys = new Dictionary<Language, Dictionary<string, string[]>>();
		dictionaryKeys = new Dictionary<Language, Dictionary<string, Dictionary<string, string>>>();
		multiStepKeys = new Dictionary<Language, Dictionary<string, MessageStep[]>>();

		foreach (Language lang in Enum.GetValues(typeof(Language))) {
			// A per-iteration copy, so each load callback captures its own language whatever the
			// compiler's foreach capture rules.
			var lang2 = lang;
			// The path comes from the enum name, e.g. Configs/Languages/german.bytes.
			DarkConfig.Config.Load("Configs/Languages/" + lang2 + ".bytes", (doc) => {
				// The tables are created only inside the callback, so a language whose file never
				// loads has no entry, and lookups for it throw.
				keys[lang2] = new Dictionary<string, string>();
				arrayKeys[lang2] = new Dictionary<string, string[]>();
				dictionaryKeys[lang2] = new Dictionary<string, Dictionary<string, string>>();
				multiStepKeys[lang2] = new Dictionary<string, MessageStep[]>();

				var dict = keys[lang2];
				var aDict = arrayKeys[lang2];
				var dDict = dictionaryKeys[lang2];
				var msDict = multiStepKeys[lang2];

				DarkConfig.ConfigReifier.Reify(ref dict, doc["strings"]);
				DarkConfig.ConfigReifier.Reify(ref aDict, doc["arrays"]);
				DarkConfig.ConfigReifier.Reify(ref dDict, doc["dictionaries"]);
				DarkConfig.ConfigReifier.Reify(ref msDict, doc["multiStepMessages"]);
				
				// These checks only log; absent entries stay absent, so at runtime the accessors
				// fall back or throw as described on each.
				CheckAllKeys(lang2);
				CheckAllArrayKeys(lang2);
				CheckAllDictionaryKeys(lang2);
				CheckAllMultistepKeys(lang2);
				return false;
			});
		}
		// Reads dictionaryKeys for every language, so each must have loaded by this point, or the
		// lookup throws.
		CompareAllDictionaryKeysTo(Language.english);
	}
	/// <summary>
	/// Reports each TranslatorKeys member missing from the language; extra config keys that are not
	/// in the enum go unreported.
	/// </summary>
	private void CheckAllKeys(Language lang) {
		var dict = keys[lang];
		foreach (TranslatorKeys key in Enum.GetValues(typeof(TranslatorKeys))) {
			if (!dict.ContainsKey(key.ToString())) {
				Debug.LogError ("Dictionary " + lang + ": missing key '" + key + "'");
			}
		}
	}
	private void CheckAllArrayKeys(Language lang) {
		var dict = arrayKeys[lang];
		foreach (TranslatorArrayKeys key in Enum.GetValues(typeof(TranslatorArrayKeys))) {
			if (!dict.ContainsKey(key.ToString())) {
				Debug.LogError ("Dictionary " + lang + ": missing array key '" + key + "'");
			}
		}
	}
	private void CheckAllDictionaryKeys(Language lang) {
		var dict = dictionaryKeys[lang];
		foreach (TranslatorDictionaryKeys key in Enum.GetValues(typeof(TranslatorDictionaryKeys))) {
			if (!dict.ContainsKey(key.ToString())) {
				Debug.LogError ("Dictionary " + lang + ": missing dictionary key '" + key + "'");
			}
		}
	}

	/// <summary>
	/// Compares element names, not their text, within each section both languages have, and logs
	/// each element found on only one side.
	/// </summary>
	private void CompareAllDictionaryKeysTo(Language lang) {
		foreach (Language lang2 in Enum.GetValues(typeof(Language))) {
			if (lang2 == lang) continue;

			var dict1 = dictionaryKeys[lang];
			var dict2 = dictionaryKeys[lang2];
			foreach (TranslatorDictionaryKeys key in Enum.GetValues(typeof(TranslatorDictionaryKeys))) {
				// A section missing from either language was already reported by CheckAllDictionaryKeys.
				if (!dict1.ContainsKey(key.ToString()) || !dict2.ContainsKey(key.ToString())) continue;
				foreach (var kvp1 in dict1[key.ToString()]) {
					if (!dict2[key.ToString()].ContainsKey(kvp1.Key)) {
						Debug.LogError("translation for '"+ key + ":" + kvp1.Key + "' exists in " + lang + " but not in " + lang2);
					}
				}
				foreach (var kvp2 in dict2[key.ToString()]) {
					if (!dict1[key.ToString()].ContainsKey(kvp2.Key)) {
						Debug.LogError("translation for '"+ key + ":" + kvp2.Key + "' exists in " + lang2 + " but not in " +lang);
					}
				}
			}
		}
	}
	/// <summary>
	/// Besides checking that each key is present, it checks each step's prefab name against
	/// GameResources; steps with a null prefab are skipped.
	/// </summary>
	private void CheckAllMultistepKeys(Language lang) {
		var dict = multiStepKeys[lang];
		foreach (TranslatorMultistepKeys key in Enum.GetValues(typeof(TranslatorMultistepKeys))) {
			if (!dict.ContainsKey(key.ToString())) {
				Debug.LogError ("Dictionary " + lang + ": missing multistep key '" + key + "'");
			} else {
				MessageStep[] steps = dict[key.ToString()];
				foreach (MessageStep step in steps) {
					if (step.prefab != null && !GameResources.Instance.HasPrefab(step.prefab)) {
						Debug.LogError ("Dictionary " + lang + ": invalid prefab '" + step.prefab + "' in multistep key '" + key.ToString() + "'");
					}
				}
			}
		}
	}

	/// <summary>
	/// Member names are the keys looked up in each strings section; renaming one needs the same
	/// change in every config, or it is logged as missing and Translate returns the fallback.
	/// </summary>
	public enum TranslatorKeys {
		MainMenuPlay,
		MainMenuUpgrade,
		MainMenuShrine,
		MainMenuStore,
		MainMenuCustomize,
		MainMenuQuests,
		MainMenuXPromo,

		XPromoTitle,
		XPromoTripleTown,
		XPromoGetGame,

		ShrineDonate,
		ShrineToShrine,
		ShrineFreeTry,
		ShrineTokenRewardTitle,
		ShrineManyTokensRewardTitle,
		ShrineTokenRewardCollectedSome,
		ShrineTokenRewardCollectedAll,
		ShrineCoinsRewardTitle,
		ShrinePowerupRewardTitle,
		ShrinePowerupRewardSubtitle,
		ShrineDetailCharacter,
		ShrineDetailCharacterUnlocked,
		ShrineDetailSwipe,
		ShrineDetailSwipeUnlocked,
		ShrineDetailPowerup,
		ShrineBearUnlockedTitle,

		CharacterUIRequiredTokens,

		StoreTitle,
		StoreItemUpgrade,
		StoreItemLevel,
		StoreItemMaxedOut,
		StoreItemMaxedOutLongDesc,
		StoreVisitShrine,
		StoreVisitShrineYes,

		MatchScore,
		MatchWave,
		MatchBonus,
		MatchRestartButton,
		MatchGameOverButton,
		GenericContinueButton,
		GenericShareButton,

		GameStartStartButtonText,
		GameContinueButtonText,
		GameEndButtonText,
		AdContinueButtonText,
		GameContinueUpsellText,
		GameEndStatsDailyBonusCoins,
		GameEndStatsLongestCombo,
		GameEndStatsWatchAdText,
		GameEndTryAgain,
		GameEndWaveThisMatch,
		GameEndWaveThisMatchSingular,
		GameEndHighestWave,
		GameEndNewHighestWave,

		GamePauseTitle,
		GamePauseQuitButton,
		GamePauseResumeButton,

		SoundOn,
		SoundOff,
		MusicOn,
		MusicOff,
		NotificationsOn,
		NotificationsOff,
		RecordOn,
		RecordOff,
		Tutorial,
		Language,

		SignedIn,
		SignedOut,
		SignIn,
		SignOut,
		PleaseWait,
		YouCouldNotBeSignedIn,
		YouCouldNotBeSignedInContinue,
		Leaderboards,
		Achievements,

		OptionsTitle,

		SkillAttackSpeed,
		SkillAttackSpeedDesc,
		SkillSwordSize,
		SkillSwordSizeDesc,
		SkillInitialHealth,
		SkillInitialHealthDesc,
		SkillMoveSpeed,
		SkillMoveSpeedDesc,
		SkillThiefRadius,
		SkillThiefRadiusDesc,
		SkillFinalAttack,

		TutorialSwipeToAttack,
		TutorialSwordNotBody,
		TutorialCollectLoot,
		TutorialTapToDodge,
		TutorialAttackInvaders,
		TutorialSummoningCircles,
		TutorialSummoningCirclesKillEnemy,
		TutorialWellDone,
		DontTouchEnemiesWrongWay,
		DontTouchEnemiesRightWay,

		NoAdsAvailable,
		NoInternetConnection,

		RestorePurchases,
		RestoringPurchases,
		NoPurchasesFound,
		RestoreSuccessful,

		Purchased,
		MarketErrorAlreadyOwn,
		MarketErrorPurchasing,
		MarketErrorUnkown,
		MarketErrorRestoring,
		MarketBestValue,

		EnjoyingGameDescription,
		EnjoyingGameYes,
		EnjoyingGameNo,

		RateGameDescription,
		RateGameYes,
		RateGameNo,

		SendFeedbackDescription,
		SendFeedbackYes,
		SendFeedbackNo,

		NewHighestWaveTitle,
		NewHighestWaveSubtitle,
		NewHighestWavePercentage,
		NewHighestWaveContinue,
		NewHighestWaveShare,
		NewBearUnlockedShare,

		QuestMenuTitle,
		QuestMenuRewardsTitle,
		QuestMenuCollectRewards,
		NewQuestsTomorrow,
		QuestsDailyBonusGamesLeft,
		PleaseConnectToGenerateQuestsResetTime,
		CheckDeviceTimeToGenerateQuestsResetTime,

		ReplaceQuestTitle,
		ReplaceQuestButtonYes,
		ReplaceQuestButtonNo,

		QuestKillEnemies,
		QuestKillEnemiesOfType,
		QuestKillEnemiesWhileUsingPowerup,
		QuestKillEnemiesUsingFinalAttack,
		QuestCompleteGames,
		QuestScore,
		QuestCollectLoot,
		QuestCollectLootOfType,
		QuestGetOneComboOfSize,
		QuestGetCombosOfSize,
		QuestUsePaidShrine,
		QuestUpgradeOneSkill,
		QuestUpgradeSkills,
		QuestUpgradeOneSkillOfType,
		QuestUpgradeSkillsOfType,
		QuestEarnPoints,
		QuestReachWave,
		QuestCompleteInASingleGame,
		QuestCompleteInStage,

		VengeanveFirstTitle,
		VengeanveFirstMult,
		VengeanveFinalTitle,
		VengeanveFinalMult,

		NotificationTitle,
		NotificationNewQuest,
		NotificationQuestReminder,
		NotificationConfirmation,

		Yes,
		No,
		OK,
		Maybe,
		QuitConfirm,

		StageSelect,
		StageSelectContinue,
		StageCompleteQuestToUnlock,
		StageComingSoon,

		NewsletterSignup,
		NewsletterTitle,
		NewsletterBody,
		NewsletterEmailPlaceholder,
		NewsletterButtonSend,
		NewsletterButtonNotNow,
		NewsletterErrorNoEmail,
		NewsletterErrorInvalidEmail,
		NewsletterRewards,

		CloudSaveQuestion,
		CloudSaveYes,
		CloudSaveNo,
		CloudSaveUpdating,
		CloudSaveVersionConflict,
		CloudSaveGoToStore,
		CloudSaveDevUsername,
	}
	/// <summary>
	/// Names are keys in the arrays section; GetArray throws on any absent one.
	/// </summary>
	public enum TranslatorArrayKeys {
		InitialHints,
		RandomHints
	}
	/// <summary>
	/// Names are section keys under dictionaries; the elements in each section are free strings,
	/// cross-checked against english.
	/// </summary>
	public enum TranslatorDictionaryKeys {
		CharacterName,
		CharacterDescription,
		FinalAttackName,
		FinalAttackDescription,
		PowerUpName,
		ItemName,
		EnemyName,
		LootName,
		StageName,
		StageDescription,
		StageQuote,
		MarketItemTitle,
		MarketItemDescription,
		ItemCategory
	}
	/// <summary>
	/// Names are keys in multiStepMessages, each mapping to an ordered MessageStep array.
	/// </summary>
	public enum TranslatorMultistepKeys {
		BeforeFirstTutorial,
		TutorialFirstPlay,
		ShrineFreeCoins,
		UpgradesTutorialStart,
		ShrineDonateTest,
		UpgradesTutorialScreen,
		CharacterLimitTutorial
	}
}
