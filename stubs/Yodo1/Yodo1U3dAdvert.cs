/*
 * Stand-in for the Yodo1 advert SDK. A rewarded video is either available, and then viewed to
 * the end, or there is none; an interstitial is displayed and finished. Each answer goes through
 * the delegate the game set on Yodo1U3dSDK. A stand-in: no ad network is reached.
 */
using UnityEngine;

public class Yodo1U3dAdvert
{
	/// <summary>Whether the stand-in has a rewarded video to show (the host or a test may clear it).</summary>
	public static bool VideoAdAvailable = true;

	/// <summary>How many ads were shown, per kind (for the host's screen print and tests).</summary>
	public static int RewardVideosShown { get; private set; }
	public static int InterstitialsShown { get; private set; }

	public static bool HasVideoAd()
	{
		return VideoAdAvailable;
	}

	public static bool SwitchAdVideo()
	{
		return VideoAdAvailable;
	}

	public static void showRewardVideo()
	{
		if (Yodo1U3dSDK.RewardVideoDelegate == null)
		{
			return;
		}
		if (VideoAdAvailable)
		{
			RewardVideosShown++;
			Debug.Log("[Yodo1 stand-in] rewarded video viewed to the end");
		}
		else
		{
			Debug.Log("[Yodo1 stand-in] no rewarded video");
		}
		// The SDK answers once the video is over, on a later frame than the call.
		new GameObject("Yodo1 rewarded video").AddComponent<VideoPlayback>().finished = VideoAdAvailable;
	}

	class VideoPlayback : MonoBehaviour
	{
		public bool finished;

		void Update()
		{
			Destroy(gameObject);
			if (Yodo1U3dSDK.RewardVideoDelegate != null)
			{
				Yodo1U3dSDK.RewardVideoDelegate(finished ? Yodo1U3dConstants.AdEvent.AdEventFinish : Yodo1U3dConstants.AdEvent.AdEventClose, finished ? 1 : 0);
			}
		}
	}

	public static void ShowInterstitialAd()
	{
		InterstitialsShown++;
		Debug.Log("[Yodo1 stand-in] interstitial shown");
		if (Yodo1U3dSDK.InterstitialAdDelegate != null)
		{
			Yodo1U3dSDK.InterstitialAdDelegate(Yodo1U3dConstants.AdEvent.AdEventDisplay);
			Yodo1U3dSDK.InterstitialAdDelegate(Yodo1U3dConstants.AdEvent.AdEventFinish);
		}
	}
}
