/*
 * Base of the platform notification managers (NotificationManager_Android): local notifications
 * are cleared when the game starts, device data for the server (the push registration) comes
 * from the platform, and a notification's extra data queues the deep link it carries until the
 * hub or title screen can open it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class NotificationManager : MonoBehaviour
{
	static NotificationManager s_instance = null;
	static List<DeepLink> s_deepLinks = new List<DeepLink>();

	/// <summary>
	/// Adds the platform's device data (such as the push registration id) to a login or device
	/// update request.
	/// </summary>
	public static void AppendDeviceData(Hashtable data)
	{
		if (s_instance)
		{
			s_instance.DoAppendDeviceData(data);
		}
	}

	/// <summary>
	/// True when a queued deep link is valid and can be opened now.
	/// </summary>
	public static bool CanOpenDeepLink()
	{
		return s_deepLinks.Exists(l => l.IsValid && l.CanOpen);
	}

	/// <summary>
	/// Opens the first queued deep link that can be opened and takes it off the queue.
	/// </summary>
	public static void OpenNextDeepLink()
	{
		DeepLink deepLink = s_deepLinks.Find(l => l.IsValid && l.CanOpen);
		if (deepLink != null)
		{
			s_deepLinks.Remove(deepLink);
			deepLink.Open();
		}
	}

	protected virtual void Awake()
	{
		s_instance = this;

		DoClearAllLocalNotifications();
		DoCheckForNotifications();
	}

	/// <summary>
	/// Queues the deep link named by a notification's data (the "url" that DeepLink.GenerateData
	/// puts there); data without a known link is ignored.
	/// </summary>
	protected void ProcessExtraData(Hashtable data)
	{
		DeepLink deepLink = DeepLink.CreateFromUrl(HashtableUtils.GetString(data, "url", string.Empty));
		if (deepLink != null)
		{
			s_deepLinks.Add(deepLink);
		}
	}

	protected abstract void DoScheduleLocalNotification(string key, long secondsFromNow, string title, string subtitle, string icon, Hashtable data);
	protected abstract void DoClearLocalNotification(string key);
	protected abstract void DoClearAllLocalNotifications();
	protected abstract void DoAppendDeviceData(Hashtable data);
	protected abstract void DoCheckForNotifications();
}
