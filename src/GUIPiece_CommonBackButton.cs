/*
 * The common back button of the hub screens: a click does what the back key does on the top
 * screen.
 */
public class GUIPiece_CommonBackButton : GUIPiece
{
	public GUIButton button;

	private void OnButtonClicked(GUIButton b)
	{
		if (GUIScreenManager.CurrentScreen)
			GUIScreenManager.CurrentScreen.OnBack();
	}

	protected override void Awake()
	{
		base.Awake();
		button.Clicked += OnButtonClicked;
	}
}
