/*
 * Tells the player what a watched video gave: the coins granted (SetValue), until the close button hides it.
 */
public class GUIPiece_VideoReward : GUIPiece
{
	public UILabel valueLabel;
	public GUIButton closeButton;

	public void SetValue(int value)
	{
		valueLabel.text = "+" + value;
	}

	private void OnCloseClicked(GUIButton button)
	{
		Hide();
	}

	protected override void Awake()
	{
		base.Awake();
		closeButton.Clicked += OnCloseClicked;
	}
}
