/*
 * Holds this ad source's id and a serialized zone-name to API-zone-id table; it adds no ad
 * behaviour to the base.
 */
using System;
using UnityEngine;

public class AdManager_UnityAds : AdManager
{
	public ZoneConfig[] zones;

	public override string Id
	{
		get { return "ua"; }
	}

	[Serializable]
	public class ZoneConfig
	{
		public string zoneName;
		public string apiZoneId;
	}
}
