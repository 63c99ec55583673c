/*
 * Shows one player's row during a multiplayer match: the name, an avatar dimmed when disconnected,
 * a tick or cross for the challenge result, and game points. Points appear as toggle sprites or as
 * a fill bar, alongside a powerup target indicator, a flying powerup icon, a placement and
 * added-points popup, and a win effect. Setup picks the points display and then calls
 * UpdateStatus, which stores the points, challenge points and placement. ShowChallengePlacement
 * animates from those stored values, so UpdateStatus must run first. Update eases the bar toward
 * the fill that UpdateStatus computed, and tweens are killed before new ones start and when the
 * row is disabled.
 */
using UnityEngine;

public class GUIElement_GameNetPlayerPoints : GUIElement_Base
{
	public float resultPunchScale = 1.5f;
	public float resultPunchDuration = 0.5f;
	public float progressBarLerpSpeed = 6f;
	public float showTargetIndicatorDuration = 0.25f;
	public float receivePowerupAnimDuration = 0.8f;
	public float receivePowerupAnimScale = 1.25f;
	public float receivePowerupHideDuration = 0.25f;
	public float winWidgetShowDuration = 0.5f;

	public UILabel nameLabel;
	public GUILabelTheme localNameLabelTheme;
	public GUILabelTheme remoteNameLabelTheme;
	public GUILabelTheme disconnectedNameLabelTheme;

	public UISprite costumeSprite;

	public UISprite tickSprite;
	public UISprite crossSprite;

	// Points show as either a static list or a progress bar
	public GUIElementList pointList;
	public GameObject progressBarRoot;
	public UISprite progressBarFill;

	// Powerup visuals
	public UIWidget powerupTargetIndicator;
	public UISprite powerupReceivedSprite;
	public Sound receivePowerupSound;

	public GUIButton button;

	[Header("Placement and added points")]
	public GUITransition placementTransition;
	public UILabel placementLabel;
	public UISprite placementSprite;
	public string[] placementSpriteNames;
	public Sound addedPointsVO;
	public Sound removedPointsVO;
	public UILabel addedPointsLabel;
	public GUILabelTheme addedPointsLabelTheme;
	public GUILabelTheme removedPointsLabelTheme;

	// Win effects
	public GameObject winEffectPrefab;
	public UIWidget winEffectParent;
	public UIWidget winWidget;

	public GameObject pingWarningRoot;

	private int m_playerUID;
	/// <summary>
	/// Starts at 0, and Setup rebuilds the points display only when the mission's maxPoints differs
	/// from this value.
	/// </summary>
	private int m_maxPoints;
	/// <summary>
	/// Points before the challenge; ShowChallengePlacement toggles sprites upward or downward from
	/// this index.
	/// </summary>
	private int m_startingPoints;
	private int m_addedPoints;
	private int m_challengePlacement;
	private GUISpeechBubble m_speechBubble;

	private bool m_isPowerupTarget;
	/// <summary>
	/// Fraction from 0 to 1 that Update eases progressBarFill toward.
	/// </summary>
	private float m_targetBarFill;
	/// <summary>
	/// Stops UpdateStatus from replaying the win effect, and doubles the bar's easing speed in
	/// Update once set.
	/// </summary>
	private bool m_hasPlayedWinEffect;
	private GameObject m_winEffectInstance;

