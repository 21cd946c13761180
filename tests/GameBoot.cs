// Boots the game in a test as the host does: the host's scenes on a profile folder, scene 0 first.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using Xunit;
using UnityEngine;

public static class GameBoot
{
	static string loopback;

	/// <summary>Every log line of the current run, as "Type: message".</summary>
	public static readonly List<string> Log = new List<string>();

	public const string TutorialDone = "\"isCompletedTutorial\":true,\"isFirstPlayDone\":true";

	public static string NewProfile() => Directory.CreateTempSubdirectory("game-test-").FullName;

	/// <summary>A profile folder whose save (GameManager's key "metagame") holds this JSON, as an earlier run left it.</summary>
	public static string Profile(string metagame)
	{
		string folder = NewProfile();
		var prefs = new Dictionary<string, string> { ["metagame"] = "s:" + metagame };
		File.WriteAllText(Path.Combine(folder, "PlayerPrefs.json"), JsonSerializer.Serialize(prefs));
		return folder;
	}

	/// <summary>Boots the profile and waits for the main menu.</summary>
	public static void BootToMenu(string profile)
	{
		Start(profile);
		Assert.True(RunUntil(() => MainMenuUI.HasInstance, 10));
	}

	/// <summary>Boots from scene 0 on the given profile folder (a fresh one if none) and returns the folder.</summary>
	public static string Start(string profile = null)
	{
		loopback ??= new LoopbackResponder().Start();
		Environment.SetEnvironmentVariable("GAME_LOOPBACK", loopback);
		profile ??= NewProfile();
		Engine.Reset(profile);
		// A new app start: the game's plain statics start fresh, as in a new process.
		typeof(Translator).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(MetaGame).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(InternetConnectionMonitor).GetField("s_lastServerTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, DateTime.MinValue);
		typeof(InternetConnectionMonitor).GetField("s_secondsAheadOfServer", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, double.MinValue);
		typeof(DataAntiCheating).GetField("isCheating", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		Log.Clear();
		Application.logMessageReceived += (condition, stackTrace, type) => Log.Add(type + ": " + condition);
		Program.RegisterScenes();
		Application.LoadLevel(0);
		return profile;
	}

	/// <summary>Runs frames until done() holds or the seconds pass; returns done().</summary>
	public static bool RunUntil(Func<bool> done, float seconds = 60)
	{
		for (float t = 0; t <= seconds; t += 1 / 60f)
		{
			if (done())
				return true;
			Engine.Frame();
		}
		return false;
	}

	/// <summary>Boots a fresh profile, plays nothing, and waits for the tutorial match to start.</summary>
	public static string StartInTutorial()
	{
		string profile = Start();
		RunUntil(() => Match.HasInstance);
		return profile;
	}

	public static string Device(string command) => UnityEngine.Device.Execute(command);
}
