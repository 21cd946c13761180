// UIManager and the UI prefabs, played through the device as a player would: screens opened by their real callers.
using System;
using UnityEngine;
using Xunit;

public class UITests
{
	/// <summary>Boots a profile whose tutorial is done, with setUp's changes saved first, and waits for the main menu.</summary>
	static void BootMenu(Action setUp = null)
	{
		// The first boot creates a fresh profile and waits only for MetaGame; the tutorial flag
		// and setUp change that live MetaGame, and the second Start on the same profile then boots
		// with those changes read back.
		string profile = GameBoot.Start();
		Assert.True(GameBoot.RunUntil(() => MetaGame.HasInstance));
		MetaGame.Instance.IsCompletedTutorial = true;
		setUp?.Invoke();
		GameBoot.Start(profile);
		Assert.True(Settle(() => MainMenuUI.HasInstance));
	}

	/// <summary>Runs until done() holds and no screen fade is running.</summary>
	static bool Settle(Func<bool> done) =>
		GameBoot.RunUntil(() => done() && ScreenTransitions.HasInstance && !ScreenTransitions.Instance.isFading, 10);

	static string Screen() => GameBoot.Device("screen");

	/// <summary>
	/// Unlike the other test classes, no wait follows the click; callers use Settle wherever a
	/// screen change must finish.
	/// </summary>
	static void Click(string name) => Assert.Equal("", GameBoot.Device("click " + name));

	/// <summary>
	/// Escape stands for the back action: each press runs the cancel action of the topmost screen
	/// or popup.
	/// </summary>
	static void Escape() => GameBoot.Device("key Escape");

	[Fact]
	public void OptionsOpensFromTheMainMenuTranslatedAndItsButtonsAct()
	{
		BootMenu();
		Assert.Contains("[playButton] \"Play\"", Screen());
		Click("optionsButton");
		// Requires both the options screen present and the main menu gone with no fade running, so
		// the assertions below see a finished transition.
		Assert.True(Settle(() => OptionsUI.HasInstance && !MainMenuUI.HasInstance));
		Assert.Same(UIManager.Instance.screensContainer.transform, OptionsUI.Instance.transform.parent);
		// Opening a screen is tracked as a screen_openings event carrying the screen's name.
		Assert.Contains("Log: Phantasm: Track screen_openings [screen_name, OptionsUI]", GameBoot.Log);
		string screen = Screen();
		foreach (string item in new[] { "[titleButton] \"Options\"", "[soundButton] \"Sound off\"", "[musicButton] \"Music off\"", "[languageButton] \"Language\"" })
			Assert.Contains(item, screen);

		// The label names the action: "Sound off" mutes effects to volume 0 and then reads "Sound
		// on".
		Click("soundButton");
		Assert.Equal(0, AudioManager.Instance.SfxVolume);
		Assert.Contains("[soundButton] \"Sound on\"", Screen());
		Click("homeButton");
		Assert.True(Settle(() => MainMenuUI.HasInstance && !OptionsUI.HasInstance));
		// After going home, UIManager remembers the screen that was left by its prefab name.
		Assert.Equal("OptionsUI", UIManager.Instance.previouslyInstantiatedScreenPrefab);
	}

	[Fact]
	public void MultiStepMessageShowsItsStepsInTurnThenCallsBack()
	{
		// Three bears or more unlocked: the main menu explains the character limit in two steps, marked done by the callback.
		BootMenu(() => MetaGame.Instance.GetLockedCharacters().ForEach(bear => MetaGame.Instance.AddManyCharacterTokens(bear, 1000)));
		GameObject layer = UIManager.Instance.tutorialPopups;
		Assert.Contains("A fallen bear can't fight again in the same game.", Screen());
		Assert.True(layer.activeSelf);

		Click("Next");
		string screen = Screen();
		Assert.Contains("Pick another bear to continue the fight!", screen);
		Assert.DoesNotContain("A fallen bear", screen);
		// The flag is still false after the first step; only the OK of the last step runs the
		// callback that sets it.
		Assert.False(MetaGame.Instance.IsCharacterLimitTutorialDone);

		Click("OK");
		Assert.True(MetaGame.Instance.IsCharacterLimitTutorialDone);
		Assert.False(layer.activeSelf);
		Assert.DoesNotContain("Pick another bear", Screen());
	}

