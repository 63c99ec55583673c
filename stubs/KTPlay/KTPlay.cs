/*
 * Stand-in for the KTPlay community SDK: the game's delegates are kept, the community and
 * redemption windows open and close at once (the view delegates fire), and an interstitial notification is
 * shown and finished. Rewards and deep links arrive only when the host hands them in through
 * HostDispatchRewards / HostOpenDeepLink, as the SDK would on a player's action. A stand-in: no
 * KTPlay service is reached.
 */
using System;
using System.Collections;
using UnityEngine;

public class KTPlayRewardsItem
{
	public string typeId;
	public long value;
}

public class KTPlayReward
{
	/// <summary>The KTPlayRewardsItem list of one dispatch.</summary>
	public ArrayList items = new ArrayList();
}

public class KTPlay
{
	public enum KTInterstialNotificationEvent
	{
		InterstitialNotificationWillAppear,
		InterstitialNotificationDidCancel,
		InterstitialNotificationDidFinish
	}

	static Action s_viewDidAppear;
	static Action s_viewDidDisappear;
	static Action s_soundStart;
	static Action s_soundStop;
	static Action<KTPlayReward> s_didDispatchRewards;
	static Action<bool> s_activityStatusChanged;
	static Action<bool> s_availabilityChanged;
	static Action<string> s_deepLink;

	/// <summary>How many times the community window was opened.</summary>
	public static int ShowCount { get; private set; }

	public static void SetViewDidAppearDelegate(Action action) { s_viewDidAppear = action; }
	public static void SetViewDidDisappearDelegate(Action action) { s_viewDidDisappear = action; }
	public static void SetSoundStartDelegate(Action action) { s_soundStart = action; }
	public static void SetSoundStopDelegate(Action action) { s_soundStop = action; }
	public static void SetDidDispatchRewardsDelegate(Action<KTPlayReward> action) { s_didDispatchRewards = action; }
	public static void SetActivityStatusChangedDelegate(Action<bool> action) { s_activityStatusChanged = action; }
	public static void SetAvailabilityChangedDelegate(Action<bool> action) { s_availabilityChanged = action; }
	public static void SetDeepLinkDelegate(Action<string> action) { s_deepLink = action; }

	public static void Show()
	{
		ShowCount++;
		Debug.Log("[KTPlay stand-in] community window shown and closed");
		ShowAndCloseView();
	}

	/// <summary>The redemption window: a code redeemed there comes back as a reward dispatch.</summary>
	public static void ShowRedemptionView()
	{
		Debug.Log("[KTPlay stand-in] redemption window shown and closed");
		ShowAndCloseView();
	}

	static void ShowAndCloseView()
	{
		if (s_viewDidAppear != null)
		{
			s_viewDidAppear();
		}
		if (s_viewDidDisappear != null)
		{
			s_viewDidDisappear();
		}
	}

	public static void ShowInterstitialNotification(string identifier, Action<string, KTInterstialNotificationEvent> callback)
	{
		Debug.Log("[KTPlay stand-in] interstitial notification " + identifier);
		if (callback != null)
		{
			callback(identifier, KTInterstialNotificationEvent.InterstitialNotificationWillAppear);
			callback(identifier, KTInterstialNotificationEvent.InterstitialNotificationDidFinish);
		}
	}

	/// <summary>Host side: hands the game a reward dispatch (typeId, value pairs), as the community would.</summary>
	public static void HostDispatchRewards(params KTPlayRewardsItem[] items)
	{
		if (s_didDispatchRewards != null)
		{
			s_didDispatchRewards(new KTPlayReward() { items = new ArrayList(items) });
		}
	}

	/// <summary>Host side: hands the game a deep link scheme, as the community would.</summary>
	public static void HostOpenDeepLink(string linkScheme)
	{
		if (s_deepLink != null)
		{
			s_deepLink(linkScheme);
		}
	}
}

/// <summary>The SDK sample's logger.</summary>
public class KTPlayExample
{
	public static void Log(string text)
	{
		Debug.Log(text);
	}
}
