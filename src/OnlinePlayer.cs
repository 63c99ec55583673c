/*
 * Holds a player's public profile as received from the server, filled by FromHashtable and written
 * back by ToHashtable. Linked accounts are found by probing "acc_<type>_id" keys for every
 * OnlineAccount in OnlineAccount.Instances. CompareTo gives leaderboard-style ordering: more stars
 * first, ties broken by gold, silver and bronze medal counts in turn, then by name.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class OnlinePlayer : IComparable<OnlinePlayer>
{
    /// <summary>
    /// Pairs a known OnlineAccount with the id and name the server reported for that account.
    /// </summary>
    public class AccountInfo
    {
        public OnlineAccount account = null;
        public string id = string.Empty;
        public string name = string.Empty;
    }

    // Public Members

    public string id = string.Empty;
    public string name = string.Empty;
    public int rank = 0;
    public string avatar = string.Empty;
    public int stars = 0;
    public int coins = 0;
    public int goldMedals = 0;
    public int silverMedals = 0;
    public int bronzeMedals = 0;
    public List<AccountInfo> accounts = new List<AccountInfo>();
    public List<string> tags = new List<string>();

    // Constructors / Destructors / Info

    public OnlinePlayer()
    {
    }

    public OnlinePlayer(Hashtable data)
    {
        FromHashtable(data);
    }

    // Public Members

    public Hashtable ToHashtable()
    {
        // Sends neither player_id nor linked accounts; tags go out as a new ArrayList copy, so
        // later changes to the tags list don't alter the returned table.
        return new Hashtable
        {
            { "player_name", name },
            { "player_rank", rank },
            { "player_avatar", avatar },
            { "player_stars", stars },
            { "player_coins", coins },
            { "player_medals_gold", goldMedals },
            { "player_medals_silver", silverMedals },
            { "player_medals_bronze", bronzeMedals },
            { "tags", new ArrayList(tags) }
        };
    }

    public void FromHashtable(Hashtable data)
    {
        // Every missing key falls back to its default, so a partial hashtable resets the fields it
        // lacks rather than keeping old values.
        id = HashtableUtils.GetString(data, "player_id", String.Empty);
        name = HashtableUtils.GetString(data, "player_name", String.Empty);
        rank = HashtableUtils.GetInt(data, "player_rank", 0);
        avatar = HashtableUtils.GetString(data, "player_avatar", String.Empty);
        stars = HashtableUtils.GetInt(data, "player_stars", 0);
        coins = HashtableUtils.GetInt(data, "player_coins", 0);
        goldMedals = HashtableUtils.GetInt(data, "player_medals_gold", 0);
        silverMedals = HashtableUtils.GetInt(data, "player_medals_silver", 0);
        bronzeMedals = HashtableUtils.GetInt(data, "player_medals_bronze", 0);

        // An empty or missing name is replaced with the save game's default player name.
        if (string.IsNullOrEmpty(name))
        {
            name = SaveGameManager.DefaultPlayerName;
        }

        // Cleared before refilling, so repeated calls replace accounts and tags instead of adding
        // to them.
        accounts.Clear();

        foreach (OnlineAccount account in OnlineAccount.Instances)
        {
            // The lowercased type builds the keys: type "Xyz" reads "acc_xyz_id" and
            // "acc_xyz_name".
            string accountType = account.accountType.ToLower();

            string accountId = HashtableUtils.GetString(data, "acc_" + accountType + "_id", string.Empty);

            // An account is listed only when its id is non-empty; its name may still be empty.
            if (!string.IsNullOrEmpty(accountId))
            {
                AccountInfo accountInfo = new AccountInfo();
                accountInfo.account = account;
                accountInfo.id = accountId;
                accountInfo.name = HashtableUtils.GetString(data, "acc_" + accountType + "_name", string.Empty);

                accounts.Add(accountInfo);
            }
        }

        ArrayList tagList = HashtableUtils.GetArrayList(data, "tags");

        tags.Clear();

        foreach (string tag in tagList)
        {
            // Null and empty tags are dropped.
            if (!string.IsNullOrEmpty(tag))
            {
                tags.Add(tag);
            }
        }
    }

    // IComparable - Public Methods

    public int CompareTo(OnlinePlayer other)
    {
        // Stars sort in descending order: a player with 10 stars gets -1 against one with 5, so it
        // comes first.
        if (stars > other.stars)
            return -1;
        else if (stars < other.stars)
            return 1;

        else if (goldMedals < other.goldMedals)
            return -1;
        else if (goldMedals > other.goldMedals)
            return 1;

        else if (silverMedals < other.silverMedals)
            return -1;
        else if (silverMedals > other.silverMedals)
            return 1;

        else if (bronzeMedals < other.bronzeMedals)
            return -1;
        else if (bronzeMedals > other.bronzeMedals)
            return 1;

        // Final tie-break by name using string.CompareTo.
        return name.CompareTo(other.name);
    }
}
