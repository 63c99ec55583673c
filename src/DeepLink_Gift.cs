using UnityEngine;

/// <summary>
/// Describes a gift link whose url has the form given by GenerateURL, with button text that
/// switches once the gift has been claimed.
/// </summary>
public class DeepLink_Gift : DeepLink
{
    public static string Protocol = "gift://";

    private string m_transactionId;
    private string m_itemName;
    private int m_itemCount;
    private Reward m_reward;
    private bool m_hasBeenClaimed;

    public DeepLink_Gift(string url) : base(url)
    {
        string[] fields = url.Substring(Protocol.Length).Split('/');
        if (fields.Length == 3 && int.TryParse(fields[2], out m_itemCount))
        {
            m_transactionId = fields[0];
            m_itemName = fields[1];
            m_hasBeenClaimed = SaveGameManager.HasTransaction(m_transactionId);
        }
    }

    public override string Text { get { return m_hasBeenClaimed ? "NEWS_BUTTON_GIFT_CLAIMED" : "NEWS_BUTTON_GIFT_CLAIM"; } }
    public override bool IsValid { get { return !string.IsNullOrEmpty(m_itemName); } }
    /// <summary>
    /// A claimed gift can no longer be opened, even though its button still shows text.
    /// </summary>
    public override bool CanOpen { get { return base.CanOpen && !m_hasBeenClaimed; } }

    /// <summary>
    /// Grants the gift under its transaction id, so the same gift cannot be claimed twice.
    /// </summary>
    public override void Open()
    {
        SaveGameManager.AddRewardItem(m_itemName, m_itemCount, m_transactionId);
        SaveGameManager.Save();
        m_hasBeenClaimed = true;
    }

    public static string GenerateURL(string itemName, int itemCount, string transactionId)
    {
        return string.Format("{0}{1}/{2}/{3}", Protocol, transactionId, itemName, itemCount);
    }
}
