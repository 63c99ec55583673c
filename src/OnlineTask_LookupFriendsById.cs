/*
 * The online task that looks up the save game's friends by player id.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Looks up the players stored as friends in the save game by their player ids.
/// </summary>
public class OnlineTask_LookupFriendsById : OnlineTask
{
    // Public Members

    public List<OnlinePlayer> FriendPlayers { get; private set; }

    // Constructors / Destructors / Info

    public OnlineTask_LookupFriendsById(List<string> playerIds)
    {
        m_playerIds = playerIds;
        FriendPlayers = new List<OnlinePlayer>();
    }

    public override OnlineTaskPriority Priority
    {
        get { return OnlineTaskPriority.LookupFriendsById; }
    }

    public override string Url
    {
        get { return "/players/lookup"; }
    }

    // Protected Methods

    protected override Hashtable GetPostData()
    {
        return new Hashtable { { "player_ids", new ArrayList(m_playerIds) } };
    }

    protected override void DoHandleRequestSuccess()
    {
        try
        {
            FriendPlayers = ReadPlayers((Hashtable)ResultObj);

            Finish();
        }
        catch (Exception)
        {
            Abort(OnlineClient.Result.UnexpectedResponse);
        }
    }

    /// <summary>
    /// The "players" list of a lookup reply. Entries without a player id are skipped.
    /// </summary>
    public static List<OnlinePlayer> ReadPlayers(Hashtable result)
    {
        List<OnlinePlayer> players = new List<OnlinePlayer>();
        foreach (Hashtable playerData in HashtableUtils.GetArrayList(result, "players"))
        {
            OnlinePlayer player = new OnlinePlayer(playerData);
            if (!string.IsNullOrEmpty(player.id))
            {
                players.Add(player);
            }
        }
        return players;
    }

    // Private Members

    private List<string> m_playerIds;
}
