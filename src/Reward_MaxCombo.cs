/*
 * Raises the player's maximum combo by maxCombo through the StuntManager singleton; model and
 * bundles are display data set in the inspector.
 */
using UnityEngine;
using System.Collections.Generic;

public class Reward_MaxCombo : Reward
{
    public GUIModel model;
    public Bundle[] bundles;

    public int maxCombo = 2;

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
        get { return string.Format("maxcombo+{0}", maxCombo); }
    }

    public override void GiveToPlayer(string transactionId)
    {
        // The transaction id is ignored, and this method writes nothing to the save itself.
        Singleton<StuntManager>.Instance.IncreaseMaxCombo(maxCombo);
    }
}
