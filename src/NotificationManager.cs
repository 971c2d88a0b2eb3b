using UnityEngine;
using System;

/// <summary>
/// Persistent. Schedules the reminder to come back and ride, through the phone's local notifications.
/// </summary>
public class NotificationManager : MonoBehaviour {

	public static NotificationManager instance;

	private string textNotification = "Your bike is waiting. Come back and beat your best distance!";

	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		else
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	/// <summary>
	/// One reminder for tomorrow: the one scheduled before is replaced.
	/// </summary>
	public void ScheduleNotification()
	{
		LocalNotification.CancelAllNotifications();
		LocalNotification.SendNotification(TimeSpan.FromHours(24), Application.productName, textNotification);
	}
}
