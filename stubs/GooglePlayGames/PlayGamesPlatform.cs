// Stands in for Google Play Games: Activate makes it the active Social platform, which signs in through the engine's local sign-in stand-in.
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames {
	public class PlayGamesPlatform : Local {
		public static PlayGamesPlatform Activate() {
			Debug.Log("PlayGamesPlatform: Activate");
			var platform = new PlayGamesPlatform();
			Social.Active = platform;
			return platform;
		}

		public void ShowLeaderboardUI(string leaderboardId) => Debug.Log("PlayGamesPlatform: ShowLeaderboardUI " + leaderboardId);
	}
}
