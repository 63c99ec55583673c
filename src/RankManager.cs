/*
 * Works out the player's rank from total earned stars, gives again the key rewards of reached
 * ranks, and keeps the difficulty setting in PlayerPrefs. Load spends each rank's starsToComplete
 * from the ChallengeManager total and keeps the remainder as progress, then raises Loaded.
 * Difficulty is read in Awake and again at the end of Load. Setting CurrentDifficulty logs an
 * analytics event, saves the value and raises DifficultyChanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class DifficultyUtils
{
    public static Difficulty DifficultyFromInt(int value)
    {
        // An integer outside Easy..Hard, such as a corrupt saved value, falls back to Easy instead
        // of becoming an undefined enum value.
        if (value >= (int)Difficulty.Easy && value <= (int)Difficulty.Hard)
        {
            return (Difficulty)value;
        }

        return Difficulty.Easy;
    }
}

public class RankManager : Singleton<RankManager>
{
    // Editor properties
    public RankDescriptor[] rankDescriptors;
    public Difficulty defaultDifficulty = Difficulty.Hard;

    public static System.Action Loaded;
    public static System.Action<Difficulty> DifficultyChanged;

    // Programmer properties
    [System.Serializable]
    public class RankDescriptor
    {
        public string name;
        public Sound rankUpSound;
        public Reward[] rewards;
		public int starsToComplete = 3;
    }

    // Private properties
    private int m_currentRank;
    /// <summary>
    /// Stars left over after completing the lower ranks, meaning progress inside the current rank.
    /// </summary>
    private int m_starsForCurrentRank;
    private Difficulty m_currentDifficulty;

    private const string DifficultyKey = "difficulty";

    // Public interface
    public int CurrentRank
    {
        get
        {
            return m_currentRank;
        }
    }

    public int StarsForCurrentRank
    {
        get
        {
            return m_starsForCurrentRank;
        }
        set
        {
            m_starsForCurrentRank = value;
        }
    }

    public RankDescriptor CurrentRankDescriptor
    {
        get
        {
            // Ranks are 1-based, so rank 1 reads element 0.
            return rankDescriptors[m_currentRank - 1];
        }
    }

    public Difficulty CurrentDifficulty
    {
        get
        {
            return m_currentDifficulty;
        }
        set
        {                   
            if (value != m_currentDifficulty)
            {
                // Unknown is never stored; assigning it is ignored and raises no event.
                if (value == Difficulty.Unknown)
                    return;
                
                Dictionary<string, string> param = new Dictionary<string, string>();
                param.Add(DifficultyKey, value.ToString());
                Yodo1DataAnalytics.TrackDplusEvent("ChoseDifficulty", param);

                m_currentDifficulty = value;
                PlayerPrefs.SetInt(DifficultyKey, (int)m_currentDifficulty);

                if (DifficultyChanged != null)
                {
                    DifficultyChanged(m_currentDifficulty);
                }
            }
        }
    }

    public RankDescriptor GetRankDescriptor(int rank)
    {
        // Ranks outside 1..Length return null instead of throwing.
        if (rank > 0 && rank <= rankDescriptors.Length)
        {
            return rankDescriptors[rank-1];
        }
        return null;
    }

    public Reward[] GetRewardsForRank(int rank)
    {
        RankDescriptor rank_descriptor = GetRankDescriptor(rank);
        if (rank_descriptor != null)
        {
            return rank_descriptor.rewards;
        }
        return null;
    }

    public void Load()
    {
        // Start rank calculations
        m_currentRank = 1;
        ChallengeManager.Instance.CountStars(); 
        m_starsForCurrentRank = ChallengeManager.Instance.TotalCurrentStars;

        // Example: with descriptors needing 3, 3 and 3 stars and 7 stars earned, rank 1 spends 3
        // (4 left, rank 2) and rank 2 spends 3 (1 left, rank 3). The loop then stops at the last
        // rank, so extra stars pile up there.
        while (m_currentRank < rankDescriptors.Length)
        {
            var descriptor = rankDescriptors[m_currentRank - 1];

            if (m_starsForCurrentRank >= descriptor.starsToComplete)
            {
                m_starsForCurrentRank -= descriptor.starsToComplete;
                m_currentRank++;
            }
            else
            {
                break;
            }
        }

        // Rank is calculated, re-apply key rewards
        for (int i = 0; i < m_currentRank; ++i)
        {
            var descriptor = rankDescriptors[i];

            foreach (var reward in descriptor.rewards)
            {
                Reward_Key keyReward = reward as Reward_Key;
                if (keyReward)
                {
                    keyReward.GiveToPlayer(string.Empty);
                }
            }
        }

        UpdateDifficulty();

        if (Loaded != null)
        {
            Loaded();
        }
    }

    // Private methods
    private void Start()
    {
    }

    private void UpdateDifficulty()
    {
        // defaultDifficulty is used only when the saved value maps to Unknown; it is then
        // written back so the next read finds a concrete value.
        m_currentDifficulty = defaultDifficulty;
        int savedDifficulty = PlayerPrefs.GetInt(DifficultyKey);
        Difficulty d = DifficultyUtils.DifficultyFromInt(savedDifficulty);
        if (d != Difficulty.Unknown)
        {
			m_currentDifficulty = d;
        }
        else
        {
			PlayerPrefs.SetInt(DifficultyKey, (int)m_currentDifficulty);		
        }
    }

	// Implement Monobehaviour
    protected override void Awake()
	{
		base.Awake();
        // Reading here gives CurrentDifficulty a saved value before Load runs.
        UpdateDifficulty();
	}
}
