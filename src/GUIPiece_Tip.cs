/*
 * A modal tip panel. ShowTip shows either the single doButton or the Sure/Cancel pair, sets the
 * title and the translated description, and stores the two callbacks. Each button runs its
 * callback, if one is set, and then hides the panel.
 */
using UnityEngine;

public class GUIPiece_Tip : GUIPiece
{

    public UILabel nextTitle;

    public UILabel titleLabel;
    public UILabel desLabel;

    public GUIButton doButton;

    public GUIButton SureButton;
    public GUIButton CancelButton;
    /// <summary>
    /// singleButton shows only doButton. doubleButton and buyButton both show Sure and Cancel and
    /// differ only in the Sure label.
    /// </summary>
    public enum ETipType
    {
        singleButton,
        doubleButton,
        buyButton
    }

    public delegate void delegateDo();

    /// <summary>
    /// Replaced on every ShowTip call; both doButton and SureButton run ClickSureBack.
    /// </summary>
    delegateDo ClickSureBack;
    delegateDo ClickCancelBack;

    public GUITransition transition;

	protected override void Awake() {
        base.Awake();
        doButton.Clicked +=ClickDo;
        SureButton.Clicked +=ClickSure;
        CancelButton.Clicked += ClickCancel;
	}

    public override bool OnBack()
    {
        // Back runs the sure callback only when Wechat support is reported, and always hides and
        // returns true.
        if (Yodo1SDKManager.isSupportWechat() && ClickSureBack != null)
        {
            ClickSureBack.Invoke();
        }
        Hide();
        return true;
    }

    protected override void OnShowing()
    {
        base.OnShowing();
        transition.Show();
    }

    public void ShowTip(string title, string des,delegateDo CallSure, delegateDo CallCancel = null, ETipType type = ETipType.singleButton)
    {
        Show();
        bool isDouble = false;
        // Resets the title to titleLabel, so a previous SetLabel does not carry over.
        NGUITools.SetActive(nextTitle.gameObject, false);
        NGUITools.SetActive(titleLabel.gameObject, true);
        switch (type)
        {
            case ETipType.singleButton:
                isDouble = false;                
                break;
            case ETipType.doubleButton:
                NGUITools.SetActive(SureButton.gameObject, true);
                GUIUtils.SetTerm(SureButton.contentLabels[0], "SURE");
                isDouble = true;                
                break;
            case ETipType.buyButton:                
                NGUITools.SetActive(SureButton.gameObject, true);
                GUIUtils.SetTerm(SureButton.contentLabels[0], "BUY");
                isDouble = true;
                break;
            default:
                break;
        }
        // These three lines decide the final button visibility, whatever the switch did above.
        NGUITools.SetActive(doButton.gameObject, !isDouble);
        NGUITools.SetActive(SureButton.gameObject, isDouble);
        NGUITools.SetActive(CancelButton.gameObject, isDouble);
        if (!string.IsNullOrEmpty(title))
        {
            GUIUtils.SetTerm(titleLabel, title);
            GUIUtils.SetTerm(nextTitle, title);
        }
        else
            titleLabel.text = string.Empty;

        // des is translated here and again inside ReplaceLine. If the second lookup is empty, the
        // first translation is shown.
        desLabel.text = ReplaceLine(GUIUtils.GetTermTranslation(des));

        ClickSureBack = CallSure;
        ClickCancelBack = CallCancel;
    }

    /// <summary>
    /// Call after ShowTip, since ShowTip hides nextTitle again. The caller sets text on the
    /// returned label.
    /// </summary>
    public UILabel SetLabel()
    {
        NGUITools.SetActive(nextTitle.gameObject, true);
        NGUITools.SetActive(titleLabel.gameObject, false);
        return nextTitle;
    }

    private string ReplaceLine(string str)
    {
        // Falls back to its input when the translation is null or empty.
        string temp = GUIUtils.GetTermTranslation(str);
        if (string.IsNullOrEmpty(temp))
            return str;
        return temp;
    }

    void ClickDo(GUIButton button)
    {
        if (ClickSureBack != null)
        {
            ClickSureBack();
        }
        Hide();
    }

    void ClickSure(GUIButton button)
    {
        if (ClickSureBack != null)
        {
            ClickSureBack();
        }
        Hide();
    }

    void ClickCancel(GUIButton button)
    {
        if (ClickCancelBack != null)
        {
            ClickCancelBack();
        }
        Hide();
    }
}
