/// <summary>
/// Analytics backend with bucketing turned off, so GetBucketValue returns raw numbers. Its event
/// and transaction overrides do nothing, so transactions are not converted to events.
/// </summary>
public class AnalyticsManager_Unity : AnalyticsManager
{
	protected override bool RequiresBucketing
	{
		get { return false; }
	}

	protected override void DoSendEvent(string eventName)
	{
	}

	protected override void DoSendEvent(string eventName, params object[] keyValueParams)
	{
	}

	protected override void DoSendTransaction(string productId, string cost, string currency, string receipt, string signature)
	{
	}
}
