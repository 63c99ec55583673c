using UnityEngine;

public class DeepLink_Store : DeepLink
{
    public static string Protocol = "store://";

    private string m_text;

    public DeepLink_Store(string url) : base(url)
    {
        string action = url.Substring(Protocol.Length);
        switch (action)
        {
            case "update":
                m_text = "STORE_BUTTON_UPDATE";
                break;

            case "rate":
                m_text = "STORE_BUTTON_RATE";
                break;

            default:
                m_text = "STORE_BUTTON_OPEN";
                break;
        }
    }

    public override string Text { get { return m_text; } }

    /// <summary>
    /// The action only changes the label; every store link opens the store the same way.
    /// </summary>
    public override void Open()
    {
        Singleton<StoreManager>.Instance.OpenStore();
    }
}
