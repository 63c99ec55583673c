using System.Collections;
using UnityEngine;

/// <summary>
/// GUIScreen for hub, including transition logic from title screen.
/// </summary>
public class GUIScreen_Hub : GUIScreen
{
	//--------------------------------------------------------------------------------------------------
	// Public members.
	
	/// <summary>
	/// Whether the transition from title to game exactly is under way.
	/// </summary>
	public bool IsTransitioningFromTitleToScreen { get { return m_subScreenToShow; } }
	
	/// <summary>
	/// Transition from the title screen to this screen.
	/// </summary>
	/// <param name="subScreen">If supplied, immediately push this screen onto the stack once the transition is finished.</param>
	/// <param name="backgroundName">Only relevant when a sub-screen is supplied.</param>
	public void TransitionFromTitle(GUIScreen subScreen=null, string backgroundName="")
	{
		m_isTransitioningFromTitle = true;
		m_subScreenToShow = subScreen;
		m_subScreenBackgroundName = backgroundName;
		GUIScreenManager.SetScreens(this, GUIScreen.Get<GUIScreen_Title>());
		
		// Play camera transition animation.
		MainCamera.Instance.transitionHelper.Play(cameraTransitionAnim, cameraTransitionAnimSpeed);
		
		// Reset camera idle simulation.
		m_cameraIdleTimer = m_cameraIdlePeriod = 0f;
		m_cameraIdleOffset = m_cameraIdleTargetOffset = Vector3.zero;
		m_cameraIdleRotation = m_cameraIdleTargetRotation = Vector3.zero;

		// Play a random camera transition sound.
		SoundManager.Instance.PlayRandomSound(cameraTransitionSounds, SoundGroup.UI);
	}
	
	public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
	{
		// Always move to our position regardless of what initial target we receive.  This screen is always on the bottom
		// of the screen stack, so this isn't going to impact other screens.
		currentTarget.Copy(initialTarget);
		// The position always comes from the mission start, while offset, rotation and fov may
		// still blend or ease.
		currentTarget.pos = Mission.Instance.StartPos;
		
		if (MainCamera.Instance.transitionHelper.IsPlaying)
		{
			// The blend ratio runs from 0 to 1 over cameraTransitionBlendDuration, so with the
			// default 0.25 the animated values fully take over a quarter second in.
			float ratio = MathUtils.GetEaseRatio(cameraEaseType, elapsedTime, cameraTransitionBlendDuration);
			
			// Blend from current settings to transition animation settings.
			currentTarget.offset   = Vector3.Lerp(currentTarget.offset,   MainCamera.Instance.transitionHelper.offset,   ratio);
			currentTarget.rotation = Vector3.Lerp(currentTarget.rotation, MainCamera.Instance.transitionHelper.rotation, ratio);
			currentTarget.fovScale = Mathf.Lerp(currentTarget.fovScale,   MainCamera.Instance.transitionHelper.fovScale,   ratio);
		}
		else
		{
			// Ease towards our final target settings.  If we'd transitioned from the Title screen, Title has built us upon
			// that snapshot for a smooth transition; otherwise, we're responsible for fully building our target from the
			// supplied initial target.
			currentTarget.EaseToSettings(cameraTargetSettings, cameraEaseType, elapsedTime, Mathf.Max(0.1f, cameraEaseDuration));
			
			// Simulate a bit of gently swaying camera motion.
			UpdateCameraIdle(deltaTime, ref currentTarget);
			
			// Accept user input for free strafing.
			UpdateCameraUserInput(ref currentTarget);
		}
		
		// This flag lets OnOpening tell a reopen after a camera update from a first opening, and
		// OnClosing clears it.
		m_hasUpdatedCameraSinceClosing = true;
		return true;
	}
	
	//--------------------------------------------------------------------------------------------------
	// Protected/private members.
	
	[Header("Camera transition")]
	public AnimationClip cameraTransitionAnim;
	public float cameraTransitionAnimSpeed = 1.5f;
	public Sound[] cameraTransitionSounds;
	
