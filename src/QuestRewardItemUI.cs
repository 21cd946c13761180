using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Quest reward item UI.
/// 
/// When someone clicks the reward to open it, this checks if it can be opened, animates it and calls the open
/// callback. It doesn't unlock anything else. The UI attached to this prefab will do that for the specific kind
/// of reward (ex. CharacterToken).
/// </summary>
public class QuestRewardItemUI : MonoBehaviour {

	public Button openButton;
	public GameObject rewardsContainer;
	public Animator animator;

	private System.Action openCallback;
	private System.Func<bool> canOpen;
	private bool canClick = true;

    /// <summary>
    /// Initialize the reward item UI with a function to call when it is opened and a function to check ahead
    /// of time if the reward can be open.
    /// </summary> <param name="openCallback">Open callback.</param>
    /// <param name="canOpen">Can open.</param>
    public void Init(System.Action openCallback, System.Func<bool> canOpen = null) {
		// Use the button down event if the open button has one, otherwise its click event.
		UIButtonDown buttonDown = openButton.gameObject.GetComponent<UIButtonDown>();
		// A button-down handler reacts on press rather than release, which makes opening feel
		// immediate.
		if(buttonDown != null) {
			buttonDown.clickDownEvent.AddListener(openButtonClicked);
		} else {
			openButton.onClick.AddListener(openButtonClicked);
		}
		this.openCallback = openCallback;
		this.canOpen = canOpen;
	}

	private void openButtonClicked() {
		// canOpen is checked before canClick, so a refused attempt leaves the reward clickable for
		// a later try.
		if(canOpen != null && !canOpen()) {
			return;
		}
		if(!canClick) {
			return;
		}
		// Allows only one open per reward, so OpenReward counts each reward once.
		canClick = false;
		animator.SetTrigger("open");
		if(openCallback != null) {
			openCallback();
		}
	}
}
