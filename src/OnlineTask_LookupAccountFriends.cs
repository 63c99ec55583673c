/*
 * The online task that looks up the players behind the linked accounts' friends.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Looks up the players behind the friends of every authenticated account (by account type and
/// the friends' account ids).
/// </summary>
public class OnlineTask_LookupAccountFriends : OnlineTask
{
    // Public Members

    public List<OnlinePlayer> FriendPlayers { get; private set; }

    // Constructors / Destructors / Info

    public OnlineTask_LookupAccountFriends()
    {
        FriendPlayers = new List<OnlinePlayer>();
    }

    public override OnlineTaskPriority Priority
    {
        get { return OnlineTaskPriority.LookupFriends; }
    }

    public override string Url
    {
        get { return "/players/lookup_accounts"; }
    }

    public static bool DoesAnyAccountHaveFriends()
    {
        return OnlineAccount.Instances.Exists(a => a && a.IsAuthenticated && a.FriendAccountIds.Count > 0);
    }

    // Protected Methods

    protected override Hashtable GetPostData()
    {
        Hashtable accounts = new Hashtable();
        foreach (OnlineAccount account in OnlineAccount.Instances)
        {
            if (account && account.IsAuthenticated && account.FriendAccountIds.Count > 0)
            {
                accounts[account.accountType.ToLower()] = new ArrayList(account.FriendAccountIds);
            }
        }
        return new Hashtable { { "accounts", accounts } };
    }

    protected override void DoHandleRequestSuccess()
    {
        try
        {
            FriendPlayers = OnlineTask_LookupFriendsById.ReadPlayers((Hashtable)ResultObj);

            Finish();
        }
        catch (Exception)
        {
            Abort(OnlineClient.Result.UnexpectedResponse);
        }
    }
}
