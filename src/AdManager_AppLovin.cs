/*
 * Ad source whose checks always return false and whose show attempts report failure at once
 * through HandleShowAdFinished.
 */
using UnityEngine;

public class AdManager_AppLovin : AdManager
{
	public string key;
	public string[] ignoredZoneIds;

	public override string Id
	{
		get { return "al"; }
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

	void Start()
	{
	}
}
