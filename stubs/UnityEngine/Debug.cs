// Stands in for the Unity engine: Debug (one line on standard output per message, also raised as Application.logMessageReceived).
using System;

namespace UnityEngine {
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug {
		/// <summary>
		/// Log, LogWarning and LogError give logMessageReceived an empty stack trace in this stub;
		/// by default, Unity gives it the calling script's stack trace.
		/// </summary>
		public static void Log(object message) => Write(LogType.Log, message, "");
		public static void LogWarning(object message) => Write(LogType.Warning, message, "");
		public static void LogError(object message) => Write(LogType.Error, message, "");
		public static void LogException(Exception exception) =>
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");

		static void Write(LogType type, object message, string stackTrace) {
			string text = message?.ToString() ?? "Null";
			string line = (type == LogType.Log ? "" : type + ": ") + text.Replace("\r", "").Replace("\n", " | ");
			if (type == LogType.Exception) line += " (" + FirstFrame(stackTrace) + ")";
			Console.WriteLine(line);
			try {
				Application.Raise(text, stackTrace, type);
			} catch (Exception e) {
				Console.WriteLine("Exception: in a logMessageReceived handler: " + e.GetType().Name + ": " + e.Message);
			}
		}

		static string FirstFrame(string stackTrace) {
			string first = stackTrace.Split('\n')[0].Trim();
			return first.StartsWith("at ") ? first : "no stack";
		}
	}
}
