/*
 * Totals the stars of every main mission and item (their finalised challenges and medals), holds
 * the player's "show challenges" setting and the multiplayer speech for a challenge's first
 * finisher.
 */
using UnityEngine;

public class ChallengeManager : Singleton<ChallengeManager>
{
	private const string AutoShowChallengesKey = "auto_show_challenges";

	public SpeechBag speechOnFirstToComplete;

	private int m_totalCurrentStars;
	private int m_totalMaxStars;

	public int TotalCurrentStars
	{
		get
		{
			CountStars();
			return m_totalCurrentStars;
		}
	}

	public int TotalMaxStars
	{
		get
		{
			CountStars();
			return m_totalMaxStars;
		}
	}

	public bool HasAllStars
	{
		get
		{
			CountStars();
			return m_totalMaxStars > 0 && m_totalCurrentStars >= m_totalMaxStars;
		}
	}

	public bool AutoShowChallenges
	{
		get { return PlayerPrefs.GetInt(AutoShowChallengesKey, 1) != 0; }
		set { PlayerPrefs.SetInt(AutoShowChallengesKey, value ? 1 : 0); }
	}

	public void CountStars()
	{
		m_totalCurrentStars = 0;
		m_totalMaxStars = 0;

		if(Singleton<MissionManager>.Instance)
		{
			foreach(Mission mission in Singleton<MissionManager>.Instance.mainMissions)
			{
				m_totalCurrentStars += mission.CurrentStars;
				m_totalMaxStars += mission.MaxStars;
			}
		}

		if(ItemManager.Instance)
		{
			foreach(ItemSet itemSet in ItemManager.Instance.itemSets)
			{
				foreach(Item item in itemSet.itemsList)
				{
					if(item != null && !(item is Mission))
					{
						m_totalCurrentStars += item.CurrentStars;
						m_totalMaxStars += item.MaxStars;
					}
				}
			}
		}
	}

	/// <summary>
	/// Completes and finalises every challenge of every main mission and item.
	/// </summary>
	public void DebugCompleteAll()
	{
		if(Singleton<MissionManager>.Instance)
		{
			foreach(Mission mission in Singleton<MissionManager>.Instance.mainMissions)
			{
				CompleteAll(mission);
			}
		}
		if(ItemManager.Instance)
		{
			foreach(ItemSet itemSet in ItemManager.Instance.itemSets)
			{
				itemSet.itemsList.ForEach(i => { if(i != null) { CompleteAll(i); } });
			}
		}
		CountStars();
	}

	private void CompleteAll(Item item)
	{
		foreach(Challenge challenge in item.challenges)
		{
			if(challenge != null)
			{
				challenge.ForceComplete();
				challenge.IsFinalised = true;
			}
		}
	}
}
