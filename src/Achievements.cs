using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Unlocks the game's achievements from the saved progress, checked every second: each one is
/// reported through Social once the player is signed in, then shown with AchievementPopupUI, so
/// progress made while signed out is reported later.
/// </summary>
public class Achievements : MonoBehaviour
{
	public class AchievementData
	{
		public string type;
		public string id;
		public Func<bool> isUnlocked;

		public AchievementData(string type, string id, Func<bool> isUnlocked)
		{
			this.type = type;
			this.id = id;
			this.isUnlocked = isUnlocked;
		}
	}

	static readonly AchievementData[] achievements = {
		new AchievementData("First game completed", "ACHIEVEMENT_ID_FIRST_GAME", () => MetaGame.Instance.numGamesCompleted >= 1),
		new AchievementData("10 waves repelled", "ACHIEVEMENT_ID_WAVES_10", () => MetaGame.Instance.maxRepelledWaves >= 10),
		new AchievementData("25 waves repelled", "ACHIEVEMENT_ID_WAVES_25", () => MetaGame.Instance.maxRepelledWaves >= 25),
		new AchievementData("New bear unlocked", "ACHIEVEMENT_ID_NEW_BEAR", () => MetaGame.Instance.numUnlockedCharacters >= 2),
	};

	bool[] reported = new bool[achievements.Length];

	void Start()
	{
		for (int i = 0; i < achievements.Length; i++) {
			reported[i] = PlayerPrefs.GetInt("achievement-" + achievements[i].id, 0) == 1;
		}
		InvokeRepeating("Check", 1f, 1f);
	}

	void Check()
	{
		if (!Social.localUser.authenticated) return;
		for (int i = 0; i < achievements.Length; i++) {
			AchievementData achievement = achievements[i];
			if (reported[i] || !achievement.isUnlocked()) continue;
			// Marked at once so a slow answer is not asked again; a failed report retries next boot.
			reported[i] = true;
			Social.ReportProgress(achievement.id, 100.0, success => {
				if (!success) return;
				PlayerPrefs.SetInt("achievement-" + achievement.id, 1);
				StartCoroutine(ShowPopup(achievement));
			});
		}
	}

	IEnumerator ShowPopup(AchievementData achievement)
	{
		AchievementPopupUI popup = UIManager.Instance.InstantiateOnHighPriorityPopups("Prefabs/UI/AchievementPopupUI").GetComponent<AchievementPopupUI>();
		popup.Init(achievement);
		yield return new WaitForSeconds(3f);
		if (popup) popup.Deinit();
	}
}
