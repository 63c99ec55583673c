using System;
using UnityEngine;

public class AdManager_Chartboost : AdManager
{
	public ChartboostApp appStore;
	public ChartboostApp googlePlay;
	public ChartboostApp amazon;

	public override string Id
	{
		get { return "cb"; }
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
		FinaliseInterstitial(false);
	}

	private void DidFailToCacheInterstitial(string zoneId, string error)
	{
	}

	private void DidFinishInterstitial(string zoneId, string reason)
	{
		bool shown = reason != "dismiss";
		FinaliseInterstitial(shown);
	}

	private void OnApplicationPause(bool pause)
	{
		if (m_isShowingInterstitial && !pause)
		{
			// On Android, a Chartboost ad being shown causes the app to become paused, and later resumed. The problem
			// is that it doesn't tell us when the ad is dismissed. As a workaround, we wait a few seconds for the app to
			// resume (implying the ad has been dismissed), then retroactively mark the ad as dismissed. The delay is short
			// enough that it shouldn't be noticeable, and long enough that it shouldn't cause an ad to be prematurely toggled
			// off.
			m_hasResumedAfterPause = true;
			m_resumeAfterPauseTime = Time.realtimeSinceStartup;
		}
	}

	private void WorkaroundFinaliseInterstitialAfterUnpause()
	{
		FinaliseInterstitial(false);
	}

	private void FinaliseInterstitial(bool shown)
	{
		if (m_isShowingInterstitial)
		{
			m_isShowingInterstitial = false;
			AdManager.HandleShowAdFinished(shown);
		}
	}

	protected override void Awake()
	{
		base.Awake();
	}

	void Update()
	{
		if (m_isShowingInterstitial && m_hasResumedAfterPause)
		{
			if (Time.realtimeSinceStartup >= (m_resumeAfterPauseTime + WorkaroundResumeDelay))
			{
				FinaliseInterstitial(false);
			}
		}
	}

	[Serializable]
	public class ChartboostApp
	{
		public string id;
		public string signature;
	}

	private const float WorkaroundResumeDelay = 3f;

	bool m_isShowingInterstitial;
	bool m_hasResumedAfterPause;
	float m_resumeAfterPauseTime;
}
