using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns the UI canvas. Screens go under screensContainer, popups that must stay on top under
/// highPriorityPopups, and tutorial popups with their highlighted objects under tutorialPopups,
/// which is active only while a tutorial shows.
/// </summary>
public class UIManager : SingletonBehaviour<UIManager>
{
	public GameObject screensContainer;
	public GameObject highPriorityPopups;
	public GameObject tutorialPopups;

	public string latestInstantiatedScreenPrefab { get; private set; } = string.Empty;
	public string previouslyInstantiatedScreenPrefab { get; private set; } = string.Empty;

	public Action<string> OnScreenInstantiated;

	/// <summary>
	/// Objects moved onto the tutorial layer, with the parent each goes back to when the tutorial
	/// ends; a null parent means the object is destroyed instead.
	/// </summary>
	Dictionary<GameObject, Transform> tutorialObjects = new Dictionary<GameObject, Transform>();
	/// <summary>
	/// Raised by TutorialOffAndRemoveAll; a running multi-step message ends when it changes.
	/// </summary>
	int tutorialRun;

	protected override void Awake()
	{
		base.Awake();
		tutorialPopups.SetActive(false);
	}

	public GameObject InstantiateAsChildOf(string resourcePath, Transform parent)
	{
		GameObject go = Instantiate(Resources.Load<GameObject>(resourcePath));
		go.transform.SetParent(parent, false);
		return go;
	}

	public GameObject InstantiateOnScreensContainer(string resourcePath)
	{
		GameObject go = InstantiateAsChildOf(resourcePath, screensContainer.transform);
		previouslyInstantiatedScreenPrefab = latestInstantiatedScreenPrefab;
		latestInstantiatedScreenPrefab = resourcePath.Substring(resourcePath.LastIndexOf('/') + 1);
		if (OnScreenInstantiated != null)
			OnScreenInstantiated(latestInstantiatedScreenPrefab);
		return go;
	}

	public GameObject InstantiateOnHighPriorityPopups(string resourcePath)
	{
		return InstantiateAsChildOf(resourcePath, highPriorityPopups.transform);
	}

	/// <summary>
	/// Without button text the popup has no button: with a callback a tap anywhere closes it,
	/// without one it is a curtain that stays until the caller destroys it.
	/// </summary>
	public DefaultPopup InstantiateDefaultPopup(string message, string buttonText = null, Action onButton = null)
	{
		return SetUpPopup(InstantiateOnHighPriorityPopups("Prefabs/UI/DefaultPopup").GetComponent<DefaultPopup>(), message, buttonText, onButton);
	}

	/// <summary>
	/// Any answer closes the popup, then passes the choice to the callback.
	/// </summary>
	public ConfirmationPopup InstantiateQuestionPopup(Translator.TranslatorKeys question, Action<ConfirmationPopup.Choice> callback, bool showMaybe = false,
		Translator.TranslatorKeys yesKey = Translator.TranslatorKeys.Yes, Translator.TranslatorKeys noKey = Translator.TranslatorKeys.No, Translator.TranslatorKeys maybeKey = Translator.TranslatorKeys.Maybe)
	{
		ConfirmationPopup popup = InstantiateOnHighPriorityPopups("Prefabs/UI/ConfirmationPopup").GetComponent<ConfirmationPopup>();
		popup.SetMessageText(Translator.Instance.Translate(question));
		popup.Init(Translator.Instance.Translate(yesKey), Translator.Instance.Translate(noKey), Translator.Instance.Translate(maybeKey), showMaybe, choice => {
			Destroy(popup.gameObject);
			callback(choice);
		});
		return popup;
	}

	public DefaultPopup InstantiateTutorialPopup(string text, string buttonText, Action onClose)
	{
		TutorialDimScreenOn();
		return SetUpPopup(InstantiateAsChildOf("Prefabs/UI/DefaultPopup", tutorialPopups.transform).GetComponent<DefaultPopup>(), text, buttonText, onClose);
	}

	/// <summary>
	/// Shows the steps one after another on the tutorial layer and ends when the last one is
	/// closed, then calls onComplete. A step that waits for an event has no button: it stays
	/// until TutorialOffAndRemoveAll, which ends the message without onComplete.
	/// </summary>
	public Coroutine InstantiateMultiStepMessage(Translator.TranslatorMultistepKeys key, GameObject[] highlightedObjects = null, Action onComplete = null, GameResourceName image = GameResourceName.none)
	{
		return StartCoroutine(MultiStepMessage(Translator.Instance.GetMultiStep(key), highlightedObjects, onComplete, image));
	}

	IEnumerator MultiStepMessage(MessageStep[] steps, GameObject[] highlightedObjects, Action onComplete, GameResourceName image)
	{
		TutorialOffAndRemoveAll();
		int run = tutorialRun;
		foreach (MessageStep step in steps)
		{
			bool stepDone = false;
			TutorialDimScreenOn();
			if (step.highlightObjects != null)
			{
				foreach (int index in step.highlightObjects)
					GameObjectToTutorial(highlightedObjects[index], false);
			}
			DefaultPopup popup = InstantiateTutorialPopup(step.message, step.waitForEvent ? null : step.button, step.waitForEvent ? null : (Action)(() => stepDone = true));
			GameResourceName stepImage = step.prefab != null ? GameResources.Instance.GetGameResourceEnumByName(step.prefab) : image;
			if (stepImage != GameResourceName.none)
				popup.SetImage(stepImage);

			while (!stepDone && run == tutorialRun)
				yield return null;
			if (run != tutorialRun)
				yield break;
			ReleaseTutorialObjects();
		}
		TutorialOffAndRemoveAll();
		if (onComplete != null)
			onComplete();
	}

	public void TutorialDimScreenOn()
	{
		tutorialPopups.SetActive(true);
	}

	/// <summary>
	/// Lifts the object above the dim, keeping its world position. When the tutorial ends it is
	/// destroyed if destroyOnTutorialOff, or else put back under its parent.
	/// </summary>
	public void GameObjectToTutorial(GameObject go, bool destroyOnTutorialOff)
	{
		tutorialObjects[go] = destroyOnTutorialOff ? null : go.transform.parent;
		go.transform.SetParent(tutorialPopups.transform, true);
	}

	public void TutorialOffAndRemoveAll()
	{
		tutorialRun++;
		ReleaseTutorialObjects();
		foreach (Transform child in tutorialPopups.transform)
			Destroy(child.gameObject);
		tutorialPopups.SetActive(false);
	}

	public void ShowAntiCheatPopup(string message)
	{
		InstantiateDefaultPopup(message);
	}

	DefaultPopup SetUpPopup(DefaultPopup popup, string message, string buttonText, Action onButton)
	{
		popup.SetMessageText(message);
		if (buttonText != null)
			popup.SetButtonMessageText(buttonText);
		if (buttonText != null || onButton != null)
		{
			popup.SetButtonCallback(() => {
				Destroy(popup.gameObject);
				if (onButton != null)
					onButton();
			});
		}
		return popup;
	}

	void ReleaseTutorialObjects()
	{
		foreach (KeyValuePair<GameObject, Transform> pair in tutorialObjects)
		{
			if (pair.Value != null)
				pair.Key.transform.SetParent(pair.Value, true);
			else
				Destroy(pair.Key);
		}
		tutorialObjects.Clear();
	}
}
