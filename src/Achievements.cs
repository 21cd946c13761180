using UnityEngine;

/// <summary>
/// GameManager adds it at boot. Nothing in the game's code or data names an achievement (only the
/// options button opens the platform's achievements screen), so none is unlocked or reported here;
/// AchievementData is what AchievementPopupUI shows.
/// </summary>
public class Achievements : MonoBehaviour
{
	public class AchievementData
	{
		public string type;
	}
}
