using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;


/// <summary>
/// Local leaderboard equivalent for payloads that need to be cached on the device and submitted later
/// </summary>
public class SaveGameLeaderboard : SaveGameElement<SaveGameLeaderboard>, ILeaderboard {
    public const int MaxEntries = 10;

    private List<SaveGameLeaderboardEntry> m_entries = new List<SaveGameLeaderboardEntry>();
    private LeaderboardUnits m_units;
    private LeaderboardSorting m_sorting;

    public SaveGameLeaderboard() {
    }

    public SaveGameLeaderboard(LeaderboardUnits units, LeaderboardSorting sorting) {
        m_units = units;
        m_sorting = sorting;
    }

    // ILeaderboard implementation ...........................................
    public LeaderboardScope Scope { get { return LeaderboardScope.Local; } }
    public int EntryCount { get { return m_entries.Count; } }
    public LeaderboardUnits Units { get { return m_units; } set { m_units = value; } }
    public LeaderboardSorting Sorting { get { return m_sorting; } set { m_sorting = value; } }
    public ILeaderboardEntry GetEntry(int index) { return m_entries[index]; }
    public void ForEach(Action<ILeaderboardEntry> action) {
        foreach(SaveGameLeaderboardEntry savedEntry in m_entries) {
            action(savedEntry);
        }
    }
    // .......................................................................

    public void AddEntry(SaveGameLeaderboardEntry entry) {
        m_entries.Add(entry);
        // Sorting has to happen before trimming, so that the entries dropped are the lowest ranked
        // rather than the most recently added.
        SortAndTrim();
    }

    public void SortAndTrim() {
        Sort();
        Trim();
    }

    protected override void CopyFrom(SaveGameLeaderboard other) {
        m_entries.AddRange(other.m_entries);

        m_units = other.m_units;
        m_sorting = other.m_sorting;
    }

    public void Sort() {
        // HighestScore puts the largest score first; any other sorting puts the smallest first.
        // For example, scores 3, 9, 5 become 9, 5, 3 or 3, 5, 9.
        m_entries.Sort((a, b) => m_sorting == LeaderboardSorting.Descending ?
            b.Score.CompareTo(a.Score) :
            a.Score.CompareTo(b.Score));
    }

    /// <returns>True if entries were removed by trimming, false otherwise.</returns>
    public bool Trim() {

        if(m_entries.Count > MaxEntries) {
            // This keeps the first MaxEntries entries in their current order. For example, 13
            // entries lose their last 3.
            m_entries.RemoveRange(MaxEntries, m_entries.Count - MaxEntries);
            return true;
        }
        return false;
    }

    public SaveGameLeaderboardEntry GetHeightScore() {
        SaveGameLeaderboardEntry result = null;

        if(m_entries.Count > 0) {
            result = m_entries[0];

            // Note: if we have already sorted, then this is pointless.
            for(int index = 1; index < m_entries.Count; index++) {
                // With <=, the last of several tied top scores is returned. An empty board returns
                // null. The result is the highest score whatever the sorting direction.
                if(result.Score <= m_entries[index].Score) {
                    result = m_entries[index];
                }
            }
        }

        return result;
    }

    protected override bool MergeFrom(SaveGameLeaderboard other) {
        bool result = false;

        // Merge or add the other's entries.
        foreach(SaveGameLeaderboardEntry otherEntry in other.m_entries) {

            // Find entry with the same name and same score
            SaveGameLeaderboardEntry mine = m_entries.Find(delegate(SaveGameLeaderboardEntry e) {
                // Entries are matched by player name and score together. The same player with a
                // different score counts as a new entry.
                return e.PlayerName == otherEntry.PlayerName && e.Score == otherEntry.Score;
            });

            if(mine != null) {
                // Update just the submitted flag for an existing entry.
                // Once it's submitted, then it stays submitted!
                if(otherEntry.IsSubmitted && !mine.IsSubmitted) {
                    mine.IsSubmitted = true;
                    result = true;
                }

                // Naive hack to retrieve the cached difficulty from the other/server payload.
                // This hack tries to make allowance for the fact that old cached payloads, which will
                // have been saved with zero difficulty, might suddenly be offered a non-zero difficulty
                // payload, and we want to take account of that.
                if(otherEntry.Difficulty != mine.Difficulty && mine.Difficulty == Difficulty.Easy) {
                    mine.Difficulty = otherEntry.Difficulty;
                    result = true;
                }
            } else {
                // New entry!
                m_entries.Add(otherEntry.Copy());
                result = true;
            }
        }

        // Sort and trim.
        Sort();
        // Entries dropped by trimming also count as a change.
        if(Trim()) {
            result = true;
        }

        // Update board info.
        m_units = other.m_units;
        m_sorting = other.m_sorting;

        return result;
    }

    protected override void Save(Hashtable data) {
        ArrayList entries = new ArrayList(m_entries.Count);

        foreach(SaveGameLeaderboardEntry entry in m_entries) {
            entries.Add(entry.ToHashtable());
        }

        data["entries"] = entries;
        // The enums are stored by name, so renaming an enum member changes what older saves load.
        data["units"] = m_units.ToString();
        data["sorting"] = m_sorting.ToString();
    }

    protected override void Load(Hashtable data) {
        // The "entries" key has to be present and hold an ArrayList of Hashtables. Entries are
        // loaded in the stored order and are not re-sorted.
        ArrayList entries = (ArrayList)data["entries"];

        m_entries.Clear();
        foreach(Hashtable entryData in entries) {
            SaveGameLeaderboardEntry entry = new SaveGameLeaderboardEntry();
            entry.FromHashtable(entryData);
            m_entries.Add(entry);
        }

        m_units = HashtableUtils.GetEnum<LeaderboardUnits>(data, "units");
        m_sorting = HashtableUtils.GetEnum<LeaderboardSorting>(data, "sorting");
    }

    public override string ToString() {
        StringBuilder sb = new StringBuilder();
        sb.Append("  ").Append("[Leaderboard] (").Append(m_units).Append(", ").Append(m_sorting).Append(")\n");
        if(m_entries.Count > 0) {
            for(int i = 0; i < m_entries.Count; i++) {
                SaveGameLeaderboardEntry entry = m_entries[i];
                sb.Append("  ").Append("  ").Append(i).Append(": ").Append(entry.ToString());
            }
        } else {
            sb.Append("  ").Append("  ").Append("<no entries>\n");
        }

        return sb.ToString();
    }
}
