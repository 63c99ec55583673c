/*
 * Analytics backend that drops every event, leaving bucketing and app_start on the base defaults.
 */
using UnityEngine;

public class AnalyticsManager_None : AnalyticsManager
{
	protected override void DoSendEvent(string eventName)
	{
	}

	protected override void DoSendEvent(string eventName, params object[] keyValueParams)
	{
	}
}
