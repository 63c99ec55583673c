/*
 * Ad source registered with the base queue. It never offers an ad and has no rewards, and a show
 * attempt reports failure at once. Its handlers map zone events onto HandleShowAdFinished: a
 * dismissal reports its converted flag, and a failure to show reports false.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class AdManager_NativeX : AdManager
{
	public AppConfig appStore;
	public AppConfig googlePlay;
	public AppConfig undefined;
	public GameObject nativeXHandlerPrefab;

	public override string Id
	{
		get { return "nx"; }
	}

	protected override bool CanShowAdForZone(string zoneId, AdType adType)
	{
		return false;
	}

	protected override void DoShowAdForZone(string zoneId, AdType adType)
	{
		HandleShowAdFinished(false);
	}

	protected override bool HasRewards()
	{
		return false;
	}

	protected override void DoGetRewards(ref List<Reward> rewards)
	{
	}

	private void OnInitialized()
	{
	}

	private void OnFailedToInitialize()
	{
	}

	/// <summary>
	/// The converted flag becomes the shown result, so a dismissal without conversion counts as not
	/// shown.
	/// </summary>
	private void OnAdDismissed(string zoneId, bool converted)
	{
		AdManager.HandleShowAdFinished(converted);
	}

	/// <summary>
	/// A failed show clears the base showing flag and runs the caller's callback with false.
	/// </summary>
	private void OnAdFailedToShow(string zoneId)
	{
		AdManager.HandleShowAdFinished(false);
	}

	protected override void Awake()
	{
		base.Awake();
	}
	
	[Serializable]
	public class ZoneConfig
	{
		public string zoneName = null;
		public string apiZoneId = null;
	}
	
	[Serializable]
	public class AppConfig
	{
		public string appId = null;
		public ZoneConfig[] zones = null;
	}

	private AdType m_lastAdType;
}
