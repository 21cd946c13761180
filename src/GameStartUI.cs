/*
 * Drives the start screen shown before a run: it hosts the character selector, a start button and
 * an optional ReplayKit recording toggle. Picking a character writes the name straight into
 * MetaGame. Start proceeds only if that character is selectable; it then destroys this screen and
 * invokes OnStartButtonClicked. The recording toggle is hidden where
 * PlatformSpecifics.ShowReplayKit is false. When shown, Awake subscribes to the recorder's start
 * success and failure events, and OnDestroy unsubscribes under the same platform check.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityReplayKit;

public class GameStartUI : SingletonBehaviour<GameStartUI> 
{
    public Button startButton;
    public Text startButtonText;
    public GameObject characterSelectContainer;
    /// <summary>
    /// Set by the caller on the instance that InstantiateScreen returns. Invoked once start is
    /// accepted, right after Destroy is requested.
    /// </summary>
    public Action OnStartButtonClicked;
    private CharacterSelectUI characterSelectUI;
    [SerializeField] private Toggle replayKitToggle;
	[SerializeField] private Text replayKitText;
	
	public static GameStartUI InstantiateScreen() 
	{
		var screen = UIManager.Instance.InstantiateOnScreensContainer("Prefabs/UI/GameStartUI");
		return screen.GetComponent<GameStartUI>();
	}
	
	protected override void Awake()
	{
		base.Awake();
		startButton.onClick.AddListener(StartButtonClicked);
		startButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.GameStartStartButtonText);
		// The selector is created inside the container, and its change event is the only place
		// this screen learns the chosen character.
		characterSelectUI = UIManager.Instance.InstantiateAsChildOf("Prefabs/UI/CharacterSelectUI", characterSelectContainer.transform).GetComponent<CharacterSelectUI>();
		characterSelectUI.OnCharacterChanged += OnCharacterChanged;

        InitReplayKit();
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();

        DeinitReplayKit();
    }
	
	void StartButtonClicked()
	{
		// If the current character is not selectable, the click does nothing and the screen stays
		// open.
		if (!MetaGame.Instance.IsCharacterSelectable(MetaGame.Instance.character))
		{
			return;
		}
		
		// Unity's Destroy takes effect at the end of the frame, so the callback below still runs
		// on a live object.
		Destroy(gameObject);
		
		if (OnStartButtonClicked != null)
		{
			OnStartButtonClicked();
		}
	}
	
	void OnCharacterChanged(string characterName) 
	{
		MetaGame.Instance.character = characterName;
	}
	
	void InitReplayKit()
	{
		bool showReplayKit = PlatformSpecifics.ShowReplayKit();
		replayKitToggle.gameObject.SetActive(showReplayKit);
		if (!showReplayKit)
			return;

		// Each time the screen opens, the toggle starts off, its label offers to record and the
		// recorder state is reset.
		replayKitToggle.isOn = false;
		UpdateRecordButtonAppearance(replayKitToggle.isOn);
		replayKitToggle.onValueChanged.AddListener(OnReplayKitButtonToggle);

		GameManager.Instance.replayKit.ResetState();

		GameManager.Instance.replayKit.OnReplayKitStartSucceed += OnReplayKitStartSucceed;
		GameManager.Instance.replayKit.OnReplayKitStartFailed += OnReplayKitStartFailed;
	}

	void DeinitReplayKit()
	{
		// Uses the same platform check as InitReplayKit, so it unsubscribes only where it
		// subscribed. The GameManager check skips this step when no GameManager instance remains.
		if (!PlatformSpecifics.ShowReplayKit())
			return;

		if (GameManager.HasInstance)
		{
			GameManager.Instance.replayKit.OnReplayKitStartSucceed -= OnReplayKitStartSucceed;
			GameManager.Instance.replayKit.OnReplayKitStartFailed -= OnReplayKitStartFailed;
		}
	}

	void OnReplayKitButtonToggle(bool isOn)
	{
        // Turning the toggle on hides it until the recorder reports success or failure, and both
        // handlers show it again. Turning it off stops recording at once and discards it.
        if (isOn)
		{
			replayKitToggle.gameObject.SetActive(false);
			GameManager.Instance.replayKit.TryToStartRecording();
		}
		else
		{
			GameManager.Instance.replayKit.ForceStopRecordingAndDiscard();
			UpdateRecordButtonAppearance(false);
		}
	}

	void UpdateRecordButtonAppearance(bool isOn)
	{
		// The key is inverted on purpose: while recording, the label offers RecordOff, and while
		// idle it offers RecordOn.
		var key = isOn ? Translator.TranslatorKeys.RecordOff : Translator.TranslatorKeys.RecordOn;
		replayKitText.text = Translator.Instance.Translate(key);
	}

	void OnReplayKitStartSucceed()
	{
		replayKitToggle.gameObject.SetActive(true);
		UpdateRecordButtonAppearance(true);
	}

	void OnReplayKitStartFailed(ReplayKitError error)
	{
		replayKitToggle.gameObject.SetActive(true);
		UpdateRecordButtonAppearance(false);
		// Setting isOn from true to false fires onValueChanged, which also runs the
		// stop-and-discard branch of OnReplayKitButtonToggle.
		replayKitToggle.isOn = false;
	}
}
