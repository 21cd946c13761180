using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Quest set UI. Displays the contents of the Quests object: whether there are quests or not to play, and if there
/// are, what they are. Acts as a parent of the Quest Items, with descriptions, status, and possibly a replace
/// button. Instantiated on containers after a game (results screen) or on a match (match pause menu).
/// 
/// Not to be confused with quest menu UI, which is in a popup container and shows the rewards of the quests when
/// they are complete.
/// </summary>
public class QuestSetUI : MonoBehaviour {
	public Text questsSetNumberText;
	public RectTransform questsBackground;
	public GameObject currentQuests;
	public GameObject questItemsContainer;
	public GameObject noQuests;
	public Text noQuestsText;

	private int width;
	private string location;
	private QuestSetLookSettings lookSettings;

	/// <summary>
	/// Visual setup for the quest set.
	/// </summary>
	[System.Serializable]
	public struct QuestSetLookSettings {
		public bool showSwapButton;
		public bool showTitle;
		public Color bgColor;
		public Color itemColor;
		public Color itemCompletedColor;
		public Color itemTextColor;
		public Color swapButtonColorTop;
		public Color swapButtonColorBottom;
		public Color swapButtonColorIcon;
	}

    public static void InstantiateOnContainer(RectTransform container, QuestSetLookSettings lookSettings, string location) {
        QuestSetUI questSetUI = UIManager.Instance.InstantiateAsChildOf("Prefabs/UI/QuestSetUI", container).GetComponent<QuestSetUI>();

        // Converts screen pixels to canvas units: a 1080 reference width on a 540 px screen gives
        // a factor of 2.
        float scaleFactor = container.GetComponentInParent<CanvasScaler>().referenceResolution.x / Screen.width;
        float widthBeforeScale = (container.anchorMax.x - container.anchorMin.x) * Screen.width;
        // Adds sizeDelta because stretched anchors use it as a size offset; anchors 0..1 on 540 px
        // with factor 2 and sizeDelta -40 give 1040.
        float finalWidth = widthBeforeScale * scaleFactor + container.sizeDelta.x;
        questSetUI.Init((int)finalWidth, lookSettings, location);
	}

	private void Init(int width, QuestSetLookSettings lookSettings, string location) {
		// Tutorial matches show no quest UI at all and skip the rest of setup.
		if(Match.HasInstance && Match.Instance.IsTutorial) {
			questsBackground.gameObject.SetActive(false);
			currentQuests.SetActive(false);
            noQuests.SetActive(false);
            return;
        }

        this.width = width;
		this.location = location;
		this.lookSettings = lookSettings;

		// Show the replace button always, except at the start, when users can't replace quest
		if(Quests.Instance.metagameData.numQuest <= ConfigData.Instance.data.initialQuests.Length) {
			// Changes only the stored copy; the struct passed in by the caller is left as it was.
			this.lookSettings.showSwapButton = false;
		}

		questsBackground.sizeDelta = new Vector2(width, questsBackground.sizeDelta.y);
		questsBackground.GetComponent<Image>().color = lookSettings.bgColor;
		noQuestsText.color = lookSettings.itemTextColor;
		// The 20 units of padding match the item width given in UpdateCurrentQuestsList.
		noQuestsText.rectTransform.sizeDelta = new Vector2(width - 20, noQuestsText.rectTransform.sizeDelta.y);
		questsSetNumberText.gameObject.SetActive(lookSettings.showTitle);

		if(Quests.Instance.isWaitingForNextQuests) {
			noQuests.SetActive(true);
			currentQuests.SetActive(false);

			if(Quests.Instance.metagameData.hasToGenerateQuestsResetTime) {
				// We haven't generated a new reset time for the quests because we don't have internet
				noQuestsText.text = ConnectToInternetText();
			} else {
				// We have the reset time
				noQuestsText.text = Quests.Instance.GetNoQuestsText();

				// Counted only when a reset time exists, meaning the real "no quests" text was
				// shown.
				int timesSeenNoQuests = PlayerPrefs.GetInt("timesSeenNoQuests", 0);
				PlayerPrefs.SetInt("timesSeenNoQuests", timesSeenNoQuests + 1);
			}
		} else {
			currentQuests.SetActive(true);
			noQuests.SetActive(false);

			questsSetNumberText.text = Translator.Instance.Translate(Translator.TranslatorKeys.QuestMenuTitle, Quests.Instance.metagameData.numQuest.ToString());
			UpdateCurrentQuestsList();
		}
	}

	public void UpdateCurrentQuestsList() {
		// remove old quests
		foreach(Transform child in questItemsContainer.transform) {
			Destroy(child.gameObject);
		}

		// instatiate the new list of quests
		System.Collections.Generic.List<QuestBase> quests = Quests.Instance.GetCurrentQuests();
		foreach(QuestBase quest in quests) {
			QuestItemUI questItemUI = UIManager.Instance.InstantiateAsChildOf("Prefabs/UI/QuestItemUI", questItemsContainer.transform).GetComponent<QuestItemUI>();
			// The location is prefixed so ad placements can tell which screen started the swap.
			questItemUI.Init(quest, lookSettings, () => UpdateCurrentQuestsList(), "ReplaceQuestFrom" + location, width - 20);
		}
	}

	private string ConnectToInternetText() {
		if(InternetConnectionMonitor.HasInstance && InternetConnectionMonitor.Instance.IsConnected && InternetConnectionMonitor.Instance.IsLastServerTimeAvailable) {
			return Translator.Instance.Translate(Translator.TranslatorKeys.CheckDeviceTimeToGenerateQuestsResetTime);
		} else {
			return Translator.Instance.Translate(Translator.TranslatorKeys.PleaseConnectToGenerateQuestsResetTime);
		}
	}
}
