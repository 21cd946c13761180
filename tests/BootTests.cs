// The start: the host's Main on a fresh profile, and a profile that finished the tutorial booting again.
using System;
using System.IO;
using System.Linq;
using Xunit;

public class BootTests {
	// The tutorial as a player finishes it on the device (the popups, then each wave's lesson).
	static readonly string[] tutorialMoves = {
		"wait 5", "click Next", "click Let's go!", "wait 6", "drag 0 -6 0 0 0 8 0 9", "wait 4", "drag 0 8.67 -5 4 5 4", "wait 4.6",
		"tap 1 4", "wait 1.9", "drag 5 4 5 8.2 -3 8.2 -3 2", "wait 3", "drag -3 2 -5 -3 5 -3", "wait 4", "drag 5 -3 6.2 4 -6.5 4", "wait 2",
		"drag -6.5 4 -0.3 1.4 6.5 4", "wait 3", "drag -4 10 4 10", "wait 3", "drag 4 10 -4 10", "wait 3"
	};

	/// <summary>Runs the host's Main on the profile folder with these device commands; returns what it printed.</summary>
	static string RunHost(string profile, string commands) {
		UnityEngine.Engine.Reset(profile); // Main boots on Application.persistentDataPath
		TextReader stdin = Console.In;
		TextWriter stdout = Console.Out;
		var printed = new StringWriter();
		try {
			Console.SetIn(new StringReader(commands));
			Console.SetOut(printed);
			Program.Main(new string[0]);
		} finally {
			Console.SetIn(stdin);
			Console.SetOut(stdout);
		}
		return printed.ToString();
	}

	[Fact]
	public void HostMainOnAFreshProfileShowsTheTutorialPopupAndLogsNoException() {
		string output = RunHost(GameBoot.NewProfile(), "wait 5\nscreen\nquit\nscreen\n");
		string screen = output.Substring(output.IndexOf("--- screen at 5.00 s"));
		Assert.Contains("Welcome, young bear!", screen);
		Assert.Contains("[buttonContinue] \"Next\"", screen);
		Assert.Equal(2, output.Split("--- screen").Length); // one screen: nothing runs after quit
		Assert.DoesNotContain(output.Split('\n'), line => line.Contains("Exception"));
	}

	[Fact]
	public void HostMainKeepsAGivenLoopbackSoAnAddressWhereNothingAnswersPlaysOffline() {
		string loopback = Environment.GetEnvironmentVariable("GAME_LOOPBACK");
		try {
			Environment.SetEnvironmentVariable("GAME_LOOPBACK", PlatformJobsTests.ClosedPort());
			string output = RunHost(GameBoot.Profile("{" + GameBoot.TutorialDone + "}"), "wait 5\nclick More games\nwait 1\nscreen\nquit\n");
			Assert.Contains("[PopUpXPromo(Clone)]", output); // the cross-promotion popup, not the web page
			Assert.DoesNotContain("Application.OpenURL", output);
		} finally {
			Environment.SetEnvironmentVariable("GAME_LOOPBACK", loopback);
		}
	}

	[Fact]
	public void AfterThePlayerFinishesTheTutorialARestartOnTheSameProfileBootsIntoTheMainMenu() {
		string profile = GameBoot.StartInTutorial();
		foreach (string move in tutorialMoves) Assert.Equal("", GameBoot.Device(move));
		Assert.True(GameBoot.RunUntil(() => MainMenuUI.HasInstance, 5));
		string userId = GameBoot.Log.Single(line => line.Contains("user id:"));

		GameBoot.Start(profile);
		Assert.True(GameBoot.RunUntil(() => MainMenuUI.HasInstance, 20));
		Assert.Contains(userId, GameBoot.Log);
		Assert.DoesNotContain(GameBoot.Log, line => line.StartsWith("Exception"));
	}
}
