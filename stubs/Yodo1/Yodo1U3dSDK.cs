/*
 * Stand-in for the Yodo1 U3d SDK's entry point: it keeps the init config and the delegates the
 * game sets, so the other stand-ins (adverts, payment, account, share) answer through them.
 * A stand-in: there is no Yodo1 SDK off the device.
 */
using System;
using System.Collections.Generic;

public class Yodo1U3dInitConfig
{
	public string OpsAppKey;
	public string OpsRegionCode;
	public Yodo1U3dConstants.GameType GameType;
}

public class Yodo1U3dProductData
{
}

public class Yodo1U3dSDK
{
	static Yodo1U3dSDK s_instance = new Yodo1U3dSDK();

	public static Yodo1U3dSDK SharedInstance { get { return s_instance; } }

	/// <summary>The name of the object the SDK sends its callbacks to.</summary>
	public string sdkGameObjectName = "Yodo1U3dSDK";

	public static Yodo1U3dInitConfig InitConfig { get; private set; }

	internal static Action<Yodo1U3dConstants.AdEvent, int> RewardVideoDelegate;
	internal static Action<Yodo1U3dConstants.AdEvent> InterstitialAdDelegate;
	internal static Action<Yodo1U3dConstants.AdEvent> IapInterstitialAdDelegate;
	internal static Action<Yodo1U3dConstants.AdEvent> BannerdDelegate;
	internal static Action<Yodo1U3dConstants.AdEvent> SplashAdvertDelegate;
	internal static Action<bool, Yodo1U3dConstants.Yodo1SNSType> ShareDelegate;
	internal static Action<int, List<Yodo1U3dProductData>> RequestProductsInfoDelegate;
	internal static Action<int, List<Yodo1U3dProductData>> RestorePurchasesDelegate;
	internal static Action<int, List<Yodo1U3dProductData>> LossOrderIdPurchasesDelegate;
	internal static Action<Yodo1U3dConstants.PayStatus, string, string, Yodo1U3dConstants.PayType> PurchaseDelegate;
	internal static Action<int, Yodo1U3dUser> LoginDelegate;
	internal static Action<int> LogoutDelegate;
	internal static Action<bool> GameCenterLoginStatusDelegate;
	internal static Action<int, string, string> ICloudGetValueDelegate;

	public static void InitYodo1U3dSDK(Yodo1U3dInitConfig config)
	{
		InitConfig = config;
		UnityEngine.Debug.Log("[Yodo1 stand-in] init, game type " + config.GameType);
	}

	public static void setRewardVideoDelegate(Action<Yodo1U3dConstants.AdEvent, int> action) { RewardVideoDelegate = action; }
	public static void setInterstitialAdDelegate(Action<Yodo1U3dConstants.AdEvent> action) { InterstitialAdDelegate = action; }
	public static void setIapInterstitialAdDelegate(Action<Yodo1U3dConstants.AdEvent> action) { IapInterstitialAdDelegate = action; }
	public static void setBannerdDelegate(Action<Yodo1U3dConstants.AdEvent> action) { BannerdDelegate = action; }
	public static void setSplashAdvertDelegate(Action<Yodo1U3dConstants.AdEvent> action) { SplashAdvertDelegate = action; }
	public static void setShareDelegate(Action<bool, Yodo1U3dConstants.Yodo1SNSType> action) { ShareDelegate = action; }
	public static void setRequestProductsInfoDelegate(Action<int, List<Yodo1U3dProductData>> action) { RequestProductsInfoDelegate = action; }
	public static void setRestorePurchasesDelegate(Action<int, List<Yodo1U3dProductData>> action) { RestorePurchasesDelegate = action; }
	public static void setLossOrderIdPurchasesDelegate(Action<int, List<Yodo1U3dProductData>> action) { LossOrderIdPurchasesDelegate = action; }
	public static void setPurchaseDelegate(Action<Yodo1U3dConstants.PayStatus, string, string, Yodo1U3dConstants.PayType> action) { PurchaseDelegate = action; }
	public static void setLoginDelegate(Action<int, Yodo1U3dUser> action) { LoginDelegate = action; }
	public static void setLogoutDelegate(Action<int> action) { LogoutDelegate = action; }
	public static void setGameCenterLoginStatusDelegate(Action<bool> action) { GameCenterLoginStatusDelegate = action; }
	public static void setiCloudGetValueDelegate(Action<int, string, string> action) { ICloudGetValueDelegate = action; }
}
