/*
 * Static entry points forward events and transactions to the singleton instance and do nothing
 * when there is none. Subclasses override the DoSend methods, and Start sends an app_start event
 * with the build.
 */
using UnityEngine;

public class AnalyticsManager : Singleton<AnalyticsManager>
{
	public static void SendEvent(string eventName)
	{
		if (Singleton<AnalyticsManager>.Instance)
		{
			Singleton<AnalyticsManager>.Instance.DoSendEvent(eventName);
		}
	}

	public static void SendEvent(string eventName, params object[] keyValueParams)
	{
		if (Singleton<AnalyticsManager>.Instance)
		{
			Singleton<AnalyticsManager>.Instance.DoSendEvent(eventName, keyValueParams);
		}
	}

	public static void SendTransaction(string productId, string cost, string currency, string receipt = null, string signature = null)
	{
		if (Singleton<AnalyticsManager>.Instance)
		{
			Singleton<AnalyticsManager>.Instance.DoSendTransaction(productId, cost, currency, receipt, signature);
		}
	}

	/// <summary>
	/// Example with bucketing on: 37 with bucketSize 10 gives FloorToInt(3.7)*10 = "30", 5 gives
	/// "&lt;10" and 0 gives "none". Without an instance, or when bucketing is off, the raw value
	/// string is returned.
	/// </summary>
	public static string GetBucketValue(float value, int bucketSize)
	{
		if (!Singleton<AnalyticsManager>.Instance || !Singleton<AnalyticsManager>.Instance.RequiresBucketing)
		{
			return value.ToString();
		}

		if (value <= float.Epsilon)
		{
			return "none";
		}

		if (value < bucketSize)
		{
			return "<" + bucketSize;
		}

		return (Mathf.FloorToInt(value / bucketSize) * bucketSize).ToString();
	}

	protected virtual bool RequiresBucketing
	{
		get { return true; }
	}

	protected virtual void DoSendEvent(string eventName)
	{
	}

	protected virtual void DoSendEvent(string eventName, params object[] keyValueParams)
	{
	}

	/// <summary>
	/// By default a transaction becomes a plain event with id, cost and currency; receipt and
	/// signature are dropped.
	/// </summary>
	protected virtual void DoSendTransaction(string productId, string cost, string currency, string receipt, string signature)
	{
		DoSendEvent("transaction", "id", productId, "cost", cost, "currency", currency);
	}

	/// <summary>
	/// Sends app_start once, when the component first starts.
	/// </summary>
	private void Start()
	{
		DoSendEvent("app_start", "build", AppInfo.Build);
	}
}
