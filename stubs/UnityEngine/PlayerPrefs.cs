// Stands in for the Unity engine: PlayerPrefs, kept in PlayerPrefs.json under Application.persistentDataPath (every change is written at once).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
	public static class PlayerPrefs {
		// Each value is stored with its kind in front: "i:3", "f:0.5", "s:text".
		static Dictionary<string, string> cache;

		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		static Dictionary<string, string> Prefs {
			get {
				if (cache == null) {
					cache = File.Exists(FilePath)
						? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
						: new Dictionary<string, string>();
				}
				return cache;
			}
		}

		static string Get(string key, char kind) => Prefs.TryGetValue(key, out string v) && v[0] == kind ? v.Substring(2) : null;

		static void Set(string key, char kind, string value) {
			Prefs[key] = kind + ":" + value;
			Save();
		}

		public static bool HasKey(string key) => Prefs.ContainsKey(key);
		public static int GetInt(string key, int defaultValue) => Get(key, 'i') is string v ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
		public static float GetFloat(string key, float defaultValue) => Get(key, 'f') is string v ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string defaultValue) => Get(key, 's') ?? defaultValue;
		public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
		public static void SetFloat(string key, float value) => Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture));
		public static void SetString(string key, string value) => Set(key, 's', value);

		public static void DeleteKey(string key) {
			if (Prefs.Remove(key)) Save();
		}

		public static void DeleteAll() {
			Prefs.Clear();
			Save();
		}

		public static void Save() {
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
		}

		/// <summary>Forgets what was read, so the next call reads the file under the (new) persistentDataPath.</summary>
		internal static void ResetCache() => cache = null;
	}
}
