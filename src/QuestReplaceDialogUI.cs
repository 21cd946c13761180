/*
 * Shows a yes/no dialog about replacing a quest, reports the choice through a stored callback,
 * then destroys itself. InstantiateScreen creates the prefab and hands it the callback, Awake
 * fills in translated texts and wires both buttons, and each button calls the callback once with
 * true or false.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Quest replace dialog UI.
/// </summary>
public class QuestReplaceDialogUI : SingletonBehaviour<QuestReplaceDialogUI> {
	public Text replaceQuestTitle;
	public Button replaceQuestButtonYes;
	public Text replaceQuestButtonYesText;
	public Button replaceQuestButtonNo;
	public Text replaceQuestButtonNoText;

	private System.Action<bool> buttonPressedCallback;

	public static void InstantiateScreen(System.Action<bool> callback) {
		QuestReplaceDialogUI questReplaceDialogUI = UIManager.Instance.InstantiateOnScreensContainer("Prefabs/UI/QuestReplaceDialogUI").GetComponent<QuestReplaceDialogUI>();
		// The button handlers call this without a null check, so it has to be assigned before any
		// tap.
		questReplaceDialogUI.buttonPressedCallback = callback;
	}

	protected override void Awake() {
		base.Awake();
		replaceQuestTitle.text = Translator.Instance.Translate(Translator.TranslatorKeys.ReplaceQuestTitle);
		replaceQuestButtonYes.onClick.AddListener(ReplaceQuestButtonYesClicked);
		replaceQuestButtonYesText.text = Translator.Instance.Translate(Translator.TranslatorKeys.ReplaceQuestButtonYes);
		replaceQuestButtonNo.onClick.AddListener(ReplaceQuestButtonNoClicked);
		replaceQuestButtonNoText.text = Translator.Instance.Translate(Translator.TranslatorKeys.ReplaceQuestButtonNo);
	}

	private void ReplaceQuestButtonYesClicked() {
		buttonPressedCallback(true);
		Destroy(gameObject);
	}

	private void ReplaceQuestButtonNoClicked() {
		buttonPressedCallback(false);
		Destroy(gameObject);
	}
}
