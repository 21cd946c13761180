/*
 * Runs the pause menu shown over a match: it sets translated labels, toggles sound effects and
 * music between full and muted, and either resumes the match or quits to the main menu. While the
 * menu is open, the back (cancel) action resumes the game instead of running the match UI's pause
 * handler, and resuming swaps the two back. Quitting notifies OnGameQuit listeners, clears the
 * match and sets time scale back to 1. It then swaps to the main menu behind a fade.
 * InstantiateScreen refuses to build a second copy and logs where both calls came from.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GamePauseUI : SingletonBehaviour<GamePauseUI>
{
    public Text pauseTitleText;
    public Button soundButton;
    public Text soundButtonText;
    public Button musicButton;
    public Text musicButtonText;
    public Button quitButton;
    public Text quitButtonText;
    public Button resumeButton;
    public Text resumeButtonText;
    public RectTransform questSetContainer;
    public QuestSetUI.QuestSetLookSettings questSetLookSettings;

    public static Action OnGameQuit;
    
    /// <summary>
    /// Call site saved by the first successful InstantiateScreen, so a later duplicate call can
    /// report both places.
    /// </summary>
    private static string previousPauseLocation = string.Empty;

    public static void InstantiateScreen()
    {
        // Only one pause menu may exist at a time. A repeat call logs both call sites and returns
        // without creating anything.
        if (!HasInstance)
        {
            previousPauseLocation = HelperFuncs.GetLocation(10);
        }
        else
        {
            Debug.LogError("Tried to instantiate pause menu again: " + HelperFuncs.GetLocation(10) + ", PREVIOUS: " + previousPauseLocation);
            return;
        }

        UIManager.Instance.InstantiateOnScreensContainer("Prefabs/UI/GamePauseUI");
    }

    protected override void Awake()
    {
        base.Awake();

        pauseTitleText.text = Translator.Instance.Translate(Translator.TranslatorKeys.GamePauseTitle);

        soundButton.onClick.AddListener(SoundButtonClicked);
        // The label reads "on" only when the volume is exactly 1.0. Any other value, such as 0.5,
        // shows the "off" text.
        if (AudioManager.Instance.SfxVolume == 1.0f)
        {
            soundButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.SoundOn);
        }
        else
        {
            soundButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.SoundOff);
        }

        musicButton.onClick.AddListener(MusicButtonClicked);
        if (AudioManager.Instance.MusicVolume == 1.0f)
        {
            musicButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.MusicOn);
        }
        else
        {
            musicButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.MusicOff);
        }

        quitButton.onClick.AddListener(QuitButtonClicked);
        quitButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.GamePauseQuitButton);

        resumeButton.onClick.AddListener(ContinueButtonClicked);
        resumeButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.GamePauseResumeButton);

        // While the menu is open, back resumes the game. The match UI's pause handler is taken off
        // so back does not try to pause again.
        InputManager.Instance.PushCancelAction(ContinueButtonClicked, this);
        InputManager.Instance.RemoveCancelAction(MatchUI.Instance.PauseButtonClicked);
    }

    void Start()
    {
        // Fills the container with the quest set, drawn with the configured look and tagged with
        // the "GamePause" context.
        QuestSetUI.InstantiateOnContainer(questSetContainer, questSetLookSettings, "GamePause");
    }

    void QuitButtonClicked()
    {
        // Resume is taken off the cancel stack first, so back cannot resume a match that is being
        // torn down.
        InputManager.Instance.RemoveCancelAction(ContinueButtonClicked);

        if (OnGameQuit != null)
        {
            OnGameQuit();
        }

        // Match data is cleared and time scale reset before the fade starts. Leftover match
        // objects are removed only inside the callback, once the screen is covered.
        Match.Instance.ClearAll();
        Time.timeScale = 1.0f;

        // Fades in over 0.15 seconds. Under cover it builds the main menu, destroys this menu and
        // removes what remains of the match, then fades out over 0.6 seconds.
        ScreenTransitions.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, delegate()
        {
            MainMenuUI.InstantiateScreen();
            Destroy(gameObject);
            Match.Instance.RemoveRemaining();
            ScreenTransitions.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade, null, 0.6f);
        }, 0.15f);
    }

    void SoundButtonClicked()
    {
        // Only an exact 0 counts as muted, so any non-zero volume (for example 0.5) is set to 0 on
        // click. Muted goes straight to full volume, 1.0.
        if (AudioManager.Instance.SfxVolume == 0.0f)
        {
            AudioManager.Instance.SfxVolume = 1.0f;
            soundButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.SoundOn);
        }
        else
        {
            AudioManager.Instance.SfxVolume = 0.0f;
            soundButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.SoundOff);
        }
    }

    /// <summary>
    /// Same rule as the sound button: exactly 0 becomes 1.0, and anything else becomes 0.
    /// </summary>
    void MusicButtonClicked()
    {
        if (AudioManager.Instance.MusicVolume == 0.0f)
        {
            AudioManager.Instance.MusicVolume = 1.0f;
            musicButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.MusicOn);
        }
        else
        {
            AudioManager.Instance.MusicVolume = 0.0f;
            musicButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.MusicOff);
        }
    }

    void ContinueButtonClicked()
    {
        // Reverses Awake's swap: resume comes off the cancel stack and the match UI's pause
        // handler goes back on, owned by MatchUI. Then the menu is destroyed and the match's pause
        // flag is cleared.
        InputManager.Instance.RemoveCancelAction(ContinueButtonClicked);
        InputManager.Instance.PushCancelAction(MatchUI.Instance.PauseButtonClicked, MatchUI.Instance);

        Destroy(gameObject);

        Match.Instance.pause = false;
    }
}
