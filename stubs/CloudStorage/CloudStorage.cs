// Stands in for the cloud storage behind CloudSaveController: each account is a folder under Application.persistentDataPath/cloud holding one file per name.
using System.IO;
using UnityEngine;

public static class CloudStorage {
	static string PathOf(string account, string name) => Path.Combine(Application.persistentDataPath, "cloud", account, name);

	/// <summary>Null when the account holds nothing under that name.</summary>
	public static string Read(string account, string name) {
		string path = PathOf(account, name);
		return File.Exists(path) ? File.ReadAllText(path) : null;
	}

	public static void Write(string account, string name, string text) {
		string path = PathOf(account, name);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, text);
		Debug.Log("CloudStorage: wrote " + name + " to account " + account);
	}
}
