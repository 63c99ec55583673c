/*
 * The tip shown after a gift pack was granted: the pack's name, until the close button hides it.
 */
public class GUIPiece_BuySucessTip : GUIPiece
{
	public UILabel textLabel;
	public GUIButton closeButton;

	public void ShowText(Item item)
	{
		textLabel.SetTerm(item.DisplayName);
		Show();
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
