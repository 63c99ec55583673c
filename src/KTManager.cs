/*
 * Connects the KTPlay community SDK to the game. When the component starts, it registers callbacks
 * that pause and restore music around the KTPlay view. Other callbacks credit rewards dispatched
 * by KTPlay into SaveGameManager and route deep-link strings to hub screens, shop items or the
 * gift list. Awake stores the component in the static Instance, while the static methods open the
 * KTPlay view, the redemption view or an interstitial notification without needing that instance.
 * The appear and disappear callbacks share the static MusicEnable flag, so music goes back to the
 * state it had when the view opened.
 */
using UnityEngine;

#pragma warning disable 414
public class KTManager : MonoBehaviour
{
    public static KTManager Instance;
    /// <summary>
    /// Unity's library name for native code linked into the app itself, as used with DllImport on
    /// iOS.
    /// </summary>
    public const string LIB_NAME = "__Internal";

    /// <summary>
    /// Holds the music state captured when the KTPlay view appears. It starts false, so a disappear
    /// callback with no earlier appear calls PauseMusic(true).
    /// </summary>
    private static bool MusicEnable;

    /// <summary>
    /// The deep-link callback compares these names by exact string equality, so "shoptoken" and
    /// "shoptoken1" never match each other and the order of the checks does not matter.
    /// </summary>
    private class DeepLinkName
    {
        public static string Share = "share";
        public static string PVP = "pvp";
        public static string Shop = "shop";
        public static string Coin = "shoptoken";
        public static string Token1 = "shoptoken1";
        public static string Token2 = "shoptoken2";
        public static string Token5 = "shoptoken5";
        public static string Bruce = "bruce";
        public static string BruceBoard = "bruce_board";
        public static string GiftNobility = "Gift_30";//天界至尊礼包
        public static string GiftFresh = "Gift_1";//新人优惠礼包
        public static string ToHalloween = "Map_Halloween";//万圣节赛季
        public static string ShowGiftList = "PushGiftView";//弹出礼包列表
        public static string ShowMapGift = "Item_Product_Map_Gift";//弹出地图礼包介绍
        public static string ShowHalloweenGift = "Item_Collection_Halloween";//万圣节赛季节日礼包入口
        public static string ShowXmasGift = "Item_Collection_Xmas";//圣诞节赛季节日礼包入口
        public static string ShowNewYearGift = "Item_Product_NewYear_gift";
        public static string Weixin = "weixin";//唤醒微信
    }
    private void Start()
    {
        // Records whether music was on before pausing it, so the disappear callback below can put
        // it back.
        KTPlay.SetViewDidAppearDelegate(() =>
        {
            MusicEnable = SoundManager.Instance.MusicEnabled;
            SoundManager.Instance.PauseMusic(true);
        });
        KTPlay.SetViewDidDisappearDelegate(() =>
        {
            // Passes the negation, so music resumes only if it was enabled when the view appeared.
            SoundManager.Instance.PauseMusic(!MusicEnable);
        });
        // Credits each dispatched item according to its typeId. The loop bound is read once before
        // the first item, and values go through Convert.ToInt32, so a value that can't be
        // converted throws.
        KTPlay.SetDidDispatchRewardsDelegate((reward) =>
        {
            for (int i = reward.items.Count, n = 0; n < i; n++)
            {
                KTPlayRewardsItem rewardsItem = (KTPlayRewardsItem)reward.items[n];
                if (rewardsItem.typeId.Equals("coins"))
                {
                    SaveGameManager.AddCoins(System.Convert.ToInt32(rewardsItem.value), string.Empty);
                }
                else if (rewardsItem.typeId.Equals("tokens"))
                {
                    SaveGameManager.AddTokens(System.Convert.ToInt32(rewardsItem.value), string.Empty);
                    // Token rewards are reported to analytics twice, once under a token-specific
                    // label and once under the general KT label.
                    Yodo1DataAnalytics.TalkingDataOnReward(System.Convert.ToInt32(rewardsItem.value), "KT_TOKEN_REWARD", Yodo1DataAnalytics.CurrencyType.TOKEN);
                    Yodo1DataAnalytics.TalkingDataOnReward(System.Convert.ToInt32(rewardsItem.value), "KT_REWARD", Yodo1DataAnalytics.CurrencyType.TOKEN);
                }
                else if (rewardsItem.typeId.Equals("wechat_gift"))
                {
                    // The WeChat gift always grants 1000 coins and 50 tokens, whatever the item's
                    // value; that value is used only in the analytics report.
                    SaveGameManager.AddCoins(1000, string.Empty);
                    SaveGameManager.AddTokens(50, string.Empty);
                    Yodo1DataAnalytics.TalkingDataOnReward(System.Convert.ToInt32(rewardsItem.value), "REDEEM_REWARD", Yodo1DataAnalytics.CurrencyType.TOKEN);
                    // Flags the redemption as used only after the coins and tokens have been
                    // credited.
                    SaveGameManager.KTRedempUsed = true;
                    Yodo1SDKManager.EventWithJson("WEICHAT_REDEEM_SECESS", "1");
                }
                else if (rewardsItem.typeId.Equals("remove_ad"))
                {
                    // Saves straight away after setting the flag, unlike the other branches shown
                    // here.
                    SaveGameManager.RemoveAd = true;
                    SaveGameManager.Save();
                }
                else
                {
                    // Any other typeId is passed to AddRewardItem as an item id, with the
                    // converted value as the count.
                    SaveGameManager.AddRewardItem(rewardsItem.typeId, System.Convert.ToInt32(rewardsItem.value), string.Empty);
                }
            }
        });
        KTPlay.SetActivityStatusChangedDelegate((bool hasActivityStatus) =>
        {
            KTPlayExample.Log("[------Unity------] SetActivityStatusChangedDelegate, hasActivityStatus = " + hasActivityStatus);
        });
        KTPlay.SetAvailabilityChangedDelegate((bool isEnbled) =>
        {
            KTPlayExample.Log("[------Unity------] SetAvailabilityChangedDelegate, isEnbled = " + isEnbled);
        });
        // Maps a deep-link string to a destination. Shop links first transition to the shop screen
        // and then select a product by its item key, and a string that matches no name does
        // nothing.
        KTPlay.SetDeepLinkDelegate((linkScheme) =>
        {
            if (linkScheme.Equals(DeepLinkName.Share))
            {
                GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(GUIScreen.Get<GUIScreen_HubPhotos>(), "photos", false, false);
            }
            else if (linkScheme.Equals(DeepLinkName.PVP))
            {
                GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(GUIScreen.Get<GUIScreen_HubVersus>(), "versus", false, false);
            }
            else if (linkScheme.Equals(DeepLinkName.Shop))
            {
                GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(GUIScreen.Get<GUIScreen_HubShop>(), "shop", false, false);
            }
            else if (linkScheme.Equals(DeepLinkName.Coin))
            {
                GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(GUIScreen.Get<GUIScreen_HubShop>(), "shop", false, false);
                GUIScreen_HubShop.GoToItem("Item_Product_CoinPack3");
            }
            else if (linkScheme.Equals(DeepLinkName.Token2))
            {
                GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(GUIScreen.Get<GUIScreen_HubShop>(), "shop", false, false);
                GUIScreen_HubShop.GoToItem("Item_Product_TokenPack2");
            }
            else if (linkScheme.Equals(DeepLinkName.Token5))
            {
                GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(GUIScreen.Get<GUIScreen_HubShop>(), "shop", false, false);
                GUIScreen_HubShop.GoToItem("Item_Product_TokenPack5");
            }
            else if (linkScheme.Equals(DeepLinkName.Bruce))
            {
                GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(GUIScreen.Get<GUIScreen_HubShop>(), "shop", false, false);
                GUIScreen_HubShop.GoToItem("Item_Costume_Bruce");
            }
            else if (linkScheme.Equals(DeepLinkName.BruceBoard))
            {
                GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(GUIScreen.Get<GUIScreen_HubShop>(), "shop", false, false);
                GUIScreen_HubShop.GoToItem("Item_Equipment_Snowboard_Bruce");
            }
            else if (linkScheme.Equals(DeepLinkName.GiftNobility))
            {
                // Both gift names open the same gift list with the "KT" argument.
                GUIPiece.Get<GUIPiece_GiftList>().Show("KT");
            }
            else if (linkScheme.Equals(DeepLinkName.GiftFresh))
            {
                GUIPiece.Get<GUIPiece_GiftList>().Show("KT");

            }
            else if (linkScheme.Equals(DeepLinkName.Token1))
            {
                GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(GUIScreen.Get<GUIScreen_HubShop>(), "shop", false, false);
                GUIScreen_HubShop.GoToItem("Item_Product_TokenPack1");
            }
            else if (linkScheme.Equals(DeepLinkName.ShowGiftList))
            {
                GUIPiece.Get<GUIPiece_GiftList>().Show("KT");
            }
            else if (linkScheme.Equals(DeepLinkName.ShowMapGift) ||
                     linkScheme.Equals(DeepLinkName.ShowHalloweenGift) ||
                     linkScheme.Equals(DeepLinkName.ShowXmasGift) ||
                     linkScheme.Equals(DeepLinkName.ShowNewYearGift))
            {
                // All four gift-entry names show the same gift list as the other gift links.
                GUIPiece.Get<GUIPiece_GiftList>().Show("KT");
            }
            else if (linkScheme.Equals(DeepLinkName.Weixin))
            {
                // Opens the WeChat app through its URL scheme.
                Application.OpenURL("wechat://");
            }

        });
        KTAccountManager.SetLoginStatusChangeDelegate((isLoggedIn, user) =>
        {
        });
        KTPlay.SetSoundStartDelegate(() =>
        {
        });
        KTPlay.SetSoundStopDelegate(() =>
        {
        });
    }

