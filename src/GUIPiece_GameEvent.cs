/*
 * The event banner of a run played for tokens: the event's name and what it cost to play.
 */
public class GUIPiece_GameEvent : GUIPiece
{
	public UILabel nameLabel;
	public UILabel tokensLabel;

	protected override void OnShowing()
	{
		base.OnShowing();
		GUIUtils.SetTerm(nameLabel, Mission.Instance.DisplayName);
		tokensLabel.text = Mission.Instance.tokensToPlay.ToString();
	}
}
