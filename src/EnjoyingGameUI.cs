/*
 * A two-step satisfaction prompt built on one MultipleChoiceUI. Awake records the prompt in
 * MetaGame and asks whether the player enjoys the game; Yes re-initializes the same widget as a
 * rating prompt and No as a feedback prompt, each swap hidden behind a fade. Either answer to the
 * second question fades back to the main menu and destroys the widget and this screen, after
 * opening the store or a prefilled email when the answer is yes.
 */
using System;
using UnityEngine;

public class EnjoyingGameUI : SingletonBehaviour<EnjoyingGameUI>
{
	MultipleChoiceUI multipleChoiceUI;

	public static void InstantiateScreen()
	{
		// Created as a bare GameObject; the visible UI is the MultipleChoiceUI placed on the
		// screens container.
		GameObject go = new GameObject();
		EnjoyingGameUI enjoyingGameUI = go.AddComponent<EnjoyingGameUI>();
		enjoyingGameUI.transform.SetParent(UIManager.Instance.screensContainer.transform, false);
	}


	protected override void Awake()
	{
		base.Awake();

		MetaGame.Instance.NumEnjoyingGamePopups++;
		// Stores the completed-games count at the moment the prompt is shown.
		MetaGame.Instance.LatestEnjoyingGamePopup = MetaGame.Instance.numGamesCompleted;

		multipleChoiceUI = UIManager.Instance.InstantiateOnScreensContainer("Prefabs/UI/MultipleChoiceUI").GetComponent<MultipleChoiceUI>();
		multipleChoiceUI.Init(
			Translator.Instance.Translate(Translator.TranslatorKeys.EnjoyingGameDescription),
			Translator.Instance.Translate(Translator.TranslatorKeys.EnjoyingGameYes),
			EnjoyingGameYes,
			Translator.Instance.Translate(Translator.TranslatorKeys.EnjoyingGameNo),
			EnjoyingGameNo);
	}

	void EnjoyingGameYes()
	{
		ScreenTransitions.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, () =>
		{
			// Re-initializes the same widget while the fade covers the screen.
			multipleChoiceUI.Init(
				Translator.Instance.Translate(Translator.TranslatorKeys.RateGameDescription),
				Translator.Instance.Translate(Translator.TranslatorKeys.RateGameYes), () =>
				{
					RateGame(true); 
				},
				Translator.Instance.Translate(Translator.TranslatorKeys.RateGameNo), () =>
				{
					RateGame(false); 
				});

			ScreenTransitions.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade, null, 0.6f);
		});
	}

	void EnjoyingGameNo()
	{
		ScreenTransitions.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, () =>
		{
			multipleChoiceUI.Init(
				Translator.Instance.Translate(Translator.TranslatorKeys.SendFeedbackDescription),
				Translator.Instance.Translate(Translator.TranslatorKeys.SendFeedbackYes), () =>
				{
					GiveFeedback(true); 
				},
				Translator.Instance.Translate(Translator.TranslatorKeys.SendFeedbackNo), () =>
				{
					GiveFeedback(false); 
				});

			ScreenTransitions.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade, null, 0.6f);
		});
	}

	void RateGame(bool rateGame)
	{
		if (rateGame)
		{
			MetaGame.Instance.IsUserRatedTheGame = true;
			AppStore.Instance.OpenAppStore();
		}

		ScreenTransitions.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, () =>
		{
			// The main menu is created and both objects destroyed while covered, and only then
			// does the fade out start.
			MainMenuUI.InstantiateScreen();
			Destroy(multipleChoiceUI.gameObject);
			Destroy(gameObject);
			ScreenTransitions.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade, null, 0.6f);
		});
	}

	void GiveFeedback (bool giveFeedback)
	{
		if (giveFeedback)
		{
            // The body carries the game version and user ID from GameManager.
            string body = "\nUseful information:" +
                "\n- Bushido Bear version: " +
                GameManager.Instance.info.Version +
                "\n- UserID: " +
                GameManager.Instance.info.UserID;

            Application.OpenURL("mailto:support@studio.example" +
			"?body=" + CustomEscapeURL(body) +
			"&subject=" + CustomEscapeURL("Feedback about Bushido Bear"));
		}

		ScreenTransitions.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, () =>
		{
			MainMenuUI.InstantiateScreen();
			Destroy(multipleChoiceUI.gameObject);
			Destroy(gameObject);
			ScreenTransitions.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade, null, 0.6f);
		});
	}

	string CustomEscapeURL (string url)
	{
		return WWW.EscapeURL(url).Replace("+","%20");
	}
}
