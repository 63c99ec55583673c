using UnityEngine;

// Summary: The screen shown when the client has disconnected due to persistent timeout.
// Asks player if they want to try and reconnect to their previous game.
public class GUIScreen_GameNetReconnect : GUIScreen {

	//
	// Members variables
	//

	public GUITransition[] buttonTransitions;

	public GUIButton retryButton;
	public GUIButton cancelButton;

	public GUITransition connectingTransition;
	public GUITransition successTransition;

	public Transform	errorPivot;
	public Sound		errorSound;
	public float		errorShakeAmount = 20.0f;
	public float		errorShakeDuration = 0.5f;

	//
	// MonoBehaviour functions
	//

	protected override void Awake() {
		base.Awake();
	}

	public override void OnOpened() {
		base.OnOpened();
		// Time is frozen under its own "net_reconnect" key, and OnClosed sets that key back to 1.
		TimeScaleManager.SetTimeScale("net_reconnect", 0.0f);
	}

	public override void OnOpening() {
		base.OnOpening();

		// Disable retry button until the client is ready to reconnect.
		retryButton.IsDisabled = true;

		// Register init module delegates.
		NetClient.Instance.Connecting	+= OnClientConnecting;
		NetClient.Instance.Disconnected	+= OnClientDisconnected;
		NetClient.Instance.Ready		+= OnClientReady;

		// Register button delegates
		retryButton.Clicked	+= OnRetryClick;
		cancelButton.Clicked += OnCancelClick;
	}

	public override void OnClosing() {
		base.OnClosing();

		// Unregister init module delegates.
		NetClient.Instance.Connecting	-= OnClientConnecting;
		NetClient.Instance.Disconnected	-= OnClientDisconnected;
		NetClient.Instance.Ready		-= OnClientReady;

		// Unregister button delegates
		retryButton.Clicked	-= OnRetryClick;
		cancelButton.Clicked -= OnCancelClick;
	}

	public override void OnClosed() {
		base.OnClosed();

		TimeScaleManager.SetTimeScale("net_reconnect", 1.0f);
	}

	public override void OnUpdate() {
		base.OnUpdate();

		// Should the reconnect button be disabled?
		retryButton.IsDisabled = !NetClient.Instance.IsReadyToConnect;
	}

	//
	// NetClient module delegates
	//

	private void OnClientConnecting(string gameCode, NetCommType commType) {
		// Hide buttons
		GUITransitionUtils.HideAll(buttonTransitions);

		connectingTransition.Show();
		successTransition.Hide();
	}

	private void OnClientDisconnected(NetDisconnectReason reason) {
		OnError();
	}

	private void OnClientReady() {
		// Hide buttons
		GUITransitionUtils.HideAll(buttonTransitions);

		connectingTransition.Hide();
		successTransition.Show();

		// Success hands control to the restart screen right after the success transition starts.
		GUIScreenManager.SetScreen<GUIScreen_GameRestart>();
	}

	private void OnError() {
		GUITransitionUtils.ShowAll(buttonTransitions);

		connectingTransition.Hide();
		successTransition.Hide();

		// Aniamte something on the error
		Go.killAllTweensWithTarget(errorPivot);
		Go.to(errorPivot, errorShakeDuration, new GoTweenConfig()
			.localRotation(new Vector3(0.0f, 0.0f, errorShakeAmount))
			.setEaseType(GoEaseType.BackIn));

		SoundManager.Instance.PlaySound(errorSound, SoundGroup.UI);

		retryButton.IsDisabled = false;
	}

	//
	// Signal handlers
	//

	private void OnRetryClick(GUIButton button) {
		retryButton.IsDisabled = true;

		// Reconnect
		if(!NetClient.Instance.Reconnect()) {
			OnError();
		}
	}

	private void OnCancelClick(GUIButton button) {
		// Disconnect
		NetClient.Instance.Disconnect();
		NetServer.Instance.Shutdown();

		// Return to restart screen
		GUIScreenManager.SetScreen<GUIScreen_GameRestart>();
	}

}
