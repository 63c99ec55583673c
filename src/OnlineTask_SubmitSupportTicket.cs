/*
 * The online task that sends a support ticket.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Sends a support ticket (a new one, or a reply to the ticket a support link named) with the
/// category and the player's text.
/// </summary>
public class OnlineTask_SubmitSupportTicket : OnlineTask
{
    // Constructors / Destructors / Info

    public OnlineTask_SubmitSupportTicket(string ticketId, string category, string body)
    {
        m_ticketId = ticketId;
        m_category = category;
        m_body = body;
    }

    public override OnlineTaskPriority Priority
    {
        get { return OnlineTaskPriority.SubmitSupportTicket; }
    }

    public override string Url
    {
        get { return "/support/submit"; }
    }

    // Protected Methods

    protected override Hashtable GetPostData()
    {
        Hashtable hashtable = new Hashtable();

        if (!string.IsNullOrEmpty(m_ticketId))
        {
            hashtable["ticket_id"] = m_ticketId;
        }
        hashtable["category"] = m_category;
        hashtable["body"] = m_body;
        hashtable["game_ver"] = AppInfo.Version;
        hashtable["dev_id"] = OnlineTask_Login.LoginIdentifier;
        hashtable["dev_model"] = SystemInfo.deviceModel;
        hashtable["language"] = I2.Loc.LocalizationManager.CurrentLanguageCode;

        return hashtable;
    }

    // Private Members

    private string m_ticketId;
    private string m_category;
    private string m_body;
}
