/*
 * Drives the in-game score display: it shows the mission score as points, metres or seconds,
 * queues stunt popups, and runs a combo meter. AddStuntPoints takes stunts from a fixed-size pool
 * and stacks them downward. Only the stunt at index 0 animates its points in; when it finishes,
 * OnFinishedAnimatingStunt despawns it, moves the rest up and starts the next. UpdateCombo shows
 * or hides the meter against StuntManager's MinCombo and MaxCombo and picks one fill renderer,
 * whose texture OnUpdate scrolls each frame. BreakCombo swaps to broken glass and punches the
 * rotation, then hides the meter after comboBreakDuration unless a new qualifying combo cancels
 * the pending hide. Awake must build the pool and Start must capture the label colour and position
 * before stunts, highlights or showing use them.
 */
using UnityEngine;

public class GUIPiece_GameScore : GUIPiece
{
	#region Properties
	[Header("Points")]
	public GUITransition pointsTransition;
	public Transform pointsLabelPivot;
	public UILabel pointsLabel;
	public UISprite difficultySprite;
	public Color pointsLabelHighlightColour = Color.white;
	public int pointsLabelDifficultyOffset = -50;
	
	public GUIGameScoreStunt stuntPrefab;
	public Transform stuntNode;
	public int stuntSpacing = 130;
	public int maxActiveStunts = 10;

	[Header("Combo")]
	public GUITransition comboTransition;
	public UILabel comboLabel;
	public UILabel comboMaxLabel;
	public Renderer[] comboFillRenderers;
	public Vector2Range comboFillScrollSpeed;
	
	public Texture easyComboFillTexture;
	public Texture hardComboFillTexture;

	public GameObject hardDifficultyObject;
	public GameObject comboGlassObject;
	public GameObject comboGlassBrokenObject;
	public Sound breakComboSound;

	[Header("Distance")]
	public GUITransition distanceTransition;
	public UILabel distanceLabel;

	[Header("Time")]
	public GUITransition timeTransition;
	public UILabel timeLabel;

	/// <summary>
	/// The value is static, so it affects every instance. While it is set, AddStuntPoints hands
	/// points straight to the callback, and OnUpdate clears stunts already on screen.
	/// </summary>
	public static bool SuppressStyleText
	{
		get{ return s_suppressStyleText; }
		set{ s_suppressStyleText = value; }
	}
	#endregion

	#region Member Variables
	private static bool s_suppressStyleText = false;

	/// <summary>
	/// Captured in Start. HighlightScore tweens the label colour back to this value.
	/// </summary>
	private Color m_pointsLabelStartColor; 
	/// <summary>
	/// Captured in Start. OnShowing always offsets from this base, so the Hard offset does not
	/// build up across repeated shows.
	/// </summary>
	private Vector3 m_pointsLabelStartPosition;

	private Vector3 m_styleScoreStartPosition;

	/// <summary>
	/// The pool is capped at maxActiveStunts. Index 0 is the stunt that AnimateNextStuntAddPoints
	/// animates.
	/// </summary>
	private PoolList<GUIGameScoreStunt> m_stuntPool; 

	/// <summary>
	/// Makes the looping MAX pulse restart only when the combo first reaches the maximum, not on
	/// every stunt added at the maximum.
	/// </summary>
	private bool m_maxComboShown;

	/// <summary>
	/// Chosen in SetComboFill. UpdateComboFillMaterial adds it, scaled by deltaTime, to the texture
	/// offset.
	/// </summary>
	private Vector2 m_currentComboFillScrollSpeed;

	/// <summary>
	/// Kept so that a later break or OnHiding can remove a punch tween that is still running.
	/// </summary>
	private GoTween m_comboBreakTween;
	public float comboBreakDuration = 1.0f;
	public float comboBreakRotationAmount = 15.0f;
	#endregion

	#region Methods
	public void SetScore(int score, bool highlight = false)
	{
		switch(Mission.Instance.Units)
		{
			case LeaderboardUnits.Point:
				// Integer division truncates toward zero, so 1237 becomes 123 and then 1230, and
				// -15 shows as -10.
				pointsLabel.text = ((score / 10) * 10).ToString("N0"); // Round the score down to the nearest 10
				break;

			case LeaderboardUnits.Metre:
				distanceLabel.text = score.ToString("N0");
				break;

			case LeaderboardUnits.Second:
				// Truncates as well, so a score of 65999 shows as 65.
				timeLabel.text = (score / 1000).ToString("N0");
				break;
		}
		
		if(highlight)
		{
			HighlightScore();
		}
	}

