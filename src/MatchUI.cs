/*
 * Drives the in-match HUD: score, wave banner, time-left bar, power-up timers, and the pause,
 * restart and game-over buttons. Awake sets what is visible at the start, which depends on
 * tutorial state, and subscribes to horde and score events. Player events are hooked separately
 * through AddPlayerDelegates. RemoveDelegates, called on destroy, unhooks both groups. Restart and
 * game-over clicks are forwarded to public Action fields and do nothing while these are
 * unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class MatchUI : SingletonBehaviour<MatchUI>
{
    public Text scoreText;

    public GameObject restartButton;
    public Button restartButtonButton;
    public Text restartButtonText;
    public GameObject gameOverButton;
    public Button gameOverButtonButton;
    public Text gameOverButtonText;
    public Button pauseButton;

    public Animator waveAnimator;
    public GameObject wavesWidget;
    public Text waveText;
    public Text oldWaveText;
    public Text flyingWaveText;
    public Transform powerUpTimerContainer;
    /// <summary>
    /// One timer widget per active power-up type; a type must be added before it is updated or
    /// removed, and can't be added twice while active.
    /// </summary>
    Dictionary<PowerUpType, PowerUpTimer> powerUpTimers = new Dictionary<PowerUpType, PowerUpTimer>();
    public GameObject timeLeftWidget;
    public Image timeLeftBar;
    public Image timeLeftBarAlert;
    public VengeanceMode vengeanceMode;
    public GameObject tutorialSignUpShow;
    public GameObject tutorialSignUpHide;

    protected override void Awake()
    {
        base.Awake();

        waveText.text = string.Empty;

        restartButton.SetActive(false);
        restartButtonButton.onClick.AddListener(RestartAfterHit);
        restartButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.MatchRestartButton);

        gameOverButton.SetActive(false);
        gameOverButtonButton.onClick.AddListener(GameOverButtonClicked);
        gameOverButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.MatchGameOverButton);

        tutorialSignUpShow.SetActive(false);
        // During the tutorial the pause button is hidden and the sign-up sign shown; otherwise
        // pausing fires on button press through UIButtonDown rather than on click.
        if (MetaGame.Instance.IsCompletedTutorial)
        {
            UIButtonDown buttonDown = pauseButton.gameObject.GetComponent<UIButtonDown>();
            buttonDown.clickDownEvent.AddListener(PauseButtonClicked);
        }
        else
        {
            pauseButton.gameObject.SetActive(false);
            tutorialSignUpShow.SetActive(true);
            tutorialSignUpHide.SetActive(false);
        }

        // The waves widget is hidden during the tutorial.
        wavesWidget.SetActive(!Match.Instance.IsTutorial);

        // Player events aren't hooked here; AddPlayerDelegates must be called separately.
        AddDelegates();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        RemoveDelegates();
    }

    /// <summary>
    /// Needs Match.Instance.player to be set; RemoveDelegates undoes these subscriptions.
    /// </summary>
    public void AddPlayerDelegates()
    {
        Player player = Match.Instance.player;
        player.OnLiveLostCompleted += OnLiveLost;
        player.OnAllLivesLostForThisCharacter += OnAllLivesLostForThisCharacter;
        player.powerUpsController.OnPowerUpAdded += OnPowerUpAdded;
        player.powerUpsController.OnPowerUpRemoved += OnPowerUpRemoved;
        player.powerUpsController.OnPowerUpUpdate += OnPowerUpUpdate;
    }

    void AddDelegates()
    {
        // Without a Match, nothing is subscribed, not even the score event.
        if (!Match.HasInstance)
        {
            return;
        }

        HordeManager hordeManager = Match.Instance.stageManager.hordeManager;
        hordeManager.OnNewHorde += OnNewHorde;
        hordeManager.OnLootStageStart += OnLootStageStart;
        hordeManager.OnLootStageUpdate += OnTimeLeftUpdate;
        hordeManager.OnHordeTimePassing += OnTimeLeftUpdate;

        MatchStats.OnChangeScore += OnChangeScore;
    }

    public void RemoveDelegates()
    {
        // Reached through the MatchStats type rather than through Match, so it is removed even
        // when no Match exists.
        MatchStats.OnChangeScore -= OnChangeScore;

        if (!Match.HasInstance)
        {
            return;
        }

        Player player = Match.Instance.player;
        HordeManager hordeManager = Match.Instance.stageManager.hordeManager;

        player.OnLiveLostCompleted -= OnLiveLost;
        player.OnAllLivesLostForThisCharacter -= OnAllLivesLostForThisCharacter;
        player.powerUpsController.OnPowerUpAdded -= OnPowerUpAdded;
        player.powerUpsController.OnPowerUpRemoved -= OnPowerUpRemoved;
        player.powerUpsController.OnPowerUpUpdate -= OnPowerUpUpdate;

        hordeManager.OnNewHorde -= OnNewHorde;
        hordeManager.OnLootStageStart -= OnLootStageStart;
        hordeManager.OnLootStageUpdate -= OnTimeLeftUpdate;
        hordeManager.OnHordeTimePassing -= OnTimeLeftUpdate;
    }

    public void OnChangeScore(int score, int pointsThisTime)
    {
        // "n0" groups thousands and drops decimals; in an en-US culture 1234567 becomes
        // "1,234,567".
        string scoreLabel = Translator.Instance.Translate(Translator.TranslatorKeys.MatchScore, score.ToString("n0"));
        scoreText.text = scoreLabel;
    }

    // We want to tell the user when he died because he draw over/too close to
    // an enemy. But allow ~1 failure because sometimes players can't help it
    // (staying still in the center of the screen). After failing twice, 
    // start telling them (only if they die twice in the same wave, in case they
    // canceled the previous warning by drawing a line to safety).
    IEnumerator ShowDontTouchEnemiesScreen()
    {
        TutorialDontTouchEnemies dontTouchEnemies = TutorialDontTouchEnemies.InstantiateScreen();
        yield return dontTouchEnemies.WaitForClick();
    }

    public void OnLiveLost()
    {
        if (Match.Instance.IsTutorial)
        {
            // Example: if tooCloseAlertNumTutorialFailures is 2, the second death this wave from
            // drawing over an enemy shows the screen; so does a second death in any way during
            // wave 1 or 2. Both counters then restart from 0.
            if (Match.Instance.matchStats.numDeathsBecauseOfDrawingOverEnemyThisWave >= ConfigData.Instance.data.tooCloseAlertNumTutorialFailures
                || (Match.Instance.matchStats.numDeathsOnThisWave >= 2 && Match.Instance.matchStats.numWave < 3))
            {
                Match.Instance.matchStats.numDeathsBecauseOfDrawingOverEnemyThisWave = 0;                
                Match.Instance.matchStats.numDeathsOnThisWave = 0;
                StartCoroutine(ShowDontTouchEnemiesScreen());
            }                
        }

        // Shown after every lost life; it is hidden again by restarting or by losing all lives.
        restartButton.SetActive(true);
    }

    public void OnAllLivesLostForThisCharacter()
    {
        restartButton.SetActive(false);

        // With continues left, the game-over action runs at once; otherwise the button waits for a
        // tap.
        if (Match.Instance.matchStats.numContinuesLeft > 0)
        {
            GameOverButtonClicked();
        }
        else
        {
            gameOverButton.SetActive(true);
        }
    }

    void ChangeWaveText(string newText)
    {
        // A new wave label also hides the time bar and empties it.
        timeLeftWidget.gameObject.SetActive(false);
        timeLeftBar.fillAmount = 0f;

        // The previous label is kept in oldWaveText for the flying-text animation.
        oldWaveText.text = waveText.text;
        flyingWaveText.text = newText;
        waveText.text = newText;
        waveAnimator.Play("FlyingWaveText");
    }

    public void OnNewHorde(int index, bool changeWaveText)
    {
        // A horde can start without changing the label.
        if (!changeWaveText)
        {
            return;
        }

        ChangeWaveText(Translator.Instance.Translate(Translator.TranslatorKeys.MatchWave, Match.Instance.matchStats.numWave.ToString()));
    }

    public void OnLootStageStart(float secondsTotal)
    {
        ChangeWaveText(Translator.Instance.Translate(Translator.TranslatorKeys.MatchBonus));
    }

    public void OnTimeLeftUpdate(float secondsLeft, float secondsTotal)
    {
        // The bar appears only in the last minSecondsForTimeLeftBar seconds. With a threshold of
        // 10: 60 s total and 5 s left gives 5/10 = 0.5, while 8 s total and 4 s left gives 4/8 =
        // 0.5.
        if (secondsLeft > ConfigData.Instance.data.minSecondsForTimeLeftBar)
        {
            timeLeftWidget.gameObject.SetActive(false);
            return;
        }
        timeLeftWidget.gameObject.SetActive(true);

        float fillAmount = secondsTotal <= ConfigData.Instance.data.minSecondsForTimeLeftBar ?
                secondsLeft / secondsTotal : secondsLeft / ConfigData.Instance.data.minSecondsForTimeLeftBar;

        // Below timeLeftAlertBarThreshold the normal bar is swapped for the alert bar, and both
        // get the same fill.
        timeLeftBar.gameObject.SetActive(fillAmount >= ConfigData.Instance.data.timeLeftAlertBarThreshold);
        timeLeftBarAlert.gameObject.SetActive(!timeLeftBar.gameObject.activeSelf);

        timeLeftBar.fillAmount = fillAmount;
        timeLeftBarAlert.fillAmount = fillAmount;
    }

    public void OnPowerUpAdded(PowerUpType powerupType, float secondsTotal)
    {
		PowerUpTimer powerUpTimer = UIManager.Instance.InstantiateAsChildOf(
			"Prefabs/UI/PowerupTimer", powerUpTimerContainer).GetComponent<PowerUpTimer>();
		powerUpTimers.Add(powerupType, powerUpTimer);
		powerUpTimer.Init(powerupType);
    }

    public void OnPowerUpRemoved(PowerUpType powerupType)
    {
        Destroy(powerUpTimers[powerupType].gameObject);
        powerUpTimers.Remove(powerupType);
    }

    public void OnPowerUpUpdate(PowerUpType powerupType, float secondsLeft, float secondsTotal)
    {
        powerUpTimers[powerupType].SetSeconds(secondsLeft, secondsTotal);
    }

    public Action OnGameOverClicked;

    void RestartAfterHit()
    {
        if (OnRestartClicked != null)
        {
            OnRestartClicked();
        }
        restartButton.SetActive(false);
    }

    public Action OnRestartClicked;

    // UI Button event
    public void PauseButtonClicked()
    {
        // Checked here as well because the method is public and can be called from outside the
        // button.
        if (!MetaGame.Instance.IsCompletedTutorial)
        {
            return;
        }

        // Quest progress is saved when the pause screen opens.
        GamePauseUI.InstantiateScreen();
        Quests.Instance.SaveIfChanged();
        Match.Instance.pause = true;
    }

    void GameOverButtonClicked()
    {
        gameOverButton.SetActive(false);
        if (OnGameOverClicked != null)
        {
            OnGameOverClicked();
        }
    }
}
