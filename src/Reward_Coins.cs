/*
 * Adds a fixed amount of coins to the save and reports it to analytics as a rank-reward coin gain;
 * with the default amount the label reads coins+100.
 */
using UnityEngine;
using System.Collections.Generic;

public class Reward_Coins : Reward
{
    public GUIModel model;
    public Bundle[] bundles;
    public int coins = 100;

    public override GUIModel Model
    {
        get { return model; }
    }

    public override IList<Bundle> Bundles
    {
        get { return bundles; }
    }

    public override string AnalyticsDescription
    {
        get { return "coins+" + coins; }
    }

    public override void GiveToPlayer(string transactionId)
    {
        SaveGameManager.AddCoins(coins, transactionId);
        // The analytics report happens after the save update, on every grant.
        Yodo1DataAnalytics.TalkingDataOnReward(coins, "RANK_REWARD_COIN", Yodo1DataAnalytics.CurrencyType.COIN);
    }
}
