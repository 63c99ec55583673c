/*
 * The pause screen over a run: time stands still while it is open. Resume closes it (the mission
 * resumes when it closes); restart begins the run again when the mission allows it.
 */
public class GUIScreen_GamePause : GUIScreen
{
	public GUIButton resumeButton;
	public GUIButton restartButton;

	public override bool UseCameraShake()
	{
		return false;
	}

	public override bool OnBack()
	{
		return GUIScreenManager.PopScreen();
	}

	public override void OnOpening()
	{
		base.OnOpening();
		TimeScaleManager.SetTimeScale("game_pause", 0f);
		restartButton.gameObject.SetActive(Mission.Instance.AllowRestart);
	}

	public override void OnClosing()
	{
		base.OnClosing();
		TimeScaleManager.SetTimeScale("game_pause", 1f);
	}

	private void OnButtonClicked(GUIButton button)
	{
		if (button == resumeButton)
			GUIScreenManager.PopScreen();
		else if (button == restartButton)
			Mission.Instance.Begin();
	}

	protected override void Awake()
	{
		base.Awake();
		resumeButton.Clicked += OnButtonClicked;
		restartButton.Clicked += OnButtonClicked;
	}
}
