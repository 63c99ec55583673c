/*
 * Collects the string keys for remotely controlled switches and parameters, plus one local number
 * for the rating prompt. Callers pass a key to GetSwitchByKey, which forwards it to
 * Yodo1SDKManager. The section comments group the keys into GUI-provided systems, operations
 * platform switches and operations platform parameters. The class holds no state.
 */
using UnityEngine;

public class UmengOnlineConfig
{

    //=================================下面数据建议不要该动================
    private const string ON_VALUE = "on";
    //==================================GUI提供的系统========================
    public const int MinRunsSinceLastRating = 2;//最小的依次游戏时才弹出好评
    /// <summary>
    /// Each value is the exact key name read remotely, so changing a string changes which remote
    /// setting is read even if the constant's name stays the same.
    /// </summary>
    public const string SWITCH_RATING = "Rating_Switch";//推荐好评的开关
    public const string RATING_MinRunsSinceLastRating = "RATING_MinRunsSinceLastRating";//最小的依次游戏时才弹出好评
    public const string SWITCH_VIDEO_AD_ALL = "VideoAd_All";//全都用广告
    public const string SWITCH_KT_NOTIFICATION_ROUND4 = "KT_Notification_round4";//kt后台第4轮开启（负责每四轮弹出）
    public const string SWITCH_KT_NOTIFICATION_DAY_ONCE = "KT_Notification_day_once";//KT_Notification_day_once  弹窗频率1次/天
    public const string SWITCH_COMMUNITY = "Yodo1SDK_KTPlay";//社区入口
    public const string SWITCH_MORE = "Yodo1SDK_GMG";//更多游戏入口
    /// <summary>
    /// This has the same value as SHOW_KT_REDEMPTION, so both constants read one remote setting.
    /// </summary>
    public const string SWITCH_KT_REDEMPTION = "KT_REDEMPTION";//兑换码功能激活
    public const string SNS_Share_Reward = "SNS_ShareReward";//是否开启SNS分享奖励
    public const string AdVideo_Reward_Type = "AdVideoRewardType";
    public const string SWITCH_ShowVideo_Reward = "IsShowReward";//是否展示广告奖励界面(600)
    public const string SWITCH_SNS = "Switch_SNS";//社交分享
    public const string SWITCH_GMG_OPEN_INTERVAL = "Yodo1SDK_GMG_Interval";//更多游戏开启n次后才能弹出
    public const string SWITCH_GMG_FORCEPOP = "Yodo1SDK_GMG_FORCEPOP";//更多游戏开启FORCE弹出
    public const string Interstital_Interval_Count = "Interstital_Interval_Count";//弹出插屏间隔次数
    public const string Interval_AdVideo_Time = "Interval_AdVideo_Time";//弹出视频广告间隔时间

    //广告召回兑换功能使用测试参数
    /// <summary>
    /// 主界面兑换入口是否打开
    /// </summary>
    public const string KT_REDEMPT_HOME = "KT_REDEMPT_HOME";
    /// <summary>
    /// 快闻入口是否打开
    /// </summary>
    public const string KUAIWEN_SHOW = "KUAIWEN_SHOW";
    /// <summary>
    /// 社区是否打开
    /// </summary>
    public const string SHOW_KT_COMMUNITY = "KT_COMMUNITY";
    /// <summary>
    /// 后台是否打开
    /// </summary>
    public const string SHOW_KT_NOTIFICATION_DAY_ONCE = "KT_NOTIFICATION";
    /// <summary>
    /// 兑换码功能总开关
    /// </summary>
    public const string SHOW_KT_REDEMPTION = "KT_REDEMPTION";
    /// <summary>
    /// 代言人优惠开关
    /// </summary>
    public const string SHOW_PAY_DISCOUNT = "PAY_DISCOUNT";

    /// <summary>
    /// A separate redemption key, listed alongside the redemption test keys above.
    /// </summary>
    public const string SHOW_KT_REDEMPTION_TXWX = "KT_REDEMPTION_TXWX";
    //GUI提供的系统END
    //========================运营平台控制的开关=========================

    public const string SWITCH_Nobility_Gift = "SWITCH_Nobility_Gift"; // 是否开启贵族价值包限时促销
    public const string SWITCH_Map_Gift = "SWITCH_Map_Gift"; //是否开启地图价值包


	/// <summary>
	/// Keys for the interstitial switch, its trigger count and the full-screen ad count.
	/// </summary>
	public const string KT_InterstitialNotification = "KT_InterstitialNotification";//开启关闭插屏
	public const string KT_InterstitialCount = "KT_InterstitialCount";//插屏触发次数
	public const string FullScreenAd = "FullScreenAd";//全屏ad次数

