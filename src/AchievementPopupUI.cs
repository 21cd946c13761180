/*
 * Achievement popup: Init fills the text and plays a sound, Deinit animates it out, and ExitDone
 * destroys it.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementPopupUI : MonoBehaviour {
	public Text description;
	public Animator animator;

	public void Init (Achievements.AchievementData achievement) {
		description.text = "Achievement unlocked: " + achievement.type;
		AudioManager.Instance.PlaySound(GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxNewHighest),0.5f,1,0,false,true);
	}
	public void Deinit() {
		animator.SetTrigger("exit");
		// Destroys the popup after 10 seconds if ExitDone never runs.
		Destroy(gameObject, 10);
	}
	public void ExitDone() {
		Destroy(gameObject);
	}
}
