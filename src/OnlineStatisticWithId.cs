/*
 * Serializable pairing of a name and id with an OnlineStatistic component.
 */
using UnityEngine;
using System;

[System.Serializable]
public class OnlineStatisticWithId
{
    public string name = string.Empty;
    public string id = string.Empty;
    public OnlineStatistic statistic = null;
}