	[Fact]
	public void HighlightedButtonRisesAboveTheDimForItsStepAndGoesBackAfter()
	{
		// With the shrine tutorial shown, shrineButton is moved under the tutorialPopups layer
		// above the dim, and OK puts it back under the menu and hides the layer.
		BootMenu(() => MetaGame.Instance.IsShowShrineTutorial = true);
		MainMenuUI menu = MainMenuUI.Instance;
		Assert.Contains("You earned coins! Offer them at the shrine for gifts.", Screen());
		Assert.Same(UIManager.Instance.tutorialPopups.transform, menu.shrineButton.transform.parent);

		Click("OK");
		Assert.Same(menu.transform, menu.shrineButton.transform.parent);
		Assert.False(UIManager.Instance.tutorialPopups.activeSelf);
	}

	[Fact]
	public void RewardDetailLiftsACopyAboveTheDimAndATapAnywhereRemovesBoth()
	{
		BootMenu(() => {
			MetaGame.Instance.cash = 1000;
			MetaGame.Instance.IsTutorialShrineCoinsDone = true;
		});
		Click("shrineButton");
		Assert.True(Settle(() => ShrineUI.HasInstance));
		Click("donateButton");
		GameBoot.Device("wait 3"); // the donation's animation, then its reward cards
		Click("detailButton");
		GameObject layer = UIManager.Instance.tutorialPopups;
		// The detail click puts both a RewardBaseUI copy and a DefaultPopup on the tutorialPopups
		// layer; their text is checked on screen and after the tap.
		RewardBaseUI copy = layer.GetComponentInChildren<RewardBaseUI>();
		string detail = layer.GetComponentInChildren<DefaultPopup>().messageText.text;
		Assert.NotNull(copy);
		Assert.NotEmpty(detail);
		Assert.Contains("\"" + detail + "\"", Screen());

		Click("fullScreenButton");
		// Uses == rather than Assert.Null because Unity's overloaded == reports a destroyed object
		// as null while the C# reference itself is not null.
		Assert.True(copy == null);
		Assert.False(layer.activeSelf);
		Assert.DoesNotContain("\"" + detail + "\"", Screen());
		Assert.True(ShrineUI.HasInstance);
	}

	[Fact]
	public void EscapeRunsOnlyTheTopCancelAction()
	{
		BootMenu();
		Click("optionsButton");
		Assert.True(Settle(() => OptionsUI.HasInstance));
		Click("newsletterButton");
		Assert.True(Settle(() => NewsletterUI.HasInstance));

		Escape();
		Assert.True(Settle(() => !NewsletterUI.HasInstance));
		Assert.True(OptionsUI.HasInstance);
		Escape();
		Assert.True(Settle(() => MainMenuUI.HasInstance && !OptionsUI.HasInstance));
	}

	[Fact]
	public void LeavingTheOptionsForTheLanguagesOrTheTutorialLeavesNoBackActionBehind()
	{
		BootMenu();
		Click("optionsButton");
		Assert.True(Settle(() => OptionsUI.HasInstance));
		Click("languageButton");
		Escape();
		Click("optionsButton");
		Assert.True(Settle(() => OptionsUI.HasInstance));
		Click("tutorialButton");
		Assert.True(Settle(() => Match.HasInstance && Match.Instance.isPlaying));
		Escape();
		Click("quitButton");
		Assert.True(Settle(() => MainMenuUI.HasInstance));
		Escape();
		Assert.Contains("Quit the game?", Screen());
		Assert.DoesNotContain(GameBoot.Log, line => line.Contains("Owner object on a Cancel action is null"));
	}

