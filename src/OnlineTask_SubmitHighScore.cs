/*
 * The online task that sends a mission's best score to its leaderboard on the server.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Sends a score to the mission's leaderboard; once the server has taken it, the save game marks
/// it submitted.
/// </summary>
public class OnlineTask_SubmitHighScore : OnlineTask
{
    // Constructors / Destructors / Info

    public OnlineTask_SubmitHighScore(string missionId, int score, Difficulty difficulty)
    {
        m_missionId = missionId;
        m_score = score;
        m_difficulty = difficulty;
    }

    public override OnlineTaskPriority Priority
    {
        get { return OnlineTaskPriority.SubmitHighScore; }
    }

    public override string Url
    {
        get { return "/scores/submit?lb_id=" + m_missionId; }
    }

    // Protected Methods

    protected override Hashtable GetPostData()
    {
        Hashtable hashtable = new Hashtable();

        hashtable["score"] = m_score;
        hashtable["difficulty"] = (int)m_difficulty;

        return hashtable;
    }

    protected override void DoHandleRequestSuccess()
    {
        SaveGameManager.SetHighScoreSubmitted(m_missionId, m_score);

        Finish();
    }

    // Private Members

    private string m_missionId;
    private int m_score;
    private Difficulty m_difficulty;
}
