// Match jobs played through the device from a saved profile: pause, game end, celebration and rating popups, menu tutorials.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test boots a saved profile and drives the game only through device commands (click, wait,
/// key, screen), then checks singletons, MetaGame counters and the log.
/// </summary>
public class MatchJobsTests {
	/// <summary>
	/// Reads the live singleton on every use, so it follows the new Match after a restart.
	/// </summary>
	static Match match => Match.Instance;

	/// <summary>Boots a profile whose save holds the tutorial done plus the given JSON fields, and waits for the main menu.</summary>
	static void BootMenu(string fields = "") {
		// The extra fields go inside the same JSON object, so each must begin with a comma, as
		// TenthGame does.
		GameBoot.Start(GameBoot.Profile("{" + GameBoot.TutorialDone + fields + "}"));
		Assert.True(Settle(() => MainMenuUI.HasInstance));
	}

	/// <summary>
	/// Also waits for the screen fade to end; returns false on timeout rather than failing.
	/// </summary>
	static bool Settle(Func<bool> done, float seconds = 10) =>
		GameBoot.RunUntil(() => done() && ScreenTransitions.HasInstance && !ScreenTransitions.Instance.isFading, seconds);

	/// <summary>Waits for the button as a player would, then clicks it once.</summary>
	static void Click(string button) {
		Settle(() => true);
		for (int i = 0; i < 20; i++) {
			// An empty device reply means the click landed; otherwise it retries up to 20 times,
			// 0.25 s apart, about 5 s in all.
			if (GameBoot.Device("click " + button) == "") return;
			GameBoot.Device("wait 0.25");
		}
		// The screen dump shows which buttons were present when the wait gave up.
		Assert.Fail("no button " + button + "\n" + Screen());
	}

	static string Screen() => GameBoot.Device("screen");

	/// <summary>From the main menu: the stage screen, the character screen, then play.</summary>
	static void StartMatch() {
		// Each Click waits for its button, so the three screens are passed in this order.
		foreach (string button in new[] { "playButton", "continueButton", "startButton" }) Click(button);
		Assert.True(GameBoot.RunUntil(() => Match.HasInstance && match.isPlaying, 10));
	}

	/// <summary>Lets the enemies take every life (one bear: no continue) until the game-end screen's buttons show.</summary>
	static void LoseTheGame(Func<bool> until = null) {
		// Without a condition it waits for the game-end stats screen; the record test passes Popup
		// instead.
		until ??= () => GameEndStatsUI.HasInstance;
		// Invincibility may have been set earlier, and losing needs the enemies' hits to land.
		match.player.invincible = false;
		for (int i = 0; i < 100 && !until(); i++)
			if (GameBoot.Device("click restartButtonButton") != "" && GameBoot.Device("click gameOverButtonButton") != "") GameBoot.Device("wait 1");
		Assert.True(until(), Screen());
	}

	static bool Popup() => UnityEngine.Object.FindObjectOfType<Popup_NewHighestWave>() != null;

	[Fact]
	public void PauseFreezesTheMatchUntilResumeAndItsSoundToggleMutes() {
		BootMenu();
		StartMatch();
		match.player.invincible = true;
		Input.SetMouseButton(true); // a finger drawing: time slows while it draws
		GameBoot.Device("wait 0.1");
		// The held button has to slow time first, so the pause below is seen to override the
		// slowed scale.
		Assert.True(Time.timeScale < 1);
		Click("pauseButton");
		Input.SetMouseButton(false);
		Assert.True(GamePauseUI.HasInstance);
		// Pausing sets timeScale to 0, and releasing the button while paused does not change it.
		Assert.Equal(0f, Time.timeScale);
		float played = match.gameTimeSinceMatchStart;
		GameBoot.Device("wait 2");
		// Two seconds of device time add no match time while paused.
		Assert.Equal(played, match.gameTimeSinceMatchStart);
		Click("soundButton");
		// The sound button sets SFX volume to 0 and relabels itself.
		Assert.Equal(0, AudioManager.Instance.SfxVolume);
		Assert.Contains("[soundButton] \"Sound off\"", Screen());

		Click("resumeButton");
		Assert.False(GamePauseUI.HasInstance);
		Assert.Equal(1f, Time.timeScale);
		GameBoot.Device("wait 1");
		// With timeScale back at 1, one second of waiting adds about a second; 0.9 allows for
		// frame stepping.
		Assert.True(match.gameTimeSinceMatchStart > played + 0.9f);
	}

