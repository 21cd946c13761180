using System;
using UnityEngine;

/// <summary>
/// The game's local notifications: while the app is in the background or closed, one announces
/// the next quest set when none is active, otherwise one reminds the player of the quests left.
/// They are cleared whenever the app is back.
/// </summary>
public class NotificationUses : MonoBehaviour
{
	public NotificationService notificationSender { get; private set; }

	void Awake()
	{
		notificationSender = new NotificationService();
		notificationSender.CancelAll();
	}

	void Update()
	{
		notificationSender.Update();
	}

	void OnApplicationPause(bool paused)
	{
		if (paused) {
			ScheduleQuestNotification();
		} else {
			notificationSender.CancelAll();
		}
	}

	void OnApplicationQuit()
	{
		ScheduleQuestNotification();
	}

	void ScheduleQuestNotification()
	{
		notificationSender.CancelAll();
		if (!Quests.HasInstance) return;
		string title = Translator.Instance.Translate(Translator.TranslatorKeys.NotificationTitle);
		QuestsMetagameData data = Quests.Instance.metagameData;
		if (!Quests.Instance.isWaitingForNextQuests) {
			notificationSender.SendNotification(title, Translator.Instance.Translate(Translator.TranslatorKeys.NotificationQuestReminder), DateTime.Now.AddDays(1));
		} else if (!data.hasToGenerateQuestsResetTime && data.currentQuestsResetTime > DateTime.Now) {
			notificationSender.SendNotification(title, Translator.Instance.Translate(Translator.TranslatorKeys.NotificationNewQuest), data.currentQuestsResetTime);
		}
	}
}
