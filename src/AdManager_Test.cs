/*
 * Fakes an ad network for testing. Inspector fields decide which ad types are available, how long
 * a fake show lasts, whether it errors, and which rewards an offer grants. DoShowAdForZone starts
 * a coroutine per ad type, and each coroutine ends by calling HandleShowAdFinished. Update watches
 * testCanShowVideo and raises AdLoaded when video becomes available. Offer rewards arrive through
 * a delayed Invoke into m_pendingTestRewards, which HasRewards reports.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AdManager_Test : AdManager {
	[Serializable]
	public class TestReward
	{
		public string id;
		public int amount;
	}

	// MUST MATCH IDs IN ADCOLONY.CS.
	public string testId = "ua";

	/// <summary>
	/// Zones listed here make CanShowAdForZone return false, so the base queue moves on to the next
	/// manager.
	/// </summary>
	public List<string> excludedZoneIds = new List<string>();	// List of zones to not respond to requests for

	public bool testCanShowVideo = true;
	public float testShowVideoDuration = 3.0f;
	public bool testShowVideoError = false;

	public bool testCanShowPlayable = true;
	public float testShowPlayableDuration = 3.0f;
	public bool testShowPlayableError = false;

	public bool testCanShowOffer = true;
	public float testShowOfferDuration = 3.0f;
	public TestReward[] testRewards;
	public float testRewardDelay = 0.25f;

	/// <summary>
	/// Config queue ids are matched against this, so testId decides which config entries apply to
	/// this instance.
	/// </summary>
	public override string Id
	{
		get { return testId; }
	}

	protected override bool CanShowAdForZone(string zoneId, AdType adType)
	{
		if (excludedZoneIds.Contains(zoneId))
		{
			return false;
		}

		switch (adType)
		{
			case AdType.Offer:
				return testCanShowOffer;

			case AdType.Video:
				// Video reads the cached m_isVideoAvailable, so an inspector toggle takes effect
				// through Update.
				return m_isVideoAvailable;

			case AdType.Playable:
				return testCanShowPlayable;

			default:
				return false;
		}
	}

	/// <summary>
	/// Only the three types that CanShowAdForZone accepts start a coroutine. Any other type is
	/// never chosen by the base ShowAd.
	/// </summary>
	protected override void DoShowAdForZone(string zoneId, AdType adType)
	{
		switch (adType)
		{
			case AdType.Offer:
				StartCoroutine(RunShowOffer());
				break;

			case AdType.Video:
				StartCoroutine(RunShowVideo());
				break;

			case AdType.Playable:
				StartCoroutine(RunShowPlayable());
				break;
		}
	}

	// MUST MATCH REWARDS IN ADCOLONY.CS.
	protected override bool HasRewards()
	{
		return m_pendingTestRewards.Count > 0;
	}

	protected override void DoGetRewards(ref List<Reward> rewards)
	{
	}

	IEnumerator RunShowVideo()
	{
		yield return new WaitForRealtimeSeconds(testShowVideoDuration);

		// Wait for at least one fixed update.
		for (int i = 0;i < 100;i++)
		{
			yield return 0;
		}

		HandleShowAdFinished(!testShowVideoError);
	}

	IEnumerator RunShowPlayable()
	{
		yield return new WaitForRealtimeSeconds(testShowPlayableDuration);

		// Wait for at least one fixed update.
		for (int i = 0;i < 100;i++)
		{
			yield return 0;
		}

		HandleShowAdFinished(!testShowPlayableError);
	}

	IEnumerator RunShowOffer()
	{
		yield return new WaitForRealtimeSeconds(testShowOfferDuration);

		// Wait for at least one fixed update.
		for (int i = 0;i < 100;i++)
		{
			yield return 0;
		}

		// Rewards are queued testRewardDelay seconds later, so the finish callback runs before
		// HasRewards turns true. With the default 0.25 they appear a quarter second after the
		// finish.
		if (testRewards.Length > 0)
		{
			Invoke("ReceiveRewards", testRewardDelay);
		}

		HandleShowAdFinished(true);
	}

	/// <summary>
	/// Each call appends every configured reward again.
	/// </summary>
	void ReceiveRewards()
	{
		m_pendingTestRewards.AddRange(testRewards);
	}

	protected void Awake()
	{
		base.Awake();

		// Seeding from testCanShowVideo keeps the first Update from treating the startup value as
		// a change and firing AdLoaded.
		m_isVideoAvailable = testCanShowVideo;
	}

	/// <summary>
	/// Only a false-to-true change raises AdLoaded, with an empty zone id; turning video off just
	/// updates the cache.
	/// </summary>
	void Update()
	{
		if (testCanShowVideo != m_isVideoAvailable)
		{
			m_isVideoAvailable = testCanShowVideo;

			if (m_isVideoAvailable)
			{
				AdManager.HandleAdLoaded(string.Empty);
			}
		}
	}

	List<TestReward> m_pendingTestRewards = new List<TestReward>();
	bool m_isVideoAvailable;
}