	[Fact]
	public void EscapeInAMatchPausesAndQuitLeavesForTheMenuWithoutCountingTheGame() {
		BootMenu();
		StartMatch();
		// Escape is expected to open the same pause screen as the pause button.
		GameBoot.Device("key Escape");
		Assert.True(GamePauseUI.HasInstance);
		Click("quitButton");
		Assert.True(Settle(() => MainMenuUI.HasInstance && !Match.HasInstance));
		Assert.Equal(1f, Time.timeScale);
		// Quitting from pause counts no completed game and logs the end as manual_exit.
		Assert.Equal(0, MetaGame.Instance.numGamesCompleted);
		Assert.Contains(GameBoot.Log, l => l.Contains("Track game_ends") && l.Contains("manual_exit"));
	}

	[Fact]
	public void TheGameStartScreenHidesTheRecordToggleWhereRecordingIsUnavailable() {
		BootMenu();
		Click("playButton");
		Click("continueButton");
		Assert.True(Settle(() => GameStartUI.HasInstance));
		string screen = Screen();
		Assert.Contains("[startButton]", screen);
		// Neither the toggle nor any ReplayKit log line appears where recording is unavailable.
		Assert.DoesNotContain("replayKitToggle", screen);
		Assert.DoesNotContain(GameBoot.Log, l => l.Contains("ReplayKit"));
	}

	[Fact]
	public void TryAgainOnTheGameEndScreenStartsTheNextMatchStraightIntoPlay() {
		BootMenu();
		StartMatch();
		LoseTheGame();
		Click("phase1FullscreenButton");
		Click("continueButton");
		Assert.True(Settle(() => Match.HasInstance && match.isPlaying));
		Assert.False(GameEndStatsUI.HasInstance);
		Assert.False(GameStartUI.HasInstance);
		// One completed game (the lost one) and two started, since Try again began the second.
		Assert.Equal(1, MetaGame.Instance.numGamesCompleted);
		Assert.Equal(2, MetaGame.Instance.numGamesStarted);
	}

	[Fact]
	public void BeatingTheStagesBestWaveCelebratesItOffersAShareAndStoresTheNewBest() {
		// A saved best of 2 waves on stage "main", so reaching wave 3 beats it.
		BootMenu(",\"maxRepelledWaves\":{\"main\":2}");
		StartMatch();
		match.player.invincible = true;
		// Invincibility lets the match run to wave 3, for up to 80 s.
		Assert.True(GameBoot.RunUntil(() => match.matchStats.numWave == 3, 80));
		// Losing stops once the new-record popup shows rather than the stats screen.
		LoseTheGame(Popup);
		GameBoot.Device("wait 1"); // taps in the first second are lost
		string popup = Screen();
		Assert.Contains("\"New record!\"", popup);
		Assert.Contains("\"You repelled 3 waves!\"", popup);
		Click("shareButton");
		Assert.Contains(GameBoot.Log, l => l.StartsWith("Log: NativeShare: share a screenshot with") && l.Contains("Growlie Grove"));
		Click("continueButton");
		Assert.True(Settle(() => GameEndStatsUI.HasInstance && !Popup()));
		// The new best, 3, is what MetaGame now reports for the stage.
		Assert.Equal(3, MetaGame.Instance.GetMaxRepelledWavesForStage("main"));
	}

	/// <summary>
	/// Nine completed games make the lost match the tenth; the shrine and upgrade tutorials are
	/// marked done.
	/// </summary>
	const string TenthGame = ",\"numGamesCompleted\":9,\"isTutorialShrineCoinsDone\":true,\"isUpgradesTutorialDone\":true";

