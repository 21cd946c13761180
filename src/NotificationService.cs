using System;
using UnityEngine;

/// <summary>
/// Sends local notifications through the device's scheduler while the player allows them (kept
/// in PlayerPrefs). On platforms that ask first, the question waits until a caller unblocks it,
/// and until it is answered notifications are off.
/// </summary>
public class NotificationService
{
	const string enabledKey = "notificationsEnabled";
	const string answeredKey = "notificationsConfirmationAnswered";

	bool unblocked;

	public bool IsShowingConfirmationPopup { get; private set; }

	public bool IsWaitingForConfirmation {
		get { return PlatformSpecifics.WantsNotificationConfirmation() && PlayerPrefs.GetInt(answeredKey, 0) == 0; }
	}

	public bool NotificationsEnabled()
	{
		return PlatformSpecifics.DoesNotifications() && !IsWaitingForConfirmation && PlayerPrefs.GetInt(enabledKey, 1) == 1;
	}

	/// <summary>
	/// Also answers a pending confirmation.
	/// </summary>
	public void EnableNotifications(bool enabled)
	{
		PlayerPrefs.SetInt(answeredKey, 1);
		PlayerPrefs.SetInt(enabledKey, enabled ? 1 : 0);
		PlayerPrefs.Save();
		if (!enabled) CancelAll();
	}

	public void UnblockConfirmationCheck()
	{
		unblocked = true;
	}

	/// <summary>
	/// Called every frame by NotificationUses: asks the pending question once it is unblocked.
	/// </summary>
	public void Update()
	{
		if (!unblocked || !IsWaitingForConfirmation || IsShowingConfirmationPopup) return;
		IsShowingConfirmationPopup = true;
		UIManager.Instance.InstantiateQuestionPopup(Translator.TranslatorKeys.NotificationConfirmation, choice => {
			IsShowingConfirmationPopup = false;
			EnableNotifications(choice == ConfirmationPopup.Choice.Yes);
		});
	}

	public void SendNotification(string title, string body, DateTime fireTime)
	{
		if (NotificationsEnabled()) LocalNotifications.Schedule(title, body, fireTime);
	}

	public void CancelAll()
	{
		LocalNotifications.CancelAll();
	}
}
