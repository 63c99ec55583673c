/*
 * Analytics backend that writes events to the Unity console when printLogs is set, pairing
 * parameters as keys and values.
 */
using System.Text;
using UnityEngine;

public class AnalyticsManager_Test : AnalyticsManager
{
	public bool printLogs = true;

	protected override void DoSendEvent(string eventName)
	{
		if (printLogs)
		{
			Debug.Log("Analytics event: " + eventName);
		}
	}

	protected override void DoSendEvent(string eventName, params object[] keyValueParams)
	{
		if (printLogs)
		{
			StringBuilder sb = new StringBuilder("Analytics event: " + eventName);

			// Pairs are read two at a time and a trailing unpaired key is skipped: ("a", 1, "b")
			// prints ", a = 1".
			for (int i = 0;i < keyValueParams.Length - 1;i += 2)
			{
				sb.AppendFormat(", {0} = {1}", keyValueParams[i + 0], keyValueParams[i + 1]);
			}
			Debug.Log(sb.ToString());
		}
	}
}