	public int PlayerUID { get { return m_playerUID; } }
	public string PlayerName { get { return nameLabel.text; } }
	public bool IsLocalPlayer { get { return m_playerUID == NetManager.Instance.LocalPlayerUID; } }
	public bool IsShowingAddedPoints { get { return placementTransition.IsShowing; } }
	public bool IsPowerupTarget
	{
		get
		{
			return m_isPowerupTarget;
		}
		set
		{
			// fade and pop target indicator
			if (!m_isPowerupTarget && value)
			{
				// Running tweens are killed first so that a half-finished hide cannot fight the
				// new show.
				Go.killAllTweensWithTarget(powerupTargetIndicator);
				Go.killAllTweensWithTarget(powerupTargetIndicator.transform);

				powerupTargetIndicator.transform.localScale = Vector3.zero;
				powerupTargetIndicator.alpha = 0f;
				// Alpha fades in over half the duration while the scale pops with a BackOut
				// overshoot; with 0.25 the fade takes 0.125 s and the pop 0.25 s.
				Go.to(powerupTargetIndicator, showTargetIndicatorDuration / 2f, new GoTweenConfig().floatProp("alpha", 1f).setEaseType(GoEaseType.Linear));
				Go.to(powerupTargetIndicator.transform, showTargetIndicatorDuration, new GoTweenConfig().scale(1f).setEaseType(GoEaseType.BackOut));
			}
			else if (m_isPowerupTarget && !value)
			{
				Go.killAllTweensWithTarget(powerupTargetIndicator);
				Go.killAllTweensWithTarget(powerupTargetIndicator.transform);
				Go.to(powerupTargetIndicator, showTargetIndicatorDuration, new GoTweenConfig().floatProp("alpha", 0f).setEaseType(GoEaseType.Linear));
				Go.to(powerupTargetIndicator.transform, showTargetIndicatorDuration, new GoTweenConfig().scale(0f).setEaseType(GoEaseType.QuadIn));
			}

			m_isPowerupTarget = value;
		}
	}
	public Vector3 TargetPlayerPosition { get { return costumeSprite.transform.position; } }

	public void Setup(ClientBlackboard clientBlackboard, BlackboardPlayer player)
	{
		m_playerUID = player.uid;
		winWidget.gameObject.SetActive(false);
		m_winEffectInstance = null;
		m_hasPlayedWinEffect = false;

		nameLabel.text = player.displayName;
		nameLabel.ApplyTheme(GetNameLabelTheme(player));
		costumeSprite.spriteName = player.GetAvatarIconName();

		m_isPowerupTarget = false;
		powerupTargetIndicator.transform.localScale = Vector3.zero;
		powerupTargetIndicator.alpha = 0f;

		Mission_Multiplayer mission = Mission.Instance as Mission_Multiplayer;
		if (mission)
		{
			// If maxPoints matches the stored value, the existing list or bar is kept as it is.
			if (mission.maxPoints != m_maxPoints)
			{
				m_maxPoints = mission.maxPoints;

				// Up to ten points use one toggle sprite each (5 gives five sprites), and anything
				// larger uses the bar (20 gives a bar).
				if (mission.maxPoints <= 10)
				{
					SetupPointsDiscrete(mission.maxPoints);
				}
				else
				{
					SetupPointsBar();
				}
			}
		}
		else
		{
			// Without a multiplayer mission, both displays are hidden and m_maxPoints keeps its
			// previous value.
			pointList.gameObject.SetActive(false);
			progressBarRoot.SetActive(false);
		}

		UpdateStatus(clientBlackboard, player);
	}

	public void UpdateStatus(ClientBlackboard clientBlackboard, BlackboardPlayer player)
	{
		UpdateResult(tickSprite, player.challengeStatus == BlackboardPlayer.ChallengeStatus.Successful);
		UpdateResult(crossSprite, player.challengeStatus == BlackboardPlayer.ChallengeStatus.Failed);

		for (int i = 0; i < pointList.ElementCount; i++)
		{
			// The first gamePoints sprites are switched on without animation; for example, 3
			// points on a 5-sprite list lights indices 0 to 2.
			pointList.GetElementAt<GUIElement_CommonToggleSprite>(i).SetToggled(i < player.gamePoints, false);
		}

		// For example, 3 points out of 20 gives a target fill of 0.15.
		m_targetBarFill = (float)player.gamePoints / m_maxPoints;

		// These values are held for ShowChallengePlacement, which animates from gamePoints by
		// challengePoints.
		m_startingPoints = player.gamePoints;
		m_addedPoints = player.challengePoints;
		m_challengePlacement = player.challengePlacement;

		// Disconnected players' avatars are tinted to 30% grey.
		float costumeSpriteColour = player.connectionState == BlackboardPlayer.ConnectionState.Connected ? 1f : 0.3f;
		costumeSprite.color = new Color(costumeSpriteColour, costumeSpriteColour, costumeSpriteColour);

		// Update colour in case this player became a local player
		nameLabel.ApplyTheme(GetNameLabelTheme(player));

		// A winner's effect plays only once, and the bar target is forced to full whatever the
		// points are.
		if (player.isWinner && !m_hasPlayedWinEffect)
		{
			PlayWinEffect();
			m_targetBarFill = 1f;
		}

		UpdatePingState(player);
	}

