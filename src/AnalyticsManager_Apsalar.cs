/// <summary>
/// Analytics backend whose event overrides do nothing, so events are accepted and dropped.
/// </summary>
public class AnalyticsManager_Apsalar : AnalyticsManager
{
	protected override void DoSendEvent(string eventName)
	{
	}

	protected override void DoSendEvent(string eventName, params object[] keyValueParams)
	{
	}
}