	[Fact]
	public void AfterTheTenthGameHomeAsksIfTheGameIsEnjoyedAndRatingOpensTheStorePage() {
		BootMenu(TenthGame);
		StartMatch();
		LoseTheGame();
		Click("phase1FullscreenButton");
		Click("homeButton");
		// After the tenth game, Home opens the prompt before the menu.
		Assert.True(Settle(() => EnjoyingGameUI.HasInstance));
		Click("Yes!");
		Click("Sure");
		Assert.True(Settle(() => MainMenuUI.HasInstance && !EnjoyingGameUI.HasInstance));
		// OpenURL appears as a log line, which the test matches by its prefix.
		Assert.Contains(GameBoot.Log, l => l.StartsWith("Log: Application.OpenURL: https://play.google.com/store/apps/details?id="));
		Assert.True(MetaGame.Instance.IsUserRatedTheGame);
	}

	[Fact]
	public void AfterTheTenthGameTryAgainAsksFirstAndAnUnhappyPlayerIsOfferedAFeedbackMail() {
		BootMenu(TenthGame);
		StartMatch();
		LoseTheGame();
		Click("phase1FullscreenButton");
		Click("continueButton");
		// Try again asks too, and no match has started yet.
		Assert.True(Settle(() => EnjoyingGameUI.HasInstance));
		Assert.False(Match.HasInstance);
		Click("Not really");
		Click("Send feedback");
		Assert.True(Settle(() => MainMenuUI.HasInstance && !EnjoyingGameUI.HasInstance));
		Assert.Contains(GameBoot.Log, l => l.StartsWith("Log: Application.OpenURL: mailto:support@studio.example?body=") && l.Contains(GameManager.Instance.info.UserID));
		// After the unhappy answer the prompt is no longer due.
		Assert.False(MetaGame.Instance.ShowEnjoyingTheGame());
	}

	[Fact]
	public void TheFourthGameEarnsTheShrineTutorialWhichTheMenuShowsUntilTheFirstDonation() {
		BootMenu(",\"numGamesCompleted\":3");
		StartMatch();
		LoseTheGame();
		// With no saved cash, the fourth game's payout is expected to be exactly one donation's
		// cost.
		Assert.Equal(MetaGame.Instance.shrineDonationCost, MetaGame.Instance.cash);
		Click("phase1FullscreenButton");
		Click("homeButton");
		Assert.True(Settle(() => MainMenuUI.HasInstance));
		Assert.Contains("You earned coins!", Screen());
		Click("OK");
		Click("shrineButton");
		Assert.True(Settle(() => ShrineUI.HasInstance));
		Assert.Contains("Donate coins and the shrine gives you a gift.", Screen());
		Click("donateButton");
		// A single donation ends the shrine tutorial and spends all the cash.
		Assert.False(MetaGame.Instance.IsShowShrineTutorial);
		Assert.Equal(0, MetaGame.Instance.cash);
		GameBoot.Device("wait 3");
		Click("homeButton");
		Assert.True(Settle(() => MainMenuUI.HasInstance && !ShrineUI.HasInstance));
		Assert.DoesNotContain("You earned coins!", Screen());
	}

	[Fact]
	public void AGamePlayedToItsEndStaysCountedForTheGamesQuestAfterARestart() {
		// Both quests count completed games, 2 and 4; quest 18 must also be done on swampStage, so
		// the one game played only counts toward quest 6.
		string quests = MenuJobsTests.Quests(1, (6, "completeGames", 2, 0), (18, "completeGames", 4, 0))
			.Replace("\"index\":18,", "\"index\":18,\"mustCompleteOnStage\":\"swampStage\","); // not the stage played
		string profile = GameBoot.Profile("{" + GameBoot.TutorialDone + quests + "}");
		GameBoot.BootToMenu(profile);
		StartMatch();
		LoseTheGame();

		// Booting again on the same folder is a restart, so the counts shown come from the save.
		GameBoot.BootToMenu(profile);
		Click("questsButton");
		Assert.True(Settle(() => QuestMenuUI.HasInstance));
		Assert.Contains("\"Play 2 games (1 / 2)\"", Screen());
		Assert.Contains("(0 / 4)", Screen());
	}
}
