/*
 * Stand-in for Prime31's Etcetera Android plugin: local notifications. There is no device to
 * show them, so the stand-in keeps the ids of scheduled notifications and drops cancelled ones.
 * A stand-in.
 */
using System.Collections.Generic;

public class EtceteraAndroid
{
	/// <summary>Ids of the notifications still pending.</summary>
	public static HashSet<int> PendingNotifications = new HashSet<int>();

	/// <summary>How many times every notification was cancelled.</summary>
	public static int CancelAllCount { get; private set; }

	public static void cancelNotification(int notificationId)
	{
		PendingNotifications.Remove(notificationId);
	}

	public static void cancelAllNotifications()
	{
		PendingNotifications.Clear();
		CancelAllCount++;
	}
}
