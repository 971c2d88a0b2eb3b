// Stand-in for the phone's local-notification plug-in: keeps the scheduled notifications.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
	public class Scheduled
	{
		public string title, text;
		public DateTime when;
	}

	public static readonly List<Scheduled> scheduled = new List<Scheduled>();

	public static void SendNotification(TimeSpan delay, string title, string text)
	{
		Scheduled notification = new Scheduled { title = title, text = text, when = DateTime.Now + delay };
		scheduled.Add(notification);
		Debug.Log("notification \"" + title + ": " + text + "\" scheduled for " + notification.when);
	}

	public static void CancelAllNotifications()
	{
		scheduled.Clear();
	}
}
