/*
 * Adds a fixed number of tokens to the save under the given transaction id, with an analytics
 * label such as tokens+10 for the default amount.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class Reward_Tokens : Reward
{
    public GUIModel model;   
    public Bundle[] bundles;

    public int tokens = 10;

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
        get { return string.Format("tokens+{0}", tokens); }
    }

    public override void GiveToPlayer(string transactionId)
    {
		SaveGameManager.AddTokens(tokens, transactionId);
    }
}
