/*
 * Holds one cached local leaderboard score, with its player name, icon, difficulty, extra data and
 * submitted flag, and exposes it through ILeaderboardEntry. Score has no setter, so it is fixed by
 * the constructor, CopyFrom or Load. SaveGameLeaderboard keeps a list of these, matching entries
 * by player name and score when merging, and saves each one in its hashtable form.
 */
using System;
using System.Collections;


/// <summary>
/// Represents an entry to a local leaderboard.
/// </summary>
public class SaveGameLeaderboardEntry : SaveGameElement<SaveGameLeaderboardEntry>, ILeaderboardEntry, IComparable {
    private string m_iconName;
    private string m_playerName;
    private int m_score;
    /// <summary>
    /// An entry built with the default constructor and never loaded keeps Easy.
    /// SaveGameLeaderboard's merge treats Easy as replaceable by the other copy's difficulty.
    /// </summary>
    private Difficulty m_difficulty = Difficulty.Easy;
    private string m_extraData;
    private bool m_isSubmitted;

    public SaveGameLeaderboardEntry() {
    }

    public SaveGameLeaderboardEntry(string iconName, string playerName, int score, Difficulty difficulty, string extraData) {
        m_iconName = iconName;
        m_playerName = playerName;
        m_score = score;
        m_difficulty = difficulty;
        m_extraData = extraData;
        // New entries start unsubmitted, and merging can only turn this flag on.
        m_isSubmitted = false;
    }

    // ILeaderboardEntry implementation ...........................................
    public LeaderboardEntryCategory Category { get { return LeaderboardEntryCategory.SaveGame; } }
    public string IconName { get { return m_iconName; } set { m_iconName = value; } }
    /// <summary>
    /// Local entries store no player id or medal, so PlayerId is always empty and Medal is always
    /// null.
    /// </summary>
    public string PlayerId { get { return string.Empty; } }
    public string PlayerName { get { return m_playerName; } set { m_playerName = value; } }
    public int Score { get { return m_score; } }
    public Difficulty Difficulty { get { return m_difficulty; } set { m_difficulty = value; } }
    public string ExtraData { get { return m_extraData; } set { m_extraData = value; } }
    public MissionMedal Medal { get { return null; } }
    // ............................................................................

    public bool IsSubmitted {
        get {
            return m_isSubmitted;
        }
        set {
            m_isSubmitted = value;
        }
    }

    protected override void CopyFrom(SaveGameLeaderboardEntry other) {
        m_iconName = other.m_iconName;
        m_playerName = other.m_playerName;
        m_score = other.m_score;
        m_difficulty = other.m_difficulty;
        m_extraData = other.m_extraData;
        m_isSubmitted = other.m_isSubmitted;
    }

    /// <summary>
    /// Once submitted, an entry stays submitted.
    /// </summary>
    protected override bool MergeFrom(SaveGameLeaderboardEntry other) {
        // Only the submitted flag merges, and the result is true only when it flips. For example,
        // mine false and other true gives true, while both true gives false.
        bool result = other.m_isSubmitted && !m_isSubmitted;
        m_isSubmitted = m_isSubmitted || other.m_isSubmitted;
        return result;
    }

    protected override void Save(Hashtable data) {
        data["icon_name"] = m_iconName;
        data["player_name"] = m_playerName;
        data["score"] = m_score;
        // Difficulty is stored as its int value and read back through
        // DifficultyUtils.DifficultyFromInt.
        data["difficulty"] = (int)m_difficulty;
        data["extradata"] = m_extraData;
        data["is_submitted"] = m_isSubmitted;
    }

    protected override void Load(Hashtable data) {
        m_iconName = HashtableUtils.GetString(data, "icon_name", string.Empty);
        m_playerName = HashtableUtils.GetString(data, "player_name", string.Empty);
        m_score = HashtableUtils.GetInt(data, "score", 0);
        // A missing key gives 0 for score and difficulty, empty strings for text and false for
        // submitted.
        m_difficulty = DifficultyUtils.DifficultyFromInt(HashtableUtils.GetInt(data, "difficulty", 0));
        m_extraData = HashtableUtils.GetString(data, "extradata", string.Empty);
        m_isSubmitted = HashtableUtils.GetBool(data, "is_submitted", false);
    }

    public override string ToString() {
        return m_iconName
            + ", \"" + m_playerName + "\""
            + ", " + m_score
            + ", " + m_difficulty.ToString()
            + ", " + m_isSubmitted
            ;
    }

    // IComparable...
    // Nb: this is primarily used for entry sorting: highest score first, then by player name.
    public int CompareTo(object obj) {
        // A null or non-entry argument returns 1. Higher scores sort first: this at 50 against 80
        // returns 1, placing this entry after. Equal scores compare the other's name to this one,
        // so names fall in reverse order.
        SaveGameLeaderboardEntry entry = obj as SaveGameLeaderboardEntry;
        if (entry == null)
            return 1;

        if (entry.m_score > m_score)
            return 1;
        if (entry.m_score < m_score)
            return -1;

        return entry.m_playerName.CompareTo(m_playerName);
    }
}
