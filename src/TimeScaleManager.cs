/*
 * Time.timeScale as the lowest of the named requests: each caller sets its own value under its
 * own name, and a value of 1 withdraws that request. Reset drops them all.
 */
using System.Collections.Generic;
using UnityEngine;

public static class TimeScaleManager
{
	private static Dictionary<string, float> s_requests = new Dictionary<string, float>();

	public static void SetTimeScale(string name, float timeScale)
	{
		if (timeScale >= 1.0f)
			s_requests.Remove(name);
		else
			s_requests[name] = timeScale;
		Apply();
	}

	public static void Reset()
	{
		s_requests.Clear();
		Apply();
	}

	private static void Apply()
	{
		float timeScale = 1.0f;
		foreach (float value in s_requests.Values)
		{
			timeScale = Mathf.Min(timeScale, value);
		}
		Time.timeScale = Mathf.Max(0.0f, timeScale);
	}
}
