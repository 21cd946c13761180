using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Quest popup UI. It pops up when at the start of a match.
/// </summary>
public class QuestPopupUI : MonoBehaviour {

	public Text description;
	public Animator animator;

    public void Init(QuestBase quest) {
		description.text = quest.GetLongDescription(false);
		AudioManager.Instance.PlaySound(GameResources.Instance.GetAudioClip(GameResourceAudioName.sfxNewHighest), 0.5f);
	}

	/// <summary>
	/// The delayed destroy ensures removal even if the exit animation never calls ExitDone.
	/// </summary>
	public void Deinit() {
		animator.SetTrigger("exit");
		Destroy(gameObject, 10);
	}

	/// <summary>
	/// Called at the end of the exit animation.
	/// </summary>
	public void ExitDone() {
		Destroy(gameObject);
	}
}