	public void AddStuntPoints(int points, int combo, string stuntName, bool ignited, GUIGameScoreStunt.PointsAddedCallbackDelgate pointsAddedCallback)
	{
		// A combo of zero or less is raised to 1 before it reaches Setup, the callback or
		// UpdateCombo.
		combo = Mathf.Max(1, combo);

		// When no popup can appear (suppressed, hidden, paused or pool full), the points go
		// straight to the callback so they still count. The combo meter is not updated on this
		// path.
		if(s_suppressStyleText || !IsShowing || GUIScreen.Get<GUIScreen_GamePause>().IsOpen || m_stuntPool.IsFull)
		{
			pointsAddedCallback(points, combo);
			return;
		}

		GUIGameScoreStunt stunt = m_stuntPool.Spawn();
		stunt.Setup(points, combo, stuntName, ignited, pointsAddedCallback);
		
		// Each later stunt queues one spacing below the one before it. The third stunt (Count 3)
		// sits at y = -260 with the default spacing of 130. The head stunt is flagged
		// ShortAndSweet because others are waiting behind it.
		if(m_stuntPool.Count > 1)
		{
			stunt.transform.localPosition = new Vector3(0, (m_stuntPool.Count - 1) * -stuntSpacing);
			m_stuntPool[0].ShortAndSweet = true;
		}
		else
		{
			// A lone stunt starts animating at once. Queued stunts start later from
			// OnFinishedAnimatingStunt.
			stunt.transform.localPosition = Vector3.zero;
			AnimateNextStuntAddPoints();
		}

		UpdateCombo(combo);
	}

	public void BreakCombo()
	{
		// The sound plays only while the meter is visible, so a break below MinCombo is silent.
		if(comboTransition.IsShowing)
		{
			SoundManager.Instance.PlaySound(breakComboSound, SoundGroup.UI);
		}

		ClearAllStunts();
	
		comboGlassObject.SetActive(false);
		comboGlassBrokenObject.SetActive(true);
		comboMaxLabel.gameObject.SetActive(false);

		if(m_comboBreakTween != null)
		{
			Go.removeTween(m_comboBreakTween);
		}

		// Resets the rotation so the punch starts from rest, even if the previous tween was
		// removed mid-swing.
		comboTransition.transform.localRotation = Quaternion.identity;
		m_comboBreakTween = Go.to(comboTransition.transform, comboBreakDuration, new GoTweenConfig()
		                                                                       	.localRotation(new Vector3(0.0f, 0.0f, comboBreakRotationAmount), false)
		                                                                        .setEaseType(GoEaseType.Punch));

		// Cancelling first means repeated breaks restart the full delay instead of stacking hide
		// calls.
		CancelInvoke("FinishBreakCombo");
		Invoke("FinishBreakCombo", comboBreakDuration);
	}

	/// <summary>
	/// Runs comboBreakDuration after a break, unless UpdateCombo cancels it because a new combo
	/// reached MinCombo.
	/// </summary>
	private void FinishBreakCombo()
	{
		ClearComboFill();
		comboTransition.Hide();
		m_maxComboShown = false;
	}
	#endregion

	#region Stunts
	private void ClearAllStunts()
	{
		if(m_stuntPool.Count == 0)
		{
			return;
		}

		m_stuntPool.DespawnAll();
	}

	/// <summary>
	/// Subscribed for every pooled stunt in InitStunt. The remaining stunts each move up one
	/// spacing. The new head then animates, and it is flagged ShortAndSweet when more stunts are
	/// still queued.
	/// </summary>
	private void OnFinishedAnimatingStunt(GUIGameScoreStunt stunt)
	{
		m_stuntPool.Despawn(stunt);
		
		for(int i = 0; i < m_stuntPool.Count; ++i)
		{
			m_stuntPool[i].AnimateMoveUp(stuntSpacing);
		}
		
		if(m_stuntPool.Count > 0)
		{
			if(m_stuntPool.Count > 1)
			{
				m_stuntPool[0].ShortAndSweet = true;
			}

			AnimateNextStuntAddPoints();
		}
	}

	private void AnimateNextStuntAddPoints()
	{
		GUIGameScoreStunt stunt = m_stuntPool[0];
		stunt.AnimateAddPoints();
	}
	#endregion

