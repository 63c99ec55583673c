/*
 * Stand-in for the Yodo1 analytics SDK (TalkingData and the "Dplus" tracks behind it). Every
 * call is recorded in memory as one event and logged. A stand-in: nothing leaves the machine.
 */
using System.Collections.Generic;
using UnityEngine;

public class Yodo1U3dDMPPay
{
	public string OrderId;
	public double Coin;
	public string ProductId;
	public string ProductName;
	public double ProductPrice;
	public Yodo1U3dConstants.PayType PayChannel;
	public string CurrencyType;
}

public class Yodo1U3dAnalytics
{
	/// <summary>One recorded analytics call.</summary>
	public class Event
	{
		public string name;
		public Dictionary<string, object> values = new Dictionary<string, object>();

		public override string ToString()
		{
			List<string> parts = new List<string>();
			foreach (KeyValuePair<string, object> pair in values)
			{
				parts.Add(pair.Key + "=" + pair.Value);
			}
			return name + "(" + string.Join(", ", parts) + ")";
		}
	}

	public static List<Event> Events = new List<Event>();

	static Dictionary<string, Event> s_tracks = new Dictionary<string, Event>();

	static void Record(string name, params object[] keyValues)
	{
		Event e = new Event() { name = name };
		for (int i = 0; i + 1 < keyValues.Length; i += 2)
		{
			e.values[(string)keyValues[i]] = keyValues[i + 1];
		}
		Add(e);
	}

	static void Add(Event e)
	{
		Events.Add(e);
		Debug.Log("[analytics stand-in] " + e);
	}

	public static void customEvent(string eventId, Dictionary<string, string> param)
	{
		Event e = new Event() { name = eventId };
		if (param != null)
		{
			foreach (KeyValuePair<string, string> pair in param)
			{
				e.values[pair.Key] = pair.Value;
			}
		}
		Add(e);
	}

	public static void onRechargeRequest(Yodo1U3dDMPPay pay)
	{
		Record("recharge_request", "order_id", pay.OrderId, "product_id", pay.ProductId, "price", pay.ProductPrice, "coin", pay.Coin, "channel", pay.PayChannel, "currency", pay.CurrencyType);
	}

	public static void onRechargeSuccess(string orderId)
	{
		Record("recharge_success", "order_id", orderId);
	}

	public static void onPurchanseGamecoin(string item, int number, double price)
	{
		Record("purchase", "item", item, "number", number, "price", price);
	}

	public static void onUseItem(string item, int number, int price)
	{
		Record("use_item", "item", item, "number", number, "price", price);
	}

	public static void onGameReward(double amount, string reason, int source)
	{
		Record("reward", "amount", amount, "reason", reason, "source", source);
	}

	public static void missionBegin(string missionId)
	{
		Record("mission_begin", "mission", missionId);
	}

	public static void missionCompleted(string missionId)
	{
		Record("mission_completed", "mission", missionId);
	}

	public static void missionFailed(string missionId, string cause)
	{
		Record("mission_failed", "mission", missionId, "cause", cause);
	}

	public static void setPlayerLevel(int level)
	{
		Record("player_level", "level", level);
	}

	/// <summary>Adds one property to the named track; onSubmitTrack records it as one event.</summary>
	public static void onSaveTrack<T>(string eventName, string key, T value)
	{
		Event track;
		if (!s_tracks.TryGetValue(eventName, out track))
		{
			track = new Event() { name = eventName };
			s_tracks[eventName] = track;
		}
		track.values[key] = value;
	}

	public static void onSubmitTrack(string eventName)
	{
		Event track;
		if (!s_tracks.TryGetValue(eventName, out track))
		{
			track = new Event() { name = eventName };
		}
		s_tracks.Remove(eventName);
		Add(track);
	}
}
