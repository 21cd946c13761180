// Stands in for the Unity engine: Application (a Linux player; scenes as the host registers them) and the script attributes.
using System;
using System.IO;

namespace UnityEngine {
	public static class Application {
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;

		static string persistentPath;

		/// <summary>The environment variable GAME_DATA_PATH if set, else "profile" beside the program; Engine.Reset sets it.</summary>
		public static string persistentDataPath =>
			persistentPath ??= Environment.GetEnvironmentVariable("GAME_DATA_PATH") is string s && s != "" ? s : Path.Combine(AppContext.BaseDirectory, "profile");

		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
		public static bool isEditor => false;
		public static SystemLanguage systemLanguage => SystemLanguage.English;
		public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;

		public static int loadedLevel => Engine.level;
		public static string loadedLevelName => Engine.SceneName(Engine.level);
		public static int levelCount => Engine.SceneCount;

		/// <summary>At the end of the frame: every object not kept by DontDestroyOnLoad goes, then the scene is built.</summary>
		public static void LoadLevel(int index) => Engine.LoadScene(index, false);
		public static void LoadLevel(string name) => Engine.LoadScene(Engine.SceneIndex(name), false);
		/// <summary>Builds the scene at the end of the frame, keeping every object; the operation is done from the next frame.</summary>
		public static AsyncOperation LoadLevelAdditiveAsync(int index) => Engine.LoadScene(index, true);

		public static void Quit() => Engine.QuitRequested = true;
		public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

		internal static void Raise(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);

		internal static void Reset(string persistentDataPath) {
			logMessageReceived = null;
			persistentPath = persistentDataPath;
			backgroundLoadingPriority = ThreadPriority.Normal;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute {
		public RangeAttribute(float min, float max) { }
	}

	/// <summary>AddComponent adds the required component first when the object lacks it.</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute {
		internal readonly Type type;
		public RequireComponent(Type requiredComponent) => type = requiredComponent;
	}
}
