/*
 * Gives a number of booster items through the coin-purchase path at no cost, passing the
 * transaction id along, with an analytics label such as boosterName+count.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class Reward_Booster : Reward
{
    public Item_Booster boosterItem;
    public int boosterCount = 1;

    public GUIModel model;   
    public Bundle[] bundles;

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
        get { return string.Format("{0}+{1}", boosterItem.name, boosterCount); }
    }

    public override void GiveToPlayer(string transactionId)
    {
        // A price of 0 turns the purchase into a free grant of boosterCount units.
        SaveGameManager.CoinBuyItem(0, boosterItem.name, boosterCount, transactionId);
    }
}
