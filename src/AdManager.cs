using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using UnityEngine;

public abstract class AdManager : MonoBehaviour
{
	/// <summary>
	/// Called when an ad was cached successfully.
	/// </summary>
	public static Action AdLoaded;

	/// <summary>
	/// Get the ID of the ad manager.
	/// </summary>
	public abstract string Id { get; }

	public static List<AdManager> Instances
	{
		get { return s_instances; }
	}

	public static bool IsShowingAd
	{
		get { return s_isShowingAd; }
	}

	public static void SetConfig(OnlineAdsConfig config)
	{
		if (config.Queue.Count > 0)
		{
			s_queue.Clear();

			foreach (string id in config.Queue)
			{
				AdManager instance = s_instances.Find(i => i.Id == id);

				if (instance)
				{
					s_queue.Add(instance);
				}
			}
		}

		foreach (KeyValuePair<string, OnlineAdManagerConfig> pair in config.ManagerConfigDict)
		{
			AdManager instance = s_instances.Find(i => i.Id == pair.Key);

			if (instance)
			{
				instance.m_cycleCap = pair.Value.cycleCap;
				instance.m_sessionCap = pair.Value.sessionCap;
			}
		}

		s_cycle = config.Cycle;

		s_ignoredZones.Clear();
		s_ignoredZones.AddRange(config.IgnoredZones);
	}

	public static bool HasPendingRewards()
	{
		for (int i = 0;i < s_instances.Count;i++)
		{
			AdManager instance = s_instances[i];

			if (instance.HasRewards())
			{
				return true;
			}
		}

		if (s_pendingRewards.Count > 0)
		{
			return true;
		}

		return false;
	}

	public static List<Reward> GetRewards()
	{
		s_claimedRewards.Clear();
		s_claimedRewards.AddRange(s_pendingRewards);

		s_pendingRewards.Clear();

		for (int i = 0;i < s_instances.Count;i++)
		{
			AdManager instance = s_instances[i];

			instance.DoGetRewards(ref s_claimedRewards);
		}

		return s_claimedRewards;
	}

	/// <summary>
	/// Cache an ad asynchronously.
	/// </summary>
	/// <param name="zoneId">Zone ID.</param>
	/// <param name="adType">Ad format.</param>
	public static void CacheAd(string zoneId, AdType adType)
	{
		if (s_ignoredZones.Contains(zoneId))
		{
			return;
		}

		foreach (AdManager instance in s_queue)
		{
			instance.CacheAdForZone(zoneId, adType);
		}
	}

	protected static void HandleAdLoaded(string zoneId)
	{
		if (AdManager.AdLoaded != null)
		{
			AdManager.AdLoaded();
		}
	}

	/// <summary>
	/// Determine whether an ad is available for a specified zone and type.
	/// </summary>
	/// <returns><c>true</c>, if an ad can be shown, <c>false</c> otherwise.</returns>
	/// <param name="zoneId">Zone ID.</param>
	/// <param name="adType">Ad format.</param>
	public static bool CanShowAd(string zoneId, AdType adType)
	{
		if (s_ignoredZones.Contains(zoneId))
		{
			return false;
		}

		if (PlatformUtils.IsAndroidTV())
		{
			// Don't show ads on Android TV. Amazon Fire TV is fine.
			return false;
		}

		var instance = s_queue.Find(i => i.CanShowAdForZone(zoneId, adType));

		if (zoneId != s_lastRequestedZoneId)
		{
			AnalyticsManager.SendEvent("ad_request", "zone", zoneId, "network", instance ? instance.GetType().Name : "none");

			s_lastRequestedZoneId = zoneId;
		}

		return instance != null;
	}

