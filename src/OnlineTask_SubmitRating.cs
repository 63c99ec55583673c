/*
 * The online task that sends the player's rating of a mission to the server.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Sends a mission's rating; once the server has taken it, the save game holds it as the
/// submitted rating.
/// </summary>
public class OnlineTask_SubmitRating : OnlineTask
{
    // Constructors / Destructors / Info

    public OnlineTask_SubmitRating(string missionId, int rating)
    {
        m_missionId = missionId;
        m_rating = rating;
    }

    public override OnlineTaskPriority Priority
    {
        get { return OnlineTaskPriority.SubmitRating; }
    }

    public override string Url
    {
        get { return "/missions/rate"; }
    }

    // Protected Methods

    protected override Hashtable GetPostData()
    {
        Hashtable hashtable = new Hashtable();

        hashtable["mission_id"] = m_missionId;
        hashtable["rating"] = m_rating;

        return hashtable;
    }

    protected override void DoHandleRequestSuccess()
    {
        SaveGameManager.SetMissionRatingSubmitted(m_missionId, m_rating);

        Finish();
    }

    // Private Members

    private string m_missionId;
    private int m_rating;
}
