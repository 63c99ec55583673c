/*
 * Ad source with per-store app keys. It never offers an ad, and any show attempt reports failure
 * at once, so queued callers get false.
 */
using System;
using UnityEngine;


public class AdManager_Supersonic : AdManager
{
	public AppConfig appStore;
	public AppConfig googlePlay;
	public AppConfig amazon;
	public AppConfig undefined;

	public override string Id
	{
		get { return "ss"; }
	}

	/// <summary>
	/// Always the appStore entry; the other store configs are ignored here.
	/// </summary>
	private AppConfig CurrentAppConfig
	{
		get { return appStore; }
	}

	protected override bool CanShowAdForZone(string zoneId, AdType adType)
	{
		return false;
	}

	protected override void DoShowAdForZone(string zoneId, AdType adType)
	{
		HandleShowAdFinished(false);
	}

	protected override void Awake()
	{
		base.Awake();
	}

	[Serializable]
	public class AppConfig
	{
		public string appKey;
	}

	private bool m_isShowingVideo;
	private bool m_wasVideoRewarded;
}
