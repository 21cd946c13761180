// Stands in for the Unity engine: Social and its platform interfaces. The default platform is a local stand-in
// for the sign-in service: Authenticate signs a local user in and calls back true, scores are logged and
// succeed, and the Show...UI calls only log.
using System;

namespace UnityEngine.SocialPlatforms {
	public interface IUserProfile {
		string id { get; }
	}

	public interface ILocalUser : IUserProfile {
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform {
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
	}

	/// <summary>The local platform (Unity's default); a service's stand-in may derive from it.</summary>
	public class Local : ISocialPlatform {
		sealed class User : ILocalUser {
			public bool authenticated { get; set; }
			public string id => authenticated ? "local-user" : "0";

			public void Authenticate(Action<bool> callback) {
				authenticated = true;
				Debug.Log("Social: local user signed in");
				callback?.Invoke(true);
			}
		}

		readonly User user = new User();

		public ILocalUser localUser => user;

		public void SignOut() {
			user.authenticated = false;
			Debug.Log("Social: local user signed out");
		}

		internal void Reset() {
			user.authenticated = false;
		}

		public void ReportScore(long score, string board, Action<bool> callback) {
			Debug.Log("Social: score " + board + " " + score);
			callback?.Invoke(true);
		}

		public void ShowAchievementsUI() => Debug.Log("Social: ShowAchievementsUI");
		public void ShowLeaderboardUI() => Debug.Log("Social: ShowLeaderboardUI");
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter {
	// Imported by the game, nothing in it is used.
	internal static class GameCenterPlatform { }
}

namespace UnityEngine {
	using UnityEngine.SocialPlatforms;

	public static class Social {
		public static ISocialPlatform Active { get; set; } = new Local();
		public static ILocalUser localUser => Active.localUser;
		public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
		public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
		public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();

		/// <summary>For Engine.Reset: the local user signed out.</summary>
		internal static void ResetState() => (Active as Local)?.Reset();
	}
}
