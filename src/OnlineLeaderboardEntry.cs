/*
 * Builds a read-only leaderboard row from a server Hashtable and fills gaps with defaults. An
 * avatar that is unknown or has no icon falls back to the avatar set's default item, and an empty
 * name falls back to the default player name.
 */
using System.Collections;

public class OnlineLeaderboardEntry : ILeaderboardEntry
{
    string m_iconName;
    string m_playerId;
    string m_playerName;
    int m_score;
    Difficulty m_difficulty;

    public OnlineLeaderboardEntry(Hashtable data)
    {
        Item avatar = ItemManager.Instance.GetItem("avatar", HashtableUtils.GetString(data, "player_avatar", string.Empty));
        if (avatar == null || string.IsNullOrEmpty(avatar.IconName))
        {
            avatar = ItemManager.Instance.GetItemSet("avatar").DefaultItem;
        }
        // If even the default item is missing, the icon name is empty.
        m_iconName = avatar != null ? avatar.IconName : string.Empty;
        m_playerId = HashtableUtils.GetString(data, "player_id", string.Empty);
        m_playerName = HashtableUtils.GetString(data, "player_name", string.Empty);
        if (string.IsNullOrEmpty(m_playerName))
        {
            m_playerName = SaveGameManager.DefaultPlayerName;
        }
        m_score = HashtableUtils.GetInt(data, "score", 0);
        // An absent difficulty is read as 0 and mapped through DifficultyUtils.
        m_difficulty = DifficultyUtils.DifficultyFromInt(HashtableUtils.GetInt(data, "difficulty", 0));
    }

    public LeaderboardEntryCategory Category { get { return LeaderboardEntryCategory.Online; } }

    public string IconName { get { return m_iconName; } }

    public string PlayerId { get { return m_playerId; } }

    public string PlayerName { get { return m_playerName; } }

    public int Score { get { return m_score; } }

    public Difficulty Difficulty { get { return m_difficulty; } }

    /// <summary>
    /// Online rows carry no medal.
    /// </summary>
    public MissionMedal Medal { get { return null; } }
}
