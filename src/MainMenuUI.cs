/*
 * Runs the main menu hub. Awake refreshes quests, translates and wires each button, and decides
 * which tutorial message to show. It shows at most one tutorial per Awake, checked in order:
 * shrine, upgrades, character limit. If none is shown and all current quests are done, it opens
 * the quest menu one frame later. Most buttons fade in a cover, destroy this menu, build the
 * target screen and fade out. The quest button opens its menu on top instead. Escape asks to quit
 * only when no fade is running and this menu is alone in its container.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuUI : SingletonBehaviour<MainMenuUI>
{
    public Button playButton;
    public Text playButtonText;
    public GameObject bonusCoinsIcon;
    public Button customizeButton;
    public Text customizeButtonText;
    public Button shrineButton;
    public Text shrineButtonText;
    public Button upgradeButton;
    public Text upgradeButtonText;
    public Button optionsButton;
    public Button storeButton;
    public Text storeButtonText;
    public Button questsButton;
    public Text questsButtonText;
    public GameObject questsNotification;
    public Text questsNotificationText;
	public Button xpromoButton;
	public Text xpromoButtonText;

    /// <summary>
    /// True while the quit confirmation is open, so more Escape presses do not stack popups. The
    /// popup's callback clears it whatever the choice.
    /// </summary>
    bool showingGameQuitPopup = false;
    
    public static void InstantiateScreen()
    {
        UIManager.Instance.InstantiateOnScreensContainer("Prefabs/UI/MainMenuUI");
    }
	
	protected override void Awake()
	{
		base.Awake();

        // Generates new quests when they are due and resets quests that must be finished in one
        // game, before the counts below are read.
        if (Quests.HasInstance)
        {
            Quests.Instance.CheckGenerateNewQuests();
            Quests.Instance.ResetQuestsThatHaveToBeCompletedOnASingleGame();
        }

		playButton.onClick.AddListener(PlayButtonClicked);
		playButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.MainMenuPlay);
		// The bonus-coins icon shows while at least one daily bonus game remains.
		bonusCoinsIcon.SetActive(Quests.Instance.NumDailyBonusGamesLeft() > 0);
		customizeButton.onClick.AddListener(CustomizeButtonClicked);
		customizeButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.MainMenuCustomize);
		upgradeButton.onClick.AddListener(UpgradeButtonClicked);
		upgradeButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.MainMenuUpgrade);
		shrineButton.onClick.AddListener(ShrineButtonClicked);
		shrineButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.MainMenuShrine);
		storeButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.MainMenuStore);
		storeButton.onClick.AddListener(StoreButtonClicked);
		questsButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.MainMenuQuests);
		questsButton.onClick.AddListener(QuestsButtonClicked);
		optionsButton.onClick.AddListener(OptionsButtonClicked);
		// The badge hides while waiting for the next batch of quests or when none are left. Its
		// count text is set either way.
		questsNotification.SetActive(!Quests.Instance.isWaitingForNextQuests && Quests.Instance.numQuestsLeft > 0);
		questsNotificationText.text = Quests.Instance.numQuestsLeft.ToString();
		xpromoButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.MainMenuXPromo);
		xpromoButton.onClick.AddListener(XpromoButtonClicked);
		
        bool anyTutorialPopups = false;

		// When the shrine tutorial is due, it shows a message pointing at the shrine button.
		// Otherwise the button stays hidden until the shrine coins tutorial is done.
		if (MetaGame.Instance.IsShowShrineTutorial)
		{
            anyTutorialPopups = true;
			UIManager.Instance.InstantiateMultiStepMessage(Translator.TranslatorMultistepKeys.ShrineFreeCoins, new GameObject[] { shrineButton.gameObject });
		}
		else if (!MetaGame.Instance.IsTutorialShrineCoinsDone)
		{
			shrineButton.gameObject.SetActive(false);
		}

		// The else branch also runs when the upgrades tutorial was held back by the shrine
		// message. Example: if the shrine tutorial shows and the upgrades tutorial is not done,
		// the upgrade button is hidden for this visit.
		if (!anyTutorialPopups && MetaGame.Instance.IsShowUpgradesTutorial)
		{
			anyTutorialPopups = true;
			UIManager.Instance.InstantiateMultiStepMessage(Translator.TranslatorMultistepKeys.UpgradesTutorialStart, new GameObject[] { upgradeButton.gameObject });
		}
		else if (!MetaGame.Instance.IsUpgradesTutorialDone)
		{
			upgradeButton.gameObject.SetActive(false);
		}

		// Needs at least 3 unlocked characters. Only the message's callback marks this tutorial
		// done.
		if (!anyTutorialPopups && MetaGame.Instance.numUnlockedCharacters >= 3 && !MetaGame.Instance.IsCharacterLimitTutorialDone)
        {
            anyTutorialPopups = true;
            UIManager.Instance.InstantiateMultiStepMessage(Translator.TranslatorMultistepKeys.CharacterLimitTutorial, null, delegate 
            {
                MetaGame.Instance.IsCharacterLimitTutorialDone = true;
            });
        }

		// Moves the stored coin mark up once cash reaches the mark plus the configured step.
		// Example: with a mark of 500 and a step of 200, cash of 700 sets the mark to 700, while
		// cash of 650 leaves it at 500.
		var cash = MetaGame.Instance.cash;
		var oldCash = MetaGame.Instance.numCoinsWhenLastDrawAttentionToHomeButton;
		var diff = ConfigData.Instance.data.numCoinsToDrawAttentionToHomeButton;
		if (cash >= oldCash + diff)
		{
			MetaGame.Instance.numCoinsWhenLastDrawAttentionToHomeButton = MetaGame.Instance.cash;
		}

        if (!anyTutorialPopups && Quests.Instance.allCurrentQuestsCompleted)
        {
           // Opens the quest menu through a coroutine on the next frame rather than directly
           // inside Awake.
           StartCoroutine(QuestsMenuOnNextFrame());
        }
	}
	
	void PlayButtonClicked()
	{
		// Shared screen-change pattern: a 0.15-second fade in, then under cover destroy this menu,
		// build the target screen and fade out over 0.6 seconds.
		ScreenTransitions.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, delegate()
		{
			Destroy(gameObject);
			StagesUI.InstantiateScreen();
			ScreenTransitions.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade, null, 0.6f);
		}, 0.15f);
	}
	
	void CustomizeButtonClicked()
	{
		ScreenTransitions.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, delegate()
		{
			Destroy(gameObject);
			CustomizeUI.InstantiateScreen();
			ScreenTransitions.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade, null, 0.6f);
		}, 0.15f);
	}

	void UpgradeButtonClicked()
	{
		// If the upgrades tutorial is showing, its messages are turned off before leaving.
		if (MetaGame.Instance.IsShowUpgradesTutorial)
		{
			UIManager.Instance.TutorialOffAndRemoveAll();
		}
		
		ScreenTransitions.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, delegate() 
		{
			Destroy(gameObject);
			StoreUI.InstantiateScreen();
			ScreenTransitions.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade, null, 0.6f);
		}, 0.15f);
	}

	void ShrineButtonClicked()
	{
		// Same as the upgrade button, but for the shrine tutorial.
		if (MetaGame.Instance.IsShowShrineTutorial)
		{
			UIManager.Instance.TutorialOffAndRemoveAll();
		}

		ScreenTransitions.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, delegate() 
		{
			Destroy(gameObject);
			// Opens the shrine screen, passing true to its InstantiateScreen.
			ShrineUI.InstantiateScreen(true);
			ScreenTransitions.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade, null, 0.6f);
		}, 0.15f);
	}

	void OptionsButtonClicked()
	{
		ScreenTransitions.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, delegate() 
		{
			Destroy(gameObject);
			OptionsUI.InstantiateScreen();
			ScreenTransitions.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade, null, 0.6f);
		}, 0.15f);
	}

	void StoreButtonClicked()
	{
		ScreenTransitions.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, delegate()
		{
			Destroy(gameObject);
			MarketUI.InstantiateScreen();
			ScreenTransitions.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade, null, 0.6f);
		}, 0.15f);
	}

    void QuestsButtonClicked()
    {
        // Stops a second quest menu from opening, including on the automatic next-frame path.
        if (QuestMenuUI.HasInstance)
        {
            return;
        }

        QuestMenuUI.InstantiateScreen(false);
    }

    IEnumerator QuestsMenuOnNextFrame()
    {
        yield return null;
        QuestsButtonClicked();
    }

    void XpromoButtonClicked()
    {
        // When online, opens an external web page. When offline, shows the cross-promotion popup
        // instead.
        if (InternetConnectionMonitor.Instance.IsConnected)
        {
            Application.OpenURL("http://games.example/our-mobile-games/");
        }
        else
        {
            PopUpXPromoUI.InstantiateScreen();
        }
    }

    void Update()
    {
        // Escape is ignored during a screen fade and while a quit confirmation is already open.
        if (Input.GetKeyDown(KeyCode.Escape) && !ScreenTransitions.Instance.isFading && !showingGameQuitPopup)
        {
            // The popup only appears when this menu is the only screen in its container.
            if (transform.parent.childCount == 1)
            {
                showingGameQuitPopup = true;
                UIManager.Instance.InstantiateQuestionPopup(Translator.TranslatorKeys.QuitConfirm, delegate(ConfirmationPopup.Choice choice) {
                    // The flag is cleared for either choice; only Yes quits the application.
                    showingGameQuitPopup = false;
                    
                    if (choice == ConfirmationPopup.Choice.Yes)
                    {
                    Application.Quit();
                }
                });
            }
        }
    }
}
