/*
 * Challenge result screen. It eases the "mp_challenge_result" time scale the same way as the
 * intro. After showPointsDelay it reveals each player's challenge placement, staggered across
 * showPointsDuration. Closing hides the placements and names and shows powerups again. The time
 * scale goes back to 1 only once the screen is fully closed.
 */
using UnityEngine;

public class GUIScreen_GameNetChallengeResult : GUIScreen
{
	public float showPointsDelay = 0.4f;
	public float showPointsDuration = 1.0f;
	public float finalWaitDuration = 2.0f;
	
	public float timeTransitionDuration = 0.5f;

	enum State
	{
		SlowTime,
		ShowPoints,
	}

	private SimpleStateMachine<State> m_state = new SimpleStateMachine<State>();
	private float m_initialTimeScale;

	public float TotalShowDuration
	{
		get
		{
			// With the defaults this is 0.4 + 1.0 + 2.0 = 3.4 seconds.
			return showPointsDelay + showPointsDuration + finalWaitDuration;
		}
	}

	public override void OnOpening()
	{
		base.OnOpening();
		GUIPiece.Get<GUIPiece_GameNetChallenge>().ShowAttention();
		GUIPiece.Get<GUIPiece_GameNetPoints>().ShowNames();
		GUIPiece.Get<GUIPiece_GamePowerup>().Hide();
		m_state.SetState(State.SlowTime, false);

		m_initialTimeScale = Time.timeScale;
		// Starts the ease from whatever scale was active when the screen opened.
		TimeScaleManager.SetTimeScale("mp_challenge_result", m_initialTimeScale);
	}

	public override void OnClosing()
	{
		base.OnClosing();

		GUIPiece_GameNetPoints matchPointsPiece = GUIPiece.Get<GUIPiece_GameNetPoints>();
		// Every placement shown during ShowPoints is hidden again on close.
		for (int i = 0; i < matchPointsPiece.playerPointsList.ElementCount; ++i)
		{
			GUIElement_GameNetPlayerPoints playerPointsElement = matchPointsPiece.playerPointsList.GetElementAt<GUIElement_GameNetPlayerPoints>(i);
			playerPointsElement.HideChallengePlacement();
		}

		GUIPiece.Get<GUIPiece_GameNetPoints>().HideNames();
		GUIPiece.Get<GUIPiece_GamePowerup>().Show();
	}


	public override void OnClosed()
	{
		base.OnClosed();
		TimeScaleManager.SetTimeScale("mp_challenge_result", 1.0f);
	}

	public override void OnUpdate()
	{
		// Time scale falls as 1 - sin of the elapsed fraction, e.g. 0.29 at half of
		// timeTransitionDuration. The state machine updates afterwards.
		TimeScaleManager.SetTimeScale("mp_challenge_result", m_initialTimeScale - Mathf.Sin(Mathf.Min(m_initialTimeScale, TimeSinceOpen / timeTransitionDuration) * Mathf.PI * 0.50f));
		m_state.UpdateState();
	}

	protected override void Awake()
	{
		base.Awake();

		// The state machine only calls back through handlers attached here, so this must run
		// before the first OnOpening.
		m_state.StateEntered += OnStateEntered;
		m_state.StateExited += OnStateExited;
		m_state.StateUpdated += OnStateUpdated;
	}

	private void OnStateEntered(State state)
	{
	}

	private void OnStateExited(State state, State nextState)
	{
	}

	void OnStateUpdated(State state, float stateRealTime, float stateGameTime)
	{
		switch (state)
		{
			case State.SlowTime:
				if (stateRealTime >= showPointsDelay)
				{
					m_state.SetState(State.ShowPoints, false);
				}
				break;

			case State.ShowPoints:
				{
					GUIPiece_GameNetPoints matchPointsPiece = GUIPiece.Get<GUIPiece_GameNetPoints>();
					for (int i = 0; i < matchPointsPiece.playerPointsList.ElementCount; ++i)
					{
						GUIElement_GameNetPlayerPoints playerPointsElement = matchPointsPiece.playerPointsList.GetElementAt<GUIElement_GameNetPlayerPoints>(i);
						// Elements already showing added points are skipped.
						if (!playerPointsElement.IsShowingAddedPoints)
						{
							// Each element reveals at its own fraction of the duration: with 4
							// players and 1 s, at 0, 0.25, 0.5 and 0.75 s.
							float showFraction = ((float)i / (float)matchPointsPiece.playerPointsList.ElementCount);
							if (stateRealTime >= showPointsDuration * showFraction)
							{
								playerPointsElement.ShowChallengePlacement();
							}
						}
					}
				}
				break;
		}
	}
}
