// Stands in for the Phantasm analytics SDK: each init, event, set and identify is written to the log instead of sent.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Phantasm : MonoBehaviour {
	public enum LogLevel { Warning }

	public static Func<string> MachineIdGenerator { get; set; }
	public static Func<Dictionary<string, object>> HeartbeatParamsGenerator;

	public static void Init(string clientGameId, string version, bool flag, LogLevel logLevel) => Debug.Log("Phantasm: Init " + clientGameId + " " + version);
	public static void Track(string eventName, Dictionary<string, object> parameters) => Debug.Log("Phantasm: Track " + eventName + " " + string.Join(" ", parameters));
	public static void Set(string key, object value) => Debug.Log("Phantasm: Set " + key + " = " + value);
	public static void Identify(string userId) => Debug.Log("Phantasm: Identify " + userId);
	public static string GenerateRandomId() => Guid.NewGuid().ToString("N");
	public static double UnixTimestamp() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0;
}