	/// <summary>
	/// Asynchronously show an ad.
	/// </summary>
	/// <param name="zoneId">Zone ID.</param>
	/// <param name="adType">Ad format.</param>
	/// <param name="callback">Finished callback.</param>
	public static void ShowAd(string zoneId, AdType adType, ShowAdFinishedDelegate callback)
	{
		if (s_ignoredZones.Contains(zoneId))
		{
			if (callback != null)
			{
				callback(false);
			}
			return;
		}

		for (int i = 0;i < s_queue.Count;i++)
		{
			var instance = s_queue[i];

			if (instance.CanShowAdForZone(zoneId, adType))
			{
				AnalyticsManager.SendEvent("ad_start", "zone_id", zoneId, "ad_type", adType, "source", instance.name);

				s_adCallback = callback;
				s_isShowingAd = true;
				s_lastShowAdType = adType;
				s_lastRequestedZoneId = null;
				s_lastShownZoneId = zoneId;
				s_lastShownInstance = instance;

				instance.m_sessionViews++;
				instance.m_cycleViews++;

				if (instance.m_sessionCap >= 0 && instance.m_sessionViews >= instance.m_sessionCap)
				{
					s_queue.RemoveAt(i);
				}
				else if (s_cycle && instance.m_cycleViews >= instance.m_cycleCap)
				{
					instance.m_cycleViews = 0;
					s_queue.RemoveAt(i);
					s_queue.Add(instance);
				}

				instance.DoShowAdForZone(zoneId, adType);
				return;
			}
		}

		if (callback != null)
		{
			callback(false);
		}
	}

	protected static void HandleShowAdFinished(bool shown)
	{
		s_isShowingAd = false;

		if (s_adCallback != null)
		{
			AnalyticsManager.SendEvent("ad_finish", "zone_id", s_lastShownZoneId, "ad_type", s_lastShowAdType, "source", s_lastShownInstance.name, "shown", shown);

			ShowAdFinishedDelegate callback = s_adCallback;

			s_adCallback = null;
			callback(shown);
		}
	}

	protected void HandleOfferRewardReceived(string rewardName, int rewardAmount)
	{
	}

	/// <summary>
	/// Cache an ad asynchronously.
	/// </summary>
	/// <param name="zoneId">Zone ID.</param>
	/// <param name="adType">Ad format.</param>
	protected virtual void CacheAdForZone(string zoneId, AdType adType)
	{
		// Do nothing.
	}

	/// <summary>
	/// Determine whether an ad is available for a specified zone and type.
	/// </summary>
	/// <returns><c>true</c>, if ad can be shown, <c>false</c> otherwise.</returns>
	/// <param name="zoneId">Zone ID.</param>
	/// <param name="adType">Ad format.</param>
	protected virtual bool CanShowAdForZone(string zoneId, AdType adType)
	{
		// Let derived classes override this.
		return false;
	}

	/// <summary>
	/// Asynchronously show an ad.
	/// </summary>
	/// <param name="zoneId">Zone ID.</param>
	/// <param name="adType">Ad format.</param>
	/// <remarks>HandleShowAdFinished must be called when done.</remarks>
	protected virtual void DoShowAdForZone(string zoneId, AdType adType)
	{
		// Let derived classes override this.
	}

	protected virtual bool HasRewards()
	{
		// Let derived classes override this.
		return false;
	}

	protected virtual void DoGetRewards(ref List<Reward> rewards)
	{
		// Let derived classes override this.
	}

	protected virtual void Awake()
	{
		s_instances.Add(this);
		s_queue.Add(this);
	}

	[Conditional("LOCAL_DEBUG")]
	protected void LocalLog(string format, params object[] args)
	{
	}

	[Conditional("LOCAL_DEBUG")]
	protected static void StaticLocalLog(string format, params object[] args)
	{
	}

	private static List<AdManager> s_instances = new List<AdManager>();
	private static List<AdManager> s_queue = new List<AdManager>();

	private static bool s_cycle = true;

	// Callback when the requested ad has finished attempting to be shown.
	public delegate void ShowAdFinishedDelegate(bool shown);

	public delegate void ShowOfferFinishedDelegate();

	private static List<string> s_ignoredZones = new List<string>();
	private static List<Reward> s_pendingRewards = new List<Reward>();
	private static List<Reward> s_claimedRewards = new List<Reward>();

	private static bool s_isShowingAd;
	private static AdType s_lastShowAdType;
	private static string s_lastRequestedZoneId;
	private static string s_lastShownZoneId;
	private static AdManager s_lastShownInstance;

	private static ShowAdFinishedDelegate s_adCallback;
	private static ShowOfferFinishedDelegate s_offerCallback;

	private int m_cycleViews;
	private int m_sessionCap = -1;
	private int m_sessionViews;
	private int m_cycleCap = 1;
}
