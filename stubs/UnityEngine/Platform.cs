// Stands in for the Unity engine: the device's platform facts (a Linux player), and the UnityEngine.Analytics namespace.
using System.Runtime.InteropServices;

namespace UnityEngine {
	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public enum SystemLanguage {
		Chinese = 6, English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Korean = 23,
		Portuguese = 28, Russian = 30, Spanish = 34
	}

	public enum ThreadPriority { Normal = 2, High = 4 }
	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

	public static class SystemInfo {
		public static string operatingSystem => RuntimeInformation.OSDescription;
	}

	public struct NetworkPlayer {
		public string ipAddress => "127.0.0.1";
	}

	public class Network {
		public static NetworkPlayer player => new NetworkPlayer();
	}
}

namespace UnityEngine.Analytics {
	// Imported by the game, nothing in it is used.
	internal static class Analytics { }
}
