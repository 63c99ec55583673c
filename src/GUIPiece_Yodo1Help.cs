/*
 * Help panel that shows the app version and, for the Special type, an extra description with the
 * background made taller to fit; the close button and back both hide it.
 */
using UnityEngine;

public class GUIPiece_Yodo1Help : GUIPiece
{
    public GUIButton m_closeButton;
    public UILabel m_version;

    public UILabel m_invokeDes;

    public UISprite m_bg;

    public enum Yodo1HelpType
    {
        Normal,
        Special
    }

    protected override void Awake()
    {
        base.Awake();
        m_closeButton.Clicked += CloseDelegate;
    }

    public void Init(Yodo1HelpType type)
    {
        m_version.text = string.Format(GUIUtils.GetTermTranslation("YODO1_HELP_VERSION_DES"), AppInfo.Version);
        // For example, Special with a description 120 high gives 720, while Normal stays at 600.
        m_bg.height = 600 + (object.Equals(type, Yodo1HelpType.Special) ? m_invokeDes.height : 0);
        m_invokeDes.gameObject.SetActive(object.Equals(type, Yodo1HelpType.Special));
    }

    void CloseDelegate(GUIButton button)
    {
        Hide();
    }
    public override bool OnBack()
    {
        Hide();
        return true;
    }

}
