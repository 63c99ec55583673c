/*
 * Formatted log messages to the Unity console.
 */
using UnityEngine;

public static class Log
{
	public static void Error(string format, params object[] args)
	{
		Debug.LogError(string.Format(format, args));
	}
}