	public float cameraTransitionBlendDuration = 0.25f;
	/// <summary>
	/// This is the fraction of the transition animation at which the hub treats the title
	/// transition as done, ahead of the animation's end.
	/// </summary>
	public float cameraTransitionFinishedRatio = 0.8f;
	public float cameraTransitionFadeUIRatio = 0.6f;
	[Header("Camera target")]
	public CameraTargetSettings cameraTargetSettings;
	public GoEaseType cameraEaseType = GoEaseType.SineInOut;
	public float cameraEaseDuration = 0.5f;
	
	[Header("Camera idle")]
	public FloatRange cameraIdlePeriod = new FloatRange(2.0f, 4.0f);
	/// <summary>
	/// Offsets are drawn per axis between the two corners, so x sways in ±0.25, y in ±0.15 and z
	/// stays at -20.
	/// </summary>
	public Vector3Range cameraIdleOffset = new Vector3Range(-0.25f, -0.15f, -20f, 0.25f, 0.15f, -20f);
	public Vector3Range cameraIdleRotation = new Vector3Range();
	private Vector3 m_cameraIdleOffset;
	private Vector3 m_cameraIdleTargetOffset;
	private Vector3 m_cameraIdleRotation;
	private Vector3 m_cameraIdleTargetRotation;
	private float m_cameraIdlePeriod;
	private float m_cameraIdleTimer;

	[Header("Gift window")]
	public GUITransition giftWindowTransition;
	public GUIButton giftWatchVideoButton;
	
	[Header("Go button")]
	public float goButtonTransitionDelay = 2f;

	[Header("Touch interaction")]
	public GUITouchInteraction touchInteraction;
	public Vector2 showBackButtonDragDistance = new Vector2(15f, 15f);
	public Vector2 hideBackButtonDragDistance = new Vector2(10f, 10f);
	public GUITransition backButtonTransition;
	private bool m_hasUpdatedCameraSinceClosing;

	private bool m_isTransitioningFromTitle;
	private GUIScreen m_subScreenToShow;
	private string m_subScreenBackgroundName;
	public const string HasEnteredHubKey = "gui_entered_hub";
	
	private void UpdateCameraIdle(float deltaTime, ref CameraTarget currentTarget)
	{
		// Start new camera transition when we've reached a pre-defined time.
		m_cameraIdleTimer += deltaTime;
		// The timer and period both start at zero after TransitionFromTitle, so the first update
		// picks fresh targets at once.
		if (m_cameraIdleTimer >= m_cameraIdlePeriod)
		{
			// We've now reached our target.
			m_cameraIdleOffset = m_cameraIdleTargetOffset;
			m_cameraIdleRotation = m_cameraIdleTargetRotation;

			// Choose new destination for the next period.
			m_cameraIdleTargetOffset = cameraIdleOffset.GetRandomValue();
			m_cameraIdleTargetRotation = cameraIdleRotation.GetRandomValue();
			m_cameraIdlePeriod = cameraIdlePeriod.GetRandomValue();
			m_cameraIdleTimer = 0f;
		}
		
		// Ease between the original position and target position with a sine function, which gives a nice gentle sway.
		if(m_cameraIdlePeriod > 0f)
		{
			GoTweenUtils.EaseFunc easeFunc = GoTweenUtils.easeFunctionForType(GoEaseType.SineInOut);
			// The eased ratio goes from 0 to 1 across the period, so the sway starts and ends each
			// leg at rest, for example 0.5 at the midpoint.
			float easeRatio = easeFunc(m_cameraIdleTimer, 0f, 1f, m_cameraIdlePeriod);
			// Idle values are added on top of the eased target, which is rebuilt every update, so
			// the sway does not build up over time.
			currentTarget.offset += Vector3.Lerp(m_cameraIdleOffset, m_cameraIdleTargetOffset, easeRatio);
			currentTarget.rotation += Vector3.Lerp(m_cameraIdleRotation, m_cameraIdleTargetRotation, easeRatio);
		}
	}
	
	private void UpdateCameraUserInput(ref CameraTarget currentTarget)
	{
		// Accept user input for free strafing.
		currentTarget.rotation += new Vector3(touchInteraction.DragY, touchInteraction.DragX, 0f);
	}
	
