/*
 * Base popup with a message, an optional image, and either a labeled continue button or, failing
 * that, a full-screen tap area that runs the same callback. Awake raises
 * InputManager.ignoreCallbacks and OnDestroy lowers it, so the count stays raised while the popup
 * exists. Calling SetButtonMessageText before SetButtonCallback picks the continue button; without
 * it, SetButtonCallback turns on the full-screen area.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DefaultPopup : MonoBehaviour
{
	public Text messageText;
	public Button buttonContinue;
	public Text buttonContinueText;
	public Button fullScreenButton;
	public GameObject imageContainer;
	Action buttonCallback;

	void Awake()
	{
		// Balanced by the decrement in OnDestroy.
		InputManager.Instance.ignoreCallbacks++;

		buttonContinue.onClick.AddListener(OnButtonContinueClicked);
		buttonContinue.gameObject.SetActive(false);
		buttonContinueText.text = Translator.Instance.Translate(Translator.TranslatorKeys.OK);

		if (fullScreenButton != null)
		{
			fullScreenButton.onClick.AddListener(OnButtonContinueClicked);
			fullScreenButton.gameObject.SetActive(false);
		}
	}

	public void SetImage(GameResourceName prefabName)
	{
		GameObject go = GameResources.Instance.CreateInstance(prefabName);
		// Local position, scale and anchored position are reset after parenting so the image sits
		// centered at its own size.
		go.transform.SetParent(imageContainer.transform);
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		go.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
	}

	public void SetMessageText(string text)
	{
		messageText.text = text;
	}

	public void SetButtonMessageText(string text)
	{
		buttonContinueText.text = text;
		buttonContinue.gameObject.SetActive(true);
		
		if (fullScreenButton != null)
		{
			fullScreenButton.gameObject.SetActive(false);
		}
	}

	public void SetButtonCallback(Action callback)
	{
		buttonCallback = callback;

		// The full-screen tap area is shown only when no continue button is visible.
		if (!buttonContinue.gameObject.activeSelf && fullScreenButton != null)
		{
			fullScreenButton.gameObject.SetActive(true);
		}
	}

	public void Deinit()
	{
		Destroy(gameObject);
	}

	void OnDestroy()
	{
		// Skipped when no InputManager instance exists.
		if (InputManager.HasInstance)
			InputManager.Instance.ignoreCallbacks--;
	}

	void OnButtonContinueClicked()
	{
		if (buttonCallback != null)
			buttonCallback();
	}
}
