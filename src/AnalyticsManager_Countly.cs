/*
 * Holds inspector settings only; sending is inherited from AnalyticsManager_None, whose event
 * methods do nothing.
 */
using UnityEngine;

public class AnalyticsManager_Countly : AnalyticsManager_None
{
	public string appKey;
	public string appHost = "https://cloud.count.ly";
	public float updateInterval = 1*60;
	public int eventSendThreshold = 10;
	public int queueLimit = 1024;
	public bool queueUsesStorage = true;
}
