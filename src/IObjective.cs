/// <summary>
/// Read-only view of an objective's score, reward and completion state; only IsFinalised can be
/// set.
/// </summary>
public interface IObjective
{
    string IconName { get; }
    string Description { get; }

    int Score { get; }
    LeaderboardUnits ScoreUnits { get; }

    int RewardStars { get; }
    Reward Reward { get; }

    bool IsComplete { get; }
    bool IsFinalised { get; set; }

    string UniqueId { get; }
}
