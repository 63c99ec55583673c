/*
 * The novice award: a reward for each of the player's first login days. A new day sets
 * SaveGameManager.GetReward (GUIScreen_Title); claiming the day's reward grants it, moves the
 * login-day count (LoginSuccess) on and clears the flag until the next day.
 */
using System;
using System.Collections.Generic;

public class NoviceAwardManager
{
	private static NoviceAwardManager s_instance;

	/// <summary>
	/// Raised when the list of daily rewards has been set.
	/// </summary>
	public Action NoviceItemsLoaded;

	private List<LoginReward> m_items = new List<LoginReward>();

	public static NoviceAwardManager instance
	{
		get
		{
			if(s_instance == null)
			{
				s_instance = new NoviceAwardManager();
			}
			return s_instance;
		}
	}

	/// <summary>
	/// The reward of each login day, first day first.
	/// </summary>
	public List<LoginReward> Items
	{
		get { return m_items; }
	}

	/// <summary>
	/// Index of the day whose reward is next: the login days already claimed.
	/// </summary>
	public int CurrentDay
	{
		get { return SaveGameManager.LoginSuccess; }
	}

	public void LoadItems(List<LoginReward> items)
	{
		m_items = new List<LoginReward>(items);
		if(NoviceItemsLoaded != null)
		{
			NoviceItemsLoaded();
		}
	}

	/// <summary>
	/// Today's reward is waiting and the novice days are not over.
	/// </summary>
	public bool CanReceive()
	{
		return SaveGameManager.GetReward && CurrentDay < m_items.Count;
	}

	/// <summary>
	/// Grants today's reward; false when none can be received.
	/// </summary>
	public bool Receive()
	{
		if(!CanReceive())
		{
			return false;
		}

		LoginReward reward = m_items[CurrentDay];
		if(reward.rewardId == "token")
		{
			SaveGameManager.AddTokens(reward.rewardCount, string.Empty);
		}
		else if(reward.rewardId == "coins")
		{
			SaveGameManager.AddCoins(reward.rewardCount, string.Empty);
		}
		else
		{
			SaveGameManager.AddRewardItem(reward.item != null ? reward.item.name : reward.rewardId, reward.rewardCount, string.Empty);
		}

		SaveGameManager.LoginSuccess = CurrentDay + 1;
		SaveGameManager.GetReward = false;
		SaveGameManager.Save();
		return true;
	}
}