	public void ReceivePowerup(Powerup powerup, UIWidget fromWidget)
	{
		powerupReceivedSprite.gameObject.SetActive(true);

		Go.killAllTweensWithTarget(powerupReceivedSprite);
		Go.killAllTweensWithTarget(powerupReceivedSprite.transform);
		// The icon starts at the source widget's world position and size, at scale one.
		powerupReceivedSprite.transform.position = fromWidget.transform.position;
		powerupReceivedSprite.transform.localScale = Vector3.one;
		powerupReceivedSprite.alpha = 1f;
		powerupReceivedSprite.width = fromWidget.width;
		powerupReceivedSprite.height = fromWidget.height;
		powerupReceivedSprite.spriteName = powerup.iconName;

		Vector3 targetPosition = costumeSprite.transform.localPosition;
		// Because the sprite now has the source's width, scaling by this ratio makes it end at the
		// avatar's size; an 80-wide avatar and a 40-wide source give scale 2.
		float targetScale = (float)costumeSprite.width / fromWidget.width;

		// Position moves over the full duration and then calls OnReceivePowerupComplete, while the
		// chain grows to receivePowerupAnimScale in the first half and settles to targetScale in
		// the second.
		Go.to(powerupReceivedSprite.transform, receivePowerupAnimDuration, new GoTweenConfig().localPosition(targetPosition).setEaseType(GoEaseType.QuadInOut).onComplete(OnReceivePowerupComplete));
		GoTweenChain chain = new GoTweenChain();
		chain.append(new GoTween(powerupReceivedSprite.transform, receivePowerupAnimDuration / 2f, new GoTweenConfig().setEaseType(GoEaseType.SineInOut).scale(receivePowerupAnimScale)));
		chain.append(new GoTween(powerupReceivedSprite.transform, receivePowerupAnimDuration / 2f, new GoTweenConfig().setEaseType(GoEaseType.SineInOut).scale(targetScale)));
		chain.autoRemoveOnComplete = true;
		chain.play();

		SoundManager.Instance.PlaySound(receivePowerupSound, SoundGroup.UI);
	}

	/// <summary>
	/// Gives the icon the avatar's real size at scale one, which matches how it looks at the end of
	/// the flight, then fades it out and shrinks it to 0.01. The sprite stays active afterward.
	/// </summary>
	private void OnReceivePowerupComplete(AbstractGoTween goTween)
	{
		Go.killAllTweensWithTarget(powerupReceivedSprite);
		Go.killAllTweensWithTarget(powerupReceivedSprite.transform);
		powerupReceivedSprite.transform.localPosition = costumeSprite.transform.localPosition;
		powerupReceivedSprite.alpha = 1f;
		powerupReceivedSprite.transform.localScale = Vector3.one;
		powerupReceivedSprite.width = costumeSprite.width;
		powerupReceivedSprite.height = costumeSprite.height;

		Go.to(powerupReceivedSprite, receivePowerupHideDuration, new GoTweenConfig().floatProp("alpha", 0f).setEaseType(GoEaseType.Linear));
		Go.to(powerupReceivedSprite.transform, receivePowerupHideDuration, new GoTweenConfig().scale(0.01f).setEaseType(GoEaseType.QuartIn));
	}

