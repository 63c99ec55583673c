/*
 * Runs an in-game photo and video capture screen as a state machine driven from OnUpdate. While
 * the player frames a shot, touch drags or controller input set rotate, pan and zoom values, and
 * UpdateCameraTarget turns them into a camera target around the player's look-at position. Taking
 * a photo hides the controls, requests a screenshot, then shows share buttons or goes straight to
 * hiding the photo. Recording a video hides the crop, starts the replay manager and advances
 * through its finished callbacks. OnOpening subscribes to the replay events and OnClosing
 * unsubscribes them, and results leave through the static PhotoTaken and PhotoCancelled actions.
 */
using MitaTra;
using UnityEngine;

public class GUIScreen_GamePhoto : GUIScreen
{
	/// <summary>
	/// States of m_stateMachine. A photo runs WaitingForUser, BeforeShot, WaitingForShot, then
	/// WaitingForShare (with SharingPhoto) or straight to HidingPhoto, and back to WaitingForUser.
	/// A video runs PreparingRecording, StartingRecording, Recording, StoppingRecording,
	/// PreviewingRecording, and its preview ends in PhotoCancelled.
	/// </summary>
	public enum State
	{
		WaitingForUser,
		BeforeShot,
		WaitingForShot,
		WaitingForShare,
		SharingPhoto,
		HidingPhoto,
		PreparingRecording,
		StartingRecording,
		Recording,
		StoppingRecording,
		PreviewingRecording
	}

	/// <summary>
	/// Rotate and Pan each keep their own stored drag (m_rotateDrag, m_panDrag), Eye moves the
	/// model's look-at point, Zoom is only offered with a controller, and None means no tool is
	/// selected.
	/// </summary>
	private enum Tool
	{
		None,
		Rotate,
		Pan,
		Eye,
		Zoom
	}

	// HEADER

	[Header("Frame")]
	public UIWidget viewWidget;
	/// <summary>
	/// Shown together with the crop in ShowCrop and hidden when a video starts.
	/// </summary>
	public GUITransition[] viewTransitions;
	public GUIButton cancelButton;

	// TOUCH INTERACTION

	[Header("Touch interaction")]
	public GUITouchInteraction touchInteraction;

	// CAMERA INFO

	[Header("Camera info")]
	public GUIButton takePhotoButton;
	public GUIButton rotateButton;
	public GUIButton panButton;
	public GUIButton eyeButton;
	public GUIButton zoomButton;
	public UISprite cameraToolSprite;

	// VIDEO

	[Header("Video")]
	public int[] videoDurations;
	/// <summary>
	/// Index into videoDurations, copied into m_videoDurationIndex in Awake and cycled by
	/// OnVideoDurationClick. The chosen entry becomes the recording countdown in seconds of game
	/// time.
	/// </summary>
	public int defaultVideoDurationIndex;
	public UILabel videoDurationLabel;
	public GUIButton videoDurationButton;
	public GUIButton videoMicButton;
	public GUIButton takeVideoButton;
	public GUIButton stopVideoButton;

	// TRANSITIONS

	[Header("Transitions")]
	public GUITransition[] cameraControlsTransitions;
	public GUITransition cameraToolTransition;
	public GUITransition flashTransition;
	public GUITransition[] videoControlsTransitions;
	public GUITransition videoSplashTransition;
	public GUITransition videoRecordingTransition;

	// AUDIO

	[Header("Audio")]
	public Sound[] focusSounds;
	public Sound[] shootSounds;
	public Sound[] quietCameraSounds;
	public Sound[] loudCameraSounds;

	// SHARING

	[Header("Sharing")]
	public GUIButton shareButton;
	public GUIButton continueButton;
	public GUITransition[] shareTransitions;
	public GUITransition shareWaitTransition;

	// STATIC PROPERTIES

	public static System.Action BeforePhotoTaken;
	/// <summary>
	/// Invoked from the HidingPhoto state with the id received in OnScreenshotTaken.
	/// </summary>
	public static System.Action<int> PhotoTaken;
	/// <summary>
	/// Invoked on back, on the screenshot timeout, on recording errors, and when a preview
	/// finishes.
	/// </summary>
	public static System.Action PhotoCancelled;

	// PROPERTIES

	public bool IsAutomaticPhoto { get; set; }

	// INITIAL TRANSITION

	[Header("Initial transition")]
	public GoEaseType initialCameraEaseType = GoEaseType.QuintOut;

	/// <summary>
	/// Seconds over which UpdateCameraTarget eases from the initial target to the computed one.
	/// </summary>
	public float initialCameraEaseDuration = 0.5f;

	/// <summary>
	/// Local position the view widget slides to while it narrows. BeforeShot also divides its x by
	/// GUIUtils.UIWidth to get the photo offset, so -150 on a 1500-unit-wide UI gives -0.1.
	/// </summary>
	public Vector3 cropShowPosition = new Vector3(-150.0f, 0.0f);
	public Vector3 cropHidePosition = Vector3.zero;
	public float cropShowDuration = 1.0f;
	public float cropHideDuration = 0.8f;
	public GoEaseType cropShowEaseType = GoEaseType.CubicInOut;
	public GoEaseType cropHideEaseType = GoEaseType.QuintOut;

	/// <summary>
	/// Names passed to ApplyDragSettings to switch touchInteraction between its rotate and pan drag
	/// configurations.
	/// </summary>
	public string touchSettingsRotate = "rotate";
	public string touchSettingsPan = "pan";

	/// <summary>
	/// Random framing ranges used both for automatic photos and for the initial framing on opening.
	/// The yaw and pan X values are negated in mirror mode.
	/// </summary>
	public FloatRange automaticOrbitPitchRange = new FloatRange(-5.0f, 10.0f);
	public FloatRange automaticOrbitYawRange = new FloatRange(-30.0f, 5.0f);

