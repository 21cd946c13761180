// The platform's jobs through the game's own code: quest sets on the trusted clock, social sign-in from the options,
// crash reports and the on-screen exception list, and the connectivity monitor.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using Xunit;

public class PlatformJobsTests {
	/// <summary>
	/// Every profile built in this class starts its JSON object with this fragment, so each boot
	/// here is past the tutorial.
	/// </summary>
	const string TutorialDone = GameBoot.TutorialDone;

	/// <summary>Runs until the connection monitor has the server's clock (its first check is a second after boot).</summary>
	static void UntilServerTime() => Assert.True(GameBoot.RunUntil(() => InternetConnectionMonitor.Instance.IsLastServerTimeAvailable, 3));

	/// <summary>
	/// The device must answer a click with an empty string, so any other reply fails the test at
	/// the click itself; the one-second wait lets the screen the click opens settle before the next
	/// read.
	/// </summary>
	static void Click(string name) {
		Assert.Equal("", GameBoot.Device("click " + name));
		GameBoot.Device("wait 1");
	}

	/// <summary>
	/// Returns the device's text dump of the current screen, with entries such as [gpgsButton]
	/// "Sign out" that the asserts match as substrings.
	/// </summary>
	static string Screen() => GameBoot.Device("screen");

	/// <summary>A profile waiting for its next quest set (the last one was the first initial set), due at resetTime.</summary>
	static string WaitingForQuests(DateTime resetTime) =>
		GameBoot.Profile("{" + TutorialDone + ",\"quests\":{\"numQuest\":1,\"currentQuests\":[],\"dailyBonusGamesLeft\":3,\"currentQuestsResetTime\":\""
			+ resetTime.ToString(CultureInfo.InvariantCulture) + "\"}}");

	/// <summary>
	/// The same profile shape is booted twice: once with the reset an hour ahead, where numQuest
	/// stays 1 and no "Quest set 2" shows, and once a minute past, where the set appears with three
	/// quests and dailyBonusGamesLeft drops from the saved 3 to 0.
	/// </summary>
	[Fact]
	public void ANewQuestSetComesOnlyOnceTheSavedResetTimeHasPassedAndIsKept() {
		string early = WaitingForQuests(DateTime.Now.AddHours(1));
		GameBoot.BootToMenu(early);
		// Waits for the monitor's server time before opening the quests screen, so the quests
		// screen runs with the server clock already known.
		UntilServerTime();
		Click("questsButton");
		Assert.True(Quests.Instance.isWaitingForNextQuests);
		Assert.DoesNotContain("\"Quest set 2\"", Screen());
		Assert.Equal(1, Quests.Instance.metagameData.numQuest);

		string due = WaitingForQuests(DateTime.Now.AddMinutes(-1));
		GameBoot.BootToMenu(due);
		UntilServerTime();
		Click("questsButton");
		Assert.Contains("\"Quest set 2\"", Screen());
		Assert.Equal(3, Quests.Instance.currentQuests.Count);
		Assert.Equal(0, Quests.Instance.metagameData.dailyBonusGamesLeft);
		// The profile string is reused, so this boot reads what the previous one saved: numQuest 2
		// with the same three quests, without waiting on the server clock again.
		GameBoot.BootToMenu(due);
		Assert.Equal(2, Quests.Instance.metagameData.numQuest);
		Assert.Equal(3, Quests.Instance.currentQuests.Count);
	}

	[Fact]
	public void SigningOutFromTheOptionsIsRememberedAtBootAndSigningInAgainToo() {
		string profile = GameBoot.Profile("{" + TutorialDone + "}");
		GameBoot.BootToMenu(profile); // a first launch signs in on its own
		Click("optionsButton");
		Assert.Contains("[gpgsButton] \"Sign out\"", Screen());
		// Signing out while signed in flips the button's label to "Sign in" and disables both the
		// leaderboards and achievements buttons.
		Click("gpgsButton");
		string screen = Screen();
		Assert.Contains("[gpgsButton] \"Sign in\"", screen);
		Assert.Contains("(disabled leaderboardsButton)", screen);
		Assert.Contains("(disabled achievementsButton)", screen);

		// Booting the same profile again must stay signed out, which shows the choice was saved
		// and is not overridden by the automatic sign-in of a first launch.
		GameBoot.BootToMenu(profile);
		Assert.False(Social.localUser.authenticated);
		Click("optionsButton");
		Click("gpgsButton");
		screen = Screen();
		Assert.Contains("[gpgsButton] \"Sign out\"", screen);
		Click("leaderboardsButton");
		Assert.Contains("Log: Social: ShowLeaderboardUI", GameBoot.Log);

		// A third boot comes up signed in, so signing in again from the options was saved as well.
		GameBoot.BootToMenu(profile);
		Assert.True(Social.localUser.authenticated);
	}

	[Fact]
	public void AnExceptionInAFrameIsReportedToRaygunAndListedOnScreenUntilClosed() {
		GameBoot.BootToMenu(GameBoot.Profile("{" + TutorialDone + "}"));
		// The exception count is static and can carry exceptions from earlier tests in the same
		// process, so the on-screen count is checked as before + 1 rather than as 1.
		int before = ExceptionHandler.numExceptions;
		Click("Cheats - Manual Build");
		Click("Force exception");
		// The report line must start with the exception's message followed by " [", and must name
		// the current screen and state.
		Assert.Contains(GameBoot.Log, l => l.StartsWith("Log: Raygun report: Exception: Testing exception through cheat menu [") && l.Contains(", MainMenuUI, in-menu,"));
		string screen = Screen();
		Assert.Contains("gui \"EXCEPTIONS: " + (before + 1) + "\"", screen);
		Assert.Contains("Testing exception through cheat menu", screen);
		Click("CLOSE");
		Assert.DoesNotContain("EXCEPTIONS:", Screen());
	}

	/// <summary>
	/// Binds to port 0 so the OS picks a free loopback port, reads that port and stops listening,
	/// which leaves a URL where a connection is normally refused.
	/// </summary>
	internal static string ClosedPort() {
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return url;
	}

	[Fact]
	public void TheMonitorIsOfflineWhileTheServerRefusesAndOnlineWithItsClockOnceItAnswers() {
		string closed = ClosedPort();
		GameBoot.Start(GameBoot.Profile("{" + TutorialDone + "}"));
		// The current GAME_LOOPBACK value is kept so that the finally block can restore it once
		// the closed URL has been used, letting later checks in this test, and other tests, reach
		// the answering server again.
		string loopback = Environment.GetEnvironmentVariable("GAME_LOOPBACK");
		try {
			Environment.SetEnvironmentVariable("GAME_LOOPBACK", closed);
			GameBoot.Device("wait 2");
			Assert.False(InternetConnectionMonitor.Instance.IsConnected);
			Assert.False(InternetConnectionMonitor.Instance.IsLastServerTimeAvailable);
			// A refused check leaves this preference at 1, and after recovery it is still 1.
			Assert.Equal(1, PlayerPrefs.GetInt("internet_last_successful_url", 0));
		} finally {
			Environment.SetEnvironmentVariable("GAME_LOOPBACK", loopback);
		}
		// Offline, it tries again every 10 s.
		Assert.True(GameBoot.RunUntil(() => InternetConnectionMonitor.Instance.IsConnected, 12));
		// A window of one minute either side of local now only checks that a plausible server time
		// arrived, not its exact value.
		Assert.InRange(InternetConnectionMonitor.Instance.LastServerTime, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
		Assert.Equal(1, PlayerPrefs.GetInt("internet_last_successful_url", 0));
	}
}
