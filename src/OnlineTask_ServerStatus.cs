/*
 * The online task that checks the server's status before login.
 */
using UnityEngine;

/// <summary>
/// Plain GET of the server's status before login. A maintenance or update-required reply comes
/// back as an error result, which the manager turns into a block on further requests.
/// </summary>
public class OnlineTask_ServerStatus : OnlineTask
{
    // Constructors / Destructors / Info

    public OnlineTask_ServerStatus()
    {
    }

    public override OnlineTaskPriority Priority
    {
        get { return OnlineTaskPriority.ServerStatus; }
    }

    public override string Url
    {
        get { return "/status"; }
    }
}
