/*
 * Works as a video-only ad source for the base AdManager queue, using the zone list from the
 * appStore config. CanShowAdForZone looks up the zone but returns false either way.
 * DoShowAdForZone reports a failed show at once, so a caller's callback still fires.
 */
using System;

public class AdManager_AdColony : AdManager
{
	public AppConfig appStore;
	public AppConfig googlePlay;
	public AppConfig amazon;
	public AppConfig undefined;

	public override string Id
	{
		get { return "ac"; }
	}

	/// <summary>
	/// Returns appStore whatever the platform; googlePlay, amazon and undefined are not read here.
	/// </summary>
	private AppConfig CurrentAppConfig
	{
		get { return appStore; }
	}

	/// <summary>
	/// Linear search by zoneName: the first match wins, and null comes back when no zone matches.
	/// </summary>
	private ZoneConfig GetZoneConfig(string zoneName)
	{
		ZoneConfig[] zones = CurrentAppConfig.zones;
		foreach (ZoneConfig zone in zones)
		{
			if (zoneName == zone.zoneName)
			{
				return zone;
			}
		}

		return null;
	}

	protected override bool CanShowAdForZone(string zoneId, AdType adType)
	{
		if (adType != AdType.Video)
		{
			return false;
		}

		ZoneConfig zone = GetZoneConfig(zoneId);
		if (zone != null)
		{
		}

		return false;
	}

	protected override void DoShowAdForZone(string zoneId, AdType adType)
	{
		bool show = false;
		ZoneConfig zone = GetZoneConfig(zoneId);
		if (zone != null)
		{
		}

		// With show still false, the show is reported as failed, which clears the base showing
		// flag.
		if (!show)
		{
			HandleShowAdFinished(false);
		}
	}

	private void OnVideoFinished(bool wasShown)
	{
		AdManager.HandleShowAdFinished(wasShown);
	}


	protected override void Awake()
	{
		base.Awake();
	}

	[Serializable]
	public class ZoneConfig
	{
		public string zoneName;
		public string apiZoneId;
	}
	
	[Serializable]
	public class AppConfig
	{
		public string appId;
		public ZoneConfig[] zones;
	}
}
