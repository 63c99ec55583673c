/*
 * Runs the credits screen. The camera eases from its initial target toward fixed settings and
 * toward a position that follows the player, or a smoothed threat position when there is no
 * player. Opening picks a random delay for the intro comment and starts the bored-comment timer
 * after it. It also turns off the threat's camera shake and hooks both buttons to one handler,
 * which closing unhooks again. Each update counts the comment timers down in unscaled time.
 */
using UnityEngine;


public class GUIScreen_GameCredits : GUIScreen
{
	[Header("Buttons")]
	public GUIButton homeButton;
	public GUIButton legalButton;
	/// <summary>
	/// The {0} placeholder is filled with the current localization language code when the legal
	/// button is clicked.
	/// </summary>
	public string legalURL = "http://legal.example/legal?lang={0}";

	[Header("Comments")]
	public CommentMessageBag introComments;
	public FloatRange timeBeforeIntroComment = new FloatRange(2f, 4f);
	public CommentMessageBag boredComments;
	public FloatRange timeBetweenBoredComments = new FloatRange(30f, 60f); 

	[Header("Camera")]
	public CameraTargetSettings cameraTargetSettings;
	public GoEaseType cameraEaseType = GoEaseType.InOutCubic;
	public float cameraEaseDuration = 2f;
	public float threatCameraVerticalOffset = 5f;

	private Vector3 m_filteredThreatTargetPos;
	private float m_timeUntilIntroComment = 0f;
	private float m_timeUntilBoredComment = 0f;
	
	public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
	{				
		// With neither player nor threat, the old current position becomes the goal that the
		// position eases toward from the initial target.
		Vector3 nextStartPos = currentTarget.pos;

		if(Player.Instance)
		{
			nextStartPos = Player.Instance.transform.position;
		}
		else if(Threat.Instance)
		{
			float smoothFactor = 5f;

			// Factor 5 times deltaTime closes about 0.083 of the gap per frame at 60 fps.
			m_filteredThreatTargetPos = Vector3.Lerp(m_filteredThreatTargetPos, GetThreatTargetPos(), smoothFactor * deltaTime);
			
			nextStartPos = m_filteredThreatTargetPos;
		}

		currentTarget.Copy(initialTarget);

		currentTarget.EaseToSettings(cameraTargetSettings, cameraEaseType, elapsedTime, cameraEaseDuration);
		currentTarget.pos = MathUtils.Ease(initialTarget.pos, nextStartPos, cameraEaseType, elapsedTime, cameraEaseDuration);

		return true;
	}

	public override bool UseCameraShake()
	{
		return false;
	}

	private Vector3 GetThreatTargetPos()
	{
		Vector3 threatPos = Threat.Instance.GetCameraTarget();
		float groundHeight = 0f;

		// The ground is probed from one unit above the threat. If ground is found, the height
		// becomes at least the ground height plus the offset; e.g. threat y 2, ground 3 and offset
		// 5 give 8.
		if(PhysicsManager.Instance.GetGroundHeight(threatPos + Vector3.up, ref groundHeight))
		{
			threatPos.y = Mathf.Max(groundHeight, threatPos.y);
			threatPos.y += threatCameraVerticalOffset;
		}

		return threatPos;
	}

	public override void OnOpening()
	{
		base.OnOpening();

		m_timeUntilIntroComment = timeBeforeIntroComment.GetRandomValue();
		// The first bored comment comes after the intro delay; e.g. 3 s and a 45 s gap give 48 s.
		m_timeUntilBoredComment = m_timeUntilIntroComment + timeBetweenBoredComments.GetRandomValue();

		if(Threat.Instance)
		{
			// Seeding the filtered position makes the smoothing start at the threat rather than at
			// a stale value.
			m_filteredThreatTargetPos = GetThreatTargetPos();

			if(Threat.Instance.cameraShake)
			{
				Threat.Instance.cameraShake.enabled = false;
			}
		}

		homeButton.Clicked += OnContinueButtonClicked;
		legalButton.Clicked += OnContinueButtonClicked;
	}

	public override void OnClosing()
	{
		base.OnClosing();
		SaveGameManager.Save();
		homeButton.Clicked -= OnContinueButtonClicked;
		legalButton.Clicked -= OnContinueButtonClicked;
	}

	public override bool OnBack()
	{
		return false;
	}

	void OnContinueButtonClicked(GUIButton button)
	{
		// Both buttons push the restart screen; only the legal button also opens the URL.
		GUIScreenManager.PushScreen(GUIScreen.Get<GUIScreen_GameRestart>());

		if(button == legalButton)
		{
			Application.OpenURL(string.Format(legalURL, I2.Loc.LocalizationManager.CurrentLanguageCode));
		}
	}

	protected override void Awake()
	{
		base.Awake();
	}

	public override void OnUpdate()
	{
		base.OnUpdate();

		// The intro comment is spoken once, on the frame its timer reaches zero; the timer then
		// stays at zero.
		if(m_timeUntilIntroComment > 0f)
		{
			m_timeUntilIntroComment = Mathf.Max(0f, m_timeUntilIntroComment - Time.unscaledDeltaTime);

			if(m_timeUntilIntroComment <= 0f)
			{
				introComments.Speak(false);
			}
		}
		m_timeUntilBoredComment = Mathf.Max(0f, m_timeUntilBoredComment - Time.unscaledDeltaTime);

		if(m_timeUntilBoredComment <= 0f)
		{
			boredComments.Speak(false);
			// Later gaps no longer include the intro delay.
			m_timeUntilBoredComment = timeBetweenBoredComments.GetRandomValue();
		}
	}
}