	/// <summary>
	/// These keys cover the push settings for items and maps.
	/// </summary>
	public const string PushItemGameCountRequired = "PushItemGameCountRequired";//推送物品游戏次数
	public const string PushItemSwitch = "PushItemSwitch";//开启推送物品开关
	public const string PushMapSwitch = "PushMapSwitch";//开启推送地图开关

	public const string GetNobilityGiftPrice = "GetNobilityGiftPrice";//贵族物品推送价格
	public const string GetCurrentGift = "GetCurrentGift";//获取当前推送的物品种类

	public const string DelayPushTime = "DelayPushTime";//推送本地物品时间

    public const string SWITCH_PUSH_GIFT = "SWITCH_PUSH_GIFT";//推送物品开关
    public const string SWITCH_OPEN_LUCKYVIEW = "SWITCH_OPEN_LUCKYVIEW";//开启回归步步惊喜开关 1是开启
    public const string LUCKYVIEW_VIDEO_COUNT = "LUCKYVIEW_VIDEO_COUNT";//步步惊喜可观看视频的次数

    //运营平台控制的开关END
    //=================================运营平台设置的参数=========================
    public const string CANWATCHVIDEOCOUNT = "CANWATCHVIDEOCOUNT";//可观看视频的广告数
    public const string ADVIDEO_REWARD_COUNT = "ADVIDEO_REWARD_COUNT";//可观看视频的数量
	/// <summary>
	/// If passed to ShopValueManager.GetDataFromItemName, "ITEM_PRODUCT_DAILY_GIFT" lowercases to a
	/// string containing "gift" and goes to the gift list. The collection strings below match
	/// "collection" instead.
	/// </summary>
	public const string ITEM_GIFT_NEWSPURT = "ITEM_GIFT_NEWSPURT"; //新手福利包大 ITEM_PRODUCT_NEWSPURT_GIFT
	public const string ITEM_GIFT_DAILY = "ITEM_PRODUCT_DAILY_GIFT"; //每日大礼包
	public const string ITEM_GIFT_MAP = "ITEM_PRODUCT_MAP_GIFT"; //地图主题礼包
	public const string ITEM_GIFT_NEWYEAR = "ITEM_PRODUCT_NEWYEAR_GIFT"; //新年价值包
    public const string ITEM_GIFT_NOBILITY = "ITEM_PRODUCT_NOBILITY_GIFT"; //贵族价值包

    public const string ITEM_COLLECTION_HALLOWEEN = "ITEM_COLLECTION_HALLOWEEN"; //万圣节道具套装
    public const string ITEM_COLLECTION_XMAS = "ITEM_COLLECTION_XMAS"; //圣诞节道具套装

    public const string ITEM_GIFT_SIXONE = "ITEM_GIFT_SIXONE"; //首充666元ITEM_PRODUCT_SIXONE_GIFT
    public const string ITEM_GIFT_SEVENCOLOR = "ITEM_GIFT_SEVENCOLOR"; //首充770元    ITEM_PRODUCT_SEVENCOLOR_GIFT

    public const string EVENT_REWARD = "EVENT_REWARD"; //事件池配置
    public const string GIFTLIST_ORDER = "GIFTLIST_ORDER"; //礼包在商店出现的顺序


 
    /// <summary>
    /// Key for the online work mode setting.
    /// </summary>
    public const string OnlineMode = "OnlineMode";//online work mode

    public const string PUSH_DEAD = "PUSH_DEAD";//死亡死亡
    public const string PUSH_TITLE = "PUSH_TITLE";//菜单
    public const string PUSH_STARTGAME = "PUSH_STARTGAME";//开始时间

    /// <summary>
    /// Keys for the gift corner bar settings.
    /// </summary>
    public const string GIFT_CORNER_BAR_1 = "GIFT_CORNER_BAR_1";//新手典藏礼包首充
    public const string GIFT_CORNER_BAR_3 = "GIFT_CORNER_BAR_3";//超值优惠礼包首充
    public const string GIFT_CORNER_BAR_SPRING = "GIFT_CORNER_BAR_SPRING";//春节礼包

    //运营平台

    public static bool GetSwitchByKey(string key)
    {
        // Returns whatever Yodo1SDKManager reports for the key; no default or caching is applied
        // here.
        return Yodo1SDKManager.GetSwitchByKey(key);
    }

  

  

    /// <summary>
    /// The body has no statements, so calling it has no effect.
    /// </summary>
    public static void debugPrint()
    {
       
    }
}