	#region Combo
	/// <summary>
	/// At or above MinCombo, the label, fill and glass are refreshed and the meter is shown. Below
	/// it, the fill is cleared and the meter hidden.
	/// </summary>
	private void UpdateCombo(int combo)
	{
		if(combo >= Singleton<StuntManager>.Instance.MinCombo)
		{
			comboLabel.text = combo.ToString();

			SetComboFill(combo);

			if(combo == Singleton<StuntManager>.Instance.MaxCombo)
			{
				if(!m_maxComboShown)
				{
					m_maxComboShown = true;
					Go.killAllTweensWithTarget(comboMaxLabel);
					comboMaxLabel.alpha = 1.0f;
					Go.to(comboMaxLabel, 0.5f, new GoTweenConfig().floatProp("alpha", 0.35f, false)
					                                              .setEaseType(GoEaseType.SineInOut)
					                                              .setIterations(-1, GoLoopType.PingPong));
					comboMaxLabel.gameObject.SetActive(true);
				}
			}
			else
			{
				m_maxComboShown = false;
				comboMaxLabel.gameObject.SetActive(false);
			}
			
			comboGlassObject.SetActive(true);
			comboGlassBrokenObject.SetActive(false);

			// A qualifying combo during the break animation cancels the pending hide, so the meter
			// stays up.
			CancelInvoke("FinishBreakCombo");

			comboTransition.transform.localRotation = Quaternion.identity;
			comboTransition.Show();
		}
		else
		{
			ClearComboFill();
			comboTransition.Hide();
			m_maxComboShown = false;
		}
	}

	/// <summary>
	/// With 5 renderers and a fill ratio of 0.6, floor(0.6 * 4) = 2. Only renderer 2 is enabled,
	/// and the scroll speed is sampled at 2/4 = 0.5 of the range. That renderer's own material
	/// instance becomes the one OnUpdate scrolls.
	/// </summary>
	private void SetComboFill(int combo)
	{
		float fillRatio = Singleton<StuntManager>.Instance.ComboFillRatio;
		int maxIndex = Mathf.FloorToInt(fillRatio * (float)(comboFillRenderers.Length - 1));

		for(int i = 0; i < comboFillRenderers.Length; ++i)
		{
			comboFillRenderers[i].enabled = i == maxIndex;
		}

		m_currentComboFillScrollSpeed = comboFillScrollSpeed.GetValue((float)maxIndex / (float)(comboFillRenderers.Length - 1));

		if(maxIndex >= 0)
		{
			m_currentFillMaterial = comboFillRenderers[maxIndex].material;
		}
	}

	/// <summary>
	/// Sets StuntManager's combo to its maximum and refreshes the meter. It does nothing when
	/// hasBuffer is false.
	/// </summary>
	public void SetVideoBufferComboMax(bool hasBuffer)
	{
		if (hasBuffer)
		{
			//We have been showing the video a while, give max combo
			Singleton<StuntManager>.Instance.Combo = Singleton<StuntManager>.Instance.MaxCombo;
			UpdateCombo(Singleton<StuntManager>.Instance.MaxCombo);
		}

	}
	
	/// <summary>
	/// Disables every fill renderer. m_currentFillMaterial stays set, but OnUpdate only scrolls it
	/// while the meter is showing with unbroken glass.
	/// </summary>
	private void ClearComboFill()
	{
		ListUtils.ForEach(comboFillRenderers, delegate(Renderer c) {c.enabled = false;});
	}
	#endregion

	#region HighlightScore
	/// <summary>
	/// Snaps the label to the highlight colour at scale 1 and kills older tweens so a repeat
	/// highlight restarts cleanly. The colour holds for 1 s, then fades back over 0.5 s while the
	/// pivot punches its scale.
	/// </summary>
	private void HighlightScore()
	{
		pointsLabel.color = pointsLabelHighlightColour;

		pointsLabelPivot.localScale = Vector3.one;

		Go.killAllTweensWithTarget(pointsLabel);
		Go.killAllTweensWithTarget(pointsLabelPivot);

		Go.to(pointsLabel, 0.5f, new GoTweenConfig().colorProp("color", m_pointsLabelStartColor, false).setDelay(1.0f).setEaseType(GoEaseType.QuintOut));
		Go.to(pointsLabelPivot, 0.5f, new GoTweenConfig().setEaseType(GoEaseType.Punch).scale(1.5f, false));
	}
	#endregion