	private GUILabelTheme GetNameLabelTheme(BlackboardPlayer player)
	{
		// The local player gets the local theme even when disconnected; the connection state only
		// picks between the other two themes.
		if (player.uid == NetManager.Instance.LocalPlayerUID)
		{
			return localNameLabelTheme;
		}
		else if (player.connectionState == BlackboardPlayer.ConnectionState.Connected)
		{
			return remoteNameLabelTheme;
		}
		else
		{
			return disconnectedNameLabelTheme;
		}
	}

	private void SetupPointsDiscrete(int maxPoints)
	{
		pointList.gameObject.SetActive(true);
		progressBarRoot.SetActive(false);

		// The list is rebuilt only when its element count differs from maxPoints.
		if (pointList.ElementCount != maxPoints)
		{
			pointList.ClearElements();

			for (int i = 0; i < maxPoints; i++)
			{
				pointList.AddElement<GUIElement_CommonToggleSprite>();
			}

			pointList.UpdateElementPositions();
		}
	}

	private void SetupPointsBar()
	{
		pointList.gameObject.SetActive(false);
		progressBarRoot.SetActive(true);
		// The bar starts empty so that Update fills it from 0 up to the target.
		progressBarFill.fillAmount = 0f;
	}

	private void UpdateResult(UISprite sprite, bool enable)
	{
		if (enable)
		{
			// The punch plays only when the sprite turns on, so repeated calls with true do not
			// replay it.
			if (!sprite.gameObject.activeSelf)
			{
				sprite.gameObject.SetActive(true);
				Go.killAllTweensWithTarget(sprite.transform);
				Go.to(sprite.transform, resultPunchDuration, new GoTweenConfig().scale(resultPunchScale).setEaseType(GoEaseType.ElasticPunch));
			}
		}
		else
		{
			sprite.gameObject.SetActive(false);
		}
	}

	private void UpdatePingState(BlackboardPlayer player)
	{
		// The warning shows for any ping state other than Low, and a null player hides it.
		pingWarningRoot.SetActive(player != null && player.pingState != BlackboardPlayer.PingState.Low);
	}

	public void ShowChallengePlacement()
	{
		// Nothing happens while the popup is showing; HideChallengePlacement must run before it
		// can be shown again.
		if (!placementTransition.IsShowing)
		{
			// Placement is 1-based, so placement 2 uses placementSpriteNames[1]. The sprite is
			// blank when no points were gained or the placement is outside the array.
			if (m_addedPoints > 0 && m_challengePlacement > 0 && m_challengePlacement <= placementSpriteNames.Length)
			{
				placementSprite.spriteName = placementSpriteNames[m_challengePlacement - 1];
			}
			else
			{
				placementSprite.spriteName = string.Empty;
			}

			// The label shows only for first place with a gain.
			placementLabel.enabled = m_challengePlacement == 1 && m_addedPoints > 0;

			if (m_addedPoints != 0)
			{
				addedPointsLabel.ApplyTheme(m_addedPoints >= 0 ? addedPointsLabelTheme : removedPointsLabelTheme);
				// For example, 3 gives "+3", and -2 gives "-2" from ToString alone.
				addedPointsLabel.text = (m_addedPoints > 0 ? "+" : string.Empty) + m_addedPoints.ToString();
				addedPointsLabel.enabled = true;
			}
			else
			{
				addedPointsLabel.enabled = false;
			}

			placementTransition.Show();

			// Voice-over plays only on the local player's row, and zero added points plays
			// nothing.
			if (IsLocalPlayer)
			{
				if (m_addedPoints > 0)
				{
					SoundManager.Instance.PlaySound(addedPointsVO, SoundGroup.UI);
				}
				else if (m_addedPoints < 0)
				{
					SoundManager.Instance.PlaySound(removedPointsVO, SoundGroup.UI);
				}
			}

			// Gains light sprites from the old count upward, capped at the list size. For example,
			// starting at 3 with 2 added on 10 elements animates indices 3 and 4.
			for (int i = m_startingPoints; i < Mathf.Min(m_startingPoints + m_addedPoints, pointList.ElementCount); ++i)
			{
				pointList.GetElementAt<GUIElement_CommonToggleSprite>(i).SetToggled(true, true);
			}

			// Losses switch sprites off from the old count downward, never below index 0. For
			// example, starting at 5 with -2 turns off indices 4 and 3; with a gain, the start
			// index is below the bound and the loop does not run.
			for (int i = Mathf.Min(m_startingPoints, pointList.ElementCount) - 1; i >= Mathf.Max(m_startingPoints + m_addedPoints, 0); --i)
			{
				pointList.GetElementAt<GUIElement_CommonToggleSprite>(i).SetToggled(false, true);
			}
		}
	}

