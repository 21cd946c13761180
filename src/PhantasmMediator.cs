/*
 * Forwards gameplay, economy, ad, store, cloud-save, social and error events from many game
 * systems to the Phantasm analytics client as named events with parameter dictionaries, and keeps
 * a set of user-level fields current with Phantasm.Set. Awake initialises and identifies the
 * client, sets the common fields and sends launch events; Start subscribes every handler, and
 * OnDestroy removes them, guarding singletons that may already be gone. Per-match state lives in
 * the current game ID, which match-scoped events and heartbeats attach. Multi-step flows (shrine
 * pulls, quest reward sets, token packs, purchases) share state between handlers, so their start
 * event must fire before the reward or result events that reuse its transaction ID.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Soomla.Store;

/// <summary>
/// Lives as a Unity component, so the Awake, Start and OnDestroy lifecycle drives its subscriptions
/// and launch tracking.
/// </summary>
public class PhantasmMediator : MonoBehaviour
{
	// MEMBERS
	
	[SerializeField]
	private string[] devIDs;
	
	/// <summary>
	/// Set when a store purchase starts and cleared on success, cancel or store error; OnStoreError
	/// reads it because the error event carries no product ID.
	/// </summary>
	private PurchasableVirtualItem itemAttemptingPurchase;
	/// <summary>
	/// Generated in OnShrineRewardsStart and reused by the shrine pay and reward handlers, so a
	/// single pull's coin cost and rewards share one transaction ID.
	/// </summary>
	private string shrineTransactionID = string.Empty;
	/// <summary>
	/// Generated in OnQuestRewardsStart and shared by every reward given for that completed quest
	/// set.
	/// </summary>
	private string questTransactionID = string.Empty;
	/// <summary>
	/// Store transaction ID of the most recent verified purchase, attached to token pack rewards as
	/// the IAP store transaction ID.
	/// </summary>
	private string latestPurchaseVerifiedID = string.Empty;
	/// <summary>
	/// Transaction ID and pack name captured when a token pack purchase starts; the character and
	/// item reward handlers read both.
	/// </summary>
	private string tokensPackTransactionID = string.Empty;
	private string tokensPackName = string.Empty;
	/// <summary>
	/// Holds "paid" or "free" from the latest shrine start, and becomes the suffix of the shrine
	/// transaction type.
	/// </summary>
	private string shrineType = string.Empty;
	
	private string _currentGameID = string.Empty;
	/// <summary>
	/// Unlike currentGameID, this keeps the last assigned game ID even when no Match exists, so ad
	/// events after a match can still name the game.
	/// </summary>
	private string latestSetGameID = string.Empty;
	
	/// <summary>
	/// Reused for every heartbeat rather than allocated per call; each call clears it first, so
	/// callers receive the same instance each time.
	/// </summary>
	private Dictionary<string, object> heartbeatParamCache = new Dictionary<string, object>();
	
	// INIT

	public PhantasmMediator()
	{
	}

	/// <summary>
	/// In the editor the result is always true; on devices the platform ID is lowercased and looked
	/// up in devIDs, so entries in devIDs only match if they are stored in lowercase.
	/// </summary>
	public bool CalculateIsDevDevice()
	{
		if( Application.isEditor )
		{
			return true;
		}
		
		// iOS uses the advertising ID; every other platform falls through to the Android ID.
		var idString = Application.platform == RuntimePlatform.IPhonePlayer ? GUIDUtils.GetiOSAdvertisingId() : GUIDUtils.GetAndroidID();
		
		if( devIDs == null )
		{
			return false;
		}
		
		return System.Linq.Enumerable.Contains<string>( devIDs, idString.ToLower() );
	}

	/// <summary>
	/// PlayerPrefs keys: the first holds the install Unix timestamp as a string, the second is set
	/// to 1 once the install event has been sent.
	/// </summary>
	static private readonly string c_installTimeKey = "phantasm-time-version";
	static private readonly string c_installTrackKey = "phantasm-sent-install";

	/// <summary>
	/// The getter reports empty whenever no Match instance exists, so a stored ID does not leak
	/// into events outside a match; the setter updates both backing fields together.
	/// </summary>
	private string currentGameID
	{
		get
		{
			if( !Match.HasInstance )
			{
				return string.Empty;
			}
			return _currentGameID;
		}
		set
		{
			_currentGameID = value;
			latestSetGameID = value;
		}
	}

	/// <summary>
	/// The order matters: Phantasm.Init must run before any Set, Identify or Track call, and
	/// SetCommonFields runs before Identify and the launch events.
	/// </summary>
	private void Awake()
	{
		var info = GameManager.Instance.info;
		var client_game_id = "your-client-game-id";
		Phantasm.Init( client_game_id, info.Version, true, Phantasm.LogLevel.Warning );
		// Phantasm calls this generator to obtain extra heartbeat parameters; it is removed again
		// in OnDestroy.
		Phantasm.HeartbeatParamsGenerator += GenerateHeartbeatParameters;
	
		GameManager.Instance.cloudSaver.Initialised += OnCloudInit;
		Debug.Log( "version: " + info.Version );
		Debug.Log( "user id: " + info.UserID );
		SetCommonFields();
		Phantasm.Identify( info.UserID );
		// When the stored user ID is replaced later, OnNewUserID re-identifies the client with the
		// new ID.
		info.UserIDOverwritten += OnNewUserID;

		// The install event is sent only while the flag is 0; TrackInstall sets it to 1, so later
		// launches skip it.
		if( PlayerPrefs.GetInt( c_installTrackKey, 0 ) == 0 )
		{
			TrackInstall();
		}
		// Sent on every launch, unlike the install event.
		TrackProcStart();
		
		// Runs as a coroutine because it waits on a network request; launch continues without it.
		StartCoroutine( FindUTCOffset() );

	}

	/// <summary>
	/// Subscribes in Start rather than Awake, so the other singletons and static events it uses are
	/// set up by then; each subscription here has a matching removal in OnDestroy.
	/// </summary>
	void Start()
	{
		// match start
		Match.OnMatchStart += OnMatchStart;
	
		// match continue
		Match.OnMatchContinue += OnMatchContinue;
	
		// match end
		Match.OnGameOver += OnGameOver;
		
		// player dies
		Match.OnPlayerLiveLost += OnPlayerLiveLost;
	
		// bear upgrade
		StoreItemUI.OnBearUpgrade += OnBearUpgrade;
	
		// quest set complete, get rewards
		Quests.OnQuestRewardsStart += OnQuestRewardsStart;
	
		// a quest reward given
		Quests.OnQuestRewardGiven += OnQuestRewardGiven;
	
		// quest assigned
		Quests.OnQuestAdded += OnQuestAdded;
	
		// quest replaced
		Quests.OnQuestReplaced += OnQuestReplaced;

		// quest completed
		Quests.OnQuestCompleted += OnQuestCompleted;
	
		// shrine reward pre-start event
		ShrineUI.OnShrineRewardsStart += OnShrineRewardsStart;
	
		// a shrine reward given
		ShrineUI.OnShrineRewardGiven += OnShrineRewardGiven;
	
		// a shrine pay
		ShrineUI.OnShrinePay += OnShrinePay;
	
		// character unlock
		MetaGame.Instance.OnCharacterUnlocked += OnCharacterUnlocked;
		
		// item unlock
		MetaGame.Instance.OnItemUnlocked += OnItemUnlocked;
		
		// open a screen
		UIManager.Instance.OnScreenInstantiated += OnEnteredScreen;
	
		// quit game (pause menu)
		GamePauseUI.OnGameQuit += OnGameQuit;

		// ad events
		AdsManager.Instance.OnAdStarted += OnAdStarted;
		AdsManager.Instance.OnAdFinished += OnAdFinished;
		AdsManager.Instance.OnAdFail += OnAdFail;

	
		// wave has finished, either killed all the enemies or time ran out
		HordeManager.OnHordeDestroyedOrHordeTimeCompleted += OnWaveEnd;

		// IAP shit
		var soomlaMediator = SoomlaMediator.Instance;
		soomlaMediator.StoreError += OnStoreError;
		soomlaMediator.PurchaseSuccessful += OnPurchaseSuccessful;
		soomlaMediator.VerificationStarted += OnVerificationStarted;
		soomlaMediator.PurchaseVerified += OnPurchaseVerified;
		soomlaMediator.VerificationError += OnVerificationError;
		soomlaMediator.PurchaseCancelled += OnMarketPurchaseCancelled;
		soomlaMediator.PurchaseReverifyAborted += OnPurchaseReverifyAbort;

		StoreEvents.OnMarketPurchaseStarted += OnPurchaseStarted;
		StoreEvents.OnSoomlaStoreInitialized += OnStoreInit;

		// errors
		GameManager.Instance.raygunMediator.ErrorSent += OnErrorSent;

		// authentication
		SocialController.AuthenticationChanged += OnSocialAuthChanged;
		SocialController.AuthenticationStarted += OnSocialAuthStarted;
		SocialController.AuthenticationCompleted += OnSocialAuthCompleted;
		// If the user is already signed in, the completion event may have fired before this
		// handler existed, so it is replayed once here.
		if( Social.localUser.authenticated )
		{
			OnSocialAuthCompleted( true );
		}

		// cloud save events
		GameManager.Instance.cloudSaver.UploadAttempting += OnCloudSaveAttempt;
		GameManager.Instance.cloudSaver.UploadCompleted += OnCloudSaveSuccess;
		GameManager.Instance.cloudSaver.DownloadProgressed += OnCloudDownload;

		// unlocking stages via quests
		StageManager.OnStageUnlockedByQuestNumber += OnStageUnlockedByQuestNumber;
	
		// restoring a saved game state
		KeepState.OnRecoveringState += OnRecoveringState;
	
		// filling out the email signup
		NewsletterSignup.EmailSubmitted += OnNewsletterEmailSubmitted;
	
		// starting to purchase a token pack
		Market.OnTokensPackPurchasedStart += OnTokensPackPurchasedStart;
		// a bear token reward from the token pack purchase
		Market.OnTokensPackCharacterReward += OnTokensPackCharacterReward;
		// an item token reward from the token pack purchase
		Market.OnTokensPackItemReward += OnTokensPackItemReward;
	
	}
	
	/// <summary>
	/// Removals on singletons are wrapped in HasInstance checks so that teardown only touches
	/// instances that still exist; static events are removed unconditionally.
	/// </summary>
	void OnDestroy()
	{
		Match.OnMatchStart -= OnMatchStart;
		
		// match continue
		Match.OnMatchContinue -= OnMatchContinue;
	
		// match end
		Match.OnGameOver -= OnGameOver;
	
		// player dies
		Match.OnPlayerLiveLost -= OnPlayerLiveLost;
	
		// bear upgrade
		StoreItemUI.OnBearUpgrade -= OnBearUpgrade;
	
	
		// quest set complete, get rewards
		Quests.OnQuestRewardsStart -= OnQuestRewardsStart;
	
		// a quest reward given
		Quests.OnQuestRewardGiven -= OnQuestRewardGiven;
	
		// quest assigned
		Quests.OnQuestAdded -= OnQuestAdded;
		Quests.OnQuestReplaced -= OnQuestReplaced;
		Quests.OnQuestCompleted -= OnQuestCompleted;
	
		// shrine reward pre-start event
		ShrineUI.OnShrineRewardsStart -= OnShrineRewardsStart;
	
		// a shrine reward given
		ShrineUI.OnShrineRewardGiven -= OnShrineRewardGiven;
	
		// a shrine pay
		ShrineUI.OnShrinePay -= OnShrinePay;
	
		if( MetaGame.HasInstance )
		{
			// character unlock
			MetaGame.Instance.OnCharacterUnlocked -= OnCharacterUnlocked;
		
			// item unlock
			MetaGame.Instance.OnItemUnlocked -= OnItemUnlocked;
		}
	
		// open a screen
		if (UIManager.HasInstance) {
			UIManager.Instance.OnScreenInstantiated -= OnEnteredScreen;
		}

		// quit game (pause menu)
		GamePauseUI.OnGameQuit -= OnGameQuit;

		Phantasm.HeartbeatParamsGenerator -= GenerateHeartbeatParameters;

		// ad events
		if( AdsManager.HasInstance )
		{
			AdsManager.Instance.OnAdStarted -= OnAdStarted;
			AdsManager.Instance.OnAdFinished -= OnAdFinished;
			AdsManager.Instance.OnAdFail -= OnAdFail;
		}

	
		// wave has finished, either killed all the enemies or time ran out
		HordeManager.OnHordeDestroyedOrHordeTimeCompleted -= OnWaveEnd;

		//************************** soomla ************************

		if( SoomlaMediator.HasInstance )
		{
			var soomlaMediator = SoomlaMediator.Instance;
			soomlaMediator.StoreError -= OnStoreError;
			soomlaMediator.PurchaseSuccessful -= OnPurchaseSuccessful;
			soomlaMediator.VerificationStarted -= OnVerificationStarted;
			soomlaMediator.PurchaseVerified -= OnPurchaseVerified;
			soomlaMediator.VerificationError -= OnVerificationError;
			soomlaMediator.PurchaseCancelled -= OnMarketPurchaseCancelled;
			soomlaMediator.PurchaseReverifyAborted -= OnPurchaseReverifyAbort;
		}

		StoreEvents.OnMarketPurchaseStarted -= OnPurchaseStarted;
		StoreEvents.OnSoomlaStoreInitialized -= OnStoreInit;

		SocialController.AuthenticationChanged -= OnSocialAuthChanged;
		SocialController.AuthenticationStarted -= OnSocialAuthStarted;
		SocialController.AuthenticationCompleted -= OnSocialAuthCompleted;

		if( GameManager.HasInstance )
		{
			GameManager.Instance.raygunMediator.ErrorSent -= OnErrorSent;
			GameManager.Instance.info.UserIDOverwritten -= OnNewUserID;

			GameManager.Instance.cloudSaver.UploadAttempting -= OnCloudSaveAttempt;
			GameManager.Instance.cloudSaver.UploadCompleted -= OnCloudSaveSuccess;
			GameManager.Instance.cloudSaver.DownloadProgressed -= OnCloudDownload;
			GameManager.Instance.cloudSaver.Initialised -= OnCloudInit;
		}

		// unlocking stages via quests
		StageManager.OnStageUnlockedByQuestNumber -= OnStageUnlockedByQuestNumber;
	
		// restoring a saved game state
		KeepState.OnRecoveringState -= OnRecoveringState;
	
		// filling out the email signup
		NewsletterSignup.EmailSubmitted -= OnNewsletterEmailSubmitted;
	
		// starting to purchase a token pack
		Market.OnTokensPackPurchasedStart -= OnTokensPackPurchasedStart;
		// a bear token reward from the token pack purchase
		Market.OnTokensPackCharacterReward -= OnTokensPackCharacterReward;
		// an item token reward from the token pack purchase
		Market.OnTokensPackItemReward -= OnTokensPackItemReward;

		// Also drops the MetaGame subscriptions that SetCommonFields added in Awake.
		RemoveCommonFieldsDelegates();
	}

	// EVENT HANDLING
	
	private Dictionary<string, object> GenerateHeartbeatParameters()
	{
		heartbeatParamCache.Clear();
		
		// Outside a match currentGameID is empty, so the heartbeat carries no game_id key at all.
		if( !string.IsNullOrEmpty( currentGameID ) )
		{			
			heartbeatParamCache[ "game_id" ] = currentGameID;
		}	

		return heartbeatParamCache;
	}

	/// <summary>
	/// Requires Match.Instance and MetaGame.Instance to exist; callers outside a match must check
	/// first, as TrackEconomyTransaction does via currentGameID.
	/// </summary>
	private void AddMatchParams( ref Dictionary<string, object> trackParams )
	{
		trackParams[ "game_id" ] = currentGameID;		
		trackParams[ "mode" ] = Match.Instance.stageGroup.ToString();		
		trackParams[ "bear_used" ] = MetaGame.Instance.character;
		trackParams[ "current_wave" ] = Match.Instance.matchStats.numWave;
	}

	/// <summary>
	/// Adds score and active play time; only ever combined with AddMatchParams through
	/// AddContinuesParams.
	/// </summary>
	private void AddMoreMatchParams( ref Dictionary<string, object> trackParams )
	{
		trackParams[ "score" ] = Match.Instance.matchStats.score;
		trackParams[ "active_play_seconds" ] = Match.Instance.gameTimeSinceMatchStart;		
	}

	/// <summary>
	/// Builds the common superset used by continue, wave-end and game-end events: match identity,
	/// score, play time and remaining continues.
	/// </summary>
	private void AddContinuesParams( ref Dictionary<string, object> theParams )
	{	
		AddMatchParams( ref theParams );
		AddMoreMatchParams( ref theParams );
		theParams[ "continues_remaining" ] =  Match.Instance.matchStats.numContinuesLeft;
	}

	/// <summary>
	/// Describes the current horde and stage position; catchup_waves_index is present only while
	/// catch-up waves are active.
	/// </summary>
	private void AddHordeParams( ref Dictionary<string,object> theParams )
	{
		var stageManager = Match.Instance.stageManager;
		
		theParams[ "horde_name" ] = stageManager.hordeManager.hordeName;
		theParams[ "horde_type_name" ] = stageManager.hordeManager.data.latestHordeTypeName;
		theParams[ "horde_index" ] = stageManager.hordeManager.hordeIndex;
		theParams[ "num_hordes_in_stage" ] = Match.Instance.stageManager.selectedStage.hordes.Length;
		theParams[ "num_waves_in_horde" ] = Match.Instance.stageManager.hordeManager.selectedHorde.Length;
		theParams[ "stage_index" ] = Match.Instance.stageManager.stageIndex;

		if( Match.Instance.stageManager.hordeManager.isCatchupWaves )
		{
			theParams[ "catchup_waves_index" ] = Match.Instance.stageManager.hordeManager.catchupWavesIndex;
		}
	}
	
	/// <summary>
	/// A new random game ID is generated before the parameters are built, so this event and every
	/// later match event share it until the next match start.
	/// </summary>
	private void OnMatchStart()
	{
		currentGameID = Phantasm.GenerateRandomId();
			
		var theParams = new Dictionary<string, object>();
		AddMatchParams( ref theParams );
		AddHordeParams( ref theParams );
		
		Phantasm.Track( "game_starts", theParams );
	}	
	
	private void OnMatchContinue()
	{
		var theParams = new Dictionary<string, object>();	
		AddContinuesParams( ref theParams );		
		AddHordeParams( ref theParams );
		
		Phantasm.Track( "game_continues", theParams );

	}

	/// <summary>
	/// num_seconds_in_horde is wall time since the horde started, e.g. Time.time 130.5 with
	/// hordeStartTime 100 gives 30.5 seconds.
	/// </summary>
	private void AddWaveEndsParams( ref Dictionary<string, object> theParams )
	{
		AddContinuesParams( ref theParams );
		AddHordeParams( ref theParams );
		theParams[ "num_enemies_on_screen" ] = Match.Instance.enemyFactory.elements.Count;
		theParams[ "num_enemies_killed" ] = Match.Instance.player.numEnemiesKilled;
		theParams[ "num_seconds_in_horde" ] = Time.time - Match.Instance.stageManager.hordeManager.hordeStartTime;
		theParams[ "started_during_previous_wave" ] = Match.Instance.stageManager.hordeManager.currentHordeStartedDuringPreviousHorde;
	}

	/// <summary>
	/// Shares the wave_ends event with OnWaveEnd, distinguished by end_reason "death" and the
	/// attacker in killed_by.
	/// </summary>
	private void OnPlayerLiveLost()
	{
		var theParams = new Dictionary<string, object>();
		AddWaveEndsParams( ref theParams );
		theParams[ "killed_by" ] = Match.Instance.player.latestHurtBy;
		theParams[ "end_reason" ] = "death";
		Phantasm.Track( "wave_ends", theParams );

	
	}
	private void OnWaveEnd()
	{
		var theParams = new Dictionary<string, object>();
		AddWaveEndsParams( ref theParams );
		// Set explicitly to null so the key is present on every wave_ends event.
		theParams[ "killed_by" ] = null;
		// With zero enemies left the wave counts as "completed"; any remaining enemy means the
		// horde timer ran out, so "time_up".
		theParams[ "end_reason" ] = Match.Instance.enemyFactory.elements.Count == 0 ? "completed" : "time_up";
		Phantasm.Track( "wave_ends", theParams );
	}
	
	private void OnGameQuit()
	{
		GameEnds( "manual_exit" );
	}
	
	private void OnGameOver( string reason )
	{
		GameEnds( reason );
	}
	
	/// <summary>
	/// Both the pause-menu quit and a game over end here, differing only in end_reason.
	/// </summary>
	void GameEnds( string endReason )
	{
		var theParams = new Dictionary<string, object>();
		AddContinuesParams( ref theParams );		
		AddHordeParams( ref theParams );
		
		theParams[ "coins_earned" ] = Match.Instance.matchStats.coins;
		
		// Bonus coin fields are sent only for a daily quest bonus game.
		if( Match.Instance.matchStats.isQuestDailyBonusGame )
		{
			theParams[ "bonus_coins_earned" ] = Match.Instance.matchStats.bonusCoins;
			theParams[ "bonus_coins_percentage" ] = Match.Instance.matchStats.bonusCoinsPercentage;
		}
		
			
		theParams[ "longest_combo" ] = Match.Instance.matchStats.longestCombo;
		theParams[ "end_reason" ] = endReason;
		theParams[ "ad_offered" ] = Match.Instance.matchStats.adOffered;
		
		Phantasm.Track( "game_ends", theParams );

		// The coins earned are also recorded as an economy transaction with its own fresh ID;
		// since the game ID is still set, that transaction carries the match parameters too.
		string transactionID = Phantasm.GenerateRandomId();
		TrackEconomyTransaction( "match_reward", transactionID, "coins", Match.Instance.matchStats.coins );
	}
	
	/// <summary>
	/// Must fire before the pack reward events, which reuse this ID and name; otherwise they report
	/// the previous pack's values or empty strings.
	/// </summary>
	void OnTokensPackPurchasedStart( string packName )
	{
		tokensPackTransactionID = Phantasm.GenerateRandomId();
		tokensPackName = packName;
	}
	
	void OnTokensPackCharacterReward( PackReward reward )
	{
		if( reward.characterToken == null )
		{
			Debug.LogError( "OnTokensPackBearReward: no characterToken" );
			return;
		}
		// The item name is the token name plus "_tokens", e.g. characterToken "grizzly" with 3
		// tokens gives item "grizzly_tokens" with quantity 3.
		TrackEconomyTransaction( tokensPackName, tokensPackTransactionID, reward.characterToken + "_tokens", reward.characterTokenNum, null, "character_tokens", latestPurchaseVerifiedID );
	}
	
	void OnTokensPackItemReward( PackReward reward )
	{
		if( reward.itemToken == null )
		{
			Debug.LogError( "OnTokensPackItemReward: no itemToken" );
			return;
		}
		TrackEconomyTransaction( tokensPackName, tokensPackTransactionID, reward.itemToken + "_tokens", reward.itemTokenNum, null, "item_tokens", latestPurchaseVerifiedID );
	}

	
	/// <summary>
	/// Records the upgrade as two economy rows under one transaction ID, coins spent and the
	/// upgrade gained, then a separate bear_upgrade event with the same ID.
	/// </summary>
	void OnBearUpgrade( string characterName, string skill, int level, int cost )
	{
		string transactionID = Phantasm.GenerateRandomId();	
		// Cost is negated so spending shows as a loss, e.g. cost 500 is tracked as -500 coins.
		TrackEconomyTransaction( "bear_upgrade", transactionID, "coins", -cost );
		// The gained item is named character plus skill, e.g. "panda_speed", quantity 1.
		TrackEconomyTransaction( "bear_upgrade", transactionID, characterName + "_" + skill, 1 );
		
		Dictionary<string, object> upgradeDict = new Dictionary<string, object>();
		upgradeDict[ "transaction_id" ] = transactionID;
		upgradeDict[ "bear" ] = characterName;
		upgradeDict[ "upgrade_type" ] = skill;
		upgradeDict[ "upgrade_level" ] = level;
		upgradeDict[ "coin_cost" ] = cost;
		
		Phantasm.Track( "bear_upgrade", upgradeDict );
	}

	void TrackVideoEvent( string type, string providerName, string location )
	{
		Dictionary<string, object> trackDict = new Dictionary<string, object>();
		trackDict[ "video_event_type" ] = type;
		trackDict[ "provider" ] = providerName;		
		trackDict[ "location" ] = location;
		// Uses latestSetGameID rather than currentGameID so the game ID survives after the Match
		// instance is gone.
		trackDict[ "game_id" ] = latestSetGameID;
		Phantasm.Track( "video_events", trackDict );
	}
	
	void OnAdStarted( string providerName, string location )
	{
		TrackVideoEvent( "Start", providerName, location );
	}

	void OnAdFinished( bool isRewarded, string providerName, string location )
	{
		TrackVideoEvent( isRewarded ? "Reward" : "Abort", providerName, location );
	}

	void OnAdFail( string providerName, string location )
	{
		TrackVideoEvent( "Fail", providerName, location );
	}
		
	/// <summary>
	/// Launch event with the device's whole-hour UTC offset, OS string and platform device IDs.
	/// </summary>
	void TrackProcStart()
	{
		Dictionary<string, object> theParams = new Dictionary<string, object>();
		theParams[ "utc_offset" ] = CalculateTimezoneOffset();
		theParams[ "os_info" ] = SystemInfo.operatingSystem;
		
		AddDeviceIDs( theParams );
		
		Phantasm.Track( "proc_starts", theParams );
	}
	
	/// <summary>
	/// Starts a quest reward set: every OnQuestRewardGiven that follows reuses the transaction ID
	/// generated here.
	/// </summary>
	void OnQuestRewardsStart()
	{
		questTransactionID = Phantasm.GenerateRandomId();
		
		var theParams = new Dictionary<string, object>();
		theParams[ "quest_set" ] = Quests.Instance.metagameData.numQuest;
		theParams[ "econ_transaction_id" ] = questTransactionID;
		
		Phantasm.Track( "quest_set_completions", theParams );
	}
	
	/// <summary>
	/// Uses questTransactionID from the last OnQuestRewardsStart, so it must fire after that event.
	/// </summary>
	void OnQuestRewardGiven( string type, int quantity, string note = null )
	{
		TrackEconomyTransaction( "quest_reward", questTransactionID, type, quantity, note );
	}
	
	/// <summary>
	/// Config parameters become numbered keys starting at 1, e.g. parameters of length 2 give
	/// parameter_1 and parameter_2.
	/// </summary>
	private void AddQuestEventParams( QuestBase quest, ref Dictionary<string, object> theParams )
	{
		theParams[ "num_in_set" ] = quest.data.numInSet;
		theParams[ "coin_reward" ] = quest.data.rewards.coins;
		theParams[ "item_token_reward" ] = quest.data.rewards.itemTokens;
		theParams[ "character_token_reward" ] = quest.data.rewards.characterTokens;
		theParams[ "quest_type" ] = quest.data.config.questType;
		if( quest.data.config.parameters != null )
		{
			for( int i = 0; i < quest.data.config.parameters.Length; i++ )
			{
				theParams[ "parameter_" + (i + 1) ] = quest.data.config.parameters[ i ];
			}
		}
		theParams[ "must_complete_on_single_game" ] = quest.data.config.mustCompleteOnSingleGame;
		theParams[ "must_complete_on_stage" ] = quest.data.config.mustCompleteOnStage;

	}
	
	void OnQuestAdded( QuestBase quest )
	{
		var theParams = new Dictionary<string, object>();		
		AddQuestEventParams( quest, ref theParams );		
		theParams[ "event_type" ] = "assignment";
		// A newly added quest is reported against numQuest + 1, while replacement and completion
		// events use numQuest as it is.
		theParams[ "quest_set" ] = Quests.Instance.metagameData.numQuest + 1;
		Phantasm.Track( "quest_events", theParams );
	}
	
	void OnQuestReplaced( QuestBase newQuest, QuestBase oldQuest, string location )
	{
		var theParams = new Dictionary<string, object>();		
		AddQuestEventParams( newQuest, ref theParams );
		theParams[ "event_type" ] = "assignment";
		theParams[ "quest_set" ] = Quests.Instance.metagameData.numQuest;
		theParams[ "replaces_num_in_set" ] = oldQuest.data.numInSet;
		theParams[ "replace_location" ] = location;
		Phantasm.Track( "quest_events", theParams );
	}
	
	/// <summary>
	/// game_id and mode are added only when a match is current; a quest completed from a menu
	/// carries neither.
	/// </summary>
	void OnQuestCompleted( QuestBase quest )
	{
		var theParams = new Dictionary<string, object>();		
		AddQuestEventParams( quest, ref theParams );
		theParams[ "event_type" ] = "completion";
		theParams[ "quest_set" ] = Quests.Instance.metagameData.numQuest;
		
		if( currentGameID != string.Empty )
		{
			theParams[ "game_id" ] = currentGameID;
			
			if( Match.HasInstance )
			{				
				theParams[ "mode" ] = Match.Instance.stageGroup.ToString();		
			}
		}
		
		Phantasm.Track( "quest_events", theParams );
		
	}

	/// <summary>
	/// Must fire before OnShrinePay and OnShrineRewardGiven, which use the transaction ID and type
	/// set here.
	/// </summary>
	void OnShrineRewardsStart( bool isPaidShrine )
	{
		shrineTransactionID = Phantasm.GenerateRandomId();
		shrineType = isPaidShrine ? "paid" : "free";
	}
	
	void OnShrineRewardGiven( string type, int quantity, string note = null )
	{
		TrackEconomyTransaction( "shrine_pull_" + shrineType, shrineTransactionID, type, quantity, note );
	}

	void OnShrinePay( int cost )
	{
		// The coin cost is negated, so paying 100 is tracked as -100 coins under the pull's
		// transaction.
		TrackEconomyTransaction( "shrine_pull_" + shrineType, shrineTransactionID, "coins", -cost );
	}

	/// <summary>
	/// Each unlock is its own one-row economy transaction with a fresh ID; the character name is
	/// the item gained.
	/// </summary>
	void OnCharacterUnlocked( string characterName )
	{
		string transactionID = Phantasm.GenerateRandomId();
		TrackEconomyTransaction( "bear_unlock", transactionID, characterName, 1 );
	}

	void OnItemUnlocked( string itemName )
	{
		string transactionID = Phantasm.GenerateRandomId();
		TrackEconomyTransaction( "item_unlock", transactionID, itemName, 1 );
	}
	
	/// <summary>
	/// Writes into the caller's dictionary; platforms other than iOS and Android add nothing.
	/// </summary>
	void AddDeviceIDs( Dictionary<string, object> parameters )
	{
		// add GUID
		if( Application.platform == RuntimePlatform.IPhonePlayer )
		{
			parameters[ "open_udid" ] = GUIDUtils.GetiOSOpenUDID();
			parameters[ "ios_idfa" ] = GUIDUtils.GetiOSAdvertisingId();
			parameters[ "ios_idfv" ] = GUIDUtils.GetiOSVendorId();
		}
		else if( Application.platform == RuntimePlatform.Android )
		{
			parameters[ "android_imei" ] = GUIDUtils.GetAndroidIMEI();
			parameters[ "android_id" ] = GUIDUtils.GetAndroidID();
		}
	}

	/// <summary>
	/// The install time is written to PlayerPrefs the first time only and read back on each launch,
	/// so the value stays the same across launches.
	/// </summary>
	void SetInstallCommonFields()
	{
		Phantasm.Set( "install_app_version", GameManager.Instance.info.InstallVersion );
		if( !PlayerPrefs.HasKey( c_installTimeKey ) )
		{
			// Set it now since it doesn't exist yet
			PlayerPrefs.SetString( c_installTimeKey, Phantasm.UnixTimestamp().ToString() );
		}
		// If the key were missing the "0.0" default would give 0, but the branch above ensures it
		// exists.
		Phantasm.Set( "install_time", double.Parse( PlayerPrefs.GetString( c_installTimeKey, "0.0" ) ) );
	}
	
	/// <summary>
	/// Each MetaGame subscription is followed by an immediate call, so the field holds the current
	/// value before the first change event arrives.
	/// </summary>
	void SetCommonFields()
	{
		//common fields
		Phantasm.Set( "platform", Application.platform.ToString() );
		SetTutorialCommonField(); 
		SetInstallCommonFields();
		
		MetaGame.Instance.OnCashUpdated += UpdateCoinBalance;
		UpdateCoinBalance();
		
		MetaGame.Instance.OnNumGamesCompletedChanged += OnNumGamesCompletedChanged;
		OnNumGamesCompletedChanged();

		MetaGame.Instance.OnNumGamesStartedChanged += OnNumGamesStartedChanged;
		OnNumGamesStartedChanged();

		// Reuses the character-unlock event to refresh the owned count; the empty string is passed
		// only to satisfy the signature.
		MetaGame.Instance.OnCharacterUnlocked += OnNumBearsChanged;
		OnNumBearsChanged( string.Empty ); // since OnNumBearsChanged doesn't use the parameter

		// device
		bool isDevDevice = CalculateIsDevDevice();
		Phantasm.Set( "is_dev_device", isDevDevice );
		Phantasm.Set( "install_id", GameManager.Instance.info.OriginalUserID );
		// Starts as null; OnSocialAuthChanged replaces it when the sign-in state changes.
		Phantasm.Set( "social_id", null );
	}
	
	/// <summary>
	/// Guarded because MetaGame may already be destroyed when this runs from OnDestroy.
	/// </summary>
	void RemoveCommonFieldsDelegates()
	{
		if( MetaGame.HasInstance )
		{
			MetaGame.Instance.OnCashUpdated -= UpdateCoinBalance;			
			MetaGame.Instance.OnNumGamesCompletedChanged -= OnNumGamesCompletedChanged;
			MetaGame.Instance.OnNumGamesStartedChanged -= OnNumGamesStartedChanged;		
			MetaGame.Instance.OnCharacterUnlocked -= OnNumBearsChanged;
		}
	}
	
	/// <summary>
	/// Reads the unlocked count from MetaGame and ignores the character name.
	/// </summary>
	void OnNumBearsChanged( string characterName )
	{
		Phantasm.Set( "bears_owned", MetaGame.Instance.numUnlockedCharacters );
	}
	
	/// <summary>
	/// Both coin fields are refreshed together on every cash update.
	/// </summary>
	void UpdateCoinBalance()
	{
		Phantasm.Set( "coin_balance", MetaGame.Instance.cash );
		Phantasm.Set( "lifetime_coins_spent", MetaGame.Instance.lifetimeCoinsSpent );
	}
	
	void OnNumGamesStartedChanged()
	{
		Phantasm.Set( "num_games_started", MetaGame.Instance.numGamesStarted );
	}
	
	void OnNumGamesCompletedChanged()
	{
		Phantasm.Set( "num_games_completed", MetaGame.Instance.numGamesCompleted );
	}

	void OnSocialAuthChanged( bool isSignedIn )
	{
		// Signing out clears social_id by sending null.
		string socialId = isSignedIn ? Social.localUser.id : null;

		Phantasm.Set( "social_id", socialId );
	}

	void OnSocialAuthStarted()
	{
		var theParams = new Dictionary<string, object>();
		theParams[ "event_type" ] = "social_auth_started";
		Phantasm.Track( "miscellaneous_events", theParams );
	}
	
	/// <summary>
	/// Every completion is sent as a misc event with "True" or "False"; only success also logs a
	/// cloud metric with whole seconds since startup.
	/// </summary>
	void OnSocialAuthCompleted( bool isSuccess )
	{
		TrackMiscEvent( "social_auth_completed", isSuccess.ToString() );
		if( isSuccess == true )
		{
			Dictionary<string, object> theParams = new Dictionary<string, object>();
			theParams[ "step" ] = "auth_success";
			theParams[ "time" ] = (int)Time.realtimeSinceStartup;
			Phantasm.Track( "cloud_metrics", theParams );
		}
	}

	void SetTutorialCommonField()
	{
		Phantasm.Set("tutorial_complete", MetaGame.Instance.IsCompletedTutorial);
	}

	/// <summary>
	/// Sets and saves the flag immediately after tracking, so the install event is not sent again
	/// even if the app exits soon after.
	/// </summary>
	void TrackInstall()
	{
		var theParams = new Dictionary<string, object>();
		AddDeviceIDs( theParams );
		theParams[ "is_on_time" ] = GameManager.Instance.info.IsFirstInstall;
		Phantasm.Track( "app_installs", theParams );
		PlayerPrefs.SetInt( c_installTrackKey, 1 );
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Overloads send the value under string_field or int_field respectively, on the shared
	/// miscellaneous_events event.
	/// </summary>
	void TrackMiscEvent( string eventType, string strField )
	{
	
		Dictionary<string, object> eventDictionary = new Dictionary<string, object>();
		eventDictionary[ "event_type" ] = eventType;
		eventDictionary[ "string_field" ] = strField;	
		Phantasm.Track( "miscellaneous_events", eventDictionary );
	}
	
	void TrackMiscEvent( string eventType, int value )
	{
	
		Dictionary<string, object> eventDictionary = new Dictionary<string, object>();
		eventDictionary[ "event_type" ] = eventType;
		eventDictionary[ "int_field" ] = value;
		
		Phantasm.Track( "miscellaneous_events", eventDictionary );
	}
	
	/// <summary>
	/// Re-identifies before tracking, so the cloud load event is attributed to the new user ID
	/// while still recording the previous one.
	/// </summary>
	void OnNewUserID( string previousUserID, string newUserID )
	{
		Debug.Log( "CLOUD phantasm found new user id" );  
		Phantasm.Identify( newUserID );
	
		Dictionary<string, object> logData = new Dictionary<string, object>();
		logData[ "event_type" ] = "load";
		logData[ "save_id" ] = MetaGame.Instance.SaveID;
		logData[ "previousUserID" ] = previousUserID;
		Phantasm.Track( "cloud_event", logData );
	}
	
	/// <summary>
	/// Save request and save confirmation share the cloud_event name and differ by event_type; both
	/// carry the save ID.
	/// </summary>
	void OnCloudSaveAttempt( string saveID )
	{
		Dictionary<string, object> logData = new Dictionary<string, object>();
		logData[ "event_type" ] = "save_request";
		logData[ "save_id" ] = saveID;
		Phantasm.Track( "cloud_event", logData );
	}
	
	/// <summary>
	/// Records each download step name with whole seconds since startup, so consecutive steps give
	/// durations.
	/// </summary>
	void OnCloudDownload( CloudSaveController.DownloadStep step )
	{
		Dictionary<string, object> logData = new Dictionary<string, object>();
		logData[ "step" ] = step.ToString();
		logData[ "time" ] = (int)Time.realtimeSinceStartup;
		Phantasm.Track( "cloud_metrics", logData );
	}
	
	void OnCloudSaveSuccess( string saveID )
	{
		Dictionary<string, object> logData = new Dictionary<string, object>();
		logData[ "event_type" ] = "save_confirmation";
		logData[ "save_id" ] = saveID;
		Phantasm.Track( "cloud_event", logData );
	}

	void OnCloudInit( CloudSaveController.AvailabilityState cloudAvailability )
	{
		TrackMiscEvent( "cloud_init", cloudAvailability.ToString() );
	}

	/// <summary>
	/// Only the whole-hour component is kept, e.g. an offset of +5:30 yields 5.
	/// </summary>
	private static int CalculateTimezoneOffset()
	{
		return TimeZoneInfo.Local.GetUtcOffset( DateTime.UtcNow ).Hours;
	}
	
	/// <summary>
	/// Compares the device clock with the Date header of a web response; on a request error or an
	/// unparsable date it ends without tracking anything.
	/// </summary>
	private IEnumerator FindUTCOffset()
	{
		WWW netRequest = new WWW( "https://www.google.com" );
		// The coroutine resumes only once the request completes.
		yield return netRequest; // coroutine halts here untill page is loaded
		
		// if any errors eject
		if( !string.IsNullOrEmpty( netRequest.error ) )
		{	
			yield break;
		}
	
		// now parset out the times
		string googleTimeString = netRequest.responseHeaders[ "DATE" ];
		DateTime googleTime = DateTime.MaxValue;
		// googleTime is only used when parsing succeeds; a failed parse ends the coroutine.
		if( !DateTime.TryParse( googleTimeString,  out googleTime ) )
		{
			yield break;
		}
		
		// Positive when the device clock is ahead, e.g. device 12:00:30 UTC against a header of
		// 12:00:00 gives 30 seconds and 0 hours.
		TimeSpan localAheadSpan = DateTime.UtcNow - TimeZoneInfo.ConvertTimeToUtc( googleTime );
	
		Dictionary<string, object> theParams = new Dictionary<string, object>();
		theParams[ "event_type" ] = "client_utc_hours_ahead";
		// Hours and seconds are sent as two events reusing the same dictionary, with both keys
		// overwritten before the second Track.
		theParams[ "int_field" ] = (int)localAheadSpan.TotalHours;
		Phantasm.Track( "miscellaneous_events", theParams );
		theParams[ "event_type" ] = "client_utc_seconds_ahead";
		theParams[ "int_field" ] = (int)localAheadSpan.TotalSeconds;
		Phantasm.Track( "miscellaneous_events", theParams );
	}
	
	/// <summary>
	/// Central builder for econ_transactions events; optional note, item type and IAP ID are added
	/// only when non-null, and match parameters only during a match.
	/// </summary>
	void TrackEconomyTransaction( string transactionType, string transactionID, string itemName, int quantityGained, string note = null, string itemType = null, string iapTransactionID = null )
	{
		var theParams = new Dictionary<string, object>();
		theParams[ "transaction_id" ] = transactionID;
		theParams[ "transaction_type" ] = transactionType;
		if( note != null )
		{
			theParams[ "note" ] = note;
		}
		if( itemType != null )
		{
			theParams[ "item_type" ] = itemType;
		}
		if( iapTransactionID != null )
		{
			theParams[ "iap_store_transaction_id" ] = iapTransactionID;
		}

		// A non-empty currentGameID implies a Match instance exists, which AddMatchParams
		// requires.
		if( !string.IsNullOrEmpty( currentGameID ) )
		{
		AddMatchParams( ref theParams );
		}
		theParams[ "item_name" ] = itemName;
		theParams[ "quantity_gained" ] = quantityGained;
		
		Phantasm.Track( "econ_transactions", theParams );
	}
	
	/// <summary>
	/// Flattens the error's tags and key values into strings, since only the message and callstack
	/// are plain strings already.
	/// </summary>
	void OnErrorSent( string msg, string callstack, IList<string> tags, Dictionary<string, string> keyValues )
	{
		var theParams = new Dictionary<string, object>();
		StringBuilder sb = new StringBuilder();
	
		// Each tag is followed by a comma, e.g. ["net","ui"] becomes "net,ui,".
		for( int i = 0; i < tags.Count; ++i )
		{
			sb.Append( tags[ i ] );
			sb.Append( "," );
		}
		theParams[ "tags" ] = sb.ToString();
		
		// Resets the builder for reuse; key values become "key:value;" pairs, e.g. "scene:Menu;".
		sb.Length = 0;
		foreach( KeyValuePair<string, string> kvp in keyValues )
		{
			sb.AppendFormat( "{0}:{1};", kvp.Key, kvp.Value );
		}
		theParams[ "key_values" ] = sb.ToString();
	
		theParams[ "msg" ] = msg;
		theParams[ "callstack" ] = callstack;		
		
		Phantasm.Track( "error_events", theParams );	
	}
	
	
	/// <summary>
	/// questNumber is sent exactly as received, with no adjustment.
	/// </summary>
	void OnStageUnlockedByQuestNumber( string stageName, int questNumber )
	{
		Dictionary<string, object> logData = new Dictionary<string, object>();
		logData[ "mode" ] = stageName;
		logData[ "unlocked_by_quest_set_num" ] = questNumber; // Phantasm is 1 based, our quests are 0 based, need +1 when we make UI
		
		Debug.Log( "------- OnStageUnlockedByQuestNumber " + stageName + " " + questNumber );
		
		Phantasm.Track( "stage_unlocks", logData );
	}
	
	void OnEnteredScreen( string screenName )
	{
		Debug.Log( "screen name " + screenName );
		
		Dictionary<string, object> theParams = new Dictionary<string, object>();
		theParams[ "screen_name" ] = screenName;
		
		Phantasm.Track( "screen_openings", theParams );	
	}
		
	/// <summary>
	/// Sends the kept-state type under string_field of miscellaneous_events.
	/// </summary>
	void OnRecoveringState( string keepStateType )
	{
		Dictionary<string, object> logData = new Dictionary<string, object>();
		logData[ "event_type" ] = "recovering_state";
		logData[ "string_field" ] = keepStateType;
		Phantasm.Track( "miscellaneous_events", logData );	
	}
	
	/// <summary>
	/// The submitted address is sent as the string_field of a miscellaneous event.
	/// </summary>
	void OnNewsletterEmailSubmitted( string email )
	{
		Dictionary<string, object> logData = new Dictionary<string, object>();
		logData[ "event_type" ] = "newsletter_signup";
		logData[ "string_field" ] = email;
		Phantasm.Track( "miscellaneous_events", logData );	
	}
	
	/// <summary>
	/// Refreshed when the store initialises and again after an ads_free_continues purchase.
	/// </summary>
	void SetNoAdsCommonField()
	{
		Phantasm.Set( "ads_free_continues", MetaGame.Instance.GetAdsFreeContinues() );
	}
	
	void OnStoreInit()
	{
		SetNoAdsCommonField();
	}

	/// <summary>
	/// The item is remembered so a later store error, which carries no product ID, can still be
	/// attributed.
	/// </summary>
	void OnPurchaseStarted( PurchasableVirtualItem itemBeingPurchased )
	{
		TrackIAPEvent( "Attempt", itemBeingPurchased );
		itemAttemptingPurchase = itemBeingPurchased;
	}
	
	/// <summary>
	/// Restores and new purchases share this handler and differ only by event type.
	/// </summary>
	void OnPurchaseSuccessful( string productID, string transactionID, bool isRestoring )
	{
		// The product ID is looked up in the store catalogue and cast, so it must name a
		// PurchasableVirtualItem.
		PurchasableVirtualItem itemPurchased = (PurchasableVirtualItem)StoreInfo.GetItemByItemId( productID );
		string eventType = isRestoring ? "Restore" : "Transaction";
		
		TrackIAPEvent( eventType, itemPurchased, transactionID );
		
		if( itemPurchased.ID == "ads_free_continues" )
		{
			// The ads-free field is read one frame later instead of immediately.
			StartCoroutine( DoNextFrame( SetNoAdsCommonField ) );
		}
		
		// Clearing the pending item means a later store error is tracked with no item fields.
		itemAttemptingPurchase = null;
	}
	
	void OnVerificationStarted( string productID, string transactionID )
	{
		PurchasableVirtualItem purchasableVirtualItem = (PurchasableVirtualItem)StoreInfo.GetItemByItemId( productID );
		TrackIAPEvent( "VerificationAttempt", purchasableVirtualItem, transactionID );
	}
	
	void OnPurchaseVerified( string productID, string transactionID, bool isRestoring )
	{
		PurchasableVirtualItem purchasableVirtualItem = (PurchasableVirtualItem)StoreInfo.GetItemByItemId( productID );
		TrackIAPEvent( "VerificationSuccess", purchasableVirtualItem, transactionID );
		// Token pack rewards that follow attach this ID, linking them to the verified purchase.
		latestPurchaseVerifiedID = transactionID;
	}
	
	void OnVerificationError( string productID, string transactionID, VerificationStatus verificationStatus )
	{
		// The unreachable verification status gets its own event type; every other status is
		// reported as "VerificationError".
		string eventType = verificationStatus == VerificationStatus.Unverified_Unreachable ? "VeldeNiaServerError" :  "VerificationError";
		PurchasableVirtualItem purchasableVirtualItem = (PurchasableVirtualItem)StoreInfo.GetItemByItemId( productID );
		TrackIAPEvent( eventType, purchasableVirtualItem, transactionID );
	}
	
	void OnPurchaseReverifyAbort( string productID, string transactionID )
	{
		PurchasableVirtualItem purchasableVirtualItem = (PurchasableVirtualItem)StoreInfo.GetItemByItemId( productID );
		TrackIAPEvent( "ReverificationAbort", purchasableVirtualItem, transactionID );
	}
	
	void OnMarketPurchaseCancelled( string productID )
	{
		PurchasableVirtualItem purchasableVirtualItem = (PurchasableVirtualItem)StoreInfo.GetItemByItemId( productID );
		TrackIAPEvent( "Cancel", purchasableVirtualItem );
		
		itemAttemptingPurchase = null;
	}
	
	void OnStoreError( string errorMsg )
	{
		// Uses the remembered item; if none is pending, only the type, error string and no price
		// or product fields are sent.
		var theParams = CreateIAPParams( "StoreError", itemAttemptingPurchase, null );
		theParams[ "error_string" ] = errorMsg;
		Phantasm.Track( "iap_events", theParams );

		itemAttemptingPurchase = null;
	}
	
	/// <summary>
	/// Overload for events that have no store transaction ID.
	/// </summary>
	void TrackIAPEvent( string type, PurchasableVirtualItem item )
	{	
		TrackIAPEvent( type, item, null );
	}
	
	void TrackIAPEvent( string type, PurchasableVirtualItem item, string transactionID )
	{
		var theParams = CreateIAPParams( type, item, transactionID );		
		Phantasm.Track( "iap_events", theParams );
	}
	
	/// <summary>
	/// Items must use PurchaseWithMarket, since the cast below throws for any other purchase type;
	/// a null item adds only the event type.
	/// </summary>
	Dictionary<string, object> CreateIAPParams( string type, PurchasableVirtualItem item, string transactionID )
	{
		var theParams = new Dictionary<string, object>();	
		theParams[ "iap_event_type" ] = type;
		
		if( item != null )
		{
			MarketItem marketItem = ((PurchaseWithMarket)item.PurchaseType).MarketItem;
			// The price is converted to whole cents with rounding, e.g. 0.99 gives 99 even if the
			// float product is slightly below 99.
			theParams[ "price_cents" ] = Mathf.RoundToInt( (float)(marketItem.Price * 100.0) );
			
			if( marketItem.MarketPriceMicros > 0 )
			{
				// Micros divided by 10000 gives hundredths of the local currency, e.g. 990000
				// micros becomes 99; a zero or negative value is left out.
				theParams[ "price_local_currency" ] = marketItem.MarketPriceMicros / 10000;
			}
			
			// The same ID is written under both item_name and product_id.
			theParams[ "item_name" ] = theParams[ "product_id" ] = item.ID;
		}
		
		if( !string.IsNullOrEmpty( transactionID ) )
		{
			theParams[ "store_transaction_id" ] = transactionID;
		}
		
		return theParams;
	}
	
	/// <summary>
	/// Runs the action one frame later; used so the ads-free field is set after the frame in which
	/// the purchase was handled.
	/// </summary>
	IEnumerator DoNextFrame( Action todo )
	{
		yield return null;
		todo();	
	}
}
