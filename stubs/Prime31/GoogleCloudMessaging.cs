/*
 * Stand-in for Prime31's Google Cloud Messaging plugin (Android push). There is no push service
 * here: registering answers at once with a registration id made from this device's id and the
 * project number, and a notification arrives only when the host hands one in through
 * HostReceiveNotification, as the service would deliver it. A stand-in.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GoogleCloudMessagingManager
{
	public static event Action<Dictionary<string, object>> notificationReceivedEvent;
	public static event Action<string> registrationSucceededEvent;
	public static event Action<string> registrationFailedEvent;
	public static event Action unregistrationSucceededEvent;
	public static event Action<string> unregistrationFailedEvent;

	internal static void RaiseRegistered(string registrationId)
	{
		if (registrationSucceededEvent != null)
		{
			registrationSucceededEvent(registrationId);
		}
	}

	internal static void RaiseRegistrationFailed(string error)
	{
		if (registrationFailedEvent != null)
		{
			registrationFailedEvent(error);
		}
	}

	/// <summary>Host side: delivers a push notification's data to the game.</summary>
	public static void HostReceiveNotification(Dictionary<string, object> data)
	{
		if (notificationReceivedEvent != null)
		{
			notificationReceivedEvent(data);
		}
	}
}

public static class GoogleCloudMessaging
{
	public static void register(string projectNumber)
	{
		if (string.IsNullOrEmpty(projectNumber))
		{
			GoogleCloudMessagingManager.RaiseRegistrationFailed("no project number");
			return;
		}
		GoogleCloudMessagingManager.RaiseRegistered("gcm-" + projectNumber + "-" + SystemInfo.deviceUniqueIdentifier);
	}
}
