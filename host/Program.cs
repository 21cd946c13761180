// The start: does what the Unity player does. Builds scene 0 (the loading screen) and scene 1 (the game's managers),
// points WWW at the loopback responder (unless GAME_LOOPBACK names another address), loads scene 0 and hands
// standard input to the device.
using System;
using UnityEngine;

public static class Program
{
	static readonly string[] managers = {
		"MainCamera", "GameManager", "UIManager", "AudioManager", "InputManager", "ScreenTransitions", "Market", "SoomlaMediator",
		"InternetConnectionMonitor", "AdsManager", "AppStore", "ComboTexts", "CheatMenu", "ExceptionHandler", "CUDLR"
	};

	/// <summary>What each scene holds; the tests use the same list.</summary>
	public static void RegisterScenes()
	{
		// Loads the game's assembly, where prefab files find their scripts by name.
		_ = typeof(GameManager).Assembly;
		Engine.RegisterScene(0, "Loading", () => Spawn("Prefabs/UI/LoadingController"));
		Engine.RegisterScene(1, "Game", () => Array.ForEach(managers, name => Spawn("Prefabs/Scene/" + name)));
	}

	/// <summary>A scene object keeps its prefab's name, as in Unity (no "(Clone)").</summary>
	static void Spawn(string path)
	{
		GameObject prefab = Resources.Load<GameObject>(path);
		UnityEngine.Object.Instantiate(prefab).name = prefab.name;
	}

	public static void Main(string[] args)
	{
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_LOOPBACK")))
			Environment.SetEnvironmentVariable("GAME_LOOPBACK", new LoopbackResponder().Start());
		Engine.Reset(Application.persistentDataPath);
		RegisterScenes();
		Application.LoadLevel(0);
		Device.RunCommands(Console.In, Console.Out);
	}
}
