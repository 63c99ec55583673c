/*
 * The pause button shown during a run: a click pauses the mission.
 */
public class GUIPiece_GamePauseToggle : GUIPiece
{
	public GUIButton button;

	private void OnButtonClicked(GUIButton b)
	{
		Mission.Instance.Pause();
	}

	protected override void Awake()
	{
		base.Awake();
		button.Clicked += OnButtonClicked;
	}
}