	public void HideChallengePlacement()
	{
		// The tick and cross are switched off at once, without animation.
		UpdateResult(tickSprite, false);
		UpdateResult(crossSprite, false);

		placementTransition.Hide();
	}

	public void PlayWinEffect()
	{
		// Replaying restarts the fade from zero, and any previous effect instance is destroyed so
		// only one exists.
		Go.killAllTweensWithTarget(winWidget);

		winWidget.gameObject.SetActive(true);
		winWidget.alpha = 0f;
		Go.to(winWidget, winWidgetShowDuration, new GoTweenConfig().floatProp("alpha", 1f).setEaseType(GoEaseType.Linear));

		if (m_winEffectInstance)
		{
			Destroy(m_winEffectInstance);
		}

		m_winEffectInstance = GUIUtils.Instantiate(winEffectPrefab, winEffectParent, true, false);
		m_hasPlayedWinEffect = true;
	}

	private void OnEnable()
	{
		// Result sprites and the powerup state are reset directly, without tweens, each time the
		// row is enabled.
		tickSprite.gameObject.SetActive(false);
		crossSprite.gameObject.SetActive(false);

		m_isPowerupTarget = false;
		powerupReceivedSprite.gameObject.SetActive(false);
		powerupTargetIndicator.gameObject.SetActive(true);

		// The speech bubble component is optional, as Awake may find none.
		if (m_speechBubble)
		{
			m_speechBubble.HideSpeech(false);
		}
	}

	private void OnDisable()
	{
		// Stops every tween this row started, so none keep running on an inactive object.
		Go.killAllTweensWithTarget(powerupReceivedSprite);
		Go.killAllTweensWithTarget(powerupReceivedSprite.transform);
		Go.killAllTweensWithTarget(powerupTargetIndicator);
		Go.killAllTweensWithTarget(powerupTargetIndicator.transform);
		Go.killAllTweensWithTarget(winWidget);

		// The reference and m_hasPlayedWinEffect are left as they are; Setup clears them.
		if (m_winEffectInstance)
		{
			Destroy(m_winEffectInstance);
		}
	}

	private void Awake()
	{
		m_speechBubble = GetComponent<GUISpeechBubble>();
		pingWarningRoot.SetActive(false);
	}

	private void Update()
	{
		// Runs only while the bar is shown and not yet at the target.
		if (progressBarRoot.activeSelf && progressBarFill.fillAmount != m_targetBarFill)
		{
			float lerpMultiplier = m_hasPlayedWinEffect ? 2f : 1f;

			// Each frame covers deltaTime × speed of the remaining gap; at 60 fps with speed 6,
			// that is about 10% per frame, or 20% after a win.
			progressBarFill.fillAmount = Mathf.Lerp(progressBarFill.fillAmount, m_targetBarFill, Time.deltaTime * progressBarLerpSpeed * lerpMultiplier);

			// Snaps to the target within 0.01, because the easing alone would only approach it
			// without reaching it.
			if (Mathf.Abs(progressBarFill.fillAmount - m_targetBarFill) < 0.01f)
			{
				progressBarFill.fillAmount = m_targetBarFill;
			}
		}
	}
}
