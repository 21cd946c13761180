/*
 * Extends DefaultPopup with a No button and an optional Maybe button; each of the three buttons
 * reports its Choice to the one callback. Yes reuses the inherited continue button, which
 * SetButtonMessageText makes visible.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmationPopup : DefaultPopup
{
	[SerializeField] Button buttonNo;
	[SerializeField] Text buttonNoText;
	[SerializeField] Button buttonMaybe;
	[SerializeField] Text buttonMaybeText;

	public enum Choice
	{
		Yes,
		No,
		Maybe
	}

	public void Init(string yesText, string noTest, string maybeText, bool showMaybe, Action<Choice> callback)
	{
		SetButtonMessageText(yesText);
		buttonNoText.text = noTest;
		buttonMaybeText.text = maybeText;

		buttonMaybe.gameObject.SetActive(showMaybe);

		buttonContinue.onClick.AddListener(() => { callback(Choice.Yes); });
		buttonNo.onClick.AddListener(() => { callback(Choice.No); });
		// The Maybe listener is added even when showMaybe hides the button.
		buttonMaybe.onClick.AddListener(() => { callback(Choice.Maybe); });
	}
}