	/// <summary>
	/// Lower bound for playerVisRadius, so panning keeps some effect even when the player fills the
	/// frame.
	/// </summary>
	public float minPan = 1.0f;
	public FloatRange automaticPanXRange = new FloatRange(-0.75f, 0.75f);
	public FloatRange automaticPanYRange = new FloatRange(-0.75f, 0.75f);

	/// <summary>
	/// Camera Z at zoom 1. It is divided by the zoom, so larger zoom values bring the camera
	/// closer.
	/// </summary>
	public float defaultZ = -20.0f;

	public FloatRange automaticZoomRange = new FloatRange(0.4f, 2.0f);

	/// <summary>
	/// Caps the remaining recording time once the player is missing or dead.
	/// </summary>
	public float maxDeadRecordDuration = 2.0f;

	/// <summary>
	/// Rotate dragX is clamped to plus or minus this value when a video starts.
	/// </summary>
	public float videoRotateXLimit = 20.0f;

	public float flashDuration = 0.2f;

	/// <summary>
	/// Minimum per-frame change in pan, rotate or zoom that counts as movement and requests a
	/// camera sound.
	/// </summary>
	public float panNoiseThreshold = 0.03f;
	public float rotateNoiseThreshold = 1.0f;
	public float zoomNoiseThreshold = 0.01f;

	private const string VideoMicEnabledKey = "video_mic_enabled";

	private SimpleStateMachine<State> m_stateMachine = new SimpleStateMachine<State>();
	private Tool m_currentTool = Tool.Rotate;
	/// <summary>
	/// Set once the Eye tool has been used. It keeps the fixed look-at active during recording and
	/// stops OnTakeVideoClick from disabling model look-at.
	/// </summary>
	private bool m_overridingLookAtPos = false;
	/// <summary>
	/// Last drag values per tool, so the touch drag can be restored from them when switching tools,
	/// and so both the rotate and pan contributions stay in the target.
	/// </summary>
	private Vector2 m_rotateDrag = Vector2.zero;
	private Vector2 m_panDrag = Vector2.zero;
	private bool m_playPanSound = false;
	private bool m_playRotateSound = false;
	private bool m_playZoomSound = false;
	/// <summary>
	/// Real-time timestamps before which the quiet and loud camera sounds may not play again.
	/// </summary>
	private float m_nextQuietSoundTime = 0.0f;
	private float m_nextLoudSoundTime = 0.0f;
	/// <summary>
	/// Zoom from the previous UpdateCameraTarget call, compared against zoomNoiseThreshold.
	/// </summary>
	private float m_previousZoom = 0.0f;

	private float m_screenshotDelay = 0.0f;
	private int m_screenshotId = 0;
	/// <summary>
	/// Shared result of UpdateCameraTarget, read by the camera override and returned from
	/// GetAutomaticCameraTarget.
	/// </summary>
	private CameraTarget m_cameraTarget = new CameraTarget();
	private int m_videoDurationIndex = 0;
	private float m_videoTimer = 0.0f;
	/// <summary>
	/// Marks that StartRecording has already been retried once in the StartingRecording state.
	/// </summary>
	private bool m_videoStartRecordingHack = false;

	private bool VideoMicEnabled
	{
		// PlayerPrefs.GetInt returns 0 for a missing key, so the mic stays off until the player
		// enables it once. The value persists across sessions.
		get { return PlayerPrefs.GetInt(GUIScreen_GamePhoto.VideoMicEnabledKey) == 1; }
		set { PlayerPrefs.SetInt(GUIScreen_GamePhoto.VideoMicEnabledKey, value ? 1 : 0); }
	}

	/// <summary>
	/// Overrides the camera only for manual photos while a player exists. It recomputes the target
	/// each call, then rebuilds currentTarget from initialTarget eased toward it, so the ease
	/// restarts from the initial target every frame and depends only on elapsedTime.
	/// </summary>
	public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
	{
		if ((Player.Instance != null) && !this.IsAutomaticPhoto)
		{
			Vector3 viewWidgetPos = this.viewWidget.transform.position;
			// Converts the view widget's world position to viewport coordinates (0 to 1) with the
			// UI camera, so the player is centred in the cropped frame rather than on the full
			// screen.
			Vector3 centre = GUIScreenManager.Instance.uiCamera.GetComponent<Camera>().WorldToViewportPoint(viewWidgetPos);

			this.UpdateCameraTarget(centre);

			// Override camera target:
			currentTarget.Copy(initialTarget);
			currentTarget.EaseTo(this.m_cameraTarget, this.initialCameraEaseType, elapsedTime, this.initialCameraEaseDuration);

			return true;
		}

		return false;
	}

	public override bool UseCameraShake ()
	{
		return false;
	}

	/// <summary>
	/// Starts the widget at full UI width in the hidden position, then tweens its width to UIHeight
	/// while sliding it to cropShowPosition. Tweens are killed first so a running hide does not
	/// fight the show. Returns the duration.
	/// </summary>
	private float ShowCrop()
	{
		this.viewWidget.gameObject.SetActive(true);
		this.viewWidget.width = GUIUtils.UIWidth;
		this.viewWidget.transform.localPosition = cropHidePosition;

		Go.killAllTweensWithTarget(viewWidget);
		Go.killAllTweensWithTarget(viewWidget.transform);
		Go.to(this.viewWidget, this.cropShowDuration, new GoTweenConfig().intProp("width", GUIUtils.UIHeight, false).setEaseType(cropShowEaseType));
		Go.to(this.viewWidget.transform, this.cropShowDuration, new GoTweenConfig().localPosition(cropShowPosition, false).setEaseType(cropShowEaseType));

		GUITransitionUtils.ShowAll(this.viewTransitions);

		return this.cropShowDuration;
	}

