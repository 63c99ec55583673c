/*
 * Base for rank rewards: each one supplies a display model, preview bundles, an analytics label
 * and a way to give itself.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class Reward : MonoBehaviour
{
    public string iconName;

    public abstract GUIModel Model { get; }
    public abstract IList<Bundle> Bundles { get; }
    public abstract string AnalyticsDescription { get; }

    public abstract void GiveToPlayer(string transactionId);
}
