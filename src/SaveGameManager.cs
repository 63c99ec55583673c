/*
 * Keeps one live SaveGame in static fields and exposes it through static pass-through accessors,
 * so most members need Awake to have created and loaded s_saveGame first. Save writes the file to
 * s_saveGamePath and arms an upload. Synchronise, which also runs when the app pauses, queues
 * either a download or that upload through OnlineManager, and skips queuing when a task of the
 * same kind already exists. A finished download either folds local changes into the server copy
 * and uploads again if the local side held anything new, or replaces local data outright and
 * reloads the dependent managers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SaveGameManager : MonoBehaviour
{
    /// <summary>
    /// Raised only at the end of a merge that found local data the server copy lacked. Like the
    /// other static events here, it is null-checked before it is invoked.
    /// </summary>
    public static Action Synchronised = null;

    /// <summary>
    /// Raised after a coin or token purchase with the item name and the cost paid. The count bought
    /// is not passed.
    /// </summary>
    public static Action<string, int> ItemBought = null;
    public static Action<SaveGame, SaveGame> Conflicted = null;

    /// <summary>
    /// In Temporary mode SetProfileString writes nothing, while GetProfileString still reads
    /// PlayerPrefs.
    /// </summary>
    public enum ProfileMode
    {
        Persistent,
        Temporary
    };

    public static string DefaultPlayerName = "小摔哥";
    /// <summary>
    /// These keys live in PlayerPrefs, not in the SaveGame, so the player name and avatar take no
    /// part in download, merge or DeleteAll.
    /// </summary>
    public static string LocalPlayerNameKey = "local_player_name";
    public static string LocalPlayerAvatarKey = "local_player_avatar";

    /// <summary>
    /// Set in Awake and possibly changed by setGamePath. Every save and load of s_saveGame goes
    /// through this path.
    /// </summary>
    private static string s_saveGamePath = null;
    /// <summary>
    /// Replaced wholesale by the download handlers. A reference obtained earlier through
    /// CurrentSaveGame keeps pointing at the old object after a replacement.
    /// </summary>
    private static SaveGame s_saveGame = null;
    /// <summary>
    /// Sent with each upload and replaced by the token returned from a successful download or
    /// upload. DeleteAll empties it.
    /// </summary>
    private static string s_saveGameToken = null;
    private static ProfileMode s_profileMode = ProfileMode.Persistent;
    /// <summary>
    /// Armed when Save reports a write or when an upload fails, and cleared when an upload is
    /// queued. Synchronise uploads only while it is set.
    /// </summary>
    private static bool s_requireUploadSaveGame = false;
    /// <summary>
    /// Becomes true on the first successful download and is not reset anywhere in this class. Until
    /// then Synchronise downloads instead of uploading.
    /// </summary>
    private static bool _s_downloadSaveGame = false;
    public static bool s_DownloadSaveGame
    {
        get
        {
            return _s_downloadSaveGame;
        }
    }

    public static void AddGiftItemBought(string item)
    {
        // Like the other pass-throughs, this throws a NullReferenceException if called before
        // Awake has created s_saveGame.
        s_saveGame.AddGiftItemBought(item);
    }

    public static bool GetGiftItemStatus(string item)
    {
        return (s_saveGame.GetGiftItemStatus(item));
    }

    public static void AddPaymentElement(string orderID, string itemCode, string amount, string currencyCode, string trxReceipt)
    {
        // Builds the payment record from the given fields and hands it to the SaveGame.
        // RemovePaymentElement later drops it by the same orderID.
        SaveGame.PaymentStoreElement ele = new SaveGame.PaymentStoreElement();
        ele.orderID = orderID;
        ele.itemCode = itemCode;
        ele.amount = amount;
		ele.currencyCode = currencyCode;
		ele.trxReceipt = trxReceipt;
        s_saveGame.AddPaymentElement(ele);
    }

    public static void RemovePaymentElement(string orderID)
    {
        s_saveGame.RemovePaymentElement(orderID);
    }

    public static bool KTRedempUsed
    {
        get
        {
            return s_saveGame.KTRedempUsed;
        }
        set
        {
            s_saveGame.KTRedempUsed = value;
        }
    }

    public static Dictionary<string, SaveGame.PaymentStoreElement> GetPaymentRestoreDic()
    {
        return s_saveGame.GetPaymentRestoreDic();
    }

	/// <summary>
	/// This and the properties that follow read and write the in-memory SaveGame directly. Nothing
	/// reaches disk until Save or Synchronise runs.
	/// </summary>
	public static int CurrentMissionTotalCoins
	{
		get { return s_saveGame.CurrentMissionTotalCoins; }
		set { s_saveGame.CurrentMissionTotalCoins = value; }
	}
	
	public static int CurrentMissionTotalTokens
	{
		get { return s_saveGame.CurrentMissionTotalTokens; }
		set { s_saveGame.CurrentMissionTotalTokens = value; }
	}

    public static bool HasUsedRedemptionCode
    {
        get { return s_saveGame.HasUsedRedemptionCode; }
        set { s_saveGame.HasUsedRedemptionCode = value; }
    }

	public static int IsFristShare
	{
		get{return s_saveGame.IsFristShare;}
		set{s_saveGame.IsFristShare = value;}
	}

	public static bool ReplayCheckOn
	{
		get{return s_saveGame.ReplayCheckOn;}
		set{s_saveGame.ReplayCheckOn = value;}
	}

	public static bool CompleteChallenges
	{
		get { return s_saveGame.CompleteChallenges; }
		set { s_saveGame.CompleteChallenges = value; }
	}

	public static int ReliveIAPCount
	{
		get { return s_saveGame.ReliveIAPCount; }
		set { s_saveGame.ReliveIAPCount = value; }
	}
	
	public static int ReliveTokenCount
	{
		get { return s_saveGame.ReliveTokenCount; }
		set { s_saveGame.ReliveTokenCount = value; }
	}
	
	public static float IAPTotal
	{
		get { return s_saveGame.IAPTotal; }
		set { s_saveGame.IAPTotal = value; }
	}

	public static int PlayGameCount
	{
		get{return s_saveGame.PlayGameCount;}
		set{s_saveGame.PlayGameCount = value;}
	}
	
	public static int PenguinPeaksCount
	{
		get{return s_saveGame.PenguinPeaksCount;}
		set{s_saveGame.PenguinPeaksCount = value;}
	}
	
	public static int JurassicLarkCount
	{
		get{return s_saveGame.JurassicLarkCount;}
		set{s_saveGame.JurassicLarkCount = value;}
	}
	
	public static int TwisterCanyonCount
	{
		get{return s_saveGame.TwisterCanyonCount;}
		set{s_saveGame.TwisterCanyonCount = value;}
	}
	
	public static int MonsterMountainCount
	{
		get{return s_saveGame.MonsterMountainCount;}
		set{s_saveGame.MonsterMountainCount = value;}
	}
	
	public static int NorthPoleCount
	{
		get{return s_saveGame.NorthPoleCount;}
		set{s_saveGame.NorthPoleCount = value;}
	}
	
	public static int PushMapCount
	{
		get{return s_saveGame.PushMapCount;}
		set{s_saveGame.PushMapCount = value;}
	}

	public static bool TutorialReward
	{
		get{return s_saveGame.TutorialReward;}
		set{s_saveGame.TutorialReward = value;}
	}
	
	public static int ShowBasicPromotion
	{
		get{return s_saveGame.ShowBasicPromotion;}
		set{s_saveGame.ShowBasicPromotion = value;}
	}

	public static int MissionGameCount
	{
		get{return s_saveGame.MissionGameCount;}
		set{s_saveGame.MissionGameCount = value;}
	}
	
	public static int ThirtyDay
	{
		get{return s_saveGame.ThirtyDay;}
		set{s_saveGame.ThirtyDay = value;}
	}

	public static int CurrentLogin
	{
		get{return s_saveGame.CurrentLogin;}
		set{s_saveGame.CurrentLogin = value;}
	}

	
	public static int test
	{
		get{return s_saveGame.Test;}
		set{s_saveGame.Test = value;}
	} 

	public static int LoginSuccess
	{
		get{return s_saveGame.LoginSuccess;}
		set{s_saveGame.LoginSuccess = value;}
	}

	public static bool GetReward
	{
		get{return s_saveGame.GetReward;}
		set{s_saveGame.GetReward = value;}
	}

	public static bool CanAppendingReward
	{
		get{return s_saveGame.CanAppendingReward;}
		set{s_saveGame.CanAppendingReward = value;}
	}

	public static int MissionPauseCount
	{
		get{return s_saveGame.MissionPauseCount;}
		set{s_saveGame.MissionPauseCount = value;}
	}

	public static int FreeResurge
	{
		get{return s_saveGame.FreeResurge;}
		set{s_saveGame.FreeResurge = value;}
	}
	public static string GiftTime
	{
		get{return s_saveGame.GiftTime;}
		set{s_saveGame.GiftTime = value;}
	}
	public static int GetTryMapCount(string key)
	{
		return s_saveGame.GetTryMapCount(key);	
	}
	
	public static void SetTryMapCount(string key,int value)
	{
		s_saveGame.SetTryMapCount(key,value);	
	}
	
    /// <summary>
    /// False until Awake has run. Every other s_saveGame accessor would throw before then.
    /// </summary>
    public static bool IsInstantiated
    {
        get { return (s_saveGame != null); }
    }

    public static bool RemoveAd
    {
        get { return s_saveGame.RemoveAd; }
        set { s_saveGame.RemoveAd = value; }
    }

    public static bool QGiftBag
    {
        // True if the stored flag is set, or the gift item is marked bought, or CompleteChallenges
        // is true. The setter writes only the flag, so after setting false this can still read
        // back as true.
        get { return s_saveGame.QGiftBag || s_saveGame.GetGiftItemStatus("Item_Product_fresh_gift") || CompleteChallenges; }
        set { s_saveGame.QGiftBag = value; }
    }
    public static string HasBoughtedNewPlayerGift
    {
        get { return s_saveGame.HasBoughtedNewPlayerGift; }
        set { s_saveGame.HasBoughtedNewPlayerGift = value; }
    }
    public static string VideoCountKey
    {
        get { return s_saveGame.VideoCountKey; }
        set { s_saveGame.VideoCountKey = value; }
    }
    public static string PromotionKey
    {
        get { return s_saveGame.PromotionKey; }
        set { s_saveGame.PromotionKey = value; }
    }

    public static int CanWatchVideoCount
    {
        get { return s_saveGame.CanWatchedVideoCount; }
        set { s_saveGame.CanWatchedVideoCount = value; }
    }

    public static int HasWatchedVideoCount
    {
        get { return s_saveGame.HasWatchedVideoCount; }
        set { s_saveGame.HasWatchedVideoCount = value; }
    }

    public static SaveGame CurrentSaveGame
    {
        get { return s_saveGame; }
    }

    public static bool IsModified
    {
        get { return s_saveGame.IsModified; }
    }

    public static int Coins
    {
        get { return s_saveGame.Coins; }
    }

    public static int Tokens
    {
        get { return s_saveGame.Tokens; }
    }

    public static string LocalPlayerName
    {
        get
        {
            // An unset key reads back as an empty string, which falls back to DefaultPlayerName.
            string name = PlayerPrefs.GetString(LocalPlayerNameKey);
            return !string.IsNullOrEmpty(name) ? name : DefaultPlayerName;
        }

        set
        {
            // Surrogate characters are stripped before storing. Assigning an empty or
            // all-surrogate name stores an empty string, which the getter then reports as the
            // default name.
            string name = StringUtils.StripUnicodeSurrogates(value);
            string oldName = PlayerPrefs.GetString(LocalPlayerNameKey);
            // PlayerPrefs is written only when the cleaned name differs from the stored one.
            if (name != oldName)
            {
                PlayerPrefs.SetString(LocalPlayerNameKey, name);
            }
        }
    }

    public static string LocalPlayerAvatarName
    {
        get
        {
            return PlayerPrefs.GetString(LocalPlayerAvatarKey);
        }

        set
        {
            PlayerPrefs.SetString(LocalPlayerAvatarKey, value);
        }
    }

    public static Item LocalPlayerAvatar
    {
        get
        {
            // Looks the saved avatar name up in the item set named "avatar".
            ItemSet avatars = ItemManager.Instance.GetItemSet("avatar");
            string avatarName = LocalPlayerAvatarName;
            if (!string.IsNullOrEmpty(avatarName))
            {
                // Find returns null when no item has that name. In that case, or when no name is
                // stored, the set's DefaultItem is returned.
                Item avatar = avatars.itemsList.Find(i => i.name == avatarName);
                if (avatar)
                {
                    return avatar;
                }
            }

            return avatars.DefaultItem;
        }

        set
        {
            // Only the item's name is stored, so the getter can resolve it again only while an
            // item of that name stays in the "avatar" set.
            LocalPlayerAvatarName = value.name;
        }
    }

    public static ProfileMode CurrentProfileMode
    {
        get { return s_profileMode; }
        set { s_profileMode = value; }
    }

    public static List<SaveGameFriend> Friends
    {
        get { return s_saveGame.Friends; }
    }

    public static List<SaveGameMission> Missions
    {
        get { return s_saveGame.Missions; }
    }

    public static SaveGameMission GetMisson(string missionId)
    {
        return s_saveGame.GetMission(missionId);
    }

    public static List<string> RecentPlayerNames
    {
        get { return s_saveGame.RecentPlayerNames; }
    }

    public static List<string> ViewedNewsItemIds
    {
        get { return s_saveGame.ViewedNewsItemIds; }
    }
     
    public static void AddExternalModification()
    {
        s_saveGame.AddExternalModification();
    }

    public static void AddCoinsToCurrentDevice(int coins)
    {
        s_saveGame.AddCoinsToCurrentDevice(coins);
    }

    public static void AddTokensToCurrentDevice(int tokens)
    {
        s_saveGame.AddTokensToCurrentDevice(tokens);
    }

    public static bool HasTransaction(string transactionId)
    {
        return s_saveGame.HasTransaction(transactionId);
    }

	public static void CoinBuyItem(int coinCost, string itemName, int itemCount = 1, string transactionId = "")
	{
        s_saveGame.CoinBuyItem(coinCost, itemName, itemCount, transactionId);
        // The event fires after the SaveGame has recorded the purchase and passes the coin cost.
        // TokenBuyItem raises the same event with the token cost.
        if (ItemBought != null) { ItemBought(itemName, coinCost); }
	}

    public static void TokenBuyItem(int tokenCost, string itemName, int itemCount = 1, string transactionId = "")
    {
        s_saveGame.TokenBuyItem(tokenCost, itemName, itemCount, transactionId);
        if (ItemBought != null) { ItemBought(itemName, tokenCost); }
    }

    public static void ConsumeItem(string itemName, int itemCount = 1)
    {
        s_saveGame.ConsumeItem(itemName, itemCount);
    }

    public static void AddRewardItem(string itemName, int itemCount, string transactionId = "")
    {
        // The fourth argument is always 0 from this entry point.
        s_saveGame.AddRewardItem(itemName, itemCount, transactionId, 0);
    }

    public static void AddCoins(int coins,string transactionId = "")
    {
        s_saveGame.AddCoins(coins,transactionId);
    }

    public static void RemoveCoins(int coins)
    {
        s_saveGame.RemoveCoins(coins);
    }

    public static Dictionary<string, int> BuyItemInfo()
    {
       return s_saveGame.BuyItemInfo;
    }

    public static void AddTokens(int tokens, string transactionId = "")
    {
        s_saveGame.AddTokens(tokens,transactionId);
        // Unlike AddCoins, token changes are also reported as a "TOKEN_COUNT" analytics event with
        // the amount under the key "ADD". RemoveTokens reports under "Remove".
        Dictionary<string,int> parameters = new Dictionary<string, int>();
        parameters.Add("ADD",tokens);
        Yodo1DataAnalytics.TrackDplusEvent<int>("TOKEN_COUNT", parameters);
    }

    public static void RemoveTokens(int tokens)
    {
        s_saveGame.RemoveTokens(tokens);
        Dictionary<string,int> parameters = new Dictionary<string, int>();
        parameters.Add("Remove",tokens);
        Yodo1DataAnalytics.TrackDplusEvent<int>("TOKEN_COUNT", parameters);
    }

    public static void SetProperty(string key, int value)
    {
        s_saveGame.SetProperty(key, value);
    }

    public static void SetMapGiftArr(string key, int value)
    {
        s_saveGame.SetMapGiftArr(key, value);
    }


    public static int GetProperty(string key)
    {
        return s_saveGame.GetProperty(key);
    }
    public static int GetMapGiftArr(string key)
    {
        return s_saveGame.GetMapGiftIndex(key);
    }
    /// <summary>
    /// Returns false only when both gift keys exist. For example, with only m_MapGift48Key stored,
    /// hasInfo52 is false and the result is true.
    /// </summary>
    public static bool GetMapGiftState()
    {
        bool hasInfo48;
        bool hasInfo52;

        hasInfo48 = s_saveGame.HasMapGift(s_saveGame.m_MapGift48Key);
        hasInfo52 = s_saveGame.HasMapGift(s_saveGame.m_MapGift52Key);
        if (hasInfo48 && hasInfo52)
        {
            return false;
        }else
        {
            return true;
        }
    }

    /// <summary>
    /// type 1 checks m_MapGift48Key and type 2 checks m_MapGift52Key. Any other value returns
    /// false.
    /// </summary>
    public static bool GetMapGiftStateWithKey(int type)
    {
        switch (type)
        {
            case 1:
                return s_saveGame.HasMapGift(s_saveGame.m_MapGift48Key);
            case 2:
                return s_saveGame.HasMapGift(s_saveGame.m_MapGift52Key);
            default:return false;
        }
    }
    public static int GetProperty(string key, int defaultValue)
    {
        return s_saveGame.GetProperty(key, defaultValue);
    }

    public static int GetMapGiftArr(string key, int defaultValue)
    {
        return s_saveGame.GetMapGiftIndex(key,defaultValue);
    }

    public static bool HasProperty(string key)
    {
        return s_saveGame.HasProperty(key);
    }

    public static bool HasMapGiftArr(string key)
    {
        return s_saveGame.HasMapGift(key);
    }

    public static void DeleteProperty(string key)
    {
        s_saveGame.DeleteProperty(key);
    }

    public static void DeleteMapGift(string key)
    {
        s_saveGame.DeleteMapGift(key);
    }

    public static void SetString(string key, string value)
    {
        s_saveGame.SetString(key, value);
    }

    public static string GetString(string key)
    {
        return s_saveGame.GetString(key);
    }

    public static string GetString(string key, string defaultValue)
    {
        return s_saveGame.GetString(key, defaultValue);
    }

    public static bool HasString(string key)
    {
        return s_saveGame.HasString(key);
    }

    public static void DeleteString(string key)
    {
        s_saveGame.DeleteString(key);
    }

    public static SaveGameItem GetItem(string itemName)
    {
        return s_saveGame.GetItem(itemName);
    }

	public static void SetChallengeValue(string challengeName, int value)
	{
		s_saveGame.SetChallengeValue(challengeName, value);
	}

	public static int GetChallengeValue(string challengeName)
	{
		return s_saveGame.GetChallengeValue(challengeName);
	}

    public static void SetChallengeIsNew(string challengeName, bool isNew)
    {
        s_saveGame.SetChallengeIsNew(challengeName, isNew);
    }

    public static bool GetChallengeIsNew(string challengeName)
    {
        return s_saveGame.GetChallengeIsNew(challengeName);
    }

	public static void SetChallengeIsFinalised(string challengeName, bool isFinalised)
	{
		s_saveGame.SetChallengeIsFinalised(challengeName, isFinalised);
	}

	public static bool GetChallengeIsFinalised(string challengeName)
	{
		return s_saveGame.GetChallengeIsFinalised(challengeName);
	}

    public static void CreateMission(string missionId, LeaderboardUnits units, LeaderboardSorting sorting)
    {
        s_saveGame.CreateMission(missionId, units, sorting);
    }

    public static void CreateMedal(string missionId, string medalId)
    {
        s_saveGame.CreateMedal(missionId, medalId);
    }

    public static void SetMedalIsFinalised(string missionId, string medalId, bool isFinalised)
    {
        s_saveGame.SetMedalIsFinalised(missionId, medalId, isFinalised);
    }

    public static bool GetMedalIsFinalised(string missionId, string medalId)
    {
        return s_saveGame.GetMedalIsFinalised(missionId, medalId);
    }

    public static void SetStartingMountIsFinalised(string missionId, string medalId, bool isFinalised)
    {
        s_saveGame.SetStartingMountIsFinalised(missionId, medalId, isFinalised);
    }

    public static bool GetStartingMountIsFinalised(string missionId, string medalId)
    {
        return s_saveGame.GetStartingMountIsFinalised(missionId, medalId);
    }

    public static int GetMissionRating(string missionId)
    {
        return s_saveGame.GetMissionRating(missionId);
    }

    public static void SetMissionRating(string missionId, int rating)
    {
        s_saveGame.SetMissionRating(missionId, rating);
    }

    public static void SetMissionRatingSubmitted(string missionId, int rating)
    {
        s_saveGame.SetMissionRatingSubmitted(missionId, rating);
    }

    public static SaveGameLeaderboard GetLeaderboard(string missionId)
    {
        return s_saveGame.GetLeaderboard(missionId);
    }

    public static string GenerateScoreExtraData(int score, int distance, float time, int coins, int photos, bool usedSecondChance, int startingMountIndex, int maxCombo, Difficulty difficulty)
    {
        // Integer division truncates each term. With score 12345, distance 1234, time 56.7, coins
        // 123, photos 2 and maxCombo 5, the sum is 12 + 1200 + 56 + 120 + 2 + 5 = 1395, which is
        // hex 573.
        int dataChecksum = (score / 1000) + (distance / 100 * 100) + Mathf.FloorToInt(time) + (coins / 10 * 10) + photos + maxCombo;
        string version = "1"; // replace this with any changes in what is saved
        // Using the same inputs, with usedSecondChance false, startingMountIndex 0 and difficulty
        // 1, the result is "1573-4D2-38-7B-2-N-0-5-13039-" followed by AppInfo.Version. No dash
        // separates the version from the checksum, or the difficulty from score % 65450, which is
        // hex 3039 here.
        return version + dataChecksum.ToString("X") + "-" +
               distance.ToString("X") + "-" +
               Mathf.FloorToInt(time).ToString("X") + "-" +
               coins.ToString("X") + "-" +
               photos.ToString("X") + "-" +
               (usedSecondChance ? "S" : "N") + "-" +
               startingMountIndex.ToString("X") + "-" +
               maxCombo.ToString("X") + "-" +
               ((int)difficulty).ToString("X") +
               (score % 65450).ToString("X") + "-" + AppInfo.Version;
    }

    public static SaveGameLeaderboardEntry GenerateLeaderboardEntry(string iconName, string playerName, int score, Difficulty difficulty, string extraData)
    {
        return new SaveGameLeaderboardEntry(iconName, playerName, score, difficulty, extraData);
    }

    public static bool AddLeaderboardEntry(string missionId, SaveGameLeaderboardEntry entry)
    {
        return s_saveGame.AddLeaderboardEntry(missionId, entry);
    }

    public static void SetHighScoreSubmitted(string missionId, int score)
    {
        s_saveGame.SetHighScoreSubmitted(missionId, score);
    }

    public static void UpdateBestDistance(string missionId, int distance)
    {
        s_saveGame.UpdateBestDistance(missionId, distance);
    }

    public static int GetBestDistance(string missionId)
    {
        return s_saveGame.GetBestDistance(missionId);
    }

    public static void AddFriend(string playerId, string playerName)
    {
        s_saveGame.AddFriend(playerId, playerName);
    }

    public static void RemoveFriend(string playerId)
    {
        s_saveGame.RemoveFriend(playerId);
    }

    public static void AddRecentPlayerName(string playerName)
    {
        s_saveGame.AddRecentPlayerName(playerName);
    }

    public static void AddEventReward(SaveEventRewardData data)
    {
        s_saveGame.AddEventRewardData(data);
    }

    public static void ModifyEventRewardData(SaveEventRewardData data)
    {
        s_saveGame.ModifyEventRewardData(data);
    }

    public static List<SaveEventRewardData> GetEventRewardData()
    {
        return s_saveGame.GetEventRewardData();
    }

    public static void MarkNewsItemViewed(string newsItemId)
    {
        s_saveGame.MarkNewsItemViewed(newsItemId);
    }

    public static bool HasPendingRewards()
    {
        return s_saveGame.HasPendingRewards();
    }

    public static List<SaveGamePendingReward> GetPendingRewards()
    {
        return s_saveGame.GetPendingRewards();
    }

    public static bool HasPendingReward(string transactionId)
    {
        return s_saveGame.HasPendingReward(transactionId);
    }

    public static SaveGamePendingReward GetPendingReward(string transactionId)
    {
        return s_saveGame.GetPendingReward(transactionId);
    }

    public static void AddPendingReward(string transactionId, string itemName, int itemCount, string reason)
    {
        // The short overload always passes receive as true.
        AddPendingReward(transactionId, itemName, itemCount, reason, true);
    }

    public static void AddPendingReward(string transactionId, string itemName, int itemCount, string reason, bool receive)
    {
        s_saveGame.AddPendingReward(transactionId, itemName, itemCount, reason, receive);
    }

    public static void RemovePendingReward(string transactionId)
    {
        s_saveGame.RemovePendingReward(transactionId);
    }

    public static void SetProfileString(string key, string value)
    {
        // In Temporary mode the write is skipped silently.
        if (s_profileMode == ProfileMode.Persistent)
        {
            PlayerPrefs.SetString(key, value);
        }
    }

    public static string GetProfileString(string key)
    {
        return PlayerPrefs.GetString(key);
    }

    public static string GenerateUniqueTransactionId(string prefix)
    {
        return s_saveGame.GenerateUniqueTransactionId(prefix);
    }

    /// <summary>
    /// Writes the local file, then downloads the server copy when asked to or when none has been
    /// downloaded yet, and otherwise uploads the changes saved since the last upload.
    /// </summary>
    public static void Synchronise(bool forceDownload = false)
    {
        // Save arms s_requireUploadSaveGame whenever the SaveGame reports a write, so the branch
        // below can upload what was just saved.
        Save();

        // forceDownload wins over a pending upload. Before the first successful download, an
        // upload is never attempted from here.
        if (forceDownload || !_s_downloadSaveGame)
        {
            DownloadSaveGame();
        }
        else if (s_requireUploadSaveGame)
        {
            UploadSaveGame();
        }
    }

    public static void DeleteAll()
    {
        // The cleared state is marked as an external modification and saved. The upload flag is
        // armed only if that Save reports a write.
        s_saveGame.ClearAll();
        s_saveGame.AddExternalModification();
        // The next upload is sent with an empty token.
        s_saveGameToken = string.Empty;
        Save();
    }

    private static void DownloadSaveGame()
    {
        // No new task is queued while a download task is already known to OnlineManager, so
        // repeated Synchronise calls do not stack downloads.
        if (OnlineManager.Instance.FindTask<OnlineTask_DownloadSaveGame>() == null)
        {
            OnlineManager.Instance.AddTask(new OnlineTask_DownloadSaveGame(), OnDownloadSaveGameTaskFinished);
        }
    }

    private static void UploadSaveGame()
    {
        if (OnlineManager.Instance.FindTask<OnlineTask_UploadSaveGame>() == null)
        {
            // The flag is cleared when the task is queued, not when it succeeds. A Save during the
            // upload re-arms it, and a failure re-arms it in OnUploadSaveGameTaskFinished.
            s_requireUploadSaveGame = false;
            OnlineManager.Instance.AddTask(new OnlineTask_UploadSaveGame(s_saveGameToken), OnUploadSaveGameTaskFinished);
        }
    }

    private static void UpdateProfile()
    {
        // The profile is not sent until ItemManager has loaded. Nothing queues a retry here.
        if (!ItemManager.Instance.IsLoaded)
        {
            return;
        }

        if (OnlineManager.Instance.FindTask<OnlineTask_UpdateProfile>() == null)
        {
            OnlineManager.Instance.AddTask(new OnlineTask_UpdateProfile(), OnUpdateProfileTaskFinished);
        }
    }

    private static void OnUpdateProfileTaskFinished(OnlineTask task)
    {
        if (task.LastResult == OnlineClient.Result.OK)
        {
            // Only a successful result replaces OnlineManager's player with the one returned by
            // the task.
            OnlineManager.Instance.SetPlayer(((OnlineTask_UpdateProfile)task).UpdatedPlayer);
        }
    }

    private static void OnDownloadSaveGameTaskFinished(OnlineTask task)
    {
        if (task.LastResult == OnlineClient.Result.OK)
        {
            // The flag is set before the merge runs, so later Synchronise calls upload even if the
            // merge below throws. Any exception from the merge is caught here and goes no further.
            _s_downloadSaveGame = true;

            try
            {
                OnlineTask_DownloadSaveGame downloadTask = ((OnlineTask_DownloadSaveGame)task);
                SaveGame downloadedSaveGame = downloadTask.SaveGame;

                // refresh local save game id
                if (string.IsNullOrEmpty(downloadedSaveGame.Id))
                {
                    // If the server copy has no Id, it takes the local Id. If that is empty too,
                    // it takes the logged-in player's id.
                    if (string.IsNullOrEmpty(s_saveGame.Id))
                    {
                        downloadedSaveGame.SetId(OnlineManager.Instance.Player.id);
                    }
                    else
                    {
                        downloadedSaveGame.SetId(s_saveGame.Id);
                    }
                }

                // process merge mode
                switch (downloadTask.MergeMode)
                {
                    // Only the Normal and Overwrite modes have handlers. Any other mode leaves
                    // local data untouched.
                    case SaveGameMergeMode.Normal:
                        {
                            MergeLocalWithDownloadedSaveGame(downloadTask);
                        }
                        break;

                    case SaveGameMergeMode.Overwrite:
                        {
                            OverwriteLocalWithDownloadedSaveGame(downloadTask);
                        }
                        break;
                }
            }
            catch (Exception)
            {
            }
        }
    }

    private static void MergeLocalWithDownloadedSaveGame(OnlineTask_DownloadSaveGame task)
    {
        SaveGame downloadedSaveGame = task.SaveGame;

        // Clearing the modified flag first means IsModified, read right after ApplyLocalChanges,
        // reflects only what the local copy added to the server copy.
        downloadedSaveGame.ClearIsModified();
        downloadedSaveGame.ApplyLocalChanges(s_saveGame);

        // mark local data as modified if the local id is missing
        bool localDataModified = downloadedSaveGame.IsModified;
        // A local save without an Id has never been tied to the server, so it is treated as
        // modified and uploaded.
        if (string.IsNullOrEmpty(s_saveGame.Id))
        {
            localDataModified = true;
        }

        // These three values are taken from the local copy and never from the server.
        downloadedSaveGame.IsFristShare = s_saveGame.IsFristShare;
        downloadedSaveGame.CurrentLogin = s_saveGame.CurrentLogin;
        downloadedSaveGame.CanAppendingReward = s_saveGame.CanAppendingReward;
        s_saveGame = downloadedSaveGame;

        s_saveGame.AddExternalModification();
        // This calls SaveGame.Save directly rather than the static Save, so the upload flag is not
        // armed here. The upload below happens only when local data was modified.
        s_saveGame.Save(s_saveGamePath);
        s_saveGameToken = task.Token;

        if (localDataModified)
        {
            // Uploads with the token just received, then reloads ranks so they reflect the merged
            // data.
            UploadSaveGame();
            Singleton<RankManager>.Instance.Load();
			
			// Item and mission data are reloaded only if ItemManager had already loaded.
			if (ItemManager.Instance.IsLoaded)
			{
	            ItemManager.Instance.Load(false);
	            ItemManager.Instance.RefreshCurrentCosts();
	            // Locked items are unequipped only when no mission is running or stopped. With no
	            // Mission instance at all, they are unequipped too.
	            if (!Mission.Instance || !Mission.Instance.IsRunningOrStopped)
	            {
	              ItemManager.Instance.UnequipLockedItems();
	            }
	
	            // Missions are reloaded only when a Mission instance exists and is not running or
	            // stopped.
	            if (Mission.Instance && !Mission.Instance.IsRunningOrStopped)
	            {
	                Singleton<MissionManager>.Instance.Load();
	            }
			}

            if (Synchronised != null) { Synchronised(); }
        }
    }

    private static void OverwriteLocalWithDownloadedSaveGame(OnlineTask_DownloadSaveGame task)
    {
        // The server copy replaces local data without any merge, and the result is written to
        // disk.
        s_saveGame = task.SaveGame;
        s_saveGame.AddExternalModification();
        s_saveGame.Save(s_saveGamePath);
        s_saveGameToken = task.Token;

        // Drops every queued online task, including any queued upload or download.
        OnlineManager.Instance.RemoveAllTasks<OnlineTask>();

        Singleton<RankManager>.Instance.Load();
        // Unlike the merge path, everything is reloaded unconditionally here. The UI is then sent
        // back through the title-load screen to the hub.
        ItemManager.Instance.Load(true);
        ItemManager.Instance.RefreshCurrentCosts();
        Singleton<MissionManager>.Instance.Load();
        Singleton<LeaderboardManager>.Instance.ClearCachedData();

        GUIScreen.Get<GUIScreen_TitleLoad>().ShowAndTranisitionToHub();
    }

    private static void OnUploadSaveGameTaskFinished(OnlineTask task)
    {
        if (task.LastResult == OnlineClient.Result.OK)
        {
            OnlineTask_UploadSaveGame uploadTask = ((OnlineTask_UploadSaveGame)task);
            // save the returned save game token so we don't conflict on the next upload
            s_saveGameToken = uploadTask.Token;

            // A profile update follows only a successful upload.
            UpdateProfile();
        }
        else
        {
            // queue up another upload for next time
            s_requireUploadSaveGame = true;

            // On a data conflict the server copy is fetched again. Its merge handler may then
            // upload again with the new token.
            if (task.LastResult == OnlineClient.Result.DataConflict)
            {
                DownloadSaveGame();
            }
        }
    }

    public static void Save()
    {
        // The upload flag is armed only when the SaveGame reports that it wrote the file.
        if (s_saveGame.Save(s_saveGamePath))
        {
            s_requireUploadSaveGame = true;
        }
    }

    private void OnLoggedIn()
    {
        // Each login fetches the server copy and submits stored mission ratings.
        DownloadSaveGame();
        s_saveGame.SubmitMissionRatings();
    }

    private void OnSubmitHighScores()
    {
        s_saveGame.SubmitHighScores();
    }

    void Awake()
    {
        // The object persists across scene loads, so the Start subscriptions and the pause hook
        // stay alive.
        DontDestroyOnLoad(gameObject);

        string dataPath = Application.persistentDataPath;
        // The data folder comes from a Java helper's static getDataPath, which replaces
        // persistentDataPath. The using block disposes the Java class reference.
        using (AndroidJavaClass pathUtils = new AndroidJavaClass("com.altedor.shared.PathUtils"))
        {
            dataPath = pathUtils.CallStatic<string>("getDataPath", "data");
        }

        s_saveGamePath = dataPath + "/default.savegame";

        // A path name stored earlier by setGamePath overrides the default file name.
        string currentPath = PlayerPrefs.GetString("wechatPath");
        if (!string.IsNullOrEmpty(currentPath))
        {
            s_saveGamePath = dataPath + "/" + currentPath + ".savegame";
        }
        // s_saveGame is created here, so static accessors work only once Awake has run.
        s_saveGame = new SaveGame();
        s_saveGame.Load(s_saveGamePath);
    }

    // Use this for initialization
    void Start()
    {
        // Start registers the login and high-score callbacks after every object's Awake has run.
        OnlineManager.Instance.LoggedIn += OnLoggedIn;

        GameManager.Instance.SubmitHighScores = OnSubmitHighScores;
    }

    /// <summary>
    /// Calls to this method are dropped at build time unless LOCAL_DEBUG is defined.
    /// </summary>
    [System.Diagnostics.Conditional("LOCAL_DEBUG")]
    static void LocalLog(string log)
    {
    }

    void OnApplicationPause(bool pause)
    {
        // Only going into pause triggers a sync. Resuming does nothing here.
        if (pause)
        {
            Synchronise();
        }
    }

    /// <summary>
    /// Resolves the data folder through a Java helper given the current activity. s_saveGamePath
    /// changes only when isSupportWechat is true, but the path name is always stored under the key
    /// Awake reads, so the next launch opens that file. It neither saves nor loads; call LoadGame
    /// afterward to read the file.
    /// </summary>
    public static void setGamePath(string path)
    {
        string dataPath = Application.persistentDataPath;

        using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");

            using (AndroidJavaClass pathUtils = new AndroidJavaClass("com.altedor.skisafari2.PathUtils"))
            {
                dataPath = pathUtils.CallStatic<string>("getDataPath", activity, "data");
            }
        }

        if (Yodo1SDKManager.isSupportWechat())
        {
            s_saveGamePath = dataPath + "/" + path + ".savegame";
        }
        PlayerPrefs.SetString("wechatPath", path);
    }
    public static void LoadGame()
    {
        if (Yodo1SDKManager.isSupportWechat())
        {
            // Reloads the existing SaveGame object in place from s_saveGamePath, and only when
            // isSupportWechat is true.
            s_saveGame.Load(s_saveGamePath);
        }
    }
    public static void ClearSave()
    {
        if (Yodo1SDKManager.isSupportWechat())
        {
            // Clears data and reinitialises the dependent managers, but does not call Save. The
            // cleared state reaches disk only on a later Save or Synchronise.
            s_saveGame.ClearAll();
            ItemManager.Instance.EquipDefaults();
            Singleton<MissionManager>.Instance.InitMissionData();
            Singleton<TutorialManager>.Instance.ResetViewedPageSets();
            CommentManager.Instance.SyncComments();
            Singleton<RankManager>.Instance.Load();
            Singleton<LeaderboardManager>.Instance.ClearCachedData();
        }
    }
    public static void canSave()
    {
        s_saveGame.canSave();
    }

    #region union test
    public static void UnlockAll()
    {
        // SkipTrack stays true only around the unlock calls and is reset before saving.
        Yodo1SDKManager.instance.SkipTrack = true;
        ItemManager.Instance.UnlockAllItems();
        Singleton<MissionManager>.Instance.UnlockAllMainMission();
        ItemManager.Instance.MarkEquippedItemsUsed();
        ChallengeManager.Instance.DebugCompleteAll();
        Yodo1SDKManager.instance.SkipTrack = false;
        CompleteChallenges = true;
        // Synchronise calls Save again before it downloads or uploads.
        Save();
        Synchronise();
    }
    #endregion
}