	/// <summary>
	/// Reverse of ShowCrop, widening back to UIWidth. It leaves the widget active, and initialDelay
	/// lets the flash start first.
	/// </summary>
	private float HideCrop(float initialDelay = 0.0f)
	{
		Go.killAllTweensWithTarget(viewWidget);
		Go.killAllTweensWithTarget(viewWidget.transform);
		Go.to(this.viewWidget, this.cropHideDuration, new GoTweenConfig().intProp("width", GUIUtils.UIWidth, false).setEaseType(cropHideEaseType).setDelay(initialDelay));
		Go.to(this.viewWidget.transform, this.cropHideDuration, new GoTweenConfig().localPosition(cropHidePosition, false).setEaseType(cropHideEaseType).setDelay(initialDelay));

		return this.cropHideDuration;
	}

	/// <summary>
	/// Builds m_cameraTarget from the player's look-at position, the given viewport centre, the
	/// zoom, and the stored rotate and pan drags. As a side effect it sets the sound request flags
	/// when the values move past their noise thresholds.
	/// </summary>
	private void UpdateCameraTarget(Vector2 centre)
	{
		this.m_cameraTarget.pos = Player.Instance.LookAtPos;
		this.m_cameraTarget.centre = centre;

		float zoom = (float)this.touchInteraction.zoom;

		// For example, defaultZ -20 at zoom 2 with a photoZoomOffset of 0 gives -10, half the
		// distance at zoom 1.
		float screenshotZ = this.defaultZ / zoom - Player.Instance.cameraSettings.photoZoomOffset;
		MainCamera mainCamera = MainCamera.Instance;
		// The product is the camera's distance times the tangent of half the fieldOfView. It is clamped at
		// zero so a tiny field of view or a non-negative Z can never give a negative extent.
		float tanHalfFovY = Mathf.Max(0.0f, Mathf.Tan(mainCamera.GetComponent<Camera>().fieldOfView * 0.5f * Mathf.Deg2Rad) * -screenshotZ);
		// Half the visible height at the camera's distance, minus the player's visual radius,
		// floored at minPan. With a half height of 8 and a radius of 2 this gives 6, so a pan drag
		// of 0.5 moves the offset by -3.
		float playerVisRadius = Mathf.Max(this.minPan, tanHalfFovY - Player.Instance.cameraSettings.visualRadius);

		// Only the active tool's drag is read from touchInteraction. The other tool's stored drag
		// is left unchanged, so Eye, Zoom and None freeze both drags.
		switch (this.m_currentTool)
		{
		case Tool.Rotate:
			{
				// Checking noise:
				Vector2 rotateDrag = new Vector2((float)this.touchInteraction.DragX, (float)this.touchInteraction.DragY);
				// Compares squared lengths to avoid a square root. A threshold of 1 needs a drag
				// change of at least 1 unit.
				if ((this.m_rotateDrag - rotateDrag).sqrMagnitude >= this.rotateNoiseThreshold * this.rotateNoiseThreshold)
				{
					this.m_playRotateSound = true;
				}

				this.m_rotateDrag = rotateDrag;
			}
			break;
		case Tool.Pan:
			{
				// Checking noise:
				Vector2 panDrag = new Vector2((float)this.touchInteraction.DragX, (float)this.touchInteraction.DragY);
				if ((this.m_panDrag - panDrag).sqrMagnitude >= this.panNoiseThreshold * this.panNoiseThreshold)
				{
					this.m_playPanSound = true;
				}

				this.m_panDrag = panDrag;
			}
			break;
		}

		// Zoom is checked whatever tool is active, because the zoom value can change
		// independently.
		if (Mathf.Abs(this.m_previousZoom - zoom) >= this.zoomNoiseThreshold)
		{
			this.m_playZoomSound = true;
		}

		this.m_previousZoom = zoom;

		// Pitch comes from the rotate drag's y, yaw from its x, and roll from the touch rotate
		// gesture.
		Vector3 euler = new Vector3(this.m_rotateDrag.y, this.m_rotateDrag.x, (float)this.touchInteraction.rotate);
		// Pan is negated and scaled by playerVisRadius, and Z is the camera distance before
		// rotation.
		Vector3 offset = new Vector3(this.m_panDrag.x * -playerVisRadius, this.m_panDrag.y * -playerVisRadius, screenshotZ);

		// Mirrors both the sideways offset and the yaw so a flipped camera keeps the same framing
		// on screen.
		if (MainCamera.Instance.FlipHorizontal)
		{
			offset.x = -offset.x;
			euler.y = -euler.y;
		}

		// Rotating the offset by the euler angles orbits the camera around the look-at position
		// instead of just turning it.
		offset = Quaternion.Euler(euler) * offset;

		this.m_cameraTarget.offset = offset;
		this.m_cameraTarget.rotation = euler;
	}

	/// <summary>
	/// Callback given to TakeScreenshot. It snaps the flash on and fades it out, then starts hiding
	/// the crop 0.1 s later.
	/// </summary>
	private void OnScreenshotTaken(int screenshotId)
	{
		this.m_screenshotId = screenshotId;

		this.flashTransition.SnapShow();
		this.flashTransition.Hide();

		this.HideCrop(0.1f);
		SoundManager.Instance.PlayRandomSound(this.shootSounds, SoundGroup.UI);

		// Automatic photos and platforms without sharing show the photo with the false flag and go
		// straight to HidingPhoto.
		if (this.IsAutomaticPhoto || !ScreenshotManager.IsSharingAvailable())
		{
			// Skip sharing, continue and hide photo.
			GUIPiece.Get<GUIPiece_GameTrickShotPhoto>().ShowPhoto(this.m_screenshotId, false);
			this.m_stateMachine.SetState(State.HidingPhoto);
		}
		else
		{
			// Show sharing buttons.
			GUITransitionUtils.ShowAll(this.shareTransitions);

			// Show photo.
			GUIPiece.Get<GUIPiece_GameTrickShotPhoto>().ShowPhoto(this.m_screenshotId, true);
			this.m_stateMachine.SetState(State.WaitingForShare);
		}
	}

