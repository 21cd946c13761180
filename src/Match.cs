/*
 * Runs one match from creation to teardown as a single coroutine on a dedicated game object.
 * InstantiateNewMatch resolves the stage group, creates the object and stores the start options,
 * then Start launches Execute. Execute builds the match in two init steps around the intro
 * messages and character selection, loops alive and dead phases until quitGame is set, offers
 * continues, then shows the end screens and tears everything down. The quitGame and pause flags
 * are shared between the UI callbacks and the phase loops, and static events let other systems
 * follow start, continue, life loss, pause, clear-all and game over.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

public class Match : SingletonBehaviour<Match> {

	public EffectManagers effectManagers { get; private set;}
	public Player player { get; private set;}
	public PlayerController playerController { get; private set; }
	public Arena arena { get; private set;}
	public StageManager stageManager { get; private set;}
	
	public GateFactory gateFactory { get; private set; }
	public EnemyFactory enemyFactory { get; private set; }
	public BulletFactory bulletFactory { get; private set; }
	public LootFactory lootFactory { get; private set; }
	public PowerUpFactory powerUpFactory { get; private set; }
	
	public SlowMotionController slowmotionController { get; private set; }
	
	public MatchStats matchStats { get; private set; }
	public StageManager.StageGroup stageGroup { get; private set; }
	

	public float gameTimeSinceMatchStart { get; private set; }
	public bool isPlaying { get; private set; }
	bool _paused;
	bool skipCharacterSelection;
	GameContinuePersistenceData continueData;
	
	/// <summary>
	/// Kept static so it survives the previous match's destruction; it holds the caller location of
	/// the last creation and is printed when a second creation is refused.
	/// </summary>
	static string previousMatchLocation = string.Empty;
	
	/// <summary>
	/// Setting the current value again does nothing. Pausing saves the current timeScale and sets
	/// it to 0, and unpausing restores the saved value, so a slowed scale such as 0.5 comes back as
	/// 0.5 rather than 1.
	/// </summary>
	public bool pause {
    	get {
    		return _paused;
    	}
    	set {
    		if(_paused == value) return;
    		_paused = value;
			if(value) {
				playerController.StopAndResetCurrentPath();
				pauseTimeScale = Time.timeScale;
				Time.timeScale = 0;
			} else {
				Time.timeScale = pauseTimeScale;
			}
			// The pause button's images are hidden while paused and shown again on resume.
			Image[] imagesInButton = matchUI.pauseButton.gameObject.GetComponentsInChildren<Image>();
			foreach(var image in imagesInButton){
				image.enabled= ! value;
			}
			
			if(OnPauseToggle != null) OnPauseToggle(_paused);
			GameResources.Instance.GarbageCollect();
		}
	}
	/// <summary>
	/// Stays 1 until the first pause records a real scale.
	/// </summary>
	float pauseTimeScale = 1;


	/// <summary>
	/// Refuses to run while a match exists. The autoselect value is replaced by the latest selected
	/// stage, and a name that maps to none is logged and falls back to main. The fields are set
	/// right after AddComponent, which is before Unity calls Start, so Execute sees them.
	/// </summary>
	public static void InstantiateNewMatch(StageManager.StageGroup stageGroup = StageManager.StageGroup.autoselectFromLatestSelected, bool skipCharacterSelection = false, GameContinuePersistenceData continueData = null){
		if(HasInstance){
			Debug.LogError("Trying to create match again: "+ HelperFuncs.GetLocation(4) +" PREVIOUS: "+ previousMatchLocation);
			return;
		}		
		
		previousMatchLocation = HelperFuncs.GetLocation(4);
		
		if(stageGroup == StageManager.StageGroup.autoselectFromLatestSelected) {
			stageGroup = StageManager.GetStageGroupByName(MetaGame.Instance.LatestSelectedStage);
			if(stageGroup == StageManager.StageGroup.none) {
				Debug.LogError("Stage group '"+ MetaGame.Instance.LatestSelectedStage + "' is not part of the StageGroup enumeration");
				stageGroup = StageManager.StageGroup.main;
			}
		}
		
		new GameObject("Match").AddComponent<Match>();
		Instance.stageGroup = stageGroup;
		Instance.skipCharacterSelection = skipCharacterSelection;
		Instance.continueData = continueData;
	}
	
	void Start(){
		StartCoroutine(Execute());
	}
	
	/// <summary>
	/// The order matters: step 1 builds the arena and gate factory that step 2 reads, and the
	/// fade-out happens between them so the arena is visible behind the intro messages and
	/// character screen.
	/// </summary>
	IEnumerator Execute() {		
		InitGameStep1();
		yield return ScreenTransitions.Instance.FadeOutCoroutine(ScreenTransitions.ScreenTransitionType.cutout, 0.6f);
		// The tutorial always uses the default character and never shows character selection.
		if(stageGroup == StageManager.StageGroup.tutorial){
			MetaGame.Instance.character = MetaGame.defaultCharacter;
			if(!MetaGame.Instance.IsCompletedTutorial) {
				yield return UIManager.Instance.InstantiateMultiStepMessage(Translator.TranslatorMultistepKeys.BeforeFirstTutorial, null, null, GameResourceName.popupMaster);
			}
			
		} else {
			if(!MetaGame.Instance.IsFirstPlayDone) {
				MetaGame.Instance.IsFirstPlayDone = true;
				yield return UIManager.Instance.InstantiateMultiStepMessage(Translator.TranslatorMultistepKeys.TutorialFirstPlay, null, null, GameResourceName.popupNinja);
			}
			
			// Only a fresh match restores the last starting character; a continued match keeps the
			// current one.
			if(continueData==null && MetaGame.Instance.latestCharacterUsedToStartMatch != null && MetaGame.Instance.latestCharacterUsedToStartMatch != string.Empty) {
				MetaGame.Instance.character = MetaGame.Instance.latestCharacterUsedToStartMatch;
			}
			if(!skipCharacterSelection) {
				// The button callback only clears the flag, and the loop below polls it once per
				// frame.
				bool waitForCharacterSelection = true;
				var gameStartUI = GameStartUI.InstantiateScreen();
				gameStartUI.OnStartButtonClicked += () => {					
					waitForCharacterSelection = false;
				};
				while(waitForCharacterSelection) {
					yield return null;
				}
				MetaGame.Instance.latestCharacterUsedToStartMatch = MetaGame.Instance.character;
			}
		}
		InitGameStep2();
		
		// Null continue data means a fresh match; otherwise the saved match resumes and
		// ContinueGame consumes a continue.
		if(continueData == null) {
			Quests.Instance.CheckGenerateNewQuests();
			Quests.Instance.ResetQuestsThatHaveToBeCompletedOnASingleGame();
			// publicate game start
			if(OnMatchStart != null) OnMatchStart();
			if(!IsTutorial){
				MetaGame.Instance.numGamesStarted++;
				// Captured at start; ComputeCoins reads it at the end to add the daily bonus.
				matchStats.isQuestDailyBonusGame = Quests.Instance.NumDailyBonusGamesLeft()>0;
				
				if(MetaGame.Instance.powerupAtGameStart != null && MetaGame.Instance.powerupAtGameStart != string.Empty) {
					powerUpFactory.ExecutePowerUp(ConfigData.Instance.GetPowerUpData(MetaGame.Instance.powerupAtGameStart));
					MetaGame.Instance.powerupAtGameStart = string.Empty;
				}
			}
		} else {
			ContinueGame();
		}
		// Captured before the phase loops so the best-wave popup can still use the key after
		// ClearAll has destroyed the player.
		string playerPopupName = player.data.key;
		// Each pass covers one run of lives. The inner loop alternates alive and dead phases and
		// ends only when quitGame is set by the game-over button or Quit.
		while(!quitGame){
			matchStats.UseCharacter(MetaGame.Instance.character);
			
			if(powerupAfterContinue != null) {
				powerUpFactory.ExecutePowerUp(ConfigData.Instance.GetPowerUpData(powerupAfterContinue));
				powerupAfterContinue = null;
			}
			
			while(!quitGame) {
				ClearActiveElements();
				yield return StartCoroutine(PlayerAlive());				
				ComboTexts.Instance.FadeAwayAllComboTexts();
				yield return StartCoroutine(PlayerDead());				
			}
			
			if(IsTutorial) break;
			
			// The continue callback clears quitGame, rebuilds the player and calls ContinueGame,
			// which sets the invincibility power-up applied at the top of the next pass. Giving up
			// leaves quitGame true, so the outer loop ends on its next check.
			if(matchStats.numContinuesLeft>0) {
				// you can use a continue
				// will you use it?
				bool waitForContinueChoice = true;
				var gameContinueUI = GameContinueUI.InstantiateScreen();
				gameContinueUI.OnContinueButtonClicked += () => {					
					waitForContinueChoice = false;
					quitGame = false; // reset quit game flag
					ClearActiveElements();
					Destroy(player.gameObject);
					InitPlayer();
					playerPopupName = player.data.key;
					ContinueGame();
					
				};
				gameContinueUI.OnGiveUpButtonClicked += () => {					
					waitForContinueChoice = false;
				};
				while(waitForContinueChoice) {
					yield return null;
				}
				
				// now you have reset quitGame but if you play you will have set it again to true
			} else break;
		}
				
		if(IsTutorial){
			MetaGame.Instance.IsCompletedTutorial = true;
			yield return ScreenTransitions.Instance.FadeInCoroutine(ScreenTransitions.ScreenTransitionType.fade, 0.15f);
			ClearAll();
			RemoveRemaining();
			MainMenuUI.InstantiateScreen();
			// Authentication is attempted only in player builds on platforms other than Android.
			if(!Application.isEditor && Application.platform != RuntimePlatform.Android){ 
				GameManager.Instance.socialControl.AttemptAuthenticate();
			}
		} else {
			yield return ScreenTransitions.Instance.FadeInCoroutine(ScreenTransitions.ScreenTransitionType.fade, 0.15f);
			ClearAll();
			MetaGame.Instance.numGamesCompleted++;
			
			// Coins are computed first, including any daily bonus, and then added to the player's
			// cash.
			matchStats.ComputeCoins();
			MetaGame.Instance.cash += Match.Instance.matchStats.coins;
			
			// Shown only for a new best that is at least wave 3. A stored best of 5 and a reached
			// wave of 6 shows it, while reaching wave 2 never does.
			if(matchStats.numWave > MetaGame.Instance.GetMaxRepelledWavesForStage(stageGroup.ToString()) && matchStats.numWave>=3){
				ScreenTransitions.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade, null, 0.6f);
				var newHighestWaveScreen = Popup_NewHighestWave.InstantiateScreen(playerPopupName);
				yield return newHighestWaveScreen.WaitForClick();
				yield return ScreenTransitions.Instance.FadeInCoroutine(ScreenTransitions.ScreenTransitionType.fade, 0.15f);
			}
			
			if(Quests.Instance.allCurrentQuestsCompleted) {
				ScreenTransitions.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade, null, 0.6f);
				var questMenuUI = QuestMenuUI.InstantiateScreen(true);
				yield return questMenuUI.WaitForClick();
				yield return ScreenTransitions.Instance.FadeInCoroutine(ScreenTransitions.ScreenTransitionType.fade, 0.15f);
			}
			// A game counts here when it had a death from drawing over an enemy and ended by the
			// configured wave. With a gap of 3, qualifying games in a row take the counter 3, 2,
			// 1, 0, and the fourth shows the alert and resets it to 3. Any game that doesn't count
			// resets it to the full gap.
			if(matchStats.numDeathsBecauseOfDrawingOverEnemy > 0 && matchStats.numWave <= ConfigData.Instance.data.tooCloseAlertMaxWave) {
				if(MetaGame.Instance.numGamesBeforeNextDontRunIntoEnemiesAlert <= 0){
					MetaGame.Instance.numGamesBeforeNextDontRunIntoEnemiesAlert = ConfigData.Instance.data.tooCloseAlertMinGamesBetweenAlerts;					
					ScreenTransitions.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade, null, 0.6f);
					var dontTouchEnemiesUI = TutorialDontTouchEnemies.InstantiateScreen();
					yield return dontTouchEnemiesUI.WaitForClick();
					yield return ScreenTransitions.Instance.FadeInCoroutine(ScreenTransitions.ScreenTransitionType.fade, 0.15f);
				} else {
					MetaGame.Instance.numGamesBeforeNextDontRunIntoEnemiesAlert--;
				}
			} else {
				MetaGame.Instance.numGamesBeforeNextDontRunIntoEnemiesAlert = ConfigData.Instance.data.tooCloseAlertMinGamesBetweenAlerts;	
			}
			GameEndStatsUI.InstantiateScreen();
			RemoveRemaining();
			// Continues still left at the end means the player gave up rather than ran out of
			// continues.
			if(OnGameOver!=null) OnGameOver(matchStats.numContinuesLeft>0 ? "post_death_manual_exit" : "death");
		}
		
		// Still runs after RemoveRemaining, because Unity defers Destroy to the end of the frame.
		ScreenTransitions.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade, null, 0.6f);
	}
	
	string powerupAfterContinue;
	/// <summary>
	/// Called both when a saved match resumes and when the continue button is pressed, so each
	/// resumption uses up one continue.
	/// </summary>
	public void ContinueGame() {
		powerupAfterContinue = PowerUpType.invincibility.ToString();
		
		matchStats.UseAContinue();
		
		stageManager.hordeManager.SetCatchupWavesIfNecessary();
		
		// publicate game continue
		if(OnMatchContinue != null) OnMatchContinue();
	}
	
	/// <summary>
	/// Listeners are told first, while the match still exists. Destroying the object also stops the
	/// Execute coroutine from the next frame on.
	/// </summary>
	public void RemoveRemaining() {
		if(OnMatchClearAll != null) {
			OnMatchClearAll();
		}
		
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Set by the game-over button, Quit or the end of a phase; both phase loops read it, and the
	/// continue callback clears it.
	/// </summary>
	bool quitGame = false;
	MatchUI matchUI;

	/// <summary>
	/// Reads the stage manager, so it is valid only after InitGameStep2.
	/// </summary>
	public bool IsTutorial {
		get {
			return stageManager.stageGroup == StageManager.StageGroup.tutorial;
		}
	}
	
	/// <summary>
	/// Static, so subscribers stay attached across matches and must remove themselves.
	/// </summary>
	public static Action OnMatchStart;
	public static Action OnMatchContinue;
	public static Action<string> OnGameOver; // reason: death, post_death_manual_exit
	public static Action OnPlayerLiveLost;
	public static Action OnMatchClearAll;
	public static Action<bool> OnPauseToggle;
	
	void InitGameStep1() {
		matchStats = new MatchStats();
		matchStats.SetStageName(stageGroup.ToString());
		
		var myTransform = transform;
		effectManagers = EffectManagers.Create(myTransform);
		gateFactory = new GateFactory(myTransform);
		
		CreateActiveElements(myTransform);
		// The arena is chosen by the stage's data and parented to the match so it moves and is
		// destroyed with it.
		StageData stageData = ConfigData.Instance.GetStageData(stageGroup.ToString());
		arena = Arena.Create(ConfigData.Instance.GetArenaData(stageData.arena));
		arena.transform.parent = myTransform;
	}

	void InitGameStep2() {
		var myTransform = transform;
		stageManager = new StageManager();
		// An arena that forces a special stage overrides the requested group, except in the
		// tutorial, and stageGroup is then replaced by the forced group. Only the normal path
		// restores saved horde state.
		if(arena.data.forceSpecialStageName == null || stageGroup == StageManager.StageGroup.tutorial) {
			int stageIndex = MetaGame.Instance.GetStageIndex(stageGroup.ToString());
			stageManager.SetStageGroup(stageGroup, stageIndex, continueData!=null ? continueData.hordePersistenceData : null);	
		} else {
			stageManager.ForceSpecialStageByName(arena.data.forceSpecialStageName);
			stageGroup = stageManager.stageGroup;
		}
		gateFactory.CreateAll(ConfigData.Instance.data.gates);
		
		stageManager.hordeManager.OnNewHorde += CollectNewHorde;
		stageManager.hordeManager.OnLootStageStart += CollectLootStageStart;

		// The UI must exist before InitPlayer, which registers player delegates on it, and the
		// controller before InitPlayer, which refreshes its player data.
		InitMatchUI();
		Movement.Reinit();
		playerController = new PlayerController(myTransform, 5);		
		slowmotionController = new SlowMotionController();		
		InitPlayer();	
		matchStats.InitStats(continueData!=null ? continueData.matchStatsPersistenceData : null);
	}
	
	/// <summary>
	/// Used at match start and again after a continue, after the old player has been destroyed.
	/// </summary>
	void InitPlayer(){
		player = Player.Create(transform);		
		playerController.UpdatePlayerData();		
		matchUI.AddPlayerDelegates();		
		player.OnLiveLost += OnLiveLost;
		player.Init();
	}
	
	void OnLiveLost() {
		if(OnPlayerLiveLost != null) OnPlayerLiveLost();
	}
	
	public void CreateActiveElements(Transform parentTransform) {
		enemyFactory = new EnemyFactory(parentTransform);
		bulletFactory = new BulletFactory(parentTransform);
		lootFactory = new LootFactory(parentTransform);
		powerUpFactory = new PowerUpFactory(parentTransform);
	}
	
	/// <summary>
	/// Runs before every alive phase and on continue, so each life starts with no enemies, bullets,
	/// loot or power-ups.
	/// </summary>
	public void ClearActiveElements() {
		enemyFactory.elements.Clear();
		lootFactory.elements.Clear();
		bulletFactory.elements.Clear();
		powerUpFactory.elements.Clear();		
	}

	public void Quit() {
		quitGame = true;
	}
	
	void InitMatchUI(){
		matchUI = UIManager.Instance.InstantiateOnScreensContainer("Prefabs/UI/MatchUI").GetComponent<MatchUI>();
		matchUI.OnGameOverClicked += delegate() {		
			quitGame = true;
		};
		matchUI.OnRestartClicked += delegate() {			
			player.RestartAfterHit();
		};
	}
	
	void DeinitMatchUI() {
		if(!MatchUI.HasInstance) return;
		Destroy(MatchUI.Instance.gameObject);
	}
	
	/// <summary>
	/// Each part is null-checked because stages may not have been created. The horde handlers are
	/// removed before Deinit so the old horde can't call back into this match.
	/// </summary>
	public void ClearAll() {
		DeinitMatchUI();
		ClearActiveElements();
		gateFactory.ClearAll();
		if(arena != null) Destroy(arena.gameObject);
		if(playerController != null) playerController.Deinit();
		if(slowmotionController != null) slowmotionController.Deinit();
		if(stageManager != null) {
			stageManager.hordeManager.OnNewHorde -= CollectNewHorde;
			stageManager.hordeManager.OnLootStageStart -= CollectLootStageStart;
			stageManager.Deinit();
		}
		if(player != null) Destroy(player.gameObject);
		if(effectManagers != null) Destroy(effectManagers.gameObject);
	}
	
	/// <summary>
	/// The horde update is an enumerator stepped by hand once per unpaused frame instead of being
	/// run as a coroutine, so waves stop while paused. Game time and total playtime also grow only
	/// in unpaused frames. The phase ends when a life is lost or the match quits.
	/// </summary>
	IEnumerator PlayerAlive() {		
		isPlaying = true;
		InputManager.Instance.PushCancelAction(matchUI.PauseButtonClicked, matchUI);	
		
		var hordeUpdate = stageManager.hordeManager.HordeUpdate();
		
		while(!quitGame) { 
			if(!player.IsLiveLost) {
				if(!pause){
					gameTimeSinceMatchStart += Time.deltaTime;
					playerController.Update();
					hordeUpdate.MoveNext();
					// increment playtime
					double newPlaytime = MetaGame.Instance.GetTotalPlaytime() + Time.deltaTime;
					MetaGame.Instance.SetTotalPlaytime(newPlaytime);
				}
				yield return null;
			} else break;
		}
		
		isPlaying = false;

		InputManager.Instance.RemoveCancelAction(matchUI.PauseButtonClicked);
		Quests.Instance.SaveIfChanged();
	}
	
	/// <summary>
	/// Waits until the player is no longer in the lost-life state, for example after the restart
	/// button calls RestartAfterHit, or until the match quits.
	/// </summary>
	IEnumerator PlayerDead(){
		while(!quitGame){
			if(player.IsLiveLost) yield return null;
			else break;
		}
	}
	
	// called when the horde creates new enemies
	void CollectNewHorde(int unused, bool changeWaveText) {
		// Memory is collected only when a new horde starts while no enemies are on screen.
		if(!stageManager.hordeManager.hasEnemies){
			GameResources.Instance.GarbageCollect();
		}
	}
	
	void CollectLootStageStart(float unused) {
		GameResources.Instance.GarbageCollect();
	}

}
