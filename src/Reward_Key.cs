/*
 * Sets a named save property to a fixed value. Because it overwrites instead of adding,
 * RankManager.Load gives it again on every load.
 */
using UnityEngine;
using System.Collections.Generic;

public class Reward_Key : Reward
{
    public GUIModel model;
    public Bundle[] bundles;
    public string title = "Tricks";
    public string keyName = "key_name_goes_here";
    public int keyValue = 1;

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
        get { return string.Format("{0}={1}", keyName, keyValue); }
    }

    public override void GiveToPlayer(string transactionId)
    {
        // The transaction id is not used.
        SaveGameManager.SetProperty(keyName, keyValue);
    }
}