    /// <summary>
    /// Stores this component as the static Instance; if several exist, the last one to wake is
    /// kept.
    /// </summary>
    void Awake()
    {
        Instance = this;
    }

    static public int TryShowInterstitialNotificationCount = 0;
    
    /// <summary>
    /// Shows the "day1" interstitial only when the KT_InterstitialNotification online switch is on
    /// and the saved play count has reached a threshold read from the online params.
    /// </summary>
    public static void ShowKTAd()
    {
        if (UmengOnlineConfig.GetSwitchByKey("KT_InterstitialNotification"))
        {
            // The threshold defaults to 5. int.Parse throws on a missing or non-numeric param and
            // the catch falls back to 5, so "8" gives 8 but "" gives 5.
            int count = 5;
            string UMOnlineCount = Yodo1SDKManager.GetUMOnlineParams("KT_InterstitialCount");
            try
            {
                count = int.Parse(UMOnlineCount);
            }
            catch (System.Exception)
            {
                count = 5;
            }
            // With a count of 5, the notification is requested on any call once five games are
            // recorded, not just the first one.
            if (SaveGameManager.PlayGameCount >= count)
            {
                KTPlay.ShowInterstitialNotification("day1", (interstitialID, interstialNotificationEvent) => {

                    // Each listed event is received and no action is taken.
                    switch (interstialNotificationEvent)
                    {
                        case KTPlay.KTInterstialNotificationEvent.InterstitialNotificationWillAppear:
                            break;
                        case KTPlay.KTInterstialNotificationEvent.InterstitialNotificationDidCancel:
                            break;
                        case KTPlay.KTInterstialNotificationEvent.InterstitialNotificationDidFinish:
                            break;
                    }
                });
            }
        }
    }

    /// <summary>
    /// Opens the main KTPlay view.
    /// </summary>
    public static void ShowKT()
    {
        KTPlay.Show();
    }

    /// <summary>
    /// Opens the KTPlay redemption view, whose rewards come back through the dispatch callback
    /// registered in Start.
    /// </summary>
    public static void ShowRedemptionView()
    {
        KTPlay.ShowRedemptionView();
    }
}
