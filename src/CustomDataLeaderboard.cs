/*
 * A leaderboard whose entries are added by the caller, not fetched from a service. Callers add
 * entries, call Sort to order them by score in the direction set at construction, then call Trim
 * to cut the list to a maximum size. Entries stay in the order they were added until Sort is
 * called.
 */
using System;
using System.Collections.Generic;

public class CustomDataLeaderboard : ILeaderboard
{
    public CustomDataLeaderboard(LeaderboardUnits units, LeaderboardSorting sorting)
    {
        m_units = units;
        m_sorting = sorting;
    }

    public LeaderboardScope Scope
    {
        get { return LeaderboardScope.Custom; }
    }

    public int EntryCount
    {
        get { return m_entries.Count; }
    }

    public LeaderboardUnits Units
    {
        get { return m_units; }
    }

    public LeaderboardSorting Sorting
    {
        get { return m_sorting; }
    }

    public ILeaderboardEntry GetEntry(int index)
    {
        return m_entries[index];
    }

    public void ForEach(Action<ILeaderboardEntry> action)
    {
        foreach (var entry in m_entries)
        {
            action(entry);
        }
    }

    public void AddEntry(CustomDataLeaderboardEntry entry)
    {
        m_entries.Add(entry);
    }

    public void Sort()
    {
        m_entries.Sort(delegate(CustomDataLeaderboardEntry a, CustomDataLeaderboardEntry b)
        {
            // Descending compares b to a so higher scores come first; for example, scores 5, 9, 2
            // become 9, 5, 2.
            return Sorting == LeaderboardSorting.Descending ? b.Score.CompareTo(a.Score) : a.Score.CompareTo(b.Score);
        });
    }

    public void Trim(int maxSize)
    {
        // Keeps the first maxSize entries, so calling it after Sort keeps the best scores; a
        // maxSize at or above the count leaves the list unchanged.
        if (m_entries.Count > maxSize)
        {
            m_entries.RemoveRange(maxSize, m_entries.Count - maxSize);
        }
    }
        
    private List<CustomDataLeaderboardEntry> m_entries = new List<CustomDataLeaderboardEntry>();
    private LeaderboardUnits m_units;
    private LeaderboardSorting m_sorting;
}
