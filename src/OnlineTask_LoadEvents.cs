/*
 * Fetches the current events with a GET to /events/current, using the base task's default request
 * and success handling.
 */
using UnityEngine;

public class OnlineTask_LoadEvents : OnlineTask
{
    // Constructors / Destructors / Info

    public OnlineTask_LoadEvents()
    {
    }

    public override OnlineTaskPriority Priority
    {
        get { return OnlineTaskPriority.LoadEvents; }
    }

    public override string Url
    {
        get { return "/events/current"; }
    }
}
