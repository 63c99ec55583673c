/*
 * Read-only views of a leaderboard and its entries: a board gives scope, units and sort order, and
 * reaches entries by index or callback.
 */
using System;

public interface ILeaderboard
{
    LeaderboardScope Scope { get; }
    LeaderboardUnits Units { get; }
    LeaderboardSorting Sorting { get; }
    int EntryCount { get; }

    ILeaderboardEntry GetEntry(int index);
    void ForEach(Action<ILeaderboardEntry> action);
}

public interface ILeaderboardEntry
{
    LeaderboardEntryCategory Category { get; }

    string IconName { get; }

    string PlayerId { get; }
    string PlayerName { get; }
    int Score { get; }

    Difficulty Difficulty { get; }
    MissionMedal Medal { get; }
}
