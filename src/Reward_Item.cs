/*
 * Gives one unit of the assigned Item free through the coin-purchase path, taking its model,
 * preview bundles and label from the item.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class Reward_Item : Reward
{
    /// <summary>
    /// Set from code, not the inspector; every getter reads through it, so it must be assigned
    /// before use.
    /// </summary>
    public Item Item { get; set; }

    public override GUIModel Model
    {
        get { return Item.model; }
    }

    public override IList<Bundle> Bundles
    {
        get { return Item.previewBundles; }
    }

    public override string AnalyticsDescription
    {
        get { return Item.name; }
    }

    public override void GiveToPlayer(string transactionId)
    {
        SaveGameManager.CoinBuyItem(0, Item.name, 1, transactionId);
    }
}
