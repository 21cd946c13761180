using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Quest item UI. Used both in the menu and in the UI that pops up from the sides of the screen.
/// </summary>
public class QuestItemUI : MonoBehaviour {

	public Text description;
	public Button swapButton;
	public Image swapButtonTop;
	public Image swapButtonBottom;
	public Image swapButtonIcon;
	public GameObject completedBG;
	public GameObject completedCheck;
	public GameObject iconContainer;

	private QuestBase quest;
	private string location;
	private System.Action refreshListOfQuests;

    /// <summary>
    /// Applies one row's look and data. Per-item settings can only hide the swap button further: it
    /// is also hidden while the replacement cooldown runs and once the quest is completed.
    /// </summary>
    public void Init(QuestBase quest, QuestSetUI.QuestSetLookSettings lookSettings, System.Action refreshListOfQuests, string location, int width = -1) {
        bool showSwapButton = lookSettings.showSwapButton;

		// If it is too soon to use the quest replacement again, hide the replace button so that the user can't tap on it.
		if(Quests.Instance.metagameData.resetTimeForUsingQuestReplacementAgain > System.DateTime.Now) {
			showSwapButton = false;
		}

		this.quest = quest;
		this.refreshListOfQuests = refreshListOfQuests;
		this.location = location;

		description.text = quest.GetLongDescription(false);
		// Listeners are added, never removed, so each item instance must be initialised only once.
		swapButton.onClick.AddListener(ReloadButtonClicked);

		bool questCompleted = quest.data.completed;
		completedBG.SetActive(questCompleted);
		completedCheck.SetActive(questCompleted);
		quest.SetIcon(iconContainer.transform);

		swapButton.gameObject.SetActive(showSwapButton && !questCompleted);
		swapButtonTop.color = lookSettings.swapButtonColorTop;
		swapButtonBottom.color = lookSettings.swapButtonColorBottom;
		swapButtonIcon.color = lookSettings.swapButtonColorIcon;

		if(width > 0) {
			GetComponent<LayoutElement>().preferredWidth = width;
		}

		GetComponent<Image>().color = lookSettings.itemColor;
		completedBG.GetComponent<Image>().color = lookSettings.itemCompletedColor;
		description.color = lookSettings.itemTextColor;
    }

	/// <summary>
	/// Sets data related to this quest in Quests and opens the quest replace dialog UI.
	/// </summary>
	private void ReloadButtonClicked() {
		// The index is stored on Quests rather than here because the replacement happens later,
		// after the ad; IndexOf returns -1 when this quest is no longer in the current list.
		Quests.Instance.questIndexWeAreTryingToReplace = Quests.Instance.currentQuests.IndexOf(quest);
		Quests.Instance.locationFromWhereWeAreTryingToReplaceQuest = location;
		if(Quests.Instance.questIndexWeAreTryingToReplace == -1) {
			Debug.LogError("cant replace quest because index == -1");
			return;
		}
		QuestReplaceDialogUI.InstantiateScreen(ReplaceDialogCallback);
	}

	/// <summary>
	/// Called when an option on the quest replace dialog UI is tapped. Plays videos or replaces quest.
	/// </summary> <param name="clickedYes">Whether the button tapped said yes or no.</param>
	private void ReplaceDialogCallback(bool clickedYes) {
		if(clickedYes) {
			// The video to replace the quest
			AdsManager.Instance.OnAdFinished += OnAdFinished;
			bool videoPlayed = AdsManager.Instance.PlayAVideo(location, KeepStateTypes.replaceQuest);
			if(videoPlayed == false) {
				// No video could be played, so finish the flow as a failure and drop the
				// subscription added above.
				OnAdFinished(false, string.Empty, string.Empty);
			}
		}
	}

	private void OnAdFinished(bool success, string adProvider, string location) {
		AdsManager.Instance.OnAdFinished -= OnAdFinished;
		if(success) {
			// Uses the stored index, not this item's quest, and the location the ad reports rather
			// than this item's field.
			Quests.Instance.ReplaceQuestWithRandomQuest(Quests.Instance.questIndexWeAreTryingToReplace, location);
			if(refreshListOfQuests != null) {
				// Rebuilds the list, which destroys this item and creates a fresh one for the new
				// quest.
				refreshListOfQuests();
			}
		}
	}
}
