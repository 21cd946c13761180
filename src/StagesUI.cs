/*
 * Stage-selection screen that hosts a StageSelectUI list, tracks the stage that list reports, and
 * exits either back to the main menu or into a new match. Both exits disable the buttons, drop the
 * cancel action pushed in Awake, and run a 0.15-second fade before destroying the screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class StagesUI : SingletonBehaviour<StagesUI> {
	public GameObject itemsContainer;
	public Button homeButton;

	public Button continueButton;
	public Text continueButtonText;
	public Text stageSelectText;

	StageSelectUI stageSelectUI;

	/// <summary>
	/// Starts as the last stage chosen, so Continue works before the list reports any change;
	/// OnItemChanged overwrites it.
	/// </summary>
	string selectedStage = MetaGame.Instance.LatestSelectedStage;

	public static void InstantiateScreen() {
        UIManager.Instance.InstantiateOnScreensContainer("Prefabs/UI/StagesUI");
	}

	protected override void Awake() {
		base.Awake();

		stageSelectText.text = Translator.Instance.Translate( Translator.TranslatorKeys.StageSelect);

		homeButton.onClick.AddListener( HomeButtonClicked);
		InputManager.Instance.PushCancelAction( HomeButtonClicked, this);

		continueButtonText.text = Translator.Instance.Translate( Translator.TranslatorKeys.StageSelectContinue);
		continueButton.onClick.AddListener( ContinueButtonClicked);

		this.stageSelectUI = UIManager.Instance.InstantiateAsChildOf("Prefabs/UI/StageSelectUI", itemsContainer.transform).GetComponent<StageSelectUI>();
		this.stageSelectUI.OnItemChanged += OnItemChanged;
	}

    /// <summary>
    /// Start runs after every Awake, so the OnItemChanged handler added in Awake is already
    /// attached when the list fills.
    /// </summary>
    private void Start () {
		this.stageSelectUI.AddItems();
	}

	/// <summary>
	/// Removing the listeners as well as disabling the buttons stops a second click from starting
	/// another transition while the fade runs.
	/// </summary>
	private void DisableButtons() {
		this.homeButton.onClick.RemoveAllListeners();
		this.homeButton.interactable = false;
		this.continueButton.onClick.RemoveAllListeners();
		this.continueButton.interactable = false;
	}

	private void HomeButtonClicked() {
		DisableButtons();
		InputManager.Instance.RemoveCancelAction( HomeButtonClicked);
        ScreenTransitions.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, () => {
			Destroy( this.gameObject);
			MainMenuUI.InstantiateScreen();
			ScreenTransitions.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade);
		}, seconds: 0.15f);
	}

	private void ContinueButtonClicked() {
        // A locked or unavailable stage makes the click a no-op and leaves the screen and its
        // buttons untouched.
        if (!StageManager.IsStageAvailableAndUnlocked(selectedStage))  {
			return;
		}
		DisableButtons();
        MetaGame.Instance.LatestSelectedStage = selectedStage;
		InputManager.Instance.RemoveCancelAction( HomeButtonClicked);
		ScreenTransitions.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, () => {
			Match.InstantiateNewMatch( StageManager.StageGroup.autoselectFromLatestSelected);
			Destroy( this.gameObject);
		}, seconds: 0.15f);
	}

	private void OnItemChanged(string stageName) {
		this.selectedStage = stageName;
	}

}
