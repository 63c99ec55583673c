/*
 * The boot scene's platform part, as the game's prefabs would hold it: the online side
 * (OnlineManager, OnlineClient pointed at the start's server address, with the news and events
 * cache), analytics, the vendor SDK managers (Yodo1, KTPlay), the ad queue's test manager, the
 * test account for linking, the bundle manager, and the PlatformManager prefab that GameManager
 * creates with this platform's managers (store, notifications, replays, Android utilities).
 * The Java helper classes the scripts reach through AndroidJavaClass are registered here.
 */
using System.Collections.Generic;
using UnityEngine;

static partial class BootScene
{
	static partial void AddPlatform(Context ctx)
	{
		AndroidStandIns.AndroidJava.Register();

		ctx.ManagerPrefabs.Add(ctx.Prefab("OnlineManager", typeof(OnlineManager)));

		OnlineClient onlineClient = ctx.Prefab("OnlineClient", typeof(OnlineClient)).GetComponent<OnlineClient>();
		onlineClient.serverAddress = ctx.Settings.ServerAddress.TrimEnd('/');
		onlineClient.cacheSettings = new List<OnlineClient.CacheSettings>
		{
			new OnlineClient.CacheSettings { relativeUrlPath = "/news/combined", cacheDuration = 300f, cacheDurationStale = 86400f },
			new OnlineClient.CacheSettings { relativeUrlPath = "/scores/list/global", cacheDuration = 60f },
			new OnlineClient.CacheSettings { relativeUrlPath = "/scores/list/friends", cacheDuration = 60f },
		};
		ctx.ManagerPrefabs.Add(onlineClient.gameObject);

		OnlineAccount_Test account = ctx.Prefab("OnlineAccount_Test", typeof(OnlineAccount_Test)).GetComponent<OnlineAccount_Test>();
		account.accountType = "Test";
		account.displayName = "Test account";
		account.authenticateDelay = new FloatRange(0.5f, 0.5f);
		ctx.ManagerPrefabs.Add(account.gameObject);

		ctx.ManagerPrefabs.Add(ctx.Prefab("AnalyticsManager", typeof(AnalyticsManager_Test)));
		ctx.ManagerPrefabs.Add(ctx.Prefab("Yodo1SDKManager", typeof(Yodo1SDKManager)));
		ctx.ManagerPrefabs.Add(ctx.Prefab("KTManager", typeof(KTManager)));
		AdManager_Test adManager = ctx.Prefab("AdManager_Test", typeof(AdManager_Test)).GetComponent<AdManager_Test>();
		adManager.testRewards = new AdManager_Test.TestReward[0];
		ctx.ManagerPrefabs.Add(adManager.gameObject);
		ctx.ManagerPrefabs.Add(ctx.Prefab("BundleManager", typeof(BundleManager)));

		NotificationManager_Android notifications = ctx.Prefab("NotificationManager", typeof(NotificationManager_Android)).GetComponent<NotificationManager_Android>();
		notifications.projectNumber = "100000000001";

		PlatformManager platformManager = ctx.Prefab("PlatformManager", typeof(PlatformManager)).GetComponent<PlatformManager>();
		StoreManager_Android storeManager = ctx.Prefab("StoreManager", typeof(StoreManager_Android)).GetComponent<StoreManager_Android>();
		storeManager.storeUrl = "market://details?id=com.example.game";
		platformManager.platformManagerPrefabs = new GameObject[]
		{
			storeManager.gameObject,
			notifications.gameObject,
			ctx.Prefab("ReplayManager", typeof(MitaTra.ReplayManager_Test)),
			ctx.Prefab("AndroidUtilsManager", typeof(MitaTra.AndroidUtilsManager)),
		};
		ctx.GameManager.platformManagerPrefab = platformManager;
	}
}
