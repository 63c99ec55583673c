/*
 * A medal attached to a mission is an objective whose target score is checked against the best
 * saved leaderboard entry for that mission. Its finalised flag is stored per mission name and
 * medal name, and its score units come from the owning mission.
 */
using UnityEngine;

public class MissionMedal : MonoBehaviour, IObjective
{
	public Mission mission;
	public int score;
	public string iconName;
	public string description;
	public Reward reward;
	public int rewardStars = 1;


    public string IconName
    {
        get
        {
            return iconName;
        }
    }

    public string Description
    {
        get
        {
            return GUIUtils.GetTermTranslation(description);
        }
    }

    public int Score
    {
        get
        {
            return score;
        }
    }

    public LeaderboardUnits ScoreUnits
    {
        get 
        {
            return mission.Units;
        }
    }

    public int RewardStars
    {
        get 
        {
            return rewardStars;
        }
    }

    public Reward Reward
    {
        get 
        {
            return reward;
        }
    }

    public bool IsComplete
    {
        get 
        {
            SaveGameLeaderboard leaderboard = SaveGameManager.GetLeaderboard(mission.name);
            
            if(leaderboard != null && leaderboard.EntryCount > 0)
            {
                // Only the top entry is compared, using the leaderboard's own sorting rule; a
                // missing or empty leaderboard means the medal is not complete.
                return LeaderboardUtils.IsScoreBetter(leaderboard.Sorting, leaderboard.GetEntry(0).Score, score);
            }
            
            return false;
        }
    }

    public bool IsFinalised
    {
        get
        {
            return SaveGameManager.GetMedalIsFinalised(mission.name, name);
        }

        set 
        {
            SaveGameManager.SetMedalIsFinalised(mission.name, name, value);
        }
    }

    public string UniqueId 
    {
        get 
        {
            // Ids take the form "mission-medal", built from the same two names that key the
            // finalised flag.
            return StringUtils.Concat(mission.name, "-", name);
        }
    }
}
