/*
 * The online task that updates the player's profile on the server.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Sends the player's profile (name, avatar and progress) and returns the player as the server
/// now holds it.
/// </summary>
public class OnlineTask_UpdateProfile : OnlineTask
{
    // Public Members

    public OnlinePlayer UpdatedPlayer { get; private set; }

    // Constructors / Destructors / Info

    public OnlineTask_UpdateProfile()
    {
    }

    public override OnlineTaskPriority Priority
    {
        get { return OnlineTaskPriority.UpdateProfile; }
    }

    public override string Url
    {
        get { return "/player/update"; }
    }

    // Protected Methods

    protected override Hashtable GetPostData()
    {
        OnlinePlayer player = OnlineManager.Instance.Player;
        player.rank = Singleton<RankManager>.Instance.CurrentRank;
        player.stars = ChallengeManager.Instance.TotalCurrentStars;
        player.coins = SaveGameManager.Coins;
        return player.ToHashtable();
    }

    protected override void DoHandleRequestSuccess()
    {
        try
        {
            UpdatedPlayer = new OnlinePlayer(HashtableUtils.GetHashtable((Hashtable)ResultObj, "player"));

            Finish();
        }
        catch (Exception)
        {
            Abort(OnlineClient.Result.UnexpectedResponse);
        }
    }
}
