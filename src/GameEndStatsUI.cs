/*
 * Shows the end-of-match results screen in two phases. Awake may flag one tutorial, then
 * ShowGameOver fills the texts, wires the buttons and starts CoinsConversionCoroutine. That
 * coroutine drains the score into coins, counts up any daily bonus, slides the panels away and
 * finishes with FadeToPhase2, which swaps phase1Root for phase2Root. Every wait in the coroutine
 * polls skipToPhase2, which the fullscreen button sets, and jumps straight to the fade. The home,
 * continue and watch-ad handlers share areButtonsEnabled and isTryingToWatchAd through
 * CanClickButton. Home and continue may first wait for the notification opt-in check and then
 * re-enter themselves.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using System;

public class GameEndStatsUI : SingletonBehaviour<GameEndStatsUI> {
	public Text scoreText;							// we reuse this ui element to add the text fro bonus coins.
	public Text initialScoreText;
	public Text initialScoreTextFinal;
	public Text coinScoreText;						// This is how many coins you got in the match (including initial coins and stage completions)
	public GameObject bonusCoins;
	public Text bonusCoinScoreText;
	public Text bonusPercentageText;				// How many percent the bonus coins was that it says "bonus x %"
	public Text bestComboText;
	public Text watchAdText;
	public Button watchAdButton;
	public Button watchAdButtonOverlay;
	public GameObject watchAdImage;
	public GameObject hintsRoot;
	public Button continueButton;
	public Button homeButton;
	public Animator homeButtonAnimator;
	public Animator continueButtonAnimator;
	public Text tryAgainText;
	public GameObject bonusCoinsIcon;
	public Text senseiTipText;
	public RectTransform floatingCoinsStart;
	public RectTransform floatingCoinsEnd;
	public Text wavesRepelledThisMatchText;
	public Text newHighestWaveText;
	public Text highestWaveText;
	public RectTransform questSetContainer;
	public QuestSetUI.QuestSetLookSettings questSetLookSettings;

	public Button phase1FullscreenButton;
	public GameObject phase1Root;
	public GameObject phase2Root;
	public Text totalCoinsText;
	public RectTransform floatingTotalEnd;
	
	public static void InstantiateScreen() {
		UIManager.Instance.InstantiateOnScreensContainer("Prefabs/UI/GameEndStatsUI");
	}

	private MatchStats matchStats;
	/// <summary>
	/// Score at which the coins phase lasts exactly 2 seconds; lower scores shorten it linearly,
	/// higher scores lengthen it by a square root.
	/// </summary>
	public int baselineScore = 10000; 	//amount to which the "coinsTime" score or "coint time applys". for more info, check "GameEndStatsUI.CoinsConversionCoroutine"

	/// <summary>
	/// Set by phase1FullscreenButton and polled once per frame by every loop in
	/// CoinsConversionCoroutine, so a tap abandons the animation and starts FadeToPhase2.
	/// </summary>
	private bool skipToPhase2;

	protected override void Awake() {
		base.Awake();

		matchStats = Match.Instance.matchStats;

		// Because of the else-if, at most one tutorial is flagged per game end. For example, with
		// a config minimum of 3 games, 10 games completed and the shrine tutorial done at 7, 10 -
		// 7 = 3 passes the games check.
		if (!MetaGame.Instance.IsUpgradesTutorialDone && MetaGame.Instance.IsTutorialShrineCoinsDone && MetaGame.Instance.numGamesCompleted - MetaGame.Instance.NumGamesCompletedWhenShrineTutorialWasDone >= ConfigData.Instance.data.minGamesAfterShrineTutorialToShowUpgradesTutorial
			&& MetaGame.Instance.cash >= ConfigData.Instance.data.minCoinsNeededToShowUpgradesTutorial) { //start showing upgrades tutorial independent of shrine tutorial only if player has not done so before
			MetaGame.Instance.IsUpgradesTutorialDone = true;
			MetaGame.Instance.IsShowUpgradesTutorial = true;
		} else if (!MetaGame.Instance.IsTutorialShrineCoinsDone && (matchStats.numWave >= 3 || MetaGame.Instance.numGamesCompleted >= 4)) { //start showing coins tutorial once the user reached wave 3 or completed 4 games
			MetaGame.Instance.IsTutorialShrineCoinsDone = true;
			MetaGame.Instance.IsShowShrineTutorial = true;
			// The cash is granted here, before the screen reads MetaGame.Instance.cash for the
			// bank totals.
			MetaGame.Instance.cash += MetaGame.Instance.shrineDonationCost; //temporary give thel player some money to use at the shrine so (s)he can donate one unit.
		}
		ShowGameOver();
	}

	private void Start() {

		QuestSetUI.InstantiateOnContainer(questSetContainer,questSetLookSettings, "GameEnd");
	}

	private void ShowGameOver() {
		
		homeButton.onClick.AddListener(HomeButtonClicked);
		// HomeButtonClicked also serves as the cancel action. It is removed again in
		// DisableButtons and OnDestroy.
		InputManager.Instance.PushCancelAction(HomeButtonClicked, this);
		continueButton.onClick.AddListener(ContinueButtonClicked);

		tryAgainText.text = Translator.Instance.Translate(Translator.TranslatorKeys.GameEndTryAgain);

		bonusCoinsIcon.SetActive(Quests.Instance.NumDailyBonusGamesLeft() > 0);
		scoreText.text = scoreText.text = matchStats.score.ToString("n0");
		initialScoreText.text = scoreText.text;
		initialScoreTextFinal.text = Translator.Instance.Translate(Translator.TranslatorKeys.MatchScore, scoreText.text);
		// Hidden until the coins conversion ends. Then it is shown in place of initialScoreText
		// and tweened to its own layout position.
		initialScoreTextFinal.gameObject.SetActive(false);
		coinScoreText.text = "0";
		bonusCoins.SetActive(false);

		StartCoroutine(CoinsConversionCoroutine());

		bestComboText.text = Translator.Instance.Translate(Translator.TranslatorKeys.GameEndStatsLongestCombo, matchStats.longestCombo.ToString("n0"));

		// Watch Ad Button
		watchAdButton.onClick.AddListener(WatchAdButtonClicked);
		watchAdButtonOverlay.onClick.AddListener(WatchAdButtonClicked);
		watchAdText.text = Translator.Instance.Translate(Translator.TranslatorKeys.GameEndStatsWatchAdText);

		//in game end, ad woudl not be played because we don't know if user played first ad through free continue or Ad Shrine			
		bool isAdShrineAvailable = MetaGame.Instance.IsAdShrineAvailable();
		// Recorded in the match stats, so they show whether the ad shrine button was offered on
		// this screen.
		matchStats.adOffered = isAdShrineAvailable;

		watchAdButton.gameObject.SetActive(isAdShrineAvailable);
		watchAdText.gameObject.SetActive(isAdShrineAvailable);
		watchAdImage.SetActive(isAdShrineAvailable);
		// The hints panel and the watch-ad controls are mutually exclusive, so a tip is chosen
		// only when no ad is offered.
		hintsRoot.SetActive(!isAdShrineAvailable);

		if (hintsRoot.activeSelf) {
			// Initial hints are shown in order, one per game end, using the index saved in
			// MetaGame. With 3 initial hints and an index of 2, hints[2] is shown, the index
			// becomes 3, and IsInitialHintsDone is set so later screens use random hints.
			if (MetaGame.Instance.IsInitialHintsDone) {
				string[] hints = Translator.Instance.GetArray(Translator.TranslatorArrayKeys.RandomHints);
				// The integer overload of Random.Range excludes its maximum, so the index stays
				// within 0 to Length-1.
				senseiTipText.text = hints[UnityEngine.Random.Range(0, hints.Length)];
			} else {
				string[] initialHints = Translator.Instance.GetArray(Translator.TranslatorArrayKeys.InitialHints);
				if (MetaGame.Instance.initialHintsIndex < initialHints.Length) {
					senseiTipText.text = initialHints[MetaGame.Instance.initialHintsIndex++];
				}
				if (MetaGame.Instance.initialHintsIndex >= initialHints.Length) {
					MetaGame.Instance.IsInitialHintsDone = true;
				}
			}
		}

		if (matchStats.numWave == 1) {
			wavesRepelledThisMatchText.text = Translator.Instance.Translate(Translator.TranslatorKeys.GameEndWaveThisMatchSingular);
		} else {
			wavesRepelledThisMatchText.text = Translator.Instance.Translate(Translator.TranslatorKeys.GameEndWaveThisMatch, Translator.Instance.TranslateDictionaryElement(Translator.TranslatorDictionaryKeys.StageName, matchStats.stage), matchStats.numWave.ToString());
		}

		if (matchStats.numWave > MetaGame.Instance.GetMaxRepelledWavesForStage(matchStats.stage)) {
			MetaGame.Instance.SetMaxRepelledWavesForStage(matchStats.stage, matchStats.numWave);
			highestWaveText.gameObject.SetActive(false);
			newHighestWaveText.gameObject.SetActive(true);
		}
		
		highestWaveText.text = Translator.Instance.Translate(Translator.TranslatorKeys.GameEndHighestWave, MetaGame.Instance.GetMaxRepelledWavesForStage(matchStats.stage).ToString());
		newHighestWaveText.text = Translator.Instance.Translate(Translator.TranslatorKeys.GameEndNewHighestWave);

        // Social achievements and leaderboards
        SocialMatchController socialController = GameObject.FindObjectOfType<SocialMatchController>();
        // Reports only when a SocialMatchController exists in the scene and the platform user is
        // signed in. It sends the stored best wave for the stage, not this match's count.
        if (socialController && Social.localUser.authenticated) {
            int wavesRepelled = MetaGame.Instance.GetMaxRepelledWavesForStage(matchStats.stage);
            socialController.OnCompletedMatch(matchStats.stage, wavesRepelled);
        }

		// The tap only sets a flag. The running coroutine picks it up on its next frame.
		phase1FullscreenButton.onClick.AddListener(()=>
		                                          {
            skipToPhase2 = true;
        });
		// Phase 2 stays hidden until FadeToPhase2 activates it and fades it in.
		phase2Root.SetActive(false);


	}

	// this adds the coroutine which animates the floating points from the score to the bank 
	private IEnumerator CoinsConversionCoroutine() {
		// This delay and the conversion loop use scaled Time.time, while the bonus section below
		// uses unscaled time.
		yield return new WaitForSeconds(0.5f);
		int latestCoins = 0; 
		int score = matchStats.score;
		float latestCoinCreationTime = 0;
		float startTime = Time.time;
		
		// total time of the coins phase: shorter for scores below the baseline score, longer (by a square root factor) for scores above it,
		// so the user doesn't need to wait too much time in the points count phase.
		float deltaTime = 2f;
		// With a baseline of 10000, a score of 5000 gives 2 - (1 - 0.5) = 1.5 s, a score of 0
		// gives 1 s, and a score of 40000 gives 2 + sqrt(4) - 1 = 3 s.
		if (score < baselineScore) {
			deltaTime -= 1 - ((float)score / baselineScore); //if the score is min (less than baseline score) the phase will be more fast
		} else {
			deltaTime += Mathf.Sqrt ((float)score / baselineScore) - 1; //if the score is greater (more than baseline score) the phase will be more slow
		}
		skipToPhase2 = false;
		//logic update
		for (float t = 0; t <= 1; ) {
			t = (Time.time - startTime) / deltaTime;

			// Bonus coins are left out here. They are counted up separately in the daily bonus
			// section.
			int currentCoins = (int) Mathf.Lerp(0, matchStats.coins - matchStats.bonusCoins, t);
			int currentPoints = (int) Mathf.Lerp(score, 0, t);

			coinScoreText.text = currentCoins.ToString("n0");
			scoreText.text = currentPoints.ToString("n0");

			// Startup Coin Vaccum
			if (currentCoins != latestCoins 
				&& Time.time - latestCoinCreationTime >= 0.1f) {
				latestCoinCreationTime = Time.time;
				latestCoins = currentCoins;

				// spawn floating coin from floatingCoinsStart to floatingCoinsEnd
				GameObject floatingGameObject = UIManager.Instance.InstantiateAsChildOf("Prefabs/UI/FloatingCoinUI", floatingCoinsEnd.transform.parent);
				FloatingCoinUI floatingCoinUI = floatingGameObject.GetComponent<FloatingCoinUI>();

				// Start and end points are offset randomly by up to half of each rect's width and
				// height around the transform position.
				Vector2 startPos = new Vector2(floatingCoinsStart.transform.position.x + UnityEngine.Random.Range(-floatingCoinsStart.rect.width/2, floatingCoinsStart.rect.width/2), floatingCoinsStart.transform.position.y + UnityEngine.Random.Range(-floatingCoinsStart.rect.height/2, floatingCoinsStart.rect.height/2));
				Vector2 endPos = new Vector2(floatingCoinsEnd.transform.position.x + UnityEngine.Random.Range(-floatingCoinsEnd.rect.width/2, floatingCoinsEnd.rect.width/2), floatingCoinsEnd.transform.position.y + UnityEngine.Random.Range(-floatingCoinsEnd.rect.height/2, floatingCoinsEnd.rect.height/2));

				floatingCoinUI.Init(startPos, endPos);
			}

			if (skipToPhase2)
			{
				StartCoroutine(FadeToPhase2());
				yield break;
			}
			yield return null;
		}

		// Daily Bonus
		if (matchStats.isQuestDailyBonusGame) {
			bonusPercentageText.text = Translator.Instance.Translate(Translator.TranslatorKeys.GameEndStatsDailyBonusCoins,matchStats.bonusCoinsPercentage.ToString());
			bonusCoinScoreText.text = matchStats.bonusCoins.ToString("n0");

			float initialWaitTime = 0.8f;
			float waitUntil = Time.unscaledTime + initialWaitTime;
			while (Time.unscaledTime < waitUntil)
			{
				if (skipToPhase2)
				{
					StartCoroutine(FadeToPhase2());
					yield break;
				}
				yield return null;
			}

			Vector3 destScale = bonusCoins.transform.localScale;
			Vector3 initScale = new Vector3(0, 0, 0);
			float totalScaleTime = 0.35f;
			float scaleTimeEnd = Time.unscaledTime + totalScaleTime;
			bonusCoins.SetActive(true);

			while (Time.unscaledTime < scaleTimeEnd)
			{
				var t = 1 - ((scaleTimeEnd - Time.unscaledTime) / (totalScaleTime));
				bonusCoins.transform.localScale = Vector3.Lerp(initScale, destScale, t);
				if (skipToPhase2)
				{
					StartCoroutine(FadeToPhase2());
					yield break;
				}
				yield return null;
			}

			bonusCoins.transform.localScale = destScale;

			// Adds bonus coins one at a time and shows coins minus those still left. The display
			// reaches matchStats.coins when the last coin breaks out without a wait.
			int bonusCoinsLeft = matchStats.bonusCoins;
			while (bonusCoinsLeft > 0){
				bonusCoinsLeft--;
				int totalCoins = matchStats.coins - bonusCoinsLeft;
				coinScoreText.text = totalCoins.ToString("n0");

				if (bonusCoinsLeft <= 0){
					break;
				}

				// The whole count-up takes about 1.5 s whatever the amount: 30 bonus coins wait
				// 0.05 s each.
				float delayBetweenCoins = 1.5f / matchStats.bonusCoins;
				float waitTime = Time.unscaledTime + delayBetweenCoins;
				while (Time.unscaledTime < waitTime)
				{
					if (skipToPhase2)
					{
						StartCoroutine(FadeToPhase2());
						yield break;
					}
					yield return null;
				}
			}
		}

		// Shows the bank as it was before this match's coins, so cash must already include them.
		// FadeToPhase2 later shows the full cash.
		totalCoinsText.text = (MetaGame.Instance.cash - matchStats.coins).ToString("n0");


		initialScoreText.gameObject.SetActive(false);
		initialScoreTextFinal.gameObject.SetActive(true);
		// The final score text's layout position is saved, the text is placed over the initial
		// score text, and it is then tweened back over 0.35 s.
		Vector3 desiredPosInitialScore=initialScoreTextFinal.transform.position;
		initialScoreTextFinal.transform.position = initialScoreText.transform.position;

		float tweenTimes = 1f;

		// The score panel slides right by its own width over 1 s.
		float moveSize = scoreText.transform.parent.transform.GetComponent<RectTransform>().sizeDelta.x;

		iTween.MoveTo(scoreText.transform.parent.gameObject,
		              iTween.Hash("position", scoreText.transform.parent.localPosition + Vector3.right*moveSize, "time",tweenTimes,
		              "easetype",iTween.EaseType.linear,"islocal",true));

		iTween.MoveTo(initialScoreTextFinal.gameObject, 
		              iTween.Hash("position",desiredPosInitialScore, "time",tweenTimes*0.35f,
		            "easetype",iTween.EaseType.linear,"islocal",false));

		startTime = Time.time;
		// This loop only waits out the 1 s tweens, so a skip can still interrupt them.
		for (float t = 0; t <= 1; ) {
			t = (Time.time - startTime) / tweenTimes;

			if (skipToPhase2)
			{
				StartCoroutine(FadeToPhase2());
				yield break;
			}
			yield return null;
		}
		// The coins panel moves and scales toward floatingTotalEnd in half the time, 0.5 s.
		tweenTimes*=0.5f;

		Vector3 coinsFrom = coinScoreText.transform.parent.position;
		
		startTime = Time.time;
		for (float t = 0; t <= 1; ) {
			t = (Time.time - startTime) / tweenTimes;

			coinScoreText.transform.parent.position = Vector2.Lerp(coinsFrom,floatingTotalEnd.position,t);
			coinScoreText.transform.parent.localScale = Vector2.Lerp(Vector3.one,floatingTotalEnd.localScale, t);


			if (skipToPhase2)
			{
				StartCoroutine(FadeToPhase2());
				yield break;
			}
			yield return null;
		}

		
		// Every route out of the coroutine starts FadeToPhase2 exactly once, whether through a
		// skip or through normal completion.
		StartCoroutine(FadeToPhase2());
	}

	/// <summary>
	/// Hides the score and coin panels and shows the full cash with a punch. It then fades phase1's
	/// canvas renderers out over 0.5 s, swaps the roots and fades phase2's renderers in from zero.
	/// </summary>
	private IEnumerator FadeToPhase2()
	{
		float fadeTime = 0.5f;
		var startTime = Time.time;

		scoreText.transform.parent.gameObject.SetActive(false);
		coinScoreText.transform.parent.gameObject.SetActive(false);

		totalCoinsText.text = MetaGame.Instance.cash.ToString("n0");
		iTween.PunchScale(totalCoinsText.gameObject, Vector3.one*1.2f, fadeTime*2);

		var renderers1 = phase1Root.GetComponentsInChildren<CanvasRenderer>();
		for (float t = 0; t <= 1; t = (Time.time - startTime) / fadeTime) {
			foreach (var renderer in renderers1) {
				// The Unity object check skips renderers that were destroyed during the fade.
				if (renderer) {
					renderer.SetAlpha(1-t);
				}
			}
			yield return null;
		}

		phase1Root.SetActive(false);
		phase2Root.SetActive(true);

		var renderers2 = phase2Root.GetComponentsInChildren<CanvasRenderer>();
		foreach (var renderer in renderers2) {
			renderer.SetAlpha(0);
		}
		
		startTime = Time.time;
		for (float t = 0; t <= 1; t = (Time.time - startTime) / fadeTime) {
			foreach (var renderer in renderers2) {
				if (renderer) {
					renderer.SetAlpha(t);
				}
			}
			yield return null;
		} 

		// The home button draws attention once cash has grown by the configured amount since the
		// recorded count. For example, a recorded count of 500 with a step of 200 triggers at 700
		// coins.
		if (MetaGame.Instance.cash >= MetaGame.Instance.numCoinsWhenLastDrawAttentionToHomeButton + ConfigData.Instance.data.numCoinsToDrawAttentionToHomeButton) {
			homeButtonAnimator.SetBool("DrawAttention", true);
		}
	}
	
	protected override void OnDestroy() {
		// Removes the cancel action so the InputManager does not keep calling into a destroyed
		// screen.
		InputManager.Instance.RemoveCancelAction(HomeButtonClicked);
		base.OnDestroy();
	}

	//if the notification confirmation check has not been resolved yet, wait for confirmation result, then continue
	private IEnumerator ShowNotificationConfirmationThenContinue(bool backToHome) {
		NotificationService notificationService =
			          GameManager.Instance.notifications.notificationSender;
		// Allows the opt-in check, waits two frames so a popup can appear, then waits until it is
		// resolved. After that it re-enters the original click handler, which checks the condition
		// again.
		notificationService.UnblockConfirmationCheck(); //once the user reached this screen, we can test for quest notifications opt-in
		yield return null; //frame wait
		yield return null; //frame wait
		while (notificationService.IsShowingConfirmationPopup || notificationService.IsWaitingForConfirmation) {
			yield return null;  
		}
		if (backToHome) {
			HomeButtonClicked();
		} else {
			ContinueButtonClicked();
		}
	}

#region Event Listeners

	/// <summary>
	/// Cleared only by DisableButtons and never set back, so after one navigation the home and
	/// continue handlers ignore further input.
	/// </summary>
	private bool areButtonsEnabled = true;
	
	private void DisableButtons() {
		areButtonsEnabled = false;
		InputManager.Instance.RemoveCancelAction(HomeButtonClicked);
		homeButton.interactable = false;
		homeButton.onClick.RemoveAllListeners();
		continueButton.interactable = false;
		continueButton.onClick.RemoveAllListeners();
	}

	private void HomeButtonProcess() {
		// The screen switch and this object's destruction happen inside the callback passed to
		// FadeIn, after which FadeOut is started.
		ScreenTransitions.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, () => {
			if (MetaGame.Instance.ShowEnjoyingTheGame()) {
				EnjoyingGameUI.InstantiateScreen();
			} else {
				MainMenuUI.InstantiateScreen();
			}
			
			Destroy(gameObject);
			ScreenTransitions.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade);
		}, 0.15f);
	}

	private void HomeButtonClicked() {
		if (!CanClickButton()) {
			return;
		}

		NotificationService notificationService =
			GameManager.Instance.notifications.notificationSender;

		// Defers only for players who have seen the no-quests state at least twice, while a
		// confirmation is pending and no popup is showing yet.
		if ( PlayerPrefs.GetInt("timesSeenNoQuests",0) >= 2 && notificationService.IsWaitingForConfirmation && !notificationService.IsShowingConfirmationPopup) { //if the notification confirmation check has not been resolved yet
			StartCoroutine(ShowNotificationConfirmationThenContinue(true));
			return;	
		}

		DisableButtons();
		HomeButtonProcess();
	}

	private void ContinueButtonClicked() {
		if (!CanClickButton()) {
			return;
		}

		NotificationService notificationService =
			GameManager.Instance.notifications.notificationSender;

		if (PlayerPrefs.GetInt("timesSeenNoQuests", 0) >= 2 && notificationService.IsWaitingForConfirmation && !notificationService.IsShowingConfirmationPopup) { //if the notification confirmation check has not been resolved yet
			StartCoroutine(ShowNotificationConfirmationThenContinue(false));
			return;	
		}

		// Checked in priority order: a newly unlocked stage, then the rating prompt, then a
		// pending tutorial (which goes home like the home button), and otherwise a new match. The
		// first two branches destroy the screen without calling DisableButtons.
		if (PlayerPrefs.HasKey(StageManager.NEW_STAGE_UNLOCKED)) {
			Destroy(gameObject);
			StagesUI.InstantiateScreen();
		} else if (MetaGame.Instance.ShowEnjoyingTheGame()) {
			EnjoyingGameUI.InstantiateScreen();
			Destroy(gameObject);
		} else if (MetaGame.Instance.IsShowShrineTutorial || MetaGame.Instance.IsShowUpgradesTutorial) {
			DisableButtons();
			HomeButtonProcess();
		} else {
			DisableButtons();

			ScreenTransitions.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, () => {
				Match.InstantiateNewMatch(StageManager.StageGroup.autoselectFromLatestSelected, true);
				Destroy(gameObject);
			}, 0.15f);
		}
	}
#endregion

#region UI Specific
	private bool isTryingToWatchAd;

	private bool CanClickButton() {
		if (!areButtonsEnabled) {
			return false;
		}
		if (isTryingToWatchAd) {
			return false;
		}
		return true;
	}

	private void WatchAdButtonClicked() {
		if (!CanClickButton()) {
			return;
		}

		// Rechecked at click time because availability was only sampled when the screen was set
		// up.
		if(!MetaGame.Instance.IsAdShrineAvailable()){
			return;
		}

		isTryingToWatchAd = true;
		AdsManager.Instance.OnAdFinished += OnAdFinished;
		// When PlayAVideo returns false, the failure path runs at once. It unsubscribes and clears
		// isTryingToWatchAd so the buttons work again.
		if (!AdsManager.Instance.PlayAVideo("FreeShrine", KeepStateTypes.freeShrine)) {
			OnAdFinished(false, String.Empty, String.Empty);
		}
	}

	private void OnAdFinished(bool success, string adProvider, string location) {
		AdsManager.Instance.OnAdFinished -= OnAdFinished;
		if (success) {
			// On success this screen is replaced by the shrine screen and a fade-out is started.
			Destroy(gameObject);
			ShrineUI.InstantiateScreen(false);
			ScreenTransitions.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade);
		} else {
			isTryingToWatchAd = false;
		}
	}
#endregion
}