	/// <summary>
	/// Passed to the screenshot manager for automatic photos. It randomises zoom, rotate and pan,
	/// then calls UpdateCameraTarget twice. The first call, with Rotate active, stores the rotate
	/// drag, and the second, with Pan active, stores the pan drag and computes the final target
	/// using both.
	/// </summary>
	private CameraTarget GetAutomaticCameraTarget()
	{
		// Sets zoom, drag, current tool, and calls UpdateCameraTarget.
		this.touchInteraction.zoom.Reset(this.automaticZoomRange.GetRandomValue());
		// Syncing the previous zoom stops the random jump from requesting a zoom sound.
		this.m_previousZoom = (float)this.touchInteraction.zoom;

		this.touchInteraction.ApplyDragSettings(this.touchSettingsRotate);
		this.touchInteraction.ResetDrag(this.automaticOrbitYawRange.GetRandomValue() * (Mission.Instance.MirrorMode ? -1.0f : 1.0f), this.automaticOrbitPitchRange.GetRandomValue());
		this.m_currentTool = Tool.Rotate;
		this.UpdateCameraTarget(new Vector2(0.5f, 0.5f));

		this.touchInteraction.ApplyDragSettings(this.touchSettingsPan);
		this.touchInteraction.ResetDrag(this.automaticPanXRange.GetRandomValue() * (Mission.Instance.MirrorMode ? -1.0f : 1.0f), this.automaticPanYRange.GetRandomValue());
		this.m_currentTool = Tool.Pan;
		this.UpdateCameraTarget(new Vector2(0.5f, 0.5f));

		return this.m_cameraTarget;
	}

	/// <summary>
	/// Accepted only in WaitingForUser. It hides the controls, and BeforeShot waits until they are
	/// hidden.
	/// </summary>
	private void OnTakePhotoClick(GUIButton button)
	{
		if (this.m_stateMachine.State == State.WaitingForUser)
		{
			SoundManager.Instance.PlayRandomSound(this.focusSounds, SoundGroup.UI);

			this.touchInteraction.gameObject.SetActive(false);
			GUITransitionUtils.HideAll(this.cameraControlsTransitions);
			GUITransitionUtils.HideAll(this.videoControlsTransitions);

			this.m_stateMachine.SetState(State.BeforeShot);
		}
	}

	/// <summary>
	/// When the clicked button is selected, it becomes the only selected tool. When it was
	/// deselected (Deselectable mode), every tool is cleared and m_currentTool ends as None.
	/// </summary>
	private void OnToolClicked(GUIButton button)
	{
		if (button.IsSelected)
		{
			this.panButton.IsSelected = ((button == this.panButton));
			this.rotateButton.IsSelected = ((button == this.rotateButton));
			this.eyeButton.IsSelected = ((button == this.eyeButton));
			this.zoomButton.IsSelected = ((button == this.zoomButton));
		}
		else
		{
			// When clicking on the active tool, de-select everything.
			this.rotateButton.IsSelected = false;
			this.panButton.IsSelected = false;
			this.eyeButton.IsSelected = false;
			this.zoomButton.IsSelected = false;
		}

		this.m_currentTool = Tool.None;
		if (button.IsSelected)
		{
			if (button == this.rotateButton)
			{
				this.m_currentTool = Tool.Rotate;

				this.touchInteraction.ApplyDragSettings(this.touchSettingsRotate);
				// Restores this tool's stored drag into the freshly applied settings, so dragging
				// resumes from where the tool was left.
				this.touchInteraction.ResetDrag(this.m_rotateDrag.x, this.m_rotateDrag.y);
			}
			else if (button == this.panButton)
			{
				this.m_currentTool = Tool.Pan;

				this.touchInteraction.ApplyDragSettings(this.touchSettingsPan);
				this.touchInteraction.ResetDrag(this.m_panDrag.x, this.m_panDrag.y);
			}
			else if (button == this.zoomButton)
			{
				this.m_currentTool = Tool.Zoom;
			}
			else if (button == this.eyeButton)
			{
				this.m_currentTool = Tool.Eye;
			}
		}

		// PC: Show camera tool info.
		if (this.m_currentTool != Tool.None)
		{
			// With a controller, selecting a tool hides the normal controls and shows the tool
			// panel. This expects the button's first tint widget to be a UISprite, and directional
			// input then moves the camera through UpdateWaitingForUser.
			if (UICamera.currentScheme == UICamera.ControlScheme.Controller)
			{
				GUITransitionUtils.HideAll(this.cameraControlsTransitions);
				GUITransitionUtils.HideAll(this.videoControlsTransitions);

				this.cameraToolTransition.Show();
				this.cameraToolSprite.spriteName = ((UISprite)button.contentTintWidgets[0]).spriteName;
			}
		}
		else if (this.cameraToolTransition.IsShowing)
		{
			this.HideCameraToolTransition();
		}
	}

	/// <summary>
	/// Restores the controls. Video controls come back only when replay is available, matching
	/// OnOpening.
	/// </summary>
	private void HideCameraToolTransition()
	{
		this.cameraToolTransition.Hide();
		GUITransitionUtils.ShowAll(this.cameraControlsTransitions);

		if (ReplayManager.Instance.IsAvailable())
		{
			GUITransitionUtils.ShowAll(this.videoControlsTransitions);
		}
	}

