/*
 * Connects the game to the Yodo1 Unity SDK. One MonoBehaviour instance registers the SDK callbacks
 * in Awake and reads remote on/off switches that decide which ads and payment paths the current
 * publish channel gets. The rest of the class is mostly static helpers for ads, payment, login,
 * sharing, redeem codes and analytics events. The static helpers reach per-instance state through
 * the static instance field set in Awake, so Awake must run before any of them. For a reward
 * video, ShowAdVideo records videoStatus, gates FREETOKEN requests, mutes audio and shows the
 * video; RewardVideoDelegate later restores audio and routes the result by that same videoStatus.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

using Yodo1JSON;


using System.Security.Cryptography;

public class Yodo1SDKManager : MonoBehaviour {
	/// <summary>
	/// Assigned in Awake. Static helpers such as ShowAdVideo and SwitchFullScreenAd dereference it,
	/// so calling them before Awake throws NullReferenceException.
	/// </summary>
	public static Yodo1SDKManager instance;
	
	/// <summary>
	/// Shared between the call that starts an ad and the SDK callback that reports it. A second
	/// ShowAdVideo or showInterstitialAd before the callback arrives overwrites it, and the
	/// callback then routes by the newer value.
	/// </summary>
	public static VideoStatus videoStatus;
	
	/// <summary>
	/// Overwritten by every GetformatTime(int) call, so it only holds the most recently formatted
	/// time.
	/// </summary>
	public string formatTime;
	bool isTimes;
	
	public bool SkipTrack = false;
	
	private const string ON_VALUE = "on";
	
	/* android only */
	public static bool isOpenThirdPay = false;
	
	public static string channelName = string.Empty;
	
	public const string EXIT_GAME_TRUE = "exit_game_true";
	
	public const string QQWechatLogin_SUCCESS = "success";
	
	
	//show ad evert time game started
	public bool isShowAd_LookALL = false;
	
	public const string SHOWADLOOK = "SHOWADLOOK";
	
	public const string SHOWADTIEMLOOK = "SHOWADTIEMLOOK";
	
	public const string SHOWADCOUNTLOOK = "SHOWADCOUNTLOOK";
	
	public const string SHOWADREWARDLOOK = "SHOWADREWARDLOOK";
	
	public bool isShowAd_Look = false;
	
	//show ad more often
	public bool isShowAdAll;
	
	public bool isShowAd_endALL;
	
	public bool isShowAd_IAPALL;
	
	public bool isShowAd_continueLoginALL;
	
	public const string SHOWAD = "SHOWAD";
	
	public const string SHOWADEND = "SHOWADEND";
	
	public const string SHOWADIAP = "SHOWADIAP";
	
	public const string SHOWADTIEM = "SHOWADTIEM";
	
	public const string SHOWADCONTINUELOGIN = "SHOWADCONTINUELOGIN";
	
	
	public bool m_isShowAd;
	public bool m_isShowAd_end;
	public bool m_isShowAd_IAP;
	public bool m_isShowAd_continueLogin;
	
	/// <summary>
	/// Final interstitial interval after Awake: the global SHOWADTIEM_ALL value, then replaced by a
	/// per-channel value when one exists.
	/// </summary>
	public float ShowAdTime = 10.0f;
	
	public Color darkColor = new Color(0.3764706f, 0.3764706f, 0.3764706f);
	public Color lightColor = new Color(1f, 1f, 1f);
	
	public const string CLOSECHANNELLIST = "CLOSECHANNELLIST";
	
	public const string CLOSECHANNELTHIRDPAY = "CLOSECHANNELTHIRDPAY";
	
	public string closeChannelList = string.Empty;
	
	public string SUPPORTTHIRDPAY = "SUPPORTTHIRDPAY";
	
	public static string ThirdDiscount;
	
	public const string THIRDDISCOUNT = "THIRDDISCOUNT";
	
	public const string PAYMENT_URL = "http://payment.api.example/payment/order/validate";
	
	//qq and Wechat login
	private bool mIsQQorWechatLogin = false;
	
	public delegate void LoginCallBack(string msg);
	
	public delegate void MissOrderCallBack();
	
	public static event Action<Yodo1U3dConstants.PayStatus> PurchaseCallBack;
	
	public static event LoginCallBack loginCallBack;
	
	public static event MissOrderCallBack missOrderCallBack;
	
	/// <summary>
	/// Remaining cool-down in seconds before another FREETOKEN video is allowed. -1 means no
	/// cool-down has started; DoCountDown lowers it to 0, and CheckCanWatchVideo refuses while it
	/// is above 0.
	/// </summary>
	int Interval_VideoTime = -1;
	
	public static bool isClickLoginOut = false;
	
	public ArrayList missOrder = null;
	
	
	//ios分享后回掉
	[System.Runtime.InteropServices.DllImport("__Internal")]
	private static extern void _savePhotoToAlbum(string imageName,string obj, string callbackMethod);
	
	//VerifyIAP
	[System.Runtime.InteropServices.DllImport("__Internal")]
	private static extern void _verifyIAP(string userID, string nickName, string orderID, string itemCode,string amount, 
	                                      string currencyCode, string trxReceipt,bool isSandBox, string appKey, string channelId,
	                                      string gameRegionCode, string GameObject, string method);
	private string Valdedor_APP_KEY = "YOUR_APP_KEY";
	private string GameRegionCode = "YOUR_REGION_CODE";
	
	private static string ShareURL = "http://www.skigame.example/games/ski-safari2/";
	
	/// <summary>
	/// RewardVideoDelegate has branches for BUFFER, DOUBLECOIN, RELIVE and FREETOKEN; any other
	/// value only gets the shared analytics and failure handling.
	/// </summary>
	public enum VideoStatus
	{
		RELIVE,
		DOUBLECOIN,
		CHANGEMISSION,
		BUFFER,
		FREETOKEN,
	}
	
	public enum PayType
	{
		Message,
		Other,
		Amigo,
		Trd,
	}
	
	public static PayType payType = PayType.Message;
	
	//参考AnalyticsConstants
	public enum EventKind
	{
		NONE,//仅有EventId的时候
		CLICK,
		CLICK_PURCHASE,
		PURCHASE_SUCCESS,
	};
	
	/// <summary>
	/// These defaults stay in effect when the remote switches are off or missing, or when the
	/// channel is closed.
	/// </summary>
	public int ShowAdTime_LookALL = 60;//onlinemode 次数间隔

	public int ShowAdCount_LookALL = 10;//onlinemode 总观看次数
	
	public int ShowAdReward_LookALL = 100;
	
	public int ShowAdTime_Look = 60;////onlinemode 次数间隔

	public int ShowAdCount_Look = 10;////onlinemode 总观看次数
	
	public int ShowAdReward_Look = 100;
	
	public float ShowAdTimeALL = 10.0f;

	void Awake () {
		instance = this;
		// The SDK is initialized before any other SDK call in this method, and delegates are
		// registered before the switch values are read.
		Yodo1U3dSDK.InitYodo1U3dSDK(new Yodo1U3dInitConfig(){OpsAppKey = Valdedor_APP_KEY, OpsRegionCode = GameRegionCode, GameType = Yodo1U3dConstants.GameType.OFFLINE});
		
		//离线统计的时候要提交设备id
		Yodo1U3dAccount.submitUser(new Yodo1U3dUser(){PlayedId = Yodo1U3dUtils.getDeviceId()});
		
		isTimes = true;
		
		Yodo1U3dSDK.setRewardVideoDelegate(RewardVideoDelegate);
		Yodo1U3dSDK.setInterstitialAdDelegate(InterstitialAdDelegate);
		Yodo1U3dSDK.setIapInterstitialAdDelegate(IapInterstitialAdDelegate);
		Yodo1U3dSDK.setBannerdDelegate(BannerdDelegate);
		Yodo1U3dSDK.setSplashAdvertDelegate(SplashAdvertDelegate);

		Yodo1U3dSDK.setShareDelegate(ShareDelegate);
		Yodo1U3dSDK.setRequestProductsInfoDelegate(RequestProductsInfoDelegate);
		Yodo1U3dSDK.setPurchaseDelegate(PurchaseDelegate);
		Yodo1U3dSDK.setLoginDelegate(LoginDelegate);
		Yodo1U3dSDK.setLogoutDelegate(LogoutDelegate);
		Yodo1U3dSDK.setRestorePurchasesDelegate(RestorePurchasesDelegate);
		Yodo1U3dSDK.setLossOrderIdPurchasesDelegate(LossOrderIdPurchasesDelegate);
		
		Yodo1U3dSDK.setGameCenterLoginStatusDelegate(GameCenterLoginStatusDelegate);
		Yodo1U3dSDK.setiCloudGetValueDelegate(iCloundGetValueDelegate);
		
		GetPayTypeList();


		#region init umeng data
		string switchValue = string.Empty;
		
		bool isCloseChannelList = false;

		// Remote comma-separated list of channel codes for which every ad switch below is forced
		// off.
		closeChannelList = GetWsitchByKeyValue(CLOSECHANNELLIST);
		
		channelName = Yodo1U3dUtils.GetPublishChannelCode ();
		// Two channel codes always buy through PayTypeChannel; see Pay.
		if (channelName.Equals("UC")||channelName.Equals("WANDOUJIA"))
		{
			isUseOtherPayForOneButton = true;
		}

		if (!string.IsNullOrEmpty(closeChannelList))
		{
			//如果渠道列表存在
			if (closeChannelList.Contains(","))
			{
				//如果是多个渠道
				string[] channelLIst = closeChannelList.Split(new char[]{','},(StringSplitOptions)0);
				if (channelLIst.Length>=1)
				{
					foreach (string cName in channelLIst)
					{
						if (cName.Equals(channelName))
						{
							isCloseChannelList = true;
							break;
						}
					}
				}
			}
			else
			{
				//如果是单个渠道
				if (closeChannelList.Equals(channelName))
				{
					isCloseChannelList = true;
				}
			}
		}
		
		// Each group below reads a global "_ALL" switch and, where present, a per-channel override
		// keyed by channelName.
		if (!isCloseChannelList)
		{
			//show ad evert time game started
			isShowAd_LookALL = GetSwitchByKey(SHOWADLOOK+"_ALL");
			if (isShowAd_LookALL)
			{
				switchValue =  GetWsitchByKeyValue(SHOWADTIEMLOOK+"_ALL");
				if (!string.IsNullOrEmpty(switchValue))
				{
					ShowAdTime_LookALL = int.Parse(switchValue);
				}
				else
				{
					ShowAdTime_LookALL = 60;
				}
				
				switchValue =  GetWsitchByKeyValue(SHOWADREWARDLOOK+"_ALL");
				if (!string.IsNullOrEmpty(switchValue))
				{
					ShowAdReward_LookALL = int.Parse(switchValue);
				}
				else
				{
					ShowAdReward_LookALL = 100;
				}
				
				switchValue =  GetWsitchByKeyValue(SHOWADCOUNTLOOK+"_ALL");
				if (!string.IsNullOrEmpty(switchValue))
				{
					ShowAdCount_LookALL = int.Parse(switchValue);
				}
				else
				{
					ShowAdCount_LookALL = 10;
				}
				
				// The rest of the class reads only the *_Look copies, so these assignments are
				// what make the remote values take effect.
				isShowAd_Look = isShowAd_LookALL;
				ShowAdTime_Look = ShowAdTime_LookALL;
				ShowAdReward_Look = ShowAdReward_LookALL;
				ShowAdCount_Look = ShowAdCount_LookALL;
			}
			
			// Global interval first, then the per-channel override. For example, SHOWADTIEM_ALL
			// "15" with a channel value of "5" gives ShowAdTime 5. float.Parse uses the current
			// culture.
			switchValue =  GetWsitchByKeyValue(SHOWADTIEM+"_ALL");
			if (!string.IsNullOrEmpty(switchValue))
			{
				ShowAdTimeALL = float.Parse(switchValue);
			}
			ShowAdTime = ShowAdTimeALL;
			
			
			//show ad more often
			switchValue = GetWsitchByKeyValue(SHOWADTIEM+"_"+channelName);
			if (!string.IsNullOrEmpty(switchValue))
			{
				ShowAdTime = float.Parse(switchValue);
			}

			// The same pattern repeats for the four interstitial flags. The global switch must be
			// "on", and a per-channel value of exactly "off" turns it off again; a per-channel
			// value can never turn on a flag that is globally off.
			isShowAdAll = GetSwitchByKey(SHOWAD+"_ALL");
			m_isShowAd = isShowAdAll;
			if (isShowAdAll)
			{
				switchValue =  GetWsitchByKeyValue(SHOWAD+"_"+channelName);
				if (!string.IsNullOrEmpty(switchValue))
				{
					if (switchValue.Equals("off"))
					{
						m_isShowAd = false;
					}
				}
			}
			
			isShowAd_endALL = GetSwitchByKey(SHOWADEND+"_ALL");
			m_isShowAd_end = isShowAd_endALL;
			if (isShowAd_endALL)
			{
				switchValue =  GetWsitchByKeyValue(SHOWADEND+"_"+channelName);
				if (!string.IsNullOrEmpty(switchValue))
				{
					if (switchValue.Equals("off"))
					{
						m_isShowAd_end = false;
					}
				}
			}
			
			isShowAd_IAPALL = GetSwitchByKey(SHOWADIAP+"_ALL");
			m_isShowAd_IAP = isShowAd_IAPALL;
			if (isShowAd_IAPALL)
			{
				switchValue =  GetWsitchByKeyValue(SHOWADIAP+"_"+channelName);
				if (!string.IsNullOrEmpty(switchValue))
				{
					if (switchValue.Equals("off"))
					{
						m_isShowAd_IAP = false;
					}
				}
			}
			
			isShowAd_continueLoginALL = GetSwitchByKey(SHOWADCONTINUELOGIN+"_ALL");
			m_isShowAd_continueLogin = isShowAd_continueLoginALL;
			if (isShowAd_continueLoginALL)
			{
				switchValue =  GetWsitchByKeyValue(SHOWADCONTINUELOGIN+"_"+channelName);
				if (!string.IsNullOrEmpty(switchValue))
				{
					if (switchValue.Equals("off"))
					{
						m_isShowAd_continueLogin = false;
					}
				}
			}
		}
		else
		{
			// A closed channel disables every ad flag, while the interval and reward numbers keep
			// their defaults.
			isShowAd_Look = false;
			m_isShowAd = false;
			m_isShowAd_end = false;
			m_isShowAd_IAP = false;
			m_isShowAd_continueLogin = false;
		}


		// Third-party payment is enabled by the global switch, then disabled again if channelName
		// appears in CLOSECHANNELTHIRDPAY, using the same matching as the closed ad list. The
		// early returns are safe because this is the last step of Awake.
		isOpenThirdPay = GetSwitchByKey(SUPPORTTHIRDPAY+"_ALL");
		if (isOpenThirdPay)
		{
			string closedtheirdpay = GetWsitchByKeyValue(CLOSECHANNELTHIRDPAY);
			if (string.IsNullOrEmpty(closedtheirdpay))
			{
				return;
			}
			else
			{
				//如果渠道列表存在
				if (closedtheirdpay.Contains(","))
				{
					//如果是多个渠道
					string[] channelLIst = closedtheirdpay.Split(new char[]{','},(StringSplitOptions)0);
					if (channelLIst.Length>=1)
					{
						foreach (string cName in channelLIst)
						{
							if (cName.Equals(channelName))
							{
								isOpenThirdPay = false;
								return;
							}
						}
					}
				}
				else
				{
					//如果是单个渠道
					if (closedtheirdpay.Equals(channelName))
					{
						isOpenThirdPay = false;
						return;
					}
				}
			}
		}
		#endregion
	}
	
	private void LogoutDelegate(int resultCode)
	{
	}

	private void LoginDelegate(int resultCode, Yodo1U3dUser user)
	{
	}
	
	/// <summary>
	/// Audio is restored here because ShowAdVideo muted it before showing the video. The failure
	/// popup is skipped for RELIVE, whose screen handles the unfinished case itself through its own
	/// callback.
	/// </summary>
	private void RewardVideoDelegate(Yodo1U3dConstants.AdEvent adEvent, int Reward){
		AudioListener.volume = 1;
		int rewardCount = Reward;
		EventWithSwitchScreenAndType((adEvent == Yodo1U3dConstants.AdEvent.AdEventFinish ? "VIDEO_WATCH_FINISHED" : "VIDEO_WATCH_NOFINISHED"), EventKind.NONE, string.Empty);
		if (adEvent != Yodo1U3dConstants.AdEvent.AdEventFinish && videoStatus!=VideoStatus.RELIVE)
		{
			GUIPiece.Get<GUIPiece_Reward>().changeMessageText(GUIUtils.GetTermTranslation("REWARD_VIDEO_FAIL"));
			GUIPiece.Get<GUIPiece_Reward>().Show(string.Empty);
			EventWithJson ("AD_STATE", "FAIL");
		}
		
		switch (videoStatus) {
		case VideoStatus.BUFFER:
			GUIPiece.Get<GUIPiece_Yodo1Video>().CallbackVedioReward (adEvent == Yodo1U3dConstants.AdEvent.AdEventFinish);
			break;
		case VideoStatus.DOUBLECOIN:
			GUIScreen.Get<GUIScreen_GameOver>().CallbackVedioReward (adEvent == Yodo1U3dConstants.AdEvent.AdEventFinish);
			break;
		case VideoStatus.RELIVE:
			GUIScreen.Get<GUIScreen_GameDead>().CallbackVedioReward (adEvent == Yodo1U3dConstants.AdEvent.AdEventFinish);
			break;
		
		case VideoStatus.FREETOKEN:
			if (adEvent == Yodo1U3dConstants.AdEvent.AdEventFinish)
			{
				// The token reward is the number of unlocked main missions times
				// ShowAdReward_Look; for example, 4 unlocked missions × 100 gives 400 tokens. Zero
				// unlocked missions gives 0.
				rewardCount = AdRewardCount();
				SaveGameManager.AddTokens(rewardCount);
				//统计
				Yodo1DataAnalytics.TalkingDataOnReward(rewardCount, "VIDEO_REWARD", Yodo1DataAnalytics.CurrencyType.TOKEN);

				// Starts the cool-down and counts this watch toward the daily limit that
				// CheckCanWatchVideo enforces.
				instance.resetVedioTimeInterval();
				instance.SetVideoWatchedCount();
				
				GUIPiece_GiftBagButton giftBagButton = GUIPiece.Get<GUIPiece_GiftBagButton>();
				if (giftBagButton)
				{
					Title_Button title_Button = giftBagButton.GetButton(GUIPiece_GiftBag.GiftType.videoAd);
					title_Button.ResetAdWatch();
					
				}
				
				EventWithJson("ADVIEW_REWARD_COUNT",string.Empty);
				
			}
			break;
		}
		
		// Recomputed from the same inputs, so the popup shows the same amount that was just
		// granted.
		if (adEvent == Yodo1U3dConstants.AdEvent.AdEventFinish && videoStatus==VideoStatus.FREETOKEN)
		{
			GUIPiece.Get<GUIPiece_VideoReward>().SetValue(AdRewardCount());
			GUIPiece.Get<GUIPiece_VideoReward>().Show(string.Empty);
		}
		
		// Runs for every outcome, saving whatever the branches above changed.
		SaveGameManager.Save();
	}
	
	/// <summary>
	/// Only the display event is handled. During FREETOKEN, showing an interstitial grants coins
	/// rather than tokens, with the same amount, cool-down and watch-count bookkeeping as the
	/// reward video.
	/// </summary>
	private void InterstitialAdDelegate(Yodo1U3dConstants.AdEvent adEvent){
		switch(adEvent)
		{
		case Yodo1U3dConstants.AdEvent.AdEventDisplay:
			if (videoStatus == VideoStatus.FREETOKEN)
			{
				int rewardCount = AdRewardCount();
				SaveGameManager.AddCoins(rewardCount);
				//统计
				Yodo1DataAnalytics.TalkingDataOnReward(rewardCount, "VIDEO_REWARD", Yodo1DataAnalytics.CurrencyType.COIN);
				
				instance.resetVedioTimeInterval();
				instance.SetVideoWatchedCount();
				
				GUIPiece_GiftBagButton giftBagButton = GUIPiece.Get<GUIPiece_GiftBagButton>();
				if (giftBagButton)
				{
					Title_Button title_Button = giftBagButton.GetButton(GUIPiece_GiftBag.GiftType.videoAd);
					title_Button.ResetAdWatch();
					
				}
				
				EventWithJson("ADVIEW_REWARD_COUNT",string.Empty);
				GUIPiece.Get<GUIPiece_VideoReward>().SetValue(AdRewardCount());
				GUIPiece.Get<GUIPiece_VideoReward>().Show(string.Empty);
				
				SaveGameManager.Save();
			}
			break;
		}
	}
	
	private void IapInterstitialAdDelegate(Yodo1U3dConstants.AdEvent adEvent){
	}
	
	private void BannerdDelegate(Yodo1U3dConstants.AdEvent adEvent){
	}
	
	private void SplashAdvertDelegate(Yodo1U3dConstants.AdEvent adEvent){
	}
	
	/// <summary>
	/// ShareCallback is invoked directly, so a handler must be assigned before a share is started.
	/// </summary>
	private void ShareDelegate(bool result, Yodo1U3dConstants.Yodo1SNSType shareType){
		ShareCallback.Invoke(result);
	}
	public System.Action<bool> ShareCallback;
	
	private void PurchaseDelegate(Yodo1U3dConstants.PayStatus status, string orderId, string productId, Yodo1U3dConstants.PayType payType)
	{
		// Subscribers are notified first; then, for a successful payment only, the SDK is told to
		// deliver the goods for orderId.
		PurchaseCallBack.Invoke(status);
		if (status == Yodo1U3dConstants.PayStatus.PaySuccess)
		{
			Yodo1U3dPayment.sendGoods(orderId);
		}
	}
	
	private void RequestProductsInfoDelegate(int resultCode, List<Yodo1U3dProductData> products){
		if(products!=null){
			foreach(Yodo1U3dProductData product in products){
			}
		}
	}
	private void RestorePurchasesDelegate(int resultCode, List<Yodo1U3dProductData> products){
		if(products!=null){
			foreach(Yodo1U3dProductData product in products){
			}
		}
	}
	
	private void LossOrderIdPurchasesDelegate(int resultCode, List<Yodo1U3dProductData> products){
		if(products!=null){
			foreach(Yodo1U3dProductData product in products){
			}
		}
	}
	
	private void GameCenterLoginStatusDelegate(bool available){
		if(available){
		}else{
		}
	}
	
	private void iCloundGetValueDelegate(int resultCode, string saveName, string saveValue){
	}
	
	private void GetPayTypeList()
	{
		List<Yodo1U3dConstants.PayType> payTypeList = Yodo1U3dPayment.getPayTypeList();
		if(payTypeList!=null&&payTypeList.Count>0){
			foreach(Yodo1U3dConstants.PayType payType in payTypeList)
			{
			}
		}
	}
	
	private void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg)
	{
	}
	
	private void testAnalytics()
	{
		string orderId = "orderidtest0001";
		Yodo1U3dAnalytics.onRechargeRequest(new Yodo1U3dDMPPay(){OrderId = orderId, Coin = 100, ProductId = "product001", ProductName = "测试商品", ProductPrice = 0.1, PayChannel = Yodo1U3dConstants.PayType.PayTypeSMS, CurrencyType = "CNY"});
		Yodo1U3dAnalytics.onRechargeSuccess(orderId);
		Yodo1U3dAnalytics.onPurchanseGamecoin("product001", 1, 100);
		Yodo1U3dAnalytics.onUseItem("product001", 1, 100);
		Yodo1U3dAnalytics.onGameReward(100, "测试", 1);
		string missionId = "mission01";
		Yodo1U3dAnalytics.missionBegin(missionId);
		Yodo1U3dAnalytics.missionCompleted(missionId);
		Yodo1U3dAnalytics.missionFailed(missionId, "error");
		Yodo1U3dAnalytics.setPlayerLevel(1);
	}
	
	//显示视频广告
	public static void ShowAdVideo(VideoStatus status)
	{
		// videoStatus is set before the gate so the SDK callback routes correctly; it stays
		// changed even when the gate below refuses.
		videoStatus = status;
		if (status == VideoStatus.FREETOKEN && !instance.CheckCanWatchVideo())
		{
			return;
		}
		
		if (HasAdVideo ())
		{
			// Muted only when a video is actually shown; RewardVideoDelegate sets the volume back
			// to 1.
			AudioListener.volume = 0;
			
			Yodo1U3dAdvert.showRewardVideo();
		}
		else{
			GUIPiece.Get<GUIPiece_Reward>().changeMessageText(GUIUtils.GetTermTranslation("NONE_VIDEO"));
			GUIPiece.Get<GUIPiece_Reward>().Show(string.Empty);
		}
	}
	
	/// <summary>
	/// Checks the daily remaining count first and then the cool-down. Each refusal shows its own
	/// message and returns false.
	/// </summary>
	public bool CheckCanWatchVideo() {
		string textResult = string.Empty;
		if (GetVideoWatchedCount()<=0)
		{
			textResult = GUIUtils.GetTermTranslation("NONE_VIDEO_ANDROID");
			GUIPiece.Get<GUIPiece_Reward>().changeMessageText(textResult);
			GUIPiece.Get<GUIPiece_Reward>().Show(string.Empty);
			return false;
		}
		
		if (instance.videoTimeInterval>0)
		{

			textResult = GUIUtils.GetTermTranslation("Time_Interval_Text_ANDROID");
			GUIPiece.Get<GUIPiece_Reward>().changeMessageText(textResult);
			GUIPiece.Get<GUIPiece_Reward>().Show(string.Empty);
			return false;
			
		}
		return true;
	}
	
	/// <summary>
	/// Returns how many watches remain today. When the stored timestamp has passed a day, the
	/// watched count resets and the limit is marked -1. Any limit at or below 0 is then refilled
	/// from ShowAdCount_Look. For example, a limit of 10 with 3 watched returns 7.
	/// </summary>
	public int GetVideoWatchedCount() {
		
		if (!string.IsNullOrEmpty(SaveGameManager.VideoCountKey) && GiftManager.Instance.IsPassDay(SaveGameManager.VideoCountKey))
		{
			SaveGameManager.HasWatchedVideoCount = 0;
			SaveGameManager.CanWatchVideoCount = -1;
		}
		
		if (SaveGameManager.CanWatchVideoCount <= 0)
		{
			SaveGameManager.CanWatchVideoCount = ShowAdCount_Look;
		}
		return SaveGameManager.CanWatchVideoCount-SaveGameManager.HasWatchedVideoCount;
	}

	/// <summary>
	/// Sets the counter back to ShowAdTime_Look seconds and starts a DoCountDown coroutine on this
	/// component.
	/// </summary>
	public void resetVedioTimeInterval()
	{
		Interval_VideoTime = ShowAdTime_Look;
		StartCoroutine (DoCountDown ());
	}
	
	public int videoTimeInterval
	{
		get
		{
			return Interval_VideoTime;
		}
	}
	
	private IEnumerator DoCountDown()
	{
		while (Interval_VideoTime>0)
		{
			yield return new WaitForSeconds(1f);
			Interval_VideoTime--;
		}
	}

	
	/// <summary>
	/// Decrements before each one-second wait and then updates the label, so the starting value is
	/// never displayed. For example, timer 3 shows 00:02, 00:01 and 00:00 one second apart, then
	/// runs action.
	/// </summary>
	private IEnumerator DoCountDown(UILabel label,int timer,Action action = null) {
		while (timer>=1)
		{
			timer--;
			yield return new WaitForSeconds(1f);
			label.text = GetformatTime(timer);
		}
		
		if (action!=null)
		{
			action.Invoke();
		}
	}
	
	/// <summary>
	/// Splits the value into value/60 and value%60, each padded to at least two digits. For
	/// example, 125 gives "02:05", and 6000 gives "100:00" because d2 sets only a minimum width.
	/// </summary>
	public string GetformatTime(int timer) {
		formatTime = string.Empty;
		int hour = timer/60;
		int second = timer%60;
		
		string hourTemp = hour.ToString("d2");
		string secondTemp = second.ToString("d2");
		
		formatTime += hourTemp;
		formatTime += ":";
		formatTime += secondTemp;
		
		return formatTime;
	}
	
	public void GetformatTime(UILabel label, int timer, Action action = null) {
		StartCoroutine(DoCountDown(label,timer,action));
	}
	
	public void SetVideoWatchedCount() {
		// This timestamp, written with the current culture, is the string GetVideoWatchedCount
		// later passes to IsPassDay.
		SaveGameManager.VideoCountKey = DateTime.Now.ToString();
		SaveGameManager.HasWatchedVideoCount += 1;

		SaveGameManager.Save();
	}
	
	public int GetVideoCount() {
		return ShowAdReward_Look;
	}
	
	public int AdRewardCount() {
		int videoCount = GetVideoCount();
		int unlockedMission = GetUnlockedMission();
		return unlockedMission*videoCount;
	}
	
	public int GetUnlockedMission() {
		int unlockedMission = 0;
		// When no MissionManager instance exists the count is 0, so AdRewardCount also returns 0.
		if (Singleton<MissionManager>.Instance != null)
		{
			foreach (Mission mission in Singleton<MissionManager>.Instance.mainMissions) {
				if (mission.Unlocked) {
					unlockedMission++;
				}
			}
		}
		return unlockedMission;
	}
	
	public static bool SwitchFullScreenAd() {
		return instance.isShowAd_Look;
	}
	
	public static bool IsOnlineMode() {
		// True only when the remote value is exactly "on"; a missing value becomes empty and gives
		// false.
		return GetUMOnlineParams("OnlineMode").Equals(ON_VALUE);
	}
	
	public static string ShowThirdDiscount() {
		return ThirdDiscount;
	}
	
	public static void showInterstitialAd(VideoStatus vidStatus = VideoStatus.RELIVE)
	{
		// videoStatus is recorded even when the method returns early. The gate uses isShowAd_Look,
		// not m_isShowAd.
		videoStatus = vidStatus;
		//CP no ad
		if (SaveGameManager.RemoveAd)
		{
			return;
		}
		
		if (!SwitchFullScreenAd())
		{
			return;
		}
		Yodo1U3dAdvert.ShowInterstitialAd();
	}
	
	public void CallbackAlbumDelegate(string result)
	{
	}
	
	public static void SaveSharePhotoToAlbum(string imageName)
	{
		// Calls the native function linked into the iOS build. The result comes back as a Unity
		// message to CallbackAlbumDelegate on this GameObject, found by its name.
		_savePhotoToAlbum (imageName,instance.gameObject.name,"CallbackAlbumDelegate");
	}
	
	/// <summary>
	/// Sends a one-entry parameter map of label to "1"; an empty label is replaced by "default".
	/// </summary>
	public static void EventWithJson(string eventId,string label = "") {
		if (string.IsNullOrEmpty(label))
		{
			label = "default";
		}
		Dictionary<string,string> param = new Dictionary<string, string>();
		param.Add(label,"1");
		
		Yodo1U3dAnalytics.customEvent (eventId, param);
	}
	
	public static void EventWithSwitchScreenAndType(string eventId,EventKind eventKind,string switchScreen)
	{
		string eventFinalName = string.Empty;
		string strSwitchScreen = string.Empty;
		if (!string.IsNullOrEmpty(switchScreen)){
			strSwitchScreen = "IN_"+switchScreen;
		}
		
		switch (eventKind)
		{
		case EventKind.CLICK:
			eventFinalName = eventId+"_CLICK"+strSwitchScreen;
			break;
		case EventKind.CLICK_PURCHASE:
			eventFinalName = eventId+"_CLICK_PURCHASE"+strSwitchScreen;
			break;
		case EventKind.PURCHASE_SUCCESS:
			eventFinalName = eventId+"_PURCHASE_SUCCESS"+strSwitchScreen;
			break;
		case EventKind.NONE:
			eventFinalName = eventId+strSwitchScreen;
			break;
		}
		EventWithJson (eventId);
	}
	
	public static bool CheckIfOtherPaytypeOnly(float MoneyCost)
	{
		// True only for one specific channel code, and only when the cost is 15 or more.
		return Yodo1U3dUtils.GetPublishChannelCode().Equals("XIAOMI") && MoneyCost >= 15f;
	}
	
	public static void QQAndWechatLogin(string logintype)
	{
		// int.Parse throws FormatException if logintype is not numeric.
		Yodo1U3dAccount.login (int.Parse(logintype), null);
		
	}
	public static void QQAndWechatLogout()
	{
		Yodo1U3dAccount.logout ();
	}
	
	public bool isQQorWechatLogin()
	{
		return mIsQQorWechatLogin;
	}
	
	/// <summary>
	/// msg is comma-separated and only its first field is checked. The login flag is set only on
	/// success, and the whole msg is forwarded to loginCallBack whatever the outcome.
	/// </summary>
	public void QQAndWechatLoginCallback(string msg)
	{
		string[] result = msg.Split(new char[]
		                            {
		                            	','
		                            },System.StringSplitOptions.None);
		if (result[0].Equals(QQWechatLogin_SUCCESS))
		{
			mIsQQorWechatLogin = true;
		}
		if (loginCallBack!=null)
		{
			loginCallBack.Invoke(msg);
		}
	}
	
	public static bool HasAdVideo()
	{
		// When no video is loaded, two analytics events are logged; the SDK is then queried again
		// for the return value.
		if (!Yodo1U3dAdvert.HasVideoAd())
		{
			EventWithSwitchScreenAndType("VIDEO_NORESOURCE", EventKind.NONE, string.Empty);
			EventWithJson ("AD_STATE", "NO_AD");
		}


			return Yodo1U3dAdvert.HasVideoAd();
	}
	
	/// <summary>
	/// Returns true at most once per day, on the very first call or once IsPassDay reports the
	/// stored timestamp as past. The timestamp is re-stamped and saved each time it returns true.
	/// </summary>
	public bool GetPromotionStatus() {
		if (string.IsNullOrEmpty(SaveGameManager.PromotionKey))
		{
			SaveGameManager.PromotionKey = DateTime.Now.ToString();
			SaveGameManager.Save();
			return true;
		}
		else
		{
			if (GiftManager.Instance.IsPassDay(SaveGameManager.PromotionKey))
			{
				SaveGameManager.PromotionKey = DateTime.Now.ToString();
				SaveGameManager.Save();
				return true;
			}
		}
		return false;
	}
	
	//分享类型判断
	public static bool IsInstalledWithType(Yodo1U3dConstants.Yodo1SNSType type)
	{
		return Yodo1U3dUtils.CheckSNSInstalledWithType(type);
	}
	
	//直接分享调用这个方法
	public static void PostStatus(string status, Yodo1U3dConstants.Yodo1SNSType snstype,string imageName, string appIcon)
	{
		
		Yodo1U3dUtils.Share (new Yodo1U3dShareInfo () {
			SNSType = snstype,
			Title = "滑雪大冒险2",
			Desc = status,
			Image = imageName,
			QrLogo = appIcon,
			QrText = "长按识别二维码 \n 求挑战！求带走！",
			Url = ShareURL,
			GameLogo = "sharelogo.png",
			GameLogoX = 0,
			QrTextX = 0,
			QrImageX = 0
		});
		
	}
	
	public static void ShowMoreGame()
	{
		Yodo1U3dUtils.ShowMoreGame ();
	}
	
	public static bool isSupportWechat()
	{
		if (channelName.Equals("TXWX")) {
			return true;	
		}else {
			return false;	
		}
	}
	
	public static void ShowLogin()
	{

		Yodo1U3dAccount.login(0,null);
	}
	public static bool ifShowLogin()
	{

		if (channelName.Equals("360")) {
			return true;
		}
		return false;
	}
	
	public static void VerifyIAP(string orderID, string itemCode,string amount, 
	                             string currencyCode, string trxReceipt)
	{
		
		bool isSandBox = false;
	}
	
	/// <summary>
	/// A null remote value becomes empty, so callers can call Equals on the result without a null
	/// check.
	/// </summary>
	public static string GetUMOnlineParams(string key)
	{
		string result = Yodo1U3dUtils.getConfigParams_Umeng(key);
		if (result == null)
		{
			return string.Empty;
		}
		return result;
	}
	
	public static bool isSupportThirdPay()
	{
		return isOpenThirdPay;
	}
	
	/// <summary>
	/// The remote value for "Redeem_Version_" plus the channel code selects a PlayerPrefs key. For
	/// example, "v3" gives the key "v3_Redeem_Version". A new remote value yields a new key, so the
	/// offer shows again until SetRedeemUsed marks that key.
	/// </summary>
	public static bool IfShowRedeem()
	{
		string redeemKey = "Redeem_Version_"+Yodo1U3dUtils.GetPublishChannelCode();
		string redeemCode = GetUMOnlineParams (redeemKey);
		if (string.IsNullOrEmpty (redeemCode)) {
			return false;	
		}
		
		redeemCode += "_Redeem_Version";
		if (PlayerPrefs.GetInt(redeemCode)>0)
		{
			return false;
		}
		return true;
	}
	
	public static void SetRedeemUsed()
	{
		string redeemKey = "Redeem_Version_"+Yodo1U3dUtils.GetPublishChannelCode();
		string redeemCode = GetUMOnlineParams (redeemKey);
		redeemCode += "_Redeem_Version";
		// Marks the current redeem version as used and saves PlayerPrefs immediately.
		PlayerPrefs.SetInt(redeemCode,1);
		PlayerPrefs.Save();
	}
	
	public static void AddRedeemReward()
	{
		string redeemKey = "Redeem_Reward_"+Yodo1U3dUtils.GetPublishChannelCode();
		string redeemCode = GetUMOnlineParams (redeemKey);
		// Each comma-separated entry is either "token_N", "coin_N" or an item id. For example,
		// "token_50,coin_200,hat" adds 50 tokens, 200 coins and the item "hat". The prefixes are
		// matched anywhere in the entry, and int.Parse throws if the rest is not numeric.
		string[] redeemRewardList = redeemCode.Split(new char[]{','});
		foreach(string reward in redeemRewardList)
		{
			if (reward.Contains("token_"))
			{
				//钻石
				string tokenCount = reward.Replace("token_", string.Empty);
				SaveGameManager.AddTokens(int.Parse(tokenCount));
			}
			else if (reward.Contains("coin_"))
			{
				//金币
				string coinCount = reward.Replace("coin_", string.Empty);
				SaveGameManager.AddCoins(int.Parse(coinCount));
			}
			else
			{
				//物品
				Item item = ItemManager.Instance.GetItem(reward);
				// Item ids not found by ItemManager are skipped.
				if (item!=null)
				{
					ShopValueManager.instance.AddItemRewards(item);
				}
			}
		}
	}
	
	public static bool isUseOPPO()
	{
		bool result = false;
		// Linear, case-sensitive search of channelName in the isOPPO list.
		foreach ( string channel in isOPPO){
			if (channelName.Equals(channel))
			{
				result = true;
				break;
			}
		}
		return result;
	}
	
	public static void showWarning()
	{
	}
	
	//获取切掉的订单
	public static void getMissOrder()
	{
	}
	
	//发货
	public static void sendGood(string oderid)
	{
		// Same delivery call that PurchaseDelegate makes after a successful payment.
		Yodo1U3dPayment.sendGoods(oderid);
	}
	
	public static bool getIsMusic()
	{
		return true;
	}
	
	public static bool isShowShare()
	{
		// False for three specific channel codes, true for every other channel.
		if (Yodo1U3dUtils.GetPublishChannelCode().Equals("360") || Yodo1U3dUtils.GetPublishChannelCode().Equals("MTHZ") || Yodo1U3dUtils.GetPublishChannelCode().Equals("Gionee"))
		{
			return false;
		}else{
			return true;
		}
	}
	public static string GetWsitchByKeyValue(string key)
	{
		string value = Yodo1U3dUtils.getConfigParams_Umeng(key);
		// Collapses both null and empty to empty, so callers only need a single IsNullOrEmpty
		// test.
		if (string.IsNullOrEmpty(value))
		{
			return string.Empty;
		}
		else
		{
			return value;
		}
	}
	
	public void ShowExitGame()
	{
		// Shows the SDK's exit flow, which reports its result to exitCallback.
		Yodo1U3dUtils.exit (this, new Yodo1U3dCallback.onResult(exitCallback));
		
	}
	
	private void exitCallback(string msg)
	{
		// The result is JSON with a "code" field, and only "1" quits the app. A missing "code" key
		// throws KeyNotFoundException.
		Dictionary<string, object> dic = (Dictionary<string, object>)Yodo1JSON.JSONObject.Deserialize(msg);
		string code = dic["code"].ToString();
		if (code.Equals("1"))
		{
			Application.Quit();
		}
	}
	
	/// <summary>
	/// Set in Awake for two channel codes and checked first by Pay.
	/// </summary>
	private static bool isUseOtherPayForOneButton = false;
	
	/// <summary>
	/// Chooses the payment type. Forced channels and payType Other use PayTypeChannel; every other
	/// case uses PayTypeSMS.
	/// </summary>
	public static void Pay(string _productId)
	{
		//如果支持全渠道，采用第三方计费
		if (isUseOtherPayForOneButton)
		{
			Yodo1U3dPayment.purchase(_productId,Yodo1U3dConstants.PayType.PayTypeChannel);
		}
		else
		{
			if (payType == Yodo1SDKManager.PayType.Other)
			{
				//如果是支付宝，银联，微信计费
				Yodo1U3dPayment.purchase(_productId,Yodo1U3dConstants.PayType.PayTypeChannel);
			}
			else
			{
				//支持其他所有渠道
				Yodo1U3dPayment.purchase(_productId,Yodo1U3dConstants.PayType.PayTypeSMS);
			}
		}
	}
	
	public static bool isShowMoreGame () 
	{
		return Yodo1U3dUtils.SwitchMoreGame();
	}
	
	/// <summary>
	/// Channel codes checked by isUseOPPO, matched exactly and case-sensitively.
	/// </summary>
	private static string[] isOPPO = new string[]{
		"WANDOUJIA",
		"ANZHI",
		"OPPO",
		"BDOFF91",
		"BDOFFDK",
		"BDYYZX",
		"BDOFFTB",
		"4399",
		"YOUKUTUDOU",
		"UC",
		"TXYYB",
		"TXDZZX",
		"TXYYSC",
		"TXNBQD2",
		"TXQQLLQ",
		"TXSJJL",
		"TXSP",
		"TXDZSD",
		"TXYXZX",
		"TXTMSZX",
		"TXTMSSD",
		"SSSRF",
		"SGSSJS",
		"SG",
		"SGSS",
		"SGLLQ",
		"SSYXDT",
		"AppChina",
		"YYC",
		"Valdedor",
		"PPSYY",
		"3533ALL",
		"PPTV",
		"YOUYI",
		"MPZS",
		"TTYXZX",
		"SYTX",
		"H2345",
		"Sohu",
		"JTSS",
		"FL",
		"NDUO",
		"Sina",
		"FX",
		"LEYU",
		"PC6",
		"ZYW",
		"LZ",
		"JiangY",
		"MTHZ",
		"KWYY",
		"BFYY",
		"CCYX",
		"ALY",
		"DDYXZX",
		"XYZS",
		"LeshiTV",
		"JLYX",
		"MUZHIWAN",
		"Dcn",
		"LQ",
		"NMZS",
		"3G",
		"MY",
		"TLT",
		"37SYou",
		"KG",
		"PP",
		"YW",
		"YW2",
		"YW3",
		"YW4",
		"YW5",
		"YW6",
		"ZCSX",
		"QMHL"
	};
	
	public static bool isSupportKT()
	{
		string result = Yodo1U3dUtils.getConfigParams_Umeng("SupportKT_"+channelName);
		// True only when the per-channel value "SupportKT_" plus channelName is exactly "on".
		if (string.Equals(ON_VALUE,result))
		{
			return true;
		}
		return false;
	}
	
	public static bool GetSwitchByKey(string key)
	{
		// Only the exact lowercase "on" counts as enabled; "ON", "true" or a missing value all
		// give false.
		string result = Yodo1U3dUtils.getConfigParams_Umeng(key);
		if (!string.IsNullOrEmpty(result))
		{
			if (result.Equals(ON_VALUE)){
				return true;
			}
		}
		return false;
	}
	
	public static bool isShowAd()
	{
		string type = string.Empty;
		// Two channel codes map to their own switch keys, and the result is true only when that
		// switch is exactly "on".
		if ("lenovo".Equals(channelName))
		{
			type = "SHOWAD_LENOVO";
		}
		else if ("Gionee".Equals(channelName))
		{
			type = "SHOWAD_JINLI";
		}
		string value = Yodo1U3dUtils.getConfigParams_Umeng(type);
		if (ON_VALUE.Equals(value)) {
			return true;
		}
		return false;
	}
}