	#region HUD
	protected override void OnShowing ()
	{
		base.OnShowing();

		switch(Mission.Instance.Units)
		{
			case LeaderboardUnits.Point:
				pointsTransition.Show();
				break;

			case LeaderboardUnits.Metre:
				distanceTransition.Show();
				break;

			case LeaderboardUnits.Second:
				timeTransition.Show();
				break;
		}

		// On Hard, the label shifts by pointsLabelDifficultyOffset (-50 on x by default) and the
		// difficulty sprite shows. Easy gets the easy fill texture; every other difficulty gets
		// the hard one.
		Difficulty diff = Singleton<RankManager>.Instance.CurrentDifficulty;

		if (diff == Difficulty.Hard)
		{
			pointsLabelPivot.localPosition = m_pointsLabelStartPosition + new Vector3(pointsLabelDifficultyOffset, 0.0f, 0.0f);
			difficultySprite.gameObject.SetActive(true);
		}
		else
		{
			pointsLabelPivot.localPosition = m_pointsLabelStartPosition;
			difficultySprite.gameObject.SetActive(false);
		}
		for (int i = 0; i < comboFillRenderers.Length; ++i)
		{
			comboFillRenderers[i].material.mainTexture = diff == Difficulty.Easy ? easyComboFillTexture : hardComboFillTexture;
		}

		hardDifficultyObject.SetActive(diff == Difficulty.Hard);

		// Restores the meter from StuntManager's current combo when the piece is shown mid-run.
		UpdateCombo(Singleton<StuntManager>.Instance.Combo);

		GUIPiece_Yodo1Video videoBuffer = GUIPiece.Get<GUIPiece_Yodo1Video>();
		videoBuffer.SetComboBuffer();
	}

	protected override void OnHiding ()
	{
		base.OnHiding();

		// Clears stunts, stops the MAX pulse, and removes any break tween, resetting its rotation.
		ClearAllStunts();

		Go.killAllTweensWithTarget(comboMaxLabel);

		if(m_comboBreakTween != null)
		{
			Go.removeTween(m_comboBreakTween);
			m_comboBreakTween = null;

			comboTransition.transform.localRotation = Quaternion.identity;
		}
	}
	#endregion

	#region FillMaterial
	private Material m_currentFillMaterial;

	/// <summary>
	/// Wraps each component into [0, 1] one whole unit at a time, so -0.25 becomes 0.75 and 1.4
	/// becomes 0.4. Values of exactly 0 and 1 are left unchanged.
	/// </summary>
	private void NormaliseUV(ref Vector2 offset)
	{
		while(offset.x < 0.0f)
		{
			offset.x += 1.0f;
		}

		while(offset.y < 0.0f)
		{
			offset.y += 1.0f;
		}

		while(offset.x > 1.0f)
		{
			offset.x -= 1.0f;
		}

		while(offset.y > 1.0f)
		{
			offset.y -= 1.0f;
		}
	}

	/// <summary>
	/// The offset advances by speed × deltaTime each frame. A speed of (0.5, 0) at 60 fps adds
	/// about 0.0083 per frame.
	/// </summary>
	private void UpdateComboFillMaterial()
	{
		Vector2 newOffset = m_currentFillMaterial.mainTextureOffset + (m_currentComboFillScrollSpeed * Time.deltaTime);
		NormaliseUV(ref newOffset);

		m_currentFillMaterial.mainTextureOffset = newOffset;
	}
	#endregion

	#region Overrides

	/// <summary>
	/// Pool initialisation callback that hooks the finish event once for each pooled instance.
	/// </summary>
	private void InitStunt(GUIGameScoreStunt stunt)
	{
		stunt.FinishedAnimating += OnFinishedAnimatingStunt;
	}
	protected override void Awake ()
	{
		base.Awake();

		// Built in Awake so the pool exists before any AddStuntPoints or OnShowing call.
		m_stuntPool = new PoolList<GUIGameScoreStunt>(stuntPrefab, stuntNode, maxActiveStunts, InitStunt);
	}
	
	protected override void Start()
	{
		base.Start();
		
		m_pointsLabelStartColor = pointsLabel.color;

		m_pointsLabelStartPosition = pointsLabelPivot.localPosition;
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();

		// While paused or suppressed, on-screen stunts are cleared every frame.
		if (s_suppressStyleText || GUIScreen.Get<GUIScreen_GamePause>().IsOpen)
		{
			ClearAllStunts();
		}

		// Scrolls only while the meter is showing, the glass is unbroken and a fill material has
		// been chosen.
		if(comboTransition.IsShowing && !comboGlassBrokenObject.activeSelf && m_currentFillMaterial)
		{
			UpdateComboFillMaterial();
		}
	}
	#endregion
}
