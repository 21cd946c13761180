// Boots the game in a test as the host does: the host's scenes on a profile folder, scene 0 first.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

public static class GameBoot
{
	static string loopback;

	/// <summary>Every log line of the current run, as "Type: message".</summary>
	public static readonly List<string> Log = new List<string>();

	public static string NewProfile() => Directory.CreateTempSubdirectory("game-test-").FullName;

	/// <summary>Boots from scene 0 on the given profile folder (a fresh one if none) and returns the folder.</summary>
	public static string Start(string profile = null)
	{
		loopback ??= new LoopbackResponder().Start();
		Environment.SetEnvironmentVariable("GAME_LOOPBACK", loopback);
		profile ??= NewProfile();
		Engine.Reset(profile);
		// A new app start: the game's plain statics start fresh, as in a new process.
		typeof(Translator).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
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
