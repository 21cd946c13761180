// Stands in for CodeStage Anti-Cheat Toolkit's ObscuredPrefs: keeps its values, unobscured, through PlayerPrefs.
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes {
	public static class ObscuredPrefs {
		public static void SetString(string key, string value) => PlayerPrefs.SetString(key, value);
		public static string GetString(string key, string defaultValue) => PlayerPrefs.GetString(key, defaultValue);
		public static void Save() => PlayerPrefs.Save();
	}
}