	/// <summary>
	/// Returning true consumes navigation while the tool panel is showing, so the stick drives the
	/// camera instead of moving focus.
	/// </summary>
	private bool OnToolNavigate(GUIButton button, GUINavigationDir navigationDir, bool isRepeat)
	{
		// PC: Block default tool navigation when moving camera.
		if (this.cameraToolTransition.IsShowing)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Accepted only in WaitingForUser. It locks the tool to Rotate and clamps the rotate dragX, so
	/// with a limit of 20 a dragX of 35 becomes 20. It then disables touch and hides the crop and
	/// controls, and PreparingRecording waits for the crop to finish hiding.
	/// </summary>
	private void OnTakeVideoClick(GUIButton button)
	{
		if (this.m_stateMachine.State == State.WaitingForUser)
		{
			this.m_stateMachine.SetState(State.PreparingRecording);

			// Video camera restrictions:
			this.m_currentTool = Tool.Rotate;
			this.touchInteraction.ApplyDragSettings(this.touchSettingsRotate);
			this.touchInteraction.CurrentDragSettings.dragX.FilteredValue = Mathf.Clamp((float)this.touchInteraction.CurrentDragSettings.dragX, -this.videoRotateXLimit, this.videoRotateXLimit);

			this.touchInteraction.gameObject.SetActive(false);
			if (!this.m_overridingLookAtPos)
			{
				MainCamera.Instance.EnableModelLookAt = false;
			}

			GUITransitionUtils.HideAll(this.cameraControlsTransitions);
			GUITransitionUtils.HideAll(this.videoControlsTransitions);
			this.HideCrop(0.0f);
			GUITransitionUtils.HideAll(this.viewTransitions);
			this.videoSplashTransition.Show();
		}
	}

	/// <summary>
	/// Cycles the duration, wrapping to 0: with three durations, index 2 becomes 0. The label shows
	/// the raw number.
	/// </summary>
	private void OnVideoDurationClick(GUIButton button)
	{
		if (this.m_stateMachine.State == State.WaitingForUser)
		{
			// Next duration:
			if ((++this.m_videoDurationIndex) >= this.videoDurations.Length)
			{
				this.m_videoDurationIndex = 0;
			}

			this.videoDurationLabel.text = this.videoDurations[this.m_videoDurationIndex].ToString();
		}
	}

	/// <summary>
	/// Stores the button's selection state after the click as the persistent mic preference.
	/// </summary>
	private void OnVideoMicClick(GUIButton button)
	{
		if (this.m_stateMachine.State == State.WaitingForUser)
		{
			this.VideoMicEnabled = button.IsSelected;
		}
	}

	/// <summary>
	/// From Recording it freezes game time and asks the replay manager to stop, and
	/// OnStopRecordingFinished continues from there. Pressing stop again while stopping or
	/// previewing cancels the screen after 5 real seconds.
	/// </summary>
	private void StopRecording()
	{
		if (this.m_stateMachine.State == State.Recording)
		{
			TimeScaleManager.SetTimeScale("game_photo", 0.0f);
			this.m_stateMachine.SetState(State.StoppingRecording);

			ReplayManager.Instance.StopRecording();
		}
		else if (this.m_stateMachine.State == State.StoppingRecording || this.m_stateMachine.State == State.PreviewingRecording)
		{
			// Ugly hack against bugs... allow cancelling after 5 seconds if callbacks don't work for some reason.
			if (m_stateMachine.StateRealTime > 5.0f)
			{
				PhotoCancelled();
			}
		}
	}

	private void OnStopVideoClick(GUIButton button)
	{
		this.StopRecording();
	}
	
	/// <summary>
	/// Hides the share buttons, shows the wait indicator, and starts sharing. SharingPhoto moves on
	/// after 1 real second however the share turns out.
	/// </summary>
	private void OnShareButtonClicked(GUIButton button)
	{
		if (this.m_stateMachine.State == State.WaitingForShare)
		{
			GUITransitionUtils.HideAll(this.shareTransitions);
			this.shareWaitTransition.Show();
			ScreenshotManager.Instance.ShareScreenshot(this.m_screenshotId);
			this.m_stateMachine.SetState(State.SharingPhoto);
		}
	}

	/// <summary>
	/// Hides the photo and lets HidingPhoto report it as taken once the photo piece has hidden.
	/// </summary>
	private void OnContinueButtonClicked(GUIButton button)
	{
		if (this.m_stateMachine.State == State.WaitingForShare)
		{
			GUITransitionUtils.HideAll(this.shareTransitions);
			GUIPiece.Get<GUIPiece_GameTrickShotPhoto>().HidePhoto();
			this.m_stateMachine.SetState(State.HidingPhoto);
		}
	}

	/// <summary>
	/// Controller input drives the drag and zoom axes directly using unscaled delta time, because
	/// game time is frozen. With a sensitivity of 100, the scale of 2, full stick and 0.016 s, the
	/// drag moves 3.2 per frame. Touch input only handles Eye here.
	/// </summary>
	private void UpdateWaitingForUser()
	{
		if (this.cameraToolTransition.IsShowing)
		{
			float dragSensitivityScale = 2.0f;
			float zoomSensitivityScale = 0.5f;

			Vector2 direction = GUICustomInput.Direction;
			switch (this.m_currentTool)
			{
			case Tool.Rotate:
			case Tool.Pan:
				this.touchInteraction.DragX.Drag(dragSensitivityScale * this.touchInteraction.CurrentDragSettings.dragSensitivityX * direction.x * Time.unscaledDeltaTime);
				this.touchInteraction.DragY.Drag(dragSensitivityScale * this.touchInteraction.CurrentDragSettings.dragSensitivityY * direction.y * Time.unscaledDeltaTime);
				// An axis counts as pressed while the stick is off-centre on it, so it moves
				// freely while held and settles when released.
				this.touchInteraction.DragX.SetIsPressed(!Mathf.Approximately(direction.x, 0.0f));
				this.touchInteraction.DragX.Update();
				this.touchInteraction.DragY.SetIsPressed(!Mathf.Approximately(direction.y, 0.0f));
				this.touchInteraction.DragY.Update();
				break;
			case Tool.Zoom:
				this.touchInteraction.zoom.Drag(zoomSensitivityScale * this.touchInteraction.zoomSensitivity * direction.y * Time.unscaledDeltaTime);
				this.touchInteraction.zoom.SetIsPressed(!Mathf.Approximately(direction.y, 0.0f));
				this.touchInteraction.zoom.Update();
				break;
			case Tool.Eye:
				// Do nothing.
				break;
			}
		}
		else
		{
			switch (this.m_currentTool)
			{
			case Tool.Eye:
				if (this.touchInteraction.IsHeld)
				{
					// Override model's look-at position.
					MainCamera.Instance.SetModelLookAtFixed(MainCamera.Instance.ProjectScreenLookAtPos(this.touchInteraction.LastTouchCenter));
					this.m_overridingLookAtPos = true;
				}
				break;
			}
		}
	}

	/// <summary>
	/// Called once per frame by m_stateMachine.UpdateState. Most photo states advance by polling
	/// timers or UI visibility here.
	/// </summary>
	private void OnStateUpdated(State state, float stateRealTime, float stateGameTime)
	{
		switch (state)
		{
		case State.WaitingForUser:
			this.UpdateWaitingForUser();
			break;
		case State.BeforeShot:
			// The screenshot is requested only after the camera controls have finished hiding.
			if (GUITransitionUtils.AreAllHidden(this.cameraControlsTransitions))
			{
				// Manual photos pass the crop offset as a fraction of UI width. Automatic photos
				// pass 0, because no crop is shown.
				float photoOffsetX = this.IsAutomaticPhoto ? 0.0f : this.cropShowPosition.x / GUIUtils.UIWidth;
				ScreenshotManager.CameraTargetCallback automaticCameraTargetCallback = null;
				if (this.IsAutomaticPhoto)
				{
					automaticCameraTargetCallback = this.GetAutomaticCameraTarget;
				}

				if (BeforePhotoTaken != null)
					BeforePhotoTaken ();

				ScreenshotManager.Instance.TakeScreenshot(this.OnScreenshotTaken, photoOffsetX, automaticCameraTargetCallback);

				// Waits here until OnScreenshotTaken changes the state.
				this.m_stateMachine.SetState(State.WaitingForShot);
			}
			break;
		case State.WaitingForShot:
			// Ugly hack... allow cancelling after 3 seconds if the screenshot takes too long.
			if (stateRealTime > 3.0f)
			{
				PhotoCancelled();
			}
			break;
		case State.WaitingForShare:
			// Do nothing, wait for user input.
			break;
		case State.SharingPhoto:
			if (stateRealTime > 1.0f)
			{
				this.shareWaitTransition.Hide();
				GUIPiece.Get<GUIPiece_GameTrickShotPhoto>().HidePhoto();
				this.m_stateMachine.SetState(State.HidingPhoto);
			}
			break;
		case State.HidingPhoto:
			// Automatic photos do not wait for the photo piece. While the screen manager is
			// blocked the state is kept and checked again next frame.
			if (!GUIPiece.Get<GUIPiece_GameTrickShotPhoto>().IsShowing || this.IsAutomaticPhoto)
			{
				if (!GUIScreenManager.IsBlocked)
				{
					PhotoTaken(this.m_screenshotId);

					this.m_stateMachine.SetState(State.WaitingForUser);
				}
			}
			break;
		case State.PreparingRecording:
			// Waits cropHideDuration real seconds so the crop has hidden before recording starts.
			if (stateRealTime >= this.cropHideDuration)
			{
				// Clears the retry flag so each recording gets at most one retry.
				this.m_videoStartRecordingHack = false;
				this.m_stateMachine.SetState(State.StartingRecording);
				ReplayManager.Instance.StartRecording(this.VideoMicEnabled);
			}
			break;
		case State.StartingRecording:
			// Ugly hack: Retry if there is no response after 5 seconds.
			if (stateRealTime >= 5.0f && !this.m_videoStartRecordingHack)
			{
				this.m_videoStartRecordingHack = true;
				ReplayManager.Instance.StartRecording(this.VideoMicEnabled);
			}
			break;
		case State.Recording:
			// A missing or dead player caps the remaining time, so a timer of 12 with a cap of 2
			// becomes 2.
			if (Player.Instance == null || (Player.Instance is Player_Dead))
			{
				this.m_videoTimer = Mathf.Min(this.m_videoTimer, this.maxDeadRecordDuration);
			}

			// Uses scaled game time, which runs because OnStartRecordingFinished restored the time
			// scale to 1.
			this.m_videoTimer -= Time.deltaTime;
			if (this.m_videoTimer <= 0.0f)
			{
				this.StopRecording();
			}
			else
			{
				if (this.m_overridingLookAtPos)
				{
					MainCamera.Instance.SetModelLookAtFixed(MainCamera.Instance.ProjectScreenLookAtPos(this.touchInteraction.LastTouchCenter));
				}
				else
				{
					// Without an Eye override, the model's look-at is enabled only while the
					// player performs a trick.
					MainCamera.Instance.EnableModelLookAt = ((Player.Instance != null) && Player.Instance.IsPerformingTrick);
				}

				// Forwards gameplay input so the player keeps playing while recording.
				GUIScreen.Get<GUIScreen_Game>().UpdatePlayerInput();
			}
			break;
		}
	}

	/// <summary>
	/// Turns the request flags into sounds: pan and rotate use the quiet set and zoom uses the loud
	/// set, each with its own cooldown equal to the played clip's length (0.1 s without a clip).
	/// Flags are cleared even when it is too early, so requests during a cooldown are dropped, not
	/// queued. For example, a 0.4 s clip played at 10 s blocks that set until 10.4 s.
	/// </summary>
	private void UpdateSounds()
	{
		float currentTime = Time.realtimeSinceStartup;

		if (this.m_playPanSound || this.m_playRotateSound)
		{
			if (currentTime >= this.m_nextQuietSoundTime)
			{
				float cooldown = 0.1f;
				Sound sound = (this.quietCameraSounds.Length > 0) ? this.quietCameraSounds[UnityEngine.Random.Range(0, this.quietCameraSounds.Length)] : null;
				if (sound)
				{
					SoundManager.Instance.PlaySound(sound, SoundGroup.UI);
					cooldown = sound.clip.length;
				}

				this.m_nextQuietSoundTime = currentTime + cooldown;
				this.m_playPanSound = false;
				this.m_playRotateSound = false;
			}
			else
			{
				// too early to play sound.
				this.m_playPanSound = false;
				this.m_playRotateSound = false;
			}
		}

		if (this.m_playZoomSound)
		{
			if (currentTime >= this.m_nextLoudSoundTime)
			{
				float cooldown = 0.1f;
				Sound sound = (this.loudCameraSounds.Length > 0) ? this.loudCameraSounds[UnityEngine.Random.Range(0, this.loudCameraSounds.Length)] : null;
				if (sound)
				{
					SoundManager.Instance.PlaySound(sound, SoundGroup.UI);
					cooldown = sound.clip.length;
				}

				this.m_nextLoudSoundTime = currentTime + cooldown;
				this.m_playZoomSound = false;
			}
			else
			{
				// too early to play sound.
				this.m_playZoomSound = false;
			}
		}
	}

	/// <summary>
	/// A null or empty error means success. It resumes game time, swaps the splash for the
	/// recording indicator, restores world audio and the music filter, and loads the countdown from
	/// the chosen duration. Any error cancels the screen.
	/// </summary>
	private void OnStartRecordingFinished(string error)
	{
		if (string.IsNullOrEmpty(error))
		{
			TimeScaleManager.SetTimeScale("game_photo", 1.0f);

			this.videoSplashTransition.Hide();
			this.videoRecordingTransition.Show();

			// DUCK:
			SoundManager.Instance.DuckChannel(DuckGroup.World, AudioDuckGroupName, 1.0f);
			SoundManager.Instance.SetMusicLowpass(this.name, false, false);

			this.m_videoTimer = this.videoDurations[this.m_videoDurationIndex];
			this.m_stateMachine.SetState(State.Recording);
		}
		else
		{
			PhotoCancelled();
		}
	}

	/// <summary>
	/// On success it freezes time, mutes music, fully ducks world audio, and starts the preview.
	/// Any error cancels the screen.
	/// </summary>
	private void OnStopRecordingFinished(string error)
	{
		if (string.IsNullOrEmpty(error))
		{
			this.videoRecordingTransition.Hide();
			this.videoSplashTransition.Show();

			TimeScaleManager.SetTimeScale("game_photo", 0.0f);

			SoundManager.Instance.SetMusicVolumeScale(0.0f);
			SoundManager.Instance.DuckChannel(DuckGroup.World, AudioDuckGroupName, 0.0f);

			this.m_stateMachine.SetState(State.PreviewingRecording);
			ReplayManager.Instance.PreviewRecording();
		}
		else
		{
			PhotoCancelled();
		}
	}

	/// <summary>
	/// The video flow always ends here, cancelling the screen whatever the preview's result.
	/// </summary>
	private void OnPreviewRecordingFinished(string error)
	{
		PhotoCancelled();
	}

	/// <summary>
	/// Pauses game time and resets the look-at, drags and touch state on every open.
	/// </summary>
	public override void OnOpening()
	{
		base.OnOpening();

		float now = Time.realtimeSinceStartup;

		TimeScaleManager.SetTimeScale("game_photo", 0.0f);
		MainCamera.Instance.EnableModelLookAt = true;

		this.m_overridingLookAtPos = false;
		this.touchInteraction.gameObject.SetActive(true);
		this.m_rotateDrag = Vector2.zero;
		this.m_panDrag = Vector2.zero;

		if (!this.IsAutomaticPhoto)
		{
			// Queues all three sounds with cooldowns already expired, so a camera sound plays on
			// the first update.
			this.m_playPanSound = true;
			this.m_playRotateSound = true;
			this.m_playZoomSound = true;
			this.m_nextQuietSoundTime = now;
			this.m_nextLoudSoundTime = now;

			GUIPiece.Get<GUIPiece_GamePauseToggle>().Hide();

			this.ShowCrop();

			GUITransitionUtils.ShowAll(this.cameraControlsTransitions);
			if (ReplayManager.Instance.IsAvailable())
			{
				GUITransitionUtils.ShowAll(this.videoControlsTransitions);
				this.videoMicButton.IsSelected = this.VideoMicEnabled;
			}

			GUIPiece.Get<GUIPiece_Commentator>().Hide();

			this.touchInteraction.Reset();

			// Randomises the starting zoom, pan and rotate values in touchInteraction. Rotate
			// settings are applied last, so they are the active drag settings when the screen
			// opens.
			this.touchInteraction.zoom.Reset(this.automaticZoomRange.GetRandomValue());
			this.m_previousZoom = (float)this.touchInteraction.zoom;

			this.touchInteraction.ApplyDragSettings(this.touchSettingsPan);
			this.touchInteraction.ResetDrag(this.automaticPanXRange.GetRandomValue() * (Mission.Instance.MirrorMode ? -1.0f : 1.0f), this.automaticPanYRange.GetRandomValue());

			this.touchInteraction.ApplyDragSettings(this.touchSettingsRotate);
			this.touchInteraction.ResetDrag(this.automaticOrbitYawRange.GetRandomValue() * (Mission.Instance.MirrorMode ? -1.0f : 1.0f), this.automaticOrbitPitchRange.GetRandomValue());

			// Touch and mouse start on Rotate with the eye and cancel buttons. A controller starts
			// with no tool, the zoom button instead of eye, and no cancel button.
			if (UICamera.currentScheme != UICamera.ControlScheme.Controller)
			{
				this.m_currentTool = Tool.Rotate;

				this.rotateButton.IsSelected = true;
				this.zoomButton.gameObject.SetActive(false);
				this.eyeButton.gameObject.SetActive(true);
				this.cancelButton.gameObject.SetActive(true);
			}
			else
			{
				this.m_currentTool = Tool.None;

				this.rotateButton.IsSelected = false;
				this.zoomButton.gameObject.SetActive(true);
				this.eyeButton.gameObject.SetActive(false);
				this.cancelButton.gameObject.SetActive(false);
			}

			// Controller buttons can be deselected to leave tool mode, while touch buttons stay
			// read-only toggles.
			GUIButton.ToggleMode toggleMode = (UICamera.currentScheme == UICamera.ControlScheme.Controller) ? GUIButton.ToggleMode.Deselectable : GUIButton.ToggleMode.ReadOnly;
			this.rotateButton.toggleMode = toggleMode;
			this.panButton.toggleMode = toggleMode;
			this.eyeButton.toggleMode = toggleMode;
			this.zoomButton.toggleMode = toggleMode;

			this.panButton.IsSelected = false;
			this.eyeButton.IsSelected = false;
			this.zoomButton.IsSelected = false;

			this.m_stateMachine.SetState(State.WaitingForUser, true);
		}
		else
		{
			// Automatic photos skip touch, sounds and the crop widget and go straight to
			// BeforeShot.
			this.touchInteraction.gameObject.SetActive(false);
			this.m_playPanSound = false;
			this.m_playRotateSound = false;
			this.m_playZoomSound = false;

			this.viewWidget.gameObject.SetActive(false);
			this.m_stateMachine.SetState(State.BeforeShot, true);
		}

		// Subscribed on every open and removed in OnClosing, so replay callbacks only reach an
		// open screen.
		ReplayManager.StartRecordingFinished += this.OnStartRecordingFinished;
		ReplayManager.StopRecordingFinished += this.OnStopRecordingFinished;
		ReplayManager.PreviewRecordingFinished += this.OnPreviewRecordingFinished;
	}

	public override void OnOpened()
	{
		base.OnOpened();
	}

	/// <summary>
	/// Undoes the screen's camera, touch, crop and audio changes, unsubscribes from replay events,
	/// and discards any recording. Game time is restored later in OnClosed.
	/// </summary>
	public override void OnClosing()
	{
		base.OnClosing();

		MainCamera.Instance.ClearModelLookAtFixed();
		MainCamera.Instance.EnableModelLookAt = false;

		this.m_rotateDrag = Vector2.zero;
		this.m_panDrag = Vector2.zero;
		this.touchInteraction.Reset();
		this.HideCrop(0.0f);

		// DUCK:
		SoundManager.Instance.DuckChannel(DuckGroup.World, AudioDuckGroupName, 1.0f);
		SoundManager.Instance.SetMusicLowpass(this.name, false, false);
		SoundManager.Instance.SetMusicVolumeScale(1.0f);

		ReplayManager.StartRecordingFinished -= this.OnStartRecordingFinished;
		ReplayManager.StopRecordingFinished -= this.OnStopRecordingFinished;
		ReplayManager.PreviewRecordingFinished -= this.OnPreviewRecordingFinished;
		ReplayManager.Instance.DiscardRecording();
	}

	public override void OnClosed()
	{
		base.OnClosed();

		TimeScaleManager.SetTimeScale("game_photo", 1.0f);
	}

	/// <summary>
	/// Always returns true, so back is consumed. It is ignored while sharing, leaves controller
	/// tool mode if that is showing, and otherwise cancels the screen.
	/// </summary>
	public override bool OnBack()
	{
		if (this.m_stateMachine.State == State.WaitingForShare)
		{
			// Back while waiting to share acts as Continue. The state then becomes HidingPhoto, so
			// the photo is still reported as taken.
			this.OnContinueButtonClicked(this.continueButton);
			return true;
		}

		if (this.m_stateMachine.State == State.SharingPhoto)
		{
			// Ignore back button.
		}
		else if (this.cameraToolTransition.IsShowing)
		{
			this.HideCameraToolTransition();
		}
		else
		{
			PhotoCancelled();
		}

		return true;
	}

	/// <summary>
	/// Gestures reach the game screen only while recording, so the player can still act during a
	/// video.
	/// </summary>
	public override void OnGesture(GUIGestureType gesture)
	{
		if (this.m_stateMachine.State == State.Recording)
		{
			GUIScreen.Get<GUIScreen_Game>().OnGesture(gesture);
		}
	}

	/// <summary>
	/// Sound requests from the previous frame's camera update are handled before the state machine
	/// runs this frame's update.
	/// </summary>
	public override void OnUpdate()
	{
		this.UpdateSounds();

		this.m_stateMachine.UpdateState();
	}

	/// <summary>
	/// Connects the button and state handlers once for the object's lifetime, unlike the replay
	/// events, which are tied to open and close.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		this.m_videoDurationIndex = this.defaultVideoDurationIndex;

		this.m_stateMachine.StateUpdated += this.OnStateUpdated;

		this.takePhotoButton.Clicked += this.OnTakePhotoClick;

		this.rotateButton.Clicked += this.OnToolClicked;
		this.panButton.Clicked += this.OnToolClicked;
		this.eyeButton.Clicked += this.OnToolClicked;
		this.zoomButton.Clicked += this.OnToolClicked;
		this.rotateButton.CustomNavigate += this.OnToolNavigate;
		this.panButton.CustomNavigate += this.OnToolNavigate;
		this.eyeButton.CustomNavigate += this.OnToolNavigate;
		this.zoomButton.CustomNavigate += this.OnToolNavigate;
		this.takeVideoButton.Clicked += this.OnTakeVideoClick;
		this.videoDurationButton.Clicked += this.OnVideoDurationClick;
		this.videoMicButton.Clicked += this.OnVideoMicClick;
		this.stopVideoButton.Clicked += this.OnStopVideoClick;

		this.shareButton.Clicked += this.OnShareButtonClicked;
		this.continueButton.Clicked += this.OnContinueButtonClicked;
	}
}