	[Fact]
	public void EscapeOnTheMainMenuAsksBeforeQuittingAndOnlyYesQuits()
	{
		BootMenu();
		Click("questsButton");
		Assert.True(Settle(() => QuestMenuUI.HasInstance));
		Escape();
		// The second Escape comes while the quests screen is still leaving, and must not open the
		// quit prompt.
		Escape(); // while the quests screen still leaves: nothing to ask yet
		Assert.True(Settle(() => !QuestMenuUI.HasInstance));
		Assert.DoesNotContain("Quit the game?", Screen());
		Escape();
		Assert.Contains("Quit the game?", Screen());
		Click("No");
		Assert.DoesNotContain("Quit the game?", Screen());
		// No closes the prompt without requesting a quit; only Yes sets QuitRequested.
		Assert.False(Engine.QuitRequested);

		Escape();
		Click("Yes");
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void ACarouselOfASingleItemCentresOnIt()
	{
		// The carousel is tested without booting the game: the prefab is instantiated straight
		// into a fresh engine.
		Engine.Reset(GameBoot.NewProfile());
		var select = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/CustomizeSelectUI")).GetComponent<CustomizeSelectUI>();
		// One item between two paddings; centring on item 0 must leave the scroll at horizontal
		// position 0, with a frame given to the layout before the centring and one after.
		foreach (string name in new[] { "padding", "item", "padding" })
			new GameObject(name).transform.SetParent(select.itemsContainer.transform);
		Engine.Frame();
		select.carouselScroll.CenterCarouselOnItem(0, true);
		Engine.Frame();
		Assert.Equal(0f, select.carouselScroll.GetComponent<UnityEngine.UI.ScrollRect>().horizontalNormalizedPosition);
	}

	[Fact]
	public void EveryMenuScreenOpensFromTheMainMenuWithoutAnError()
	{
		BootMenu(() => {
			MetaGame.Instance.IsTutorialShrineCoinsDone = true;
			MetaGame.Instance.IsUpgradesTutorialDone = true;
		});
		// Each pair is a main-menu button and a check that its screen is up; after each one, home
		// must bring back the main menu with that screen gone.
		var screens = new (string button, Func<bool> open)[] {
			("playButton", () => StagesUI.HasInstance),
			("customizeButton", () => CustomizeUI.HasInstance),
			("upgradeButton", () => StoreUI.HasInstance),
			("shrineButton", () => ShrineUI.HasInstance),
			("storeButton", () => MarketUI.HasInstance),
			("questsButton", () => QuestMenuUI.HasInstance),
			("optionsButton", () => OptionsUI.HasInstance),
		};
		void Open(string button, Func<bool> open)
		{
			Click(button);
			// The button name is passed as the failure message so a failing entry names itself.
			Assert.True(Settle(open), button);
			Assert.DoesNotContain("is undefined", Screen());
		}
		foreach (var (button, open) in screens)
		{
			Open(button, open);
			Click("homeButton");
			Assert.True(Settle(() => MainMenuUI.HasInstance && !open()), button);
		}
		// The options screen's own screens: the newsletter over it, the languages in its place.
		Open("optionsButton", () => OptionsUI.HasInstance);
		Open("newsletterButton", () => NewsletterUI.HasInstance);
		// Not now closes the newsletter and returns to the options, where the language button then
		// replaces the options screen and the options button replaces the languages screen.
		Click("notNowButton");
		Open("languageButton", () => LanguagesUI.HasInstance && !OptionsUI.HasInstance);
		Open("optionsButton", () => OptionsUI.HasInstance && !LanguagesUI.HasInstance);
		Click("homeButton");
		// Offline, More games opens the cross-promotion popup instead of the browser.
		Assert.True(Settle(() => MainMenuUI.HasInstance));
		// The monitor's connected flag is set directly so that xpromoButton takes its offline
		// path.
		InternetConnectionMonitor.Instance.IsConnected = false;
		Open("xpromoButton", () => PopUpXPromoUI.HasInstance);

		// The whole log from every screen opened above must hold no line starting with Error,
		// Exception or Assert.
		Assert.DoesNotContain(GameBoot.Log, line => line.StartsWith("Error") || line.StartsWith("Exception") || line.StartsWith("Assert"));
	}
}
