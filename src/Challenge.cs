/*
 * Base of every challenge: an objective counted during a run (a trick, a collision, time in a
 * state). The prefabs hang off missions and items; Mission.InstantiateChallenge makes a live copy
 * for a run, which listens to the game's events while enabled. A persistent copy loads and saves
 * its progress in the save game under the challenge's name; completing it tells the mission and
 * earns its stars once finalised.
 */
using System;
using UnityEngine;

public class Challenge : MonoBehaviour, IObjective
{
	[Serializable]
	public class MultiplayerRequirements
	{
		/// <summary>
		/// Seconds a multiplayer or challenge-attack round gives for this challenge.
		/// </summary>
		public float activeDuration = 30f;
		/// <summary>
		/// Seconds into a multiplayer match before this challenge can be drawn.
		/// </summary>
		public int startTime;
		/// <summary>
		/// Completing it knocks the player out instead of scoring.
		/// </summary>
		public bool failOnComplete;
	}

	public MultiplayerRequirements multiplayerRequirements = new MultiplayerRequirements();
	public bool mirrorMode;
	public string iconName;
	/// <summary>
	/// Localisation term of the description; "{0}" takes the target.
	/// </summary>
	public string description;
	public int rewardStars = 1;
	public Reward reward;
	/// <summary>
	/// An item the player must own for the challenge to be playable; none for always.
	/// </summary>
	public Item requiredItem;

	private Mission m_mission;
	private bool m_persistent;
	private bool m_isCompleteThisRun;
	private string m_chalType = string.Empty;

	public string IconName
	{
		get { return iconName; }
	}

	/// <summary>
	/// The translated description; "{0}" is left for the kinds that fill in their target.
	/// </summary>
	public virtual string Description
	{
		get { return GUIUtils.GetTermTranslation(description); }
	}

	public int Score
	{
		get { return 0; }
	}

	public LeaderboardUnits ScoreUnits
	{
		get { return LeaderboardUnits.Point; }
	}

	public int RewardStars
	{
		get { return rewardStars; }
	}

	public Reward Reward
	{
		get { return reward; }
	}

	/// <summary>
	/// Completed in some run, as the save game records it.
	/// </summary>
	public virtual bool IsComplete
	{
		get { return SaveGameManager.GetChallengeValue(name) > 0; }
	}

	public bool IsFinalised
	{
		get { return SaveGameManager.GetChallengeIsFinalised(name); }
		set { SaveGameManager.SetChallengeIsFinalised(name, value); }
	}

	public string UniqueId
	{
		get { return name; }
	}

	public virtual float CompletionRatio
	{
		get { return m_isCompleteThisRun ? 1f : 0f; }
	}

	public virtual float BestCompletionRatio
	{
		get { return IsComplete ? 1f : CompletionRatio; }
	}

	public bool HasBasicRequirements
	{
		get { return requiredItem == null || requiredItem.Unlocked; }
	}

	/// <summary>
	/// The mission the challenge belongs to (set by SetChalType); a challenge of a locked map is
	/// not yet offered.
	/// </summary>
	public bool CheckUnlockChallenge()
	{
		if(string.IsNullOrEmpty(m_chalType) || !Singleton<MissionManager>.Instance)
		{
			return true;
		}
		Mission mission = Singleton<MissionManager>.Instance.GetMissionByMissionName(m_chalType);
		return mission == null || mission.Unlocked;
	}

	public void SetChalType(string missionId)
	{
		m_chalType = missionId;
	}

	public static bool CheckPlayerCategory(Player player, string category)
	{
		return string.IsNullOrEmpty(category) || (player && player.category == category);
	}

	public static bool CheckPlayerCategories(Player player, string[] categories)
	{
		if(categories == null || categories.Length == 0)
		{
			return true;
		}
		foreach(string category in categories)
		{
			if(CheckPlayerCategory(player, category))
			{
				return true;
			}
		}
		return false;
	}

	public static bool CheckAttachmentCategory(Player player, string category)
	{
		return string.IsNullOrEmpty(category) || (player && player.HasAttachment(category));
	}

	/// <summary>
	/// Called by the mission on the live copy it has just made for a run.
	/// </summary>
	internal void Activate(Mission mission, bool persistent)
	{
		m_mission = mission;
		m_persistent = persistent;
		m_isCompleteThisRun = false;
		if(m_persistent)
		{
			OnLoad();
		}
	}

	/// <summary>
	/// Completes the challenge outside a run (a bought skip, the debug unlock): its progress is
	/// set to the target and saved.
	/// </summary>
	public void ForceComplete()
	{
		OnLoad();
		OnComplete();
		OnSave();
		if(SaveGameManager.GetChallengeValue(name) <= 0)
		{
			SaveGameManager.SetChallengeValue(name, 1);
		}
	}

	protected virtual void OnEnable()
	{
	}

	protected virtual void OnDisable()
	{
	}

	protected virtual void Update()
	{
	}

	/// <summary>
	/// Marks the challenge done for this run; repeated calls in the same run are ignored.
	/// </summary>
	protected void Complete()
	{
		if(m_isCompleteThisRun)
		{
			return;
		}
		m_isCompleteThisRun = true;

		OnComplete();
		Save();
		if(m_persistent && SaveGameManager.GetChallengeValue(name) <= 0)
		{
			SaveGameManager.SetChallengeValue(name, 1);
		}
		if(m_mission)
		{
			m_mission.NotifyChallengeComplete(this);
		}
	}

	/// <summary>
	/// Tells the mission the challenge moved on (a count went up).
	/// </summary>
	protected void NotifyIncrement()
	{
		if(m_mission)
		{
			m_mission.NotifyChallengeIncrement(this);
		}
	}

	protected void Save()
	{
		if(m_persistent)
		{
			OnSave();
		}
	}

	protected virtual void OnComplete()
	{
	}

	protected virtual void OnLoad()
	{
	}

	protected virtual void OnSave()
	{
	}
}
