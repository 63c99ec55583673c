/*
 * Ad source whose availability check returns false and whose show attempts report failure straight
 * away. Update can also report a failure one frame after m_failShowAdNextFrame is set.
 */
using System;
using UnityEngine;

public class AdManager_MNectar : AdManager
{
	public AppConfig appStore;
	public AppConfig googlePlay;
	public AppConfig undefined;

	public override string Id
	{
		get { return "mn"; }
	}

	protected override void CacheAdForZone(string zoneId, AdType adType)
	{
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

	/// <summary>
	/// The flag is cleared before reporting, so each request yields exactly one failed finish.
	/// </summary>
	void Update()
	{
		if (m_failShowAdNextFrame)
		{
			m_failShowAdNextFrame = false;

			HandleShowAdFinished(false);
		}
	}

	[Serializable]
	public class ZoneConfig
	{
		public string zoneId;
		public string adUnitId;
	}

	[Serializable]
	public class AppConfig
	{
		public ZoneConfig[] zones;
	}

	private bool m_failShowAdNextFrame;
}
