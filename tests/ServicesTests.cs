// The service classes through their callers: rewarded videos for continues, keep states across a reboot,
// the newsletter, the notifications option, the cloud save offer and the user id and UTC offset given to analytics.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class ServicesTests {
	/// <summary>A fresh profile past every tutorial (the cheat also unlocks two more bears, so a match has two
	/// continues, the second one for a video), booted again into the main menu.</summary>
	static string MenuProfile() {
		// StartInTutorial returns the profile and boots it into the tutorial; the cheats mark
		// every tutorial done, and ToMenu then boots the same profile again so the game starts
		// from that saved state.
		string profile = GameBoot.StartInTutorial();
		GameBoot.Device("click Cheats - Manual Build");
		GameBoot.Device("click Skip all tutorials");
		ToMenu(profile);
		return profile;
	}

	/// <summary>
	/// The result of RunUntil is not asserted here, so a boot that never reaches the menu fails at
	/// the caller's next step instead.
	/// </summary>
	static void ToMenu(string profile) {
		GameBoot.Start(profile);
		GameBoot.RunUntil(() => MainMenuUI.HasInstance);
	}

	static void LoseTheBear() {
		// Each frame the player is hurt for 1000 until the continue screen exists; the guard is
		// needed because the predicate also runs in frames where there is no match or no player.
		GameBoot.RunUntil(() => {
			if (Match.HasInstance && Match.Instance.player) Match.Instance.player.Hurt(1000, "test", true);
			return GameContinueUI.HasInstance;
		});
		GameBoot.Device("wait 1");
	}

	/// <summary>The beaten bear can't go on: the first click picks another one, the second continues.</summary>
	static void ClickContinue() {
		GameBoot.Device("click continueButton");
		GameBoot.Device("wait 1");
		GameBoot.Device("click continueButton");
	}

	/// <summary>A match in the first stage, lost twice: the continue screen asks for a video.</summary>
	static string AtVideoContinue() {
		// Play, continueButton and startButton lead into the first stage; the first loss uses the
		// free continue through ClickContinue, and with two extra bears the second loss leaves
		// only the video continue.
		string profile = MenuProfile();
		GameBoot.Device("click Play");
		GameBoot.Device("wait 1");
		GameBoot.Device("click continueButton");
		GameBoot.Device("wait 1");
		GameBoot.Device("click startButton");
		LoseTheBear();
		ClickContinue();
		LoseTheBear();
		Assert.Contains("Watch a video to continue", GameBoot.Device("screen"));
		return profile;
	}

	static string Options() {
		GameBoot.Device("click optionsButton");
		GameBoot.Device("wait 1");
		return GameBoot.Device("screen");
	}

	[Fact]
	public void AWatchedVideoGrantsTheContinue() {
		AtVideoContinue();
		ClickContinue();
		// While the video plays, a keep state of type "gameContinue" is recorded; it is cleared
		// once the continue screen closes, and a second later the player is revived with no
		// continues left.
		Assert.Equal("gameContinue", MetaGame.Instance.GetKeepStateData().type);
		Assert.True(GameBoot.RunUntil(() => !GameContinueUI.HasInstance, 10));
		Assert.Equal(0, Match.Instance.matchStats.numContinuesLeft);
		Assert.Null(MetaGame.Instance.GetKeepStateData());
		GameBoot.Device("wait 1");
		Assert.False(Match.Instance.player.IsLiveLost);
	}

	[Fact]
	public void NoContinueWithoutAVideoOrAfterASkippedOne() {
		AtVideoContinue();
		// AdNetwork's flags are static and shared by every test in the process, so the finally
		// block sets both back to true.
		try {
			// With no video ready, ClickContinue's second click shows the "No videos" message
			// instead of starting a video.
			AdNetwork.videoReady = false;
			ClickContinue();
			Assert.Contains("No videos right now. Try again later.", GameBoot.Device("screen"));
			GameBoot.Device("click OK");

			AdNetwork.videoReady = true;
			// When watchToEnd is false the video starts, which sets the keep state, and is then
			// skipped: the continue screen stays, one continue is left and the keep state is
			// cleared.
			AdNetwork.watchToEnd = false;
			GameBoot.Device("click continueButton");
			Assert.NotNull(MetaGame.Instance.GetKeepStateData());
			Assert.True(GameBoot.RunUntil(() => GameBoot.Log.Contains("Log: AdNetwork: video skipped"), 10));
			GameBoot.Device("wait 1");
			Assert.True(GameContinueUI.HasInstance);
			Assert.Equal(1, Match.Instance.matchStats.numContinuesLeft);
			Assert.Null(MetaGame.Instance.GetKeepStateData());
			// The screen is usable again: the next click starts another video.
			GameBoot.Device("click continueButton");
			Assert.NotNull(MetaGame.Instance.GetKeepStateData());
		} finally {
			AdNetwork.videoReady = AdNetwork.watchToEnd = true;
		}
	}

	[Fact]
	public void AContinueWhoseVideoWasCutOffIsRestoredAtTheNextBoot() {
		// The game is rebooted right after the video starts, while the keep state is still saved,
		// so the boot goes straight into a main-stage match with no continues left and consumes
		// the keep state.
		string profile = AtVideoContinue();
		ClickContinue();
		GameBoot.Device("wait 1");
		GameBoot.Start(profile);
		Assert.True(GameBoot.RunUntil(() => Match.HasInstance && Match.Instance.isPlaying, 20));
		Assert.False(MainMenuUI.HasInstance);
		Assert.Equal(StageManager.StageGroup.main, Match.Instance.stageGroup);
		Assert.Equal(0, Match.Instance.matchStats.numContinuesLeft);
		Assert.Null(MetaGame.Instance.GetKeepStateData());
	}

	[Fact]
	public void TheNewsletterRefusesAnEmptyOrMalformedAddressAndPaysOnceForAGoodOne() {
		MenuProfile();
		int cash = MetaGame.Instance.cash;
		Options();
		GameBoot.Device("click Newsletter");
		GameBoot.Device("click Sign up");
		Assert.Contains("Please enter your email.", GameBoot.Device("screen"));
		GameBoot.Device("type bear@forest");
		GameBoot.Device("click Sign up");
		Assert.Contains("That email looks wrong.", GameBoot.Device("screen"));
		Assert.Equal(cash, MetaGame.Instance.cash);

		GameBoot.Device("type .com");
		GameBoot.Device("click Sign up");
		Assert.Equal(cash + 400, MetaGame.Instance.cash);
		Assert.Contains("Thanks! Here are 400 coins.", GameBoot.Device("screen"));
		GameBoot.Device("click OK");
		GameBoot.Device("wait 1");
		Assert.False(NewsletterUI.HasInstance);
		// The sign-up is logged once, and the Newsletter entry is gone both from the screen and
		// from the options reopened through home.
		Assert.Single(GameBoot.Log, line => line.Contains("newsletter_signup"));
		Assert.DoesNotContain("\"Newsletter\"", GameBoot.Device("screen"));
		GameBoot.Device("click homeButton");
		GameBoot.Device("wait 1");
		Assert.DoesNotContain("\"Newsletter\"", Options());
	}

	[Fact]
	public void NotificationsTurnedOffInTheOptionsStayOffAfterARestart() {
		string profile = MenuProfile();
		Assert.Contains("\"Notifications off\"", Options());
		GameBoot.Device("click Notifications off");
		Assert.Contains("\"Notifications on\"", GameBoot.Device("screen"));

		ToMenu(profile);
		Assert.Contains("\"Notifications on\"", Options());
		GameBoot.Device("click Cheats - Manual Build");
		GameBoot.Device("click Test notification in 60s");
		Assert.Empty(LocalNotifications.Scheduled);
		GameBoot.Device("click Notifications on");
		GameBoot.Device("click Cheats - Manual Build");
		GameBoot.Device("click Test notification in 60s");
		Assert.Single(LocalNotifications.Scheduled);
	}

	[Fact]
	public void AListenerJoiningAfterTheUserIdWasOverwrittenHearsOfItAndNoOtherHearsItAgain() {
		GameBoot.BootToMenu(GameBoot.Profile("{" + GameBoot.TutorialDone + "}"));
		InstanceInfo info = GameManager.Instance.info;
		// The user ID is overwritten before any listener subscribes, yet the listener added on the
		// next lines still hears "cloud-user", while the log shows the overwrite message only
		// once.
		info.OverwriteUserID("cloud-user"); // as a cloud save of another install is loaded
		var heard = new List<string>();
		info.UserIDOverwritten += (previous, user) => heard.Add(user);
		Assert.Equal(new[] { "cloud-user" }, heard);
		Assert.Single(GameBoot.Log, line => line.Contains("CLOUD phantasm found new user id"));
	}

	[Fact]
	public void AnalyticsGetsTheDevicesWholeHoursAheadOfUtcAtStart() {
		string zone = Environment.GetEnvironmentVariable("TZ");
		try {
			// In the Etc zone names the sign is inverted, so Etc/GMT-3 is UTC+3; ClearCachedData
			// makes TimeZoneInfo.Local read the new TZ, and the finally block clears the cache
			// again after restoring the old zone so that other tests get the real one.
			Environment.SetEnvironmentVariable("TZ", "Etc/GMT-3"); // UTC+3
			TimeZoneInfo.ClearCachedData();
			GameBoot.Start();
			Assert.True(GameBoot.RunUntil(() => GameBoot.Log.Exists(line => line.Contains("Track proc_starts")), 10));
			Assert.Contains(GameBoot.Log, line => line.Contains("Track proc_starts [utc_offset, 3]"));
		} finally {
			Environment.SetEnvironmentVariable("TZ", zone);
			TimeZoneInfo.ClearCachedData();
		}
	}

	[Fact]
	public void ANewerCloudSaveAcceptedAtStartIsLoadedAndTheGameReboots() {
		// The player's other phone: a save with 100k coins and more play time, in the cloud.
		string other = MenuProfile();
		GameBoot.Device("click Cheats - Manual Build");
		GameBoot.Device("click Add $100k");
		// Waits until the log holds at least two cloud writes before reading the other profile's
		// cloud file from disk.
		GameBoot.RunUntil(() => GameBoot.Log.Count(l => l.Contains("CloudStorage: wrote")) >= 2);
		string cloudFile = Path.Combine(other, "cloud", Social.localUser.id, "metagame");
		JsonNode cloud = JsonNode.Parse(File.ReadAllText(cloudFile));
		// Raises the play time so the copied save has more play time than the fresh profile it is
		// offered to.
		cloud["playtime"] = 1000.0;

		string profile = MenuProfile();
		Assert.Equal(0, MetaGame.Instance.cash);
		Directory.CreateDirectory(Path.Combine(profile, "cloud", Social.localUser.id));
		// The path uses the local user id read after the second MenuProfile, so the copied save
		// sits where the new profile's cloud storage looks for it.
		File.WriteAllText(Path.Combine(profile, "cloud", Social.localUser.id, "metagame"), cloud.ToJsonString());
		GameBoot.Start(profile);
		Assert.True(GameBoot.RunUntil(() => GameBoot.Device("screen").Contains("Load your saved progress from the cloud?")));
		// The old GameManager is kept so the wait below can prove a reboot: a different instance
		// and a main menu, after which the cash comes from the loaded cloud save.
		GameManager before = GameManager.Instance;
		GameBoot.Device("click Load");
		Assert.True(GameBoot.RunUntil(() => GameManager.HasInstance && GameManager.Instance != before && MainMenuUI.HasInstance));
		Assert.Equal(100000, MetaGame.Instance.cash);
	}
}
