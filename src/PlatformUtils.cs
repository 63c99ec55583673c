/*
 * Questions about the device the game runs on, answered by the game's shared Java helper on
 * Android (false elsewhere).
 */
using UnityEngine;

public static class PlatformUtils
{
	/// <summary> A television device (Android TV, driven with a gamepad). </summary>
	public static bool IsAndroidTV()
	{
		using (AndroidJavaClass platformUtils = new AndroidJavaClass("com.mitatrastudios.shared.PlatformUtils"))
		{
			return platformUtils.CallStatic<bool>("isAndroidTV");
		}
	}
}
