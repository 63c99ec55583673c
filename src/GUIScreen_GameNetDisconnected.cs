using UnityEngine;

// Summary: Screen displayed when the net client disconnects durng a game.
public class GUIScreen_GameNetDisconnected : GUIScreen {
	//
	// Member variables
	//

	public UILabel titleLabel;
	public UILabel contentLabel;
	public GUIButton okayButton;

	public UILabel diagErrorLabel;

	// Member properties
	private GUIScreen m_nextScreen;
	
	//
	// Member functions
	//

	public void Setup(string title, string content, string diagError, GUIScreen nextScreen) {
		GUIUtils.SetTerm(titleLabel, title);
		GUIUtils.SetTerm(contentLabel, content);
		// diagErrorLabel is set like the other labels; it is filled from whatever diagnostic text
		// the caller passes.
		GUIUtils.SetTerm(diagErrorLabel, diagError);
		m_nextScreen = nextScreen;
	}

	public override void OnOpened() {
		base.OnOpened();
		// Time is frozen under its own "gui_popup" key while the popup is open, and OnClosed sets
		// that same key back to 1.
		TimeScaleManager.SetTimeScale("gui_popup", 0.0f);
	}

	public override void OnOpening() {
		base.OnOpening();
		// The click handler is added on opening and removed in OnClosing, so reopening never
		// stacks handlers.
		okayButton.Clicked += OnButtonClicked;
	}

	public override void OnClosing() {
		base.OnClosing();
		okayButton.Clicked -= OnButtonClicked;
	}

	public override void OnClosed() {
		base.OnClosed();
		TimeScaleManager.SetTimeScale("gui_popup", 1.0f);
	}

	private void OnButtonClicked(GUIButton button) {
		GUIScreen[] screens = {
			GUIScreen.Get<GUIScreen_GameRestart>(),
			GUIScreen.Get<GUIScreen_Game>()
		};

		if (m_nextScreen != null) {
			screens[0] = m_nextScreen;
		}

		// Both screens are set at once, with the requested next screen, else the restart screen, listed before the game screen.
		GUIScreenManager.SetScreens(screens);
	}
}
