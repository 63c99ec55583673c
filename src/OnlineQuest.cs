/*
 * Plain data holder for an online quest: its account, id, description text and float progress, all
 * freely settable.
 */
using UnityEngine;
using System;

public class OnlineQuest
{
    // Public Members

    public OnlineAccount Account { get; set; }
    public string Id { get; set; }
    public string Description { get; set; }
    public float Progress { get; set; }

    // Constructors / Destructors / Info

    public OnlineQuest()
    {
    }
}