	public override void OnOpening()
	{
		base.OnOpening();
		
		// Reset touch state if we're opening for the first time.
		if (m_hasUpdatedCameraSinceClosing == false)
			touchInteraction.Reset();
		// Records that the hub has been entered at least once, stored under HasEnteredHubKey.
		PlayerPrefs.SetInt(HasEnteredHubKey, 1);
		// OnClosing unsubscribes this handler, and the two must stay paired so clicks do not
		// trigger Begin more than once.
		GUIPiece.Get<GUIPiece_CommonGoButton>().button.Clicked += OnGoButtonClicked;

		// Show the Go button.
		if (!m_subScreenToShow)
		{
			// When a sub-screen is queued the Go button is not scheduled, and coming from the
			// title it waits for the camera animation.
			Invoke("ShowGoButton", m_isTransitioningFromTitle ? goButtonTransitionDelay : 0f);
		}
	}
	
	public override void OnOpened()
	{
		base.OnOpened();
		SaveGameManager.Synchronise (false);
		ItemManager.Instance.LoadProductList();
		KTManager.ShowKTAd();
		GiftManager.Instance.ShowPushGift(.4f);
	}
	private void onShowBuyGift(){
		//first buy gift		
		if( !GUIPiece.Get<GUIPiece_PushGift>().isFirstBuyGift){
			// The first call records the purchase time, and afterwards the gift repeats only once
			// the interval in minutes has passed since the last showing.
			GiftManager.Instance.ShowPushGift(.4f);
			GUIPiece.Get<GUIPiece_PushGift>().isFirstBuyGift = true;
			GUIPiece.Get<GUIPiece_PushGift>().buyGiftTime = System.DateTime.Now;
		}
		System.TimeSpan realTime = System.DateTime.Now - GUIPiece.Get<GUIPiece_PushGift>().buyGiftTime;
		if(GUIPiece.Get<GUIPiece_PushGift>().isFirstBuyGift && realTime.TotalMinutes >=GUIPiece.Get<GUIPiece_PushGift>().interval ){
			GiftManager.Instance.ShowPushGift(0.4f);
			GUIPiece.Get<GUIPiece_PushGift>().buyGiftTime = System.DateTime.Now;
		}
	}
	private void ShowAddedBtns(){
		GUIPiece.Get<GUIPiece_GiftBagButton>().Show();
		GUIPiece.Get<GUIPiece_GiftBagButton>().SetParenScreentUI<GUIScreen_Hub>(this);
	}
	private IEnumerator WaitForAnimationFinish(float duration)
	{
		yield return new WaitForSeconds(duration);

		// Hub get restore Daily gift and free new daily gift.
		if (SaveGameManager.s_DownloadSaveGame && !SaveGameManager.TutorialReward) 
		{
			GUIPiece.Get<GUIPiece_Reward>().setToken(18);
			GUIPiece.Get<GUIPiece_Reward>().changeMessageText(GUIUtils.GetTermTranslation("Reward_Tutorial"));
			GUIPiece.Get<GUIPiece_Reward>().Show();
			// AddToken unsubscribes itself, so the reward is granted once per display.
			GUIPiece.Get<GUIPiece_Reward>().collectButton.Clicked += this.AddToken;
		}
	}
	private void AddToken(GUIButton button){
		// TutorialReward is set right after granting so the check in WaitForAnimationFinish stops
		// showing this reward again.
		SaveGameManager.AddTokens(18);
		SaveGameManager.TutorialReward = true; 		
		Yodo1SDKManager.EventWithJson("REWARD_TUTORIAL", "GUIScreen_Hub");
		SaveGameManager.Synchronise (false);
		GUIPiece.Get<GUIPiece_Reward>().collectButton.Clicked -= this.AddToken;
	}
	
