/*
 * The title bar of the hub screens: shows the open screen's title term.
 */
public class GUIPiece_HubScreenTitle : GUIPiece
{
	public UILabel titleLabel;

	public void SetTitleText(string title)
	{
		GUIUtils.SetTerm(titleLabel, title);
	}
}
