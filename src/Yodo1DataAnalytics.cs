/*
 * Collects game-state analytics and forwards it to the Yodo1U3dAnalytics wrapper through static
 * helpers. Custom events go through AddBaseData, which attaches a snapshot of currencies, rank,
 * stars, counters, per-item purchase counts and cached mission high scores, before onSubmitTrack
 * sends them. Mission high scores are read from save data once and kept in a static cache. The
 * remaining methods map game actions (recharge, currency rewards, purchases, item use, mission
 * start/finish, video rewards) onto single wrapper calls, and some drop non-coin currencies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class Yodo1DataAnalytics : MonoBehaviour
{
    public enum CurrencyType { TOKEN, COIN };
    public enum VideoStatus
    {
        Video_ScreenTitle = 1,  //在标题界面看视频领取相应奖励
        Video_GameOver = 2,     //游戏游戏结束后看视频双倍关卡奖励
        Video_HubVersus = 3     //在 HubVersus 界面看视频获取相应奖励
    };

    public static CurrencyType currentType;
    public static VideoStatus videoStatus;

    /// <summary>
    /// Mission id to the score of leaderboard entry 0, filled lazily by InitMissionHighScore and
    /// not refreshed afterwards by this code.
    /// </summary>
    static Dictionary<string, int> s_missionHighScore = new Dictionary<string, int>();

    static void InitMissionHighScore()
    {
        foreach (var mission in Singleton<MissionManager>.Instance.mainMissions)
        {
            // Missions with an empty leaderboard get no key, so if every leaderboard is empty the
            // cache stays empty and is rescanned on each AddBaseData call.
            if (SaveGameManager.GetMisson(mission.MissionId).Leaderboard.EntryCount > 0)
            {
                s_missionHighScore[mission.MissionId] = SaveGameManager.GetMisson(mission.MissionId).Leaderboard.GetEntry(0).Score;
            }
        }
    }

    #region Extension

    /// <summary>
    /// Only saves properties under eventName; nothing is sent until onSubmitTrack is called for the
    /// same name, so callers must run this first.
    /// </summary>
    static void AddBaseData(string eventName)
    {
        Yodo1U3dAnalytics.onSaveTrack<int>(eventName, "Base_CoinCount", SaveGameManager.Coins);
        Yodo1U3dAnalytics.onSaveTrack<int>(eventName, "Base_TokenCount", SaveGameManager.Tokens);
        Yodo1U3dAnalytics.onSaveTrack<int>(eventName, "Base_Level", Singleton<RankManager>.Instance.CurrentRank);
        Yodo1U3dAnalytics.onSaveTrack<int>(eventName, "Base_StarCount", ChallengeManager.Instance.TotalCurrentStars);
        Yodo1U3dAnalytics.onSaveTrack<int>(eventName, "Base_GameCount", SaveGameManager.PlayGameCount);
        Yodo1U3dAnalytics.onSaveTrack<int>(eventName, "Base_ReliveTokenCount", SaveGameManager.ReliveTokenCount);
        Yodo1U3dAnalytics.onSaveTrack<int>(eventName, "Base_ReliveIAPCount", SaveGameManager.ReliveIAPCount);
        Yodo1U3dAnalytics.onSaveTrack<float>(eventName, "Base_IAPTotal", SaveGameManager.IAPTotal);

        Dictionary<string, int> countInfo = SaveGameManager.BuyItemInfo();
        {
            foreach (string key in countInfo.Keys)
            {
                // Item keys are prefixed, so an item key "X" becomes the property "Base_X".
                Yodo1U3dAnalytics.onSaveTrack<int>(eventName, "Base_" + key, countInfo[key]);
            }
        }

        if (s_missionHighScore.Count <= 0)
            InitMissionHighScore();

        foreach (string key in s_missionHighScore.Keys)
        {
            // For a mission id "M1" the property name is "Base_M1_HighScore".
            Yodo1U3dAnalytics.onSaveTrack<int>(eventName, "Base_" + key + "_HighScore", s_missionHighScore[key]);
        }
    }

    public static void TrackDplusEvent(string eventName)
    {
        AddBaseData(eventName);
        Yodo1U3dAnalytics.onSubmitTrack(eventName);
    }

    /// <summary>
    /// With a null property only the base data is submitted; caller keys are saved after the base
    /// keys for the same event.
    /// </summary>
    public static void TrackDplusEvent<T>(string eventName, Dictionary<string, T> property = null)
    {
        AddBaseData(eventName);
        if (property != null)
        {
            foreach (string key in property.Keys)
            {
                Yodo1U3dAnalytics.onSaveTrack<T>(eventName, key, property[key]);
            }
        }
        Yodo1U3dAnalytics.onSubmitTrack(eventName);
    }

    #endregion

    #region TalkingData

    #region 账号

    public static void TalkingDataSetAccountLevel(int level)
    {
        Yodo1U3dAnalytics.setPlayerLevel(level);
    }

    #endregion

    #region 充值

    public static void TalkingDataOnChargeRequest(string orderId, string iapId, double currencyAmount, double virtualCurrencyAmount, string productName, Yodo1U3dConstants.PayType payType)
    {
        // currencyAmount goes to ProductPrice and virtualCurrencyAmount to Coin, while the
        // currency code is always CNY whatever the purchase used.
        Yodo1U3dAnalytics.onRechargeRequest(new Yodo1U3dDMPPay()
        {
            OrderId = orderId,       //  string Y   订单唯一Id
            Coin = virtualCurrencyAmount,           //  Y   购买商品所使用的虚拟币数量
            ProductId = iapId,    //  N   
            ProductName = productName,      //  N   描述商品
            ProductPrice = currencyAmount,      //  Double  N   商品的价格
            PayChannel = payType,      //  null    N   所用的支付类型
            CurrencyType = "CNY",     //  string  Y   CNY：人民币, JPY：日元，   USD：美元，  EUR：欧元，  HKD：港币，  KRW：韩币
        });
    }

    public static void TalkingDataOnChargeSuccess(string orderId)
    {
        Yodo1U3dAnalytics.onRechargeSuccess(orderId);
    }

    public static void TalkingDataOnReward(double virtualCurrencyAmount, string reason, CurrencyType currency)
    {
        // Only COIN rewards are forwarded; TOKEN rewards produce no call.
        if (currency == CurrencyType.COIN)
        {
            Yodo1U3dAnalytics.onGameReward(virtualCurrencyAmount, reason, 1);
        }
    }

    public static void TalkingDataOnPurchase(string item, int number, double price, CurrencyType currency)
    {
        // As with rewards, purchases in TOKEN are not reported.
        if (currency == CurrencyType.COIN)
        {
            Yodo1U3dAnalytics.onPurchanseGamecoin(item, number, price);
        }
    }

    public static void TalkingDataOnUse(string item, int number, int coin)
    {
        Yodo1U3dAnalytics.onUseItem(item, number, coin);
    }

    public static void TalkingDataOnBegin(string missionId)
    {
        Yodo1U3dAnalytics.missionBegin(missionId);
    }

    public static void TalkingDataCompleted(string missionId)
    {
        Yodo1U3dAnalytics.missionCompleted(missionId);
    }

    public static void TalkingDataOnFailed(string missionId, string cause)
    {
        Yodo1U3dAnalytics.missionFailed(missionId, cause);
    }

    /// <summary>
    /// 视频获取金币和钻石
    /// </summary>
    /// <param name="reward">视频获取金币或者钻石的数量</param>
    /// <param name="rewardType">奖励类型(金币和钻石)</param>
    /// <param name="type">视频事件</param>
    public static void TalkingDataVideoReward(int reward, string rewardType, VideoStatus type, CurrencyType currency)
    {
        switch (type)
        {
            case VideoStatus.Video_ScreenTitle:

                // The reason depends on which hub screen is open, checked in order versus, shop,
                // main missions; the first open one wins and if none is open nothing is tracked.
                // With rewardType "COIN" and the shop open, the reason is "SHOP_COINREWARD", with
                // no separator before REWARD.
                if (GUIScreen.Get<GUIScreen_HubVersus>().IsOpen)
                {
                    TalkingDataOnReward(reward, "BATTLE_" + rewardType + "REWARD", currency);
                }
                else if (GUIScreen.Get<GUIScreen_HubShop>().IsOpen)
                {
                    TalkingDataOnReward(reward, "SHOP_" + rewardType + "REWARD", currency);
                }
                else if (GUIScreen.Get<GUIScreen_HubMainMissions>().IsOpen)
                {
                    TalkingDataOnReward(reward, "WORLD_" + rewardType + "REWARD", currency);
                }
                break;

            case VideoStatus.Video_GameOver:
                // Ignores rewardType and the currency argument and always passes COIN, so this
                // case is always forwarded.
                TalkingDataOnReward(reward, "GAMEOVER_DOUBLECOIN_REWARD", CurrencyType.COIN);
                break;

            case VideoStatus.Video_HubVersus:
                // Passes the caller's currency through, so a TOKEN reward here is dropped by
                // TalkingDataOnReward.
                TalkingDataOnReward(reward, "PVP_" + rewardType + "REWARD", currency);
                break;

        }

    }

    #endregion

    #endregion
}