	public override void OnClosing()
	{
		base.OnClosing();
		// Clearing the queued sub-screen also makes IsTransitioningFromTitleToScreen false, which
		// lets back work again.
		m_subScreenToShow = null;
		GUIPiece.Get<GUIPiece_CommonGoButton>().button.Clicked -= OnGoButtonClicked;
		// This cancels a delayed ShowGoButton that has not run yet, so the button cannot appear
		// after the hub has closed.
		CancelInvoke("ShowGoButton");
		GUIPiece.Get<GUIPiece_CommonGoButton>().Hide();
		m_isTransitioningFromTitle = false;
		m_hasUpdatedCameraSinceClosing = false;
		GUIPiece.Get<GUIPiece_GiftBagButton>().Hide ();
		GUIPiece.Get<GUIPiece_GiftBagButton>().transition.showDuration = 0.5f;
	}
	
	public override void OnClosed()
	{
		base.OnClosed();
	}
	
	public override bool OnBack()
	{
		// Don't allow back during screen transition.
		if(IsTransitioningFromTitleToScreen)
		{
			return false;
		}
		// Return to title.
		Title.Show(false);
		// The title is shown before the hub is popped off the stack.
		return GUIScreenManager.PopScreen();
	}
	
	public override void OnUpdate()
	{
		// Check if we've finished transitioning from the title screen to this screen.  When the snapshot comes from the Title,
		// it ensures a smooth hand-off with the camera target.  Since the game is paused for the Title, we also finished
		// the transition early to give a smoother reveal.
		if(m_isTransitioningFromTitle && MainCamera.Instance.transitionHelper.AnimationRatio >= cameraTransitionFinishedRatio)
		{
			m_isTransitioningFromTitle = false;

			// If a screen is to be displayed, actually show it.
			if(m_subScreenToShow)
			{
				if (!string.IsNullOrEmpty(m_subScreenBackgroundName))
					GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(m_subScreenToShow, m_subScreenBackgroundName, false);
				else
					GUIScreenManager.PushScreen(m_subScreenToShow);
				// Returning here skips the reward checks this frame so the pushed sub-screen opens
				// first.
				return;
			}
		}
		
		// Keep labels visible as long as we're transitioning to this screen, since they are tweening around in parallel.
		if(Singleton<GUIWorldHub>.Instance)
			Singleton<GUIWorldHub>.Instance.KeepLabelsVisible();
		
		// If no higher screen is being shown, check for and show pending rewards.  Conflicts take highest priority.
		if(!GUIScreenManager.IsBlocked)
		{
			// Only one screen is pushed per update, in priority order, and the next update sees
			// the stack as blocked until it closes.
			if(GUIScreen.Get<GUIScreen_AccountLinkConflict>().ShouldShow)
			{
				GUIScreenManager.PushScreen<GUIScreen_AccountLinkConflict>();
			}
			else if (GUIScreen.Get<GUIScreen_SaveGameConflict>().ShouldShow)
			{
				GUIScreenManager.PushScreen<GUIScreen_SaveGameConflict>();
			}
			// Ensure Deep Links are shown before rewards.
			else if (NotificationManager.CanOpenDeepLink())
			{
				NotificationManager.OpenNextDeepLink();
			}
			else if(AdManager.HasPendingRewards())
			{
				GUIScreen.Get<GUIScreen_HubGift>().ShowPendingAdRewards();
			}
			else if(GUIScreen.Get<GUIScreen_HubGift>().HasPendingRewards())
			{
				GUIScreen.Get<GUIScreen_HubGift>().ShowPendingRewards();
			}
		}
	}
	public override void OnClosingUpdate()
	{
		// Keep labels visible as long as we're transitioning to this screen, since they are tweening around in parallel.
		if(Singleton<GUIWorldHub>.Instance)
			Singleton<GUIWorldHub>.Instance.KeepLabelsVisible();
	}
	
	/// <summary>
	/// Event handler for the "Go" button.
	/// </summary>
	private void OnGoButtonClicked(GUIButton button)
	{
		Mission.Instance.Begin();
	}
	
	/// <summary>
	/// Shows the 'Go' Button after a short delay.
	/// </summary>
	private void ShowGoButton()
	{
		GUIPiece.Get<GUIPiece_CommonGoButton>().Show();
		
		// Show back button.
			backButtonTransition.Show ();

			ShowAddedBtns();
	}
}
