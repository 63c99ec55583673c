/*
 * The player's save game: coins and tokens (kept per device), owned items and their counts,
 * challenge progress, per-mission records (leaderboard, medals, rating, best distance), friends,
 * pending rewards, payments, gifts, and generic key/value slots and counters. It is one Hashtable
 * written as gzip-compressed JSON to one file in the data folder. Merging another copy only moves
 * values forward: counters take the larger value, flags only get set, lists are joined.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class SaveGame
{
	/// <summary>
	/// A store purchase kept until the store confirms it, so it can be restored.
	/// </summary>
	public class PaymentStoreElement
	{
		public string orderID;
		public string itemCode;
		public string amount;
		public string currencyCode;
		public string trxReceipt;

		public Hashtable ToHashtable()
		{
			Hashtable data = new Hashtable();
			data["order_id"] = orderID;
			data["item_code"] = itemCode;
			data["amount"] = amount;
			data["currency_code"] = currencyCode;
			data["receipt"] = trxReceipt;
			return data;
		}

		public static PaymentStoreElement FromHashtable(Hashtable data)
		{
			PaymentStoreElement element = new PaymentStoreElement();
			element.orderID = HashtableUtils.GetString(data, "order_id", string.Empty);
			element.itemCode = HashtableUtils.GetString(data, "item_code", string.Empty);
			element.amount = HashtableUtils.GetString(data, "amount", string.Empty);
			element.currencyCode = HashtableUtils.GetString(data, "currency_code", string.Empty);
			element.trxReceipt = HashtableUtils.GetString(data, "receipt", string.Empty);
			return element;
		}
	}

	public readonly string m_MapGift48Key = "gift48Purchase";
	public readonly string m_MapGift52Key = "gift52Purchase";

	private string m_id = string.Empty;
	private bool m_isModified;
	private bool m_saveEnabled = true;
	private Hashtable m_raw = new Hashtable();

	private List<SaveGameDevice> m_devices = new List<SaveGameDevice>();
	private Dictionary<string, SaveGameItem> m_items = new Dictionary<string, SaveGameItem>();
	private Dictionary<string, int> m_itemCounts = new Dictionary<string, int>();
	private Dictionary<string, int> m_boughtCounts = new Dictionary<string, int>();
	private Dictionary<string, SaveGameChallenge> m_challenges = new Dictionary<string, SaveGameChallenge>();
	private List<SaveGameMission> m_missions = new List<SaveGameMission>();
	private List<SaveGameFriend> m_friends = new List<SaveGameFriend>();
	private List<string> m_recentPlayerNames = new List<string>();
	private List<string> m_viewedNewsItemIds = new List<string>();
	private List<SaveGamePendingReward> m_pendingRewards = new List<SaveGamePendingReward>();
	private List<SaveEventRewardData> m_eventRewardData = new List<SaveEventRewardData>();
	private Dictionary<string, PaymentStoreElement> m_payments = new Dictionary<string, PaymentStoreElement>();
	private List<string> m_giftItemsBought = new List<string>();
	private List<string> m_transactions = new List<string>();
	private Dictionary<string, int> m_properties = new Dictionary<string, int>();
	private Dictionary<string, string> m_strings = new Dictionary<string, string>();
	private Dictionary<string, int> m_mapGifts = new Dictionary<string, int>();
	private Dictionary<string, int> m_tryMapCounts = new Dictionary<string, int>();
	private Dictionary<string, int> m_counters = new Dictionary<string, int>();
	private Dictionary<string, string> m_texts = new Dictionary<string, string>();
	private float m_iapTotal;

	public const int MaxRecentPlayerNames = 10;

	//----------------------------------------------------------------------------------------------
	// Identity and change tracking

	public string Id
	{
		get { return m_id; }
	}

	public void SetId(string id)
	{
		m_id = id ?? string.Empty;
		m_isModified = true;
	}

	/// <summary>
	/// Whether anything changed since ClearIsModified.
	/// </summary>
	public bool IsModified
	{
		get { return m_isModified; }
	}

	public void ClearIsModified()
	{
		m_isModified = false;
	}

	public void AddExternalModification()
	{
		m_isModified = true;
	}

	/// <summary>
	/// Lets Save write again after a load that could not read the file.
	/// </summary>
	public void canSave()
	{
		m_saveEnabled = true;
	}

	//----------------------------------------------------------------------------------------------
	// Currency

	public int Coins
	{
		get
		{
			int coins = 0;
			m_devices.ForEach(d => coins += d.coins);
			return coins;
		}
	}

	public int Tokens
	{
		get
		{
			int tokens = 0;
			m_devices.ForEach(d => tokens += d.tokens);
			return tokens;
		}
	}

	public void AddCoins(int coins, string transactionId)
	{
		if(RecordTransaction(transactionId))
		{
			AddCoinsToCurrentDevice(coins);
		}
	}

	public void RemoveCoins(int coins)
	{
		AddCoinsToCurrentDevice(-coins);
	}

	public void AddTokens(int tokens, string transactionId)
	{
		if(RecordTransaction(transactionId))
		{
			AddTokensToCurrentDevice(tokens);
		}
	}

	public void RemoveTokens(int tokens)
	{
		AddTokensToCurrentDevice(-tokens);
	}

	public void AddCoinsToCurrentDevice(int coins)
	{
		CurrentDevice.coins += coins;
		m_isModified = true;
	}

	public void AddTokensToCurrentDevice(int tokens)
	{
		CurrentDevice.tokens += tokens;
		m_isModified = true;
	}

	//----------------------------------------------------------------------------------------------
	// Items

	public void CoinBuyItem(int coinCost, string itemName, int itemCount, string transactionId)
	{
		if(!RecordTransaction(transactionId))
		{
			return;
		}
		AddCoinsToCurrentDevice(-coinCost);
		GiveItem(itemName, itemCount);
		CountPurchase(itemName, itemCount);
	}

	public void TokenBuyItem(int tokenCost, string itemName, int itemCount, string transactionId)
	{
		if(!RecordTransaction(transactionId))
		{
			return;
		}
		AddTokensToCurrentDevice(-tokenCost);
		GiveItem(itemName, itemCount);
		CountPurchase(itemName, itemCount);
	}

	public void AddRewardItem(string itemName, int itemCount, string transactionId, int cost)
	{
		if(!RecordTransaction(transactionId))
		{
			return;
		}
		AddCoinsToCurrentDevice(-cost);
		GiveItem(itemName, itemCount);
	}

	public void ConsumeItem(string itemName, int itemCount)
	{
		int count = GetItemCount(itemName) - itemCount;
		m_itemCounts[itemName] = Mathf.Max(0, count);
		SaveGameItem item = GetItem(itemName);
		if(item != null)
		{
			item.Count = m_itemCounts[itemName];
			item.HasBeenUsed = true;
		}
		m_isModified = true;
	}

	/// <summary>
	/// The record of an item the player owns (bought or given); null when never owned.
	/// </summary>
	public SaveGameItem GetItem(string itemName)
	{
		SaveGameItem item;
		return m_items.TryGetValue(itemName, out item) ? item : null;
	}

	public int GetItemCount(string itemName)
	{
		int count;
		return m_itemCounts.TryGetValue(itemName, out count) ? count : 0;
	}

	/// <summary>
	/// Sets the viewed flag of an unlocked item, making its record if it has none yet.
	/// </summary>
	public void SetItemViewed(string itemName, bool viewed)
	{
		if(GetItem(itemName) == null)
		{
			GiveItem(itemName, 0);
		}
		SaveGameItem item = GetItem(itemName);
		if(item.HasBeenViewed != viewed)
		{
			item.HasBeenViewed = viewed;
			m_isModified = true;
		}
	}

	public void SetItemUsed(string itemName)
	{
		SaveGameItem item = GetItem(itemName);
		if(item != null && !item.HasBeenUsed)
		{
			item.HasBeenUsed = true;
			m_isModified = true;
		}
	}

	/// <summary>
	/// How many of each item the player has bought.
	/// </summary>
	public Dictionary<string, int> BuyItemInfo
	{
		get { return new Dictionary<string, int>(m_boughtCounts); }
	}

	public bool HasTransaction(string transactionId)
	{
		return !string.IsNullOrEmpty(transactionId) && m_transactions.Contains(transactionId);
	}

	public string GenerateUniqueTransactionId(string prefix)
	{
		string transactionId;
		do
		{
			transactionId = prefix + Guid.NewGuid().ToString("N");
		}
		while(HasTransaction(transactionId));
		return transactionId;
	}

	//----------------------------------------------------------------------------------------------
	// Challenges

	public void SetChallengeValue(string challengeName, int value)
	{
		GetOrCreateChallenge(challengeName).value = value;
		m_isModified = true;
	}

	public int GetChallengeValue(string challengeName)
	{
		SaveGameChallenge challenge;
		return m_challenges.TryGetValue(challengeName, out challenge) ? challenge.value : 0;
	}

	public void SetChallengeIsNew(string challengeName, bool isNew)
	{
		GetOrCreateChallenge(challengeName).isNew = isNew;
		m_isModified = true;
	}

	public bool GetChallengeIsNew(string challengeName)
	{
		SaveGameChallenge challenge;
		return m_challenges.TryGetValue(challengeName, out challenge) ? challenge.isNew : true;
	}

	public void SetChallengeIsFinalised(string challengeName, bool isFinalised)
	{
		GetOrCreateChallenge(challengeName).isFinalised = isFinalised;
		m_isModified = true;
	}

	public bool GetChallengeIsFinalised(string challengeName)
	{
		SaveGameChallenge challenge;
		return m_challenges.TryGetValue(challengeName, out challenge) && challenge.isFinalised;
	}

	//----------------------------------------------------------------------------------------------
	// Missions

	public List<SaveGameMission> Missions
	{
		get { return m_missions; }
	}

	public SaveGameMission GetMission(string missionId)
	{
		return m_missions.Find(m => m.Id == missionId);
	}

	/// <summary>
	/// Adds the record of a mission unless it exists; an existing one takes the given units and
	/// sorting.
	/// </summary>
	public void CreateMission(string missionId, LeaderboardUnits units, LeaderboardSorting sorting)
	{
		SaveGameMission mission = GetMission(missionId);
		if(mission == null)
		{
			m_missions.Add(new SaveGameMission(missionId, units, sorting));
			m_isModified = true;
		}
		else
		{
			mission.Leaderboard.Units = units;
			mission.Leaderboard.Sorting = sorting;
		}
	}

	public void CreateMedal(string missionId, string medalId)
	{
		SaveGameMission mission = GetMission(missionId);
		if(mission != null && mission.GetMedal(medalId) == null)
		{
			mission.Medals.Add(new SaveGameMedal(medalId));
			m_isModified = true;
		}
	}

	public void SetMedalIsFinalised(string missionId, string medalId, bool isFinalised)
	{
		SaveGameMission mission = GetMission(missionId);
		SaveGameMedal medal = mission != null ? mission.GetMedal(medalId) : null;
		if(medal != null)
		{
			medal.IsFinalised = isFinalised;
			m_isModified = true;
		}
	}

	public bool GetMedalIsFinalised(string missionId, string medalId)
	{
		SaveGameMission mission = GetMission(missionId);
		SaveGameMedal medal = mission != null ? mission.GetMedal(medalId) : null;
		return medal != null && medal.IsFinalised;
	}

	public void SetStartingMountIsFinalised(string missionId, string mountId, bool isFinalised)
	{
		SaveGameMission mission = GetMission(missionId);
		if(mission != null)
		{
			mission.SetStartingMountFinalised(mountId, isFinalised);
			m_isModified = true;
		}
	}

	public bool GetStartingMountIsFinalised(string missionId, string mountId)
	{
		SaveGameMission mission = GetMission(missionId);
		return mission != null && mission.StartingMountsFinalised.Contains(mountId);
	}

	public int GetMissionRating(string missionId)
	{
		SaveGameMission mission = GetMission(missionId);
		return mission != null ? mission.Rating : 0;
	}

	public void SetMissionRating(string missionId, int rating)
	{
		SaveGameMission mission = GetMission(missionId);
		if(mission != null)
		{
			mission.Rating = rating;
			m_isModified = true;
		}
	}

	public void SetMissionRatingSubmitted(string missionId, int rating)
	{
		SaveGameMission mission = GetMission(missionId);
		if(mission != null)
		{
			mission.SubmittedRating = rating;
			m_isModified = true;
		}
	}

	/// <summary>
	/// Sends the ratings given and not yet sent; the server's answer marks each submitted.
	/// </summary>
	public void SubmitMissionRatings()
	{
		foreach(SaveGameMission mission in m_missions)
		{
			if(mission.Rating != 0 && mission.Rating != mission.SubmittedRating)
			{
				OnlineManager.Instance.AddTask(new OnlineTask_SubmitRating(mission.Id, mission.Rating));
			}
		}
	}

	public SaveGameLeaderboard GetLeaderboard(string missionId)
	{
		SaveGameMission mission = GetMission(missionId);
		return mission != null ? mission.Leaderboard : null;
	}

	/// <summary>
	/// Adds a run to the mission's local top ten; false when the mission has no record or the
	/// entry did not stay on the board.
	/// </summary>
	public bool AddLeaderboardEntry(string missionId, SaveGameLeaderboardEntry entry)
	{
		SaveGameLeaderboard leaderboard = GetLeaderboard(missionId);
		if(leaderboard == null)
		{
			return false;
		}
		leaderboard.AddEntry(entry);
		m_isModified = true;

		for(int i = 0; i < leaderboard.EntryCount; i++)
		{
			if(leaderboard.GetEntry(i) == entry)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Marks the mission's entries with this score as sent to the online leaderboard.
	/// </summary>
	public void SetHighScoreSubmitted(string missionId, int score)
	{
		SaveGameLeaderboard leaderboard = GetLeaderboard(missionId);
		if(leaderboard == null)
		{
			return;
		}
		leaderboard.ForEach(e =>
		{
			SaveGameLeaderboardEntry entry = (SaveGameLeaderboardEntry)e;
			if(entry.Score == score && !entry.IsSubmitted)
			{
				entry.IsSubmitted = true;
				m_isModified = true;
			}
		});
	}

	/// <summary>
	/// Sends each mission's best score not yet sent; the server's answer marks it submitted.
	/// </summary>
	public void SubmitHighScores()
	{
		foreach(SaveGameMission mission in m_missions)
		{
			SaveGameLeaderboardEntry best = mission.Leaderboard.EntryCount > 0 ? (SaveGameLeaderboardEntry)mission.Leaderboard.GetEntry(0) : null;
			if(best != null && !best.IsSubmitted)
			{
				OnlineManager.Instance.AddTask(new OnlineTask_SubmitHighScore(mission.Id, best.Score, best.Difficulty));
			}
		}
	}

	public void UpdateBestDistance(string missionId, int distance)
	{
		SaveGameMission mission = GetMission(missionId);
		if(mission != null && distance > mission.BestDistance)
		{
			mission.BestDistance = distance;
			m_isModified = true;
		}
	}

	public int GetBestDistance(string missionId)
	{
		SaveGameMission mission = GetMission(missionId);
		return mission != null ? mission.BestDistance : 0;
	}

	public int GetTryMapCount(string key)
	{
		int count;
		return m_tryMapCounts.TryGetValue(key, out count) ? count : 0;
	}

	public void SetTryMapCount(string key, int value)
	{
		m_tryMapCounts[key] = value;
		m_isModified = true;
	}

	//----------------------------------------------------------------------------------------------
	// Social

	public List<SaveGameFriend> Friends
	{
		get { return m_friends; }
	}

	public void AddFriend(string playerId, string playerName)
	{
		if(m_friends.Find(f => f.id == playerId) == null)
		{
			SaveGameFriend friend = new SaveGameFriend();
			friend.id = playerId;
			m_friends.Add(friend);
			m_isModified = true;
		}
		AddRecentPlayerName(playerName);
	}

	public void RemoveFriend(string playerId)
	{
		if(m_friends.RemoveAll(f => f.id == playerId) > 0)
		{
			m_isModified = true;
		}
	}

	public List<string> RecentPlayerNames
	{
		get { return m_recentPlayerNames; }
	}

	/// <summary>
	/// Puts the name first; the list keeps the last MaxRecentPlayerNames names.
	/// </summary>
	public void AddRecentPlayerName(string playerName)
	{
		if(string.IsNullOrEmpty(playerName))
		{
			return;
		}
		m_recentPlayerNames.Remove(playerName);
		m_recentPlayerNames.Insert(0, playerName);
		if(m_recentPlayerNames.Count > MaxRecentPlayerNames)
		{
			m_recentPlayerNames.RemoveRange(MaxRecentPlayerNames, m_recentPlayerNames.Count - MaxRecentPlayerNames);
		}
		m_isModified = true;
	}

	public List<string> ViewedNewsItemIds
	{
		get { return m_viewedNewsItemIds; }
	}

	public void MarkNewsItemViewed(string newsItemId)
	{
		if(!m_viewedNewsItemIds.Contains(newsItemId))
		{
			m_viewedNewsItemIds.Add(newsItemId);
			m_isModified = true;
		}
	}

	//----------------------------------------------------------------------------------------------
	// Rewards

	public bool HasPendingRewards()
	{
		return m_pendingRewards.Count > 0;
	}

	public List<SaveGamePendingReward> GetPendingRewards()
	{
		return new List<SaveGamePendingReward>(m_pendingRewards);
	}

	public bool HasPendingReward(string transactionId)
	{
		return GetPendingReward(transactionId) != null;
	}

	public SaveGamePendingReward GetPendingReward(string transactionId)
	{
		return m_pendingRewards.Find(r => r.TransactionId == transactionId);
	}

	/// <summary>
	/// Queues a reward to hand over later; a transaction already queued or granted is ignored.
	/// </summary>
	public void AddPendingReward(string transactionId, string itemName, int itemCount, string reason, bool receive)
	{
		if(HasPendingReward(transactionId) || HasTransaction(transactionId))
		{
			return;
		}
		m_pendingRewards.Add(new SaveGamePendingReward(transactionId, itemName, itemCount, reason, receive));
		m_isModified = true;
	}

	public void RemovePendingReward(string transactionId)
	{
		if(m_pendingRewards.RemoveAll(r => r.TransactionId == transactionId) > 0)
		{
			m_isModified = true;
		}
	}

	public void AddEventRewardData(SaveEventRewardData data)
	{
		if(!m_eventRewardData.Exists(d => d.Equals(data)))
		{
			m_eventRewardData.Add(data);
			m_isModified = true;
		}
	}

	public void ModifyEventRewardData(SaveEventRewardData data)
	{
		int index = m_eventRewardData.FindIndex(d => d.Equals(data));
		if(index >= 0)
		{
			m_eventRewardData[index] = data;
		}
		else
		{
			m_eventRewardData.Add(data);
		}
		m_isModified = true;
	}

	public List<SaveEventRewardData> GetEventRewardData()
	{
		return m_eventRewardData;
	}

	//----------------------------------------------------------------------------------------------
	// Payments and gifts

	public void AddPaymentElement(PaymentStoreElement element)
	{
		m_payments[element.orderID] = element;
		m_isModified = true;
	}

	public void RemovePaymentElement(string orderId)
	{
		if(m_payments.Remove(orderId))
		{
			m_isModified = true;
		}
	}

	public Dictionary<string, PaymentStoreElement> GetPaymentRestoreDic()
	{
		return m_payments;
	}

	public void AddGiftItemBought(string itemName)
	{
		if(!m_giftItemsBought.Contains(itemName))
		{
			m_giftItemsBought.Add(itemName);
			m_isModified = true;
		}
	}

	public bool GetGiftItemStatus(string itemName)
	{
		return m_giftItemsBought.Contains(itemName);
	}

	public void SetMapGiftArr(string key, int value)
	{
		m_mapGifts[key] = value;
		m_isModified = true;
	}

	public int GetMapGiftIndex(string key)
	{
		return GetMapGiftIndex(key, 0);
	}

	public int GetMapGiftIndex(string key, int defaultValue)
	{
		int value;
		return m_mapGifts.TryGetValue(key, out value) ? value : defaultValue;
	}

	public bool HasMapGift(string key)
	{
		return m_mapGifts.ContainsKey(key);
	}

	public void DeleteMapGift(string key)
	{
		if(m_mapGifts.Remove(key))
		{
			m_isModified = true;
		}
	}

	//----------------------------------------------------------------------------------------------
	// Key/value slots

	public void SetProperty(string key, int value)
	{
		m_properties[key] = value;
		m_isModified = true;
	}

	public int GetProperty(string key)
	{
		return GetProperty(key, 0);
	}

	public int GetProperty(string key, int defaultValue)
	{
		int value;
		return m_properties.TryGetValue(key, out value) ? value : defaultValue;
	}

	public bool HasProperty(string key)
	{
		return m_properties.ContainsKey(key);
	}

	public void DeleteProperty(string key)
	{
		if(m_properties.Remove(key))
		{
			m_isModified = true;
		}
	}

	public void SetString(string key, string value)
	{
		m_strings[key] = value;
		m_isModified = true;
	}

	public string GetString(string key)
	{
		return GetString(key, string.Empty);
	}

	public string GetString(string key, string defaultValue)
	{
		string value;
		return m_strings.TryGetValue(key, out value) ? value : defaultValue;
	}

	public bool HasString(string key)
	{
		return m_strings.ContainsKey(key);
	}

	public void DeleteString(string key)
	{
		if(m_strings.Remove(key))
		{
			m_isModified = true;
		}
	}

	//----------------------------------------------------------------------------------------------
	// Counters and flags

	public bool KTRedempUsed { get { return GetFlag("kt_redemp_used"); } set { SetFlag("kt_redemp_used", value); } }
	public bool HasUsedRedemptionCode { get { return GetFlag("used_redemption_code"); } set { SetFlag("used_redemption_code", value); } }
	public bool ReplayCheckOn { get { return GetFlag("replay_check_on"); } set { SetFlag("replay_check_on", value); } }
	public bool CompleteChallenges { get { return GetFlag("complete_challenges"); } set { SetFlag("complete_challenges", value); } }
	public bool TutorialReward { get { return GetFlag("tutorial_reward"); } set { SetFlag("tutorial_reward", value); } }
	public bool GetReward { get { return GetFlag("get_reward"); } set { SetFlag("get_reward", value); } }
	public bool CanAppendingReward { get { return GetFlag("can_appending_reward"); } set { SetFlag("can_appending_reward", value); } }
	public bool RemoveAd { get { return GetFlag("remove_ad"); } set { SetFlag("remove_ad", value); } }
	public bool QGiftBag { get { return GetFlag("q_gift_bag"); } set { SetFlag("q_gift_bag", value); } }

	public int CurrentMissionTotalCoins { get { return GetCounter("mission_total_coins"); } set { SetCounter("mission_total_coins", value); } }
	public int CurrentMissionTotalTokens { get { return GetCounter("mission_total_tokens"); } set { SetCounter("mission_total_tokens", value); } }
	public int IsFristShare { get { return GetCounter("is_first_share"); } set { SetCounter("is_first_share", value); } }
	public int ReliveIAPCount { get { return GetCounter("relive_iap_count"); } set { SetCounter("relive_iap_count", value); } }
	public int ReliveTokenCount { get { return GetCounter("relive_token_count"); } set { SetCounter("relive_token_count", value); } }
	public int PlayGameCount { get { return GetCounter("play_game_count"); } set { SetCounter("play_game_count", value); } }
	public int PenguinPeaksCount { get { return GetCounter("penguin_peaks_count"); } set { SetCounter("penguin_peaks_count", value); } }
	public int JurassicLarkCount { get { return GetCounter("jurassic_lark_count"); } set { SetCounter("jurassic_lark_count", value); } }
	public int TwisterCanyonCount { get { return GetCounter("twister_canyon_count"); } set { SetCounter("twister_canyon_count", value); } }
	public int MonsterMountainCount { get { return GetCounter("monster_mountain_count"); } set { SetCounter("monster_mountain_count", value); } }
	public int NorthPoleCount { get { return GetCounter("north_pole_count"); } set { SetCounter("north_pole_count", value); } }
	public int PushMapCount { get { return GetCounter("push_map_count"); } set { SetCounter("push_map_count", value); } }
	public int ShowBasicPromotion { get { return GetCounter("show_basic_promotion"); } set { SetCounter("show_basic_promotion", value); } }
	public int MissionGameCount { get { return GetCounter("mission_game_count"); } set { SetCounter("mission_game_count", value); } }
	public int ThirtyDay { get { return GetCounter("thirty_day"); } set { SetCounter("thirty_day", value); } }
	public int CurrentLogin { get { return GetCounter("current_login"); } set { SetCounter("current_login", value); } }
	public int Test { get { return GetCounter("test"); } set { SetCounter("test", value); } }
	public int LoginSuccess { get { return GetCounter("login_success"); } set { SetCounter("login_success", value); } }
	public int MissionPauseCount { get { return GetCounter("mission_pause_count"); } set { SetCounter("mission_pause_count", value); } }
	public int FreeResurge { get { return GetCounter("free_resurge"); } set { SetCounter("free_resurge", value); } }
	public int CanWatchedVideoCount { get { return GetCounter("can_watched_video_count"); } set { SetCounter("can_watched_video_count", value); } }
	public int HasWatchedVideoCount { get { return GetCounter("has_watched_video_count"); } set { SetCounter("has_watched_video_count", value); } }

	public float IAPTotal { get { return m_iapTotal; } set { m_iapTotal = value; m_isModified = true; } }

	public string GiftTime { get { return GetText("gift_time"); } set { SetText("gift_time", value); } }
	public string HasBoughtedNewPlayerGift { get { return GetText("bought_new_player_gift"); } set { SetText("bought_new_player_gift", value); } }
	public string VideoCountKey { get { return GetText("video_count_key"); } set { SetText("video_count_key", value); } }
	public string PromotionKey { get { return GetText("promotion_key"); } set { SetText("promotion_key", value); } }

	//----------------------------------------------------------------------------------------------
	// Lifecycle

	public void ClearAll()
	{
		m_raw = new Hashtable();
		m_devices.Clear();
		m_items.Clear();
		m_itemCounts.Clear();
		m_boughtCounts.Clear();
		m_challenges.Clear();
		m_missions.Clear();
		m_friends.Clear();
		m_recentPlayerNames.Clear();
		m_viewedNewsItemIds.Clear();
		m_pendingRewards.Clear();
		m_eventRewardData.Clear();
		m_payments.Clear();
		m_giftItemsBought.Clear();
		m_transactions.Clear();
		m_properties.Clear();
		m_strings.Clear();
		m_mapGifts.Clear();
		m_tryMapCounts.Clear();
		m_counters.Clear();
		m_texts.Clear();
		m_iapTotal = 0f;
		m_isModified = true;
	}

	/// <summary>
	/// Reads the save file; a missing file gives an empty save, an unreadable one too but then
	/// nothing is written over it until canSave.
	/// </summary>
	public bool Load(string path)
	{
		if(!File.Exists(path))
		{
			ClearAll();
			return true;
		}
		if(!Load(File.ReadAllBytes(path)))
		{
			Debug.LogError("SaveGame: could not read " + path);
			ClearAll();
			m_saveEnabled = false;
			return false;
		}
		return true;
	}

	/// <summary>
	/// Reads a serialised save (the file's bytes or a downloaded copy).
	/// </summary>
	public bool Load(byte[] serialized)
	{
		try
		{
			string json = CompressionUtils.DecompressTextGzip(serialized);
			Hashtable data = json.hashtableFromJson() as Hashtable;
			if(data == null)
			{
				return false;
			}
			ClearAll();
			FromHashtable(data);
			m_isModified = false;
			return true;
		}
		catch(Exception e)
		{
			Debug.LogError("SaveGame: " + e.Message);
			return false;
		}
	}

	public byte[] ToBytes()
	{
		byte[] buffer = null;
		int size = CompressionUtils.GetBytesBuffered(ToHashtable().toJson(), ref buffer);
		return CompressionUtils.CompressBinaryGzip(buffer, size);
	}

	public bool Save(string path)
	{
		if(!m_saveEnabled || string.IsNullOrEmpty(path))
		{
			return false;
		}
		try
		{
			string folder = Path.GetDirectoryName(path);
			if(!string.IsNullOrEmpty(folder))
			{
				Directory.CreateDirectory(folder);
			}
			File.WriteAllBytes(path, ToBytes());
			return true;
		}
		catch(Exception e)
		{
			Debug.LogError("SaveGame: could not write " + path + ": " + e.Message);
			return false;
		}
	}

	/// <summary>
	/// Merges the local copy into this (downloaded) one; IsModified then tells whether the local
	/// copy added anything.
	/// </summary>
	public void ApplyLocalChanges(SaveGame local)
	{
		MergeElements(m_devices, local.m_devices, (a, b) => a.Equals(b));
		MergeTable(m_items, local.m_items);
		MergeTable(m_challenges, local.m_challenges);
		MergeElements(m_missions, local.m_missions, (a, b) => a.Id == b.Id);
		MergeElements(m_friends, local.m_friends, (a, b) => a.Equals(b));
		MergeElements(m_pendingRewards, local.m_pendingRewards, (a, b) => a.TransactionId == b.TransactionId);
		MergeElements(m_eventRewardData, local.m_eventRewardData, (a, b) => a.Equals(b));
		MergeMax(m_itemCounts, local.m_itemCounts);
		MergeMax(m_boughtCounts, local.m_boughtCounts);
		MergeMax(m_properties, local.m_properties);
		MergeMax(m_mapGifts, local.m_mapGifts);
		MergeMax(m_tryMapCounts, local.m_tryMapCounts);
		MergeMax(m_counters, local.m_counters);
		MergeMissing(m_strings, local.m_strings);
		MergeMissing(m_texts, local.m_texts);
		MergeMissing(m_payments, local.m_payments);
		MergeList(m_recentPlayerNames, local.m_recentPlayerNames);
		MergeList(m_viewedNewsItemIds, local.m_viewedNewsItemIds);
		MergeList(m_giftItemsBought, local.m_giftItemsBought);
		MergeList(m_transactions, local.m_transactions);
		if(local.m_iapTotal > m_iapTotal)
		{
			m_iapTotal = local.m_iapTotal;
			m_isModified = true;
		}
		if(string.IsNullOrEmpty(m_id) && !string.IsNullOrEmpty(local.m_id))
		{
			m_id = local.m_id;
			m_isModified = true;
		}
	}

	//----------------------------------------------------------------------------------------------
	// Private

	private SaveGameDevice CurrentDevice
	{
		get
		{
			string deviceId = SystemInfo.deviceUniqueIdentifier;
			SaveGameDevice device = m_devices.Find(d => d.id == deviceId);
			if(device == null)
			{
				device = new SaveGameDevice();
				device.id = deviceId;
				device.playerName = SaveGameManager.LocalPlayerName;
				m_devices.Add(device);
			}
			return device;
		}
	}

	/// <summary>
	/// False when the transaction has already been applied; an empty id is never recorded.
	/// </summary>
	private bool RecordTransaction(string transactionId)
	{
		if(string.IsNullOrEmpty(transactionId))
		{
			return true;
		}
		if(m_transactions.Contains(transactionId))
		{
			return false;
		}
		m_transactions.Add(transactionId);
		RemovePendingReward(transactionId);
		return true;
	}

	private void GiveItem(string itemName, int itemCount)
	{
		SaveGameItem item = GetItem(itemName);
		if(item == null)
		{
			item = new SaveGameItem();
			item.HasBeenNew = true;
			m_items[itemName] = item;
		}
		m_itemCounts[itemName] = GetItemCount(itemName) + itemCount;
		item.Count = m_itemCounts[itemName];
		m_isModified = true;
	}

	private void CountPurchase(string itemName, int itemCount)
	{
		int count;
		m_boughtCounts.TryGetValue(itemName, out count);
		m_boughtCounts[itemName] = count + itemCount;
	}

	private SaveGameChallenge GetOrCreateChallenge(string challengeName)
	{
		SaveGameChallenge challenge;
		if(!m_challenges.TryGetValue(challengeName, out challenge))
		{
			challenge = new SaveGameChallenge();
			m_challenges[challengeName] = challenge;
		}
		return challenge;
	}

	private bool GetFlag(string key)
	{
		return GetCounter(key) != 0;
	}

	private void SetFlag(string key, bool value)
	{
		SetCounter(key, value ? 1 : 0);
	}

	private int GetCounter(string key)
	{
		int value;
		return m_counters.TryGetValue(key, out value) ? value : 0;
	}

	private void SetCounter(string key, int value)
	{
		m_counters[key] = value;
		m_isModified = true;
	}

	private string GetText(string key)
	{
		string value;
		return m_texts.TryGetValue(key, out value) ? value : string.Empty;
	}

	private void SetText(string key, string value)
	{
		m_texts[key] = value ?? string.Empty;
		m_isModified = true;
	}

	private void MergeElements<T>(List<T> mine, List<T> other, Func<T, T, bool> same) where T : SaveGameElement<T>, new()
	{
		foreach(T otherElement in other)
		{
			T element = mine.Find(e => same(e, otherElement));
			if(element == null)
			{
				mine.Add(otherElement.Copy());
				m_isModified = true;
			}
			else if(element.Merge(otherElement))
			{
				m_isModified = true;
			}
		}
	}

	private void MergeTable<T>(Dictionary<string, T> mine, Dictionary<string, T> other) where T : SaveGameElement<T>, new()
	{
		foreach(KeyValuePair<string, T> pair in other)
		{
			T element;
			if(!mine.TryGetValue(pair.Key, out element))
			{
				mine[pair.Key] = pair.Value.Copy();
				m_isModified = true;
			}
			else if(element.Merge(pair.Value))
			{
				m_isModified = true;
			}
		}
	}

	private void MergeMax(Dictionary<string, int> mine, Dictionary<string, int> other)
	{
		foreach(KeyValuePair<string, int> pair in other)
		{
			int value;
			if(!mine.TryGetValue(pair.Key, out value) || pair.Value > value)
			{
				mine[pair.Key] = pair.Value;
				m_isModified = true;
			}
		}
	}

	private void MergeMissing<T>(Dictionary<string, T> mine, Dictionary<string, T> other)
	{
		foreach(KeyValuePair<string, T> pair in other)
		{
			if(!mine.ContainsKey(pair.Key))
			{
				mine[pair.Key] = pair.Value;
				m_isModified = true;
			}
		}
	}

	private void MergeList(List<string> mine, List<string> other)
	{
		foreach(string value in other)
		{
			if(!mine.Contains(value))
			{
				mine.Add(value);
				m_isModified = true;
			}
		}
	}

	private Hashtable ToHashtable()
	{
		Hashtable data = m_raw;
		data["id"] = m_id;
		data["devices"] = ToArrayList(m_devices);
		data["items"] = ToTable(m_items);
		data["item_counts"] = ToTable(m_itemCounts);
		data["bought_counts"] = ToTable(m_boughtCounts);
		data["challenges"] = ToTable(m_challenges);
		data["missions"] = ToArrayList(m_missions);
		data["friends"] = ToArrayList(m_friends);
		data["recent_player_names"] = new ArrayList(m_recentPlayerNames);
		data["viewed_news"] = new ArrayList(m_viewedNewsItemIds);
		data["pending_rewards"] = ToArrayList(m_pendingRewards);
		data["event_rewards"] = ToArrayList(m_eventRewardData);
		ArrayList payments = new ArrayList();
		foreach(PaymentStoreElement element in m_payments.Values)
		{
			payments.Add(element.ToHashtable());
		}
		data["payments"] = payments;
		data["gifts_bought"] = new ArrayList(m_giftItemsBought);
		data["transactions"] = new ArrayList(m_transactions);
		data["properties"] = ToTable(m_properties);
		data["strings"] = ToTable(m_strings);
		data["map_gifts"] = ToTable(m_mapGifts);
		data["try_map_counts"] = ToTable(m_tryMapCounts);
		data["counters"] = ToTable(m_counters);
		data["texts"] = ToTable(m_texts);
		data["iap_total"] = m_iapTotal;
		return data;
	}

	private void FromHashtable(Hashtable data)
	{
		m_raw = data;
		m_id = HashtableUtils.GetString(data, "id", string.Empty);
		FromArrayList(m_devices, HashtableUtils.GetArrayList(data, "devices"));
		FromTable(m_items, HashtableUtils.GetHashtable(data, "items"));
		FromTable(m_itemCounts, HashtableUtils.GetHashtable(data, "item_counts"), v => Convert.ToInt32(v));
		FromTable(m_boughtCounts, HashtableUtils.GetHashtable(data, "bought_counts"), v => Convert.ToInt32(v));
		FromTable(m_challenges, HashtableUtils.GetHashtable(data, "challenges"));
		FromArrayList(m_missions, HashtableUtils.GetArrayList(data, "missions"));
		FromArrayList(m_friends, HashtableUtils.GetArrayList(data, "friends"));
		FromStrings(m_recentPlayerNames, HashtableUtils.GetArrayList(data, "recent_player_names"));
		FromStrings(m_viewedNewsItemIds, HashtableUtils.GetArrayList(data, "viewed_news"));
		FromArrayList(m_pendingRewards, HashtableUtils.GetArrayList(data, "pending_rewards"));
		FromArrayList(m_eventRewardData, HashtableUtils.GetArrayList(data, "event_rewards"));
		ArrayList payments = HashtableUtils.GetArrayList(data, "payments");
		if(payments != null)
		{
			foreach(Hashtable paymentData in payments)
			{
				PaymentStoreElement element = PaymentStoreElement.FromHashtable(paymentData);
				m_payments[element.orderID] = element;
			}
		}
		FromStrings(m_giftItemsBought, HashtableUtils.GetArrayList(data, "gifts_bought"));
		FromStrings(m_transactions, HashtableUtils.GetArrayList(data, "transactions"));
		FromTable(m_properties, HashtableUtils.GetHashtable(data, "properties"), v => Convert.ToInt32(v));
		FromTable(m_strings, HashtableUtils.GetHashtable(data, "strings"), v => v != null ? v.ToString() : string.Empty);
		FromTable(m_mapGifts, HashtableUtils.GetHashtable(data, "map_gifts"), v => Convert.ToInt32(v));
		FromTable(m_tryMapCounts, HashtableUtils.GetHashtable(data, "try_map_counts"), v => Convert.ToInt32(v));
		FromTable(m_counters, HashtableUtils.GetHashtable(data, "counters"), v => Convert.ToInt32(v));
		FromTable(m_texts, HashtableUtils.GetHashtable(data, "texts"), v => v != null ? v.ToString() : string.Empty);
		m_iapTotal = HashtableUtils.GetFloat(data, "iap_total", 0f);

		foreach(KeyValuePair<string, SaveGameItem> pair in m_items)
		{
			pair.Value.Count = GetItemCount(pair.Key);
		}
	}

	private static ArrayList ToArrayList<T>(List<T> elements) where T : SaveGameElement<T>, new()
	{
		ArrayList list = new ArrayList(elements.Count);
		elements.ForEach(e => list.Add(e.ToHashtable()));
		return list;
	}

	private static Hashtable ToTable<T>(Dictionary<string, T> elements) where T : SaveGameElement<T>, new()
	{
		Hashtable table = new Hashtable();
		foreach(KeyValuePair<string, T> pair in elements)
		{
			table[pair.Key] = pair.Value.ToHashtable();
		}
		return table;
	}

	private static Hashtable ToTable(Dictionary<string, int> values)
	{
		Hashtable table = new Hashtable();
		foreach(KeyValuePair<string, int> pair in values)
		{
			table[pair.Key] = pair.Value;
		}
		return table;
	}

	private static Hashtable ToTable(Dictionary<string, string> values)
	{
		Hashtable table = new Hashtable();
		foreach(KeyValuePair<string, string> pair in values)
		{
			table[pair.Key] = pair.Value;
		}
		return table;
	}

	private static void FromArrayList<T>(List<T> elements, ArrayList list) where T : SaveGameElement<T>, new()
	{
		if(list == null)
		{
			return;
		}
		foreach(Hashtable elementData in list)
		{
			T element = new T();
			element.FromHashtable(elementData);
			elements.Add(element);
		}
	}

	private static void FromTable<T>(Dictionary<string, T> elements, Hashtable table) where T : SaveGameElement<T>, new()
	{
		if(table == null)
		{
			return;
		}
		foreach(DictionaryEntry entry in table)
		{
			T element = new T();
			element.FromHashtable((Hashtable)entry.Value);
			elements[(string)entry.Key] = element;
		}
	}

	private static void FromTable<V>(Dictionary<string, V> values, Hashtable table, Func<object, V> convert)
	{
		if(table == null)
		{
			return;
		}
		foreach(DictionaryEntry entry in table)
		{
			values[(string)entry.Key] = convert(entry.Value);
		}
	}

	private static void FromStrings(List<string> values, ArrayList list)
	{
		if(list == null)
		{
			return;
		}
		foreach(object value in list)
		{
			values.Add(value.ToString());
		}
	}
}
