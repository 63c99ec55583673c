/*
 * The token counter of the hub screens, kept up to date with the saved tokens while shown.
 */
public class GUIPiece_HubTokenCount : GUIPiece
{
	public UILabel tokenLabel;

	protected override void OnShowing()
	{
		base.OnShowing();
		tokenLabel.text = SaveGameManager.Tokens.ToString();
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();
		tokenLabel.text = SaveGameManager.Tokens.ToString();
	}
}
