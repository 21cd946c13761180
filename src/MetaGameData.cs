/*
 * Plain public fields with no behavior. Counters and flags start at zero or false, and the
 * collections start empty. character takes MetaGame.defaultCharacter when the object is made, and
 * latestSelectedStage starts as "main".
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The player's whole saved profile, kept by MetaGame as one LitJson document. A new object is a
/// new profile.
/// </summary>
public class MetaGameData
{
	/// <summary>
	/// Null on a new profile until something assigns it.
	/// </summary>
	public string saveID;
	public int cash;
	public int lifetimeCoinsSpent;
	public int numGamesStarted;
	public int numGamesCompleted;
	public double totalPlaytime;

	public string character = MetaGame.defaultCharacter;
	public string latestCharacterUsedToStartMatch;
	/// <summary>
	/// Keyed by string, and empty rather than null on a new profile.
	/// </summary>
	public Dictionary<string, CharacterProgress> characters = new Dictionary<string, CharacterProgress>();
	public Dictionary<string, int> itemTokens = new Dictionary<string, int>();

	public string latestSelectedStage = "main";
	public List<string> unlockedStages = new List<string>();
	public Dictionary<string, int> stageIndexes = new Dictionary<string, int>();
	public Dictionary<string, int> maxRepelledWaves = new Dictionary<string, int>();

	public bool isCompletedTutorial;
	public bool isFirstPlayDone;
	public bool isInitialHintsDone;
	public int initialHintsIndex;
	public bool isTutorialShrineCoinsDone;
	public bool isShowShrineTutorial;
	public int numGamesCompletedWhenShrineTutorialWasDone;
	public bool isUpgradesTutorialDone;
	public bool isShowUpgradesTutorial;
	public bool isCharacterLimitTutorialDone;
	public bool isNewsletterSignedUp;
	public int numGamesBeforeNextDontRunIntoEnemiesAlert;
	public int numCoinsWhenLastDrawAttentionToHomeButton;

	public int numEnjoyingGamePopups;
	public int latestEnjoyingGamePopup;
	public bool isUserRatedTheGame;

	public bool adsFreeContinues;
	public int numDojoVisitsSinceLatestShrineUse;
	public int latestDojoShrineReminder;
	public int shrineAdPayoutNum;
	/// <summary>
	/// Starts at DateTime.MinValue, which is earlier than any time a real use could record.
	/// </summary>
	public DateTime latestShrineAdsUsageTime = DateTime.MinValue;
	public string powerupAtGameStart;

	/// <summary>
	/// Neither has an initializer, so both are null on a new profile.
	/// </summary>
	public QuestsMetagameData quests;
	public KeepStateData keepState;
}
