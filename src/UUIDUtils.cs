/*
 * Identifiers: the device's unique id, the same on every launch.
 */
using UnityEngine;

public static class UUIDUtils
{
	public static string GetUniqueDeviceId()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}
}
