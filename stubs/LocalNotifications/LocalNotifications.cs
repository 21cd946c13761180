// Stands in for the device's local-notification scheduler behind NotificationService: logs what is scheduled or cancelled and keeps the pending list.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotifications {
	/// <summary>Pending notifications as "FIRE-TIME TITLE: BODY".</summary>
	public static readonly List<string> Scheduled = new List<string>();

	public static void Schedule(string title, string body, DateTime fireTime) {
		string notification = fireTime.ToString("yyyy-MM-dd HH:mm:ss") + " " + title + ": " + body;
		Scheduled.Add(notification);
		Debug.Log("LocalNotifications: scheduled " + notification);
	}

	public static void CancelAll() {
		if (Scheduled.Count > 0) Debug.Log("LocalNotifications: cancelled " + Scheduled.Count);
		Scheduled.Clear();
	}
}
