/*
 * A single-player mode that runs the mission's challenges one after another, each on its own
 * timer. A completed challenge scores a fixed amount plus a time bonus. A state machine drives the
 * run: after startDelay the first challenge spawns, then each challenge passes through active,
 * finished and hiding phases until the list is used up, and the mission finishes. Awake wires the
 * state handlers and OnUpdateMission ticks the machine; player death also finishes the mission.
 */
using UnityEngine;

public class Mission_ChallengeAttack : Mission_Singleplayer
{
	[Header("Challenge attack")]
	public float startDelay = 3.0f;
	public float challengeFinishDuration = 3.0f;
	public float challengeHideDuration = 0.5f;
	public int scorePerChallenge = 100;
	public float minTimeForBonus = 5.0f;
	public FloatRange timeBonusScoreRange = new FloatRange(100.0f, 1000.0f);
	public string challengeCompleteText = "CHALLENGE_COMPLETE";
	public string timeBonusText = "TIME_BONUS";

	private enum State
	{
		Starting,
		ChallengeActive,
		ChallengeFinished,
		ChallengeHiding
	}

	/// <summary>
	/// Index of the next challenge to spawn, not of the current one.
	/// </summary>
	private int m_challengeIndex = 0;
	private Challenge m_challenge = null;
	private SimpleStateMachine<State> m_stateMachine = new SimpleStateMachine<State>();
	private bool m_ranOutOfTime = false;


    public override bool ShowDistanceSigns 
    {
        get 
        {
            return true;
        }
    }

    public override bool ShowBestDistanceSign 
    {
        get 
        {
            return false;
        }
    }

    public override LeaderboardUnits Units 
    {
        get 
        {
            return LeaderboardUnits.Point;
        }
    }
    
    protected override void OnStartMission()
	{
		base.OnStartMission();
		
		GUIPiece.Get<GUIPiece_GameChallengeAttack>().Show(string.Empty);
		// Stops the coin count from auto-showing while this mode's HUD is up; OnStopMission
		// releases it.
		GUIPiece.Get<GUIPiece_GameCoinCount>().BlockAutoShow = true;
		
		// Entering Starting triggers nothing in OnStateEntered, so resetting the index after this
		// call is still in time for the first spawn.
		m_stateMachine.SetState(State.Starting, true);
		m_challengeIndex = 0;
		m_challenge = null;
	}
	
	protected override void OnStopMission(StopMissionResult result)
	{
		GUIPiece.Get<GUIPiece_GameChallengeAttack>().Hide();
		GUIPiece.Get<GUIPiece_GameCoinCount>().BlockAutoShow = false;
		
		base.OnStopMission(result);
	}

	protected override void OnPauseMission()
	{
		if(GUIScreen.Get<GUIScreen_Game>().IsOpen)
		{
			GUIScreenManager.PushScreen<GUIScreen_GamePause>();
			GUIPiece.Get<GUIPiece_GameChallengeAttack>().HideAttention();
		}
	}
	
	protected override void OnResumeMission()
	{
		if(GUIScreen.Get<GUIScreen_GamePause>().IsOpen)
		{
			GUIScreenManager.PopScreen();
		}
	}

	protected override void OnUpdateMission()
	{
		m_stateMachine.UpdateState();
	}
	
	protected override void OnPlayerKilled()
	{
		Finish();
	}

	private void InstantiateNextChallenge()
	{
		if(m_challengeIndex < challenges.Count)
		{
			// The post-increment moves to the next slot. Past the end, m_challenge becomes null,
			// which ChallengeHiding reads as the end of the run.
			m_challenge = InstantiateChallenge(challenges[m_challengeIndex++], false);
		}
		else
		{
			m_challenge = null;
		}
	}

	private void OnStateEntered(State state)
	{
		switch(state)
		{
		case State.ChallengeActive:
			GUIPiece.Get<GUIPiece_GameChallengeAttack>().SetChallenge(m_challenge);
			break;

		case State.ChallengeFinished:
			// The finished challenge is destroyed and the next one is spawned at once, so it
			// exists through the finish and hide phases before being shown.
			DestroyChallenge(m_challenge);
			InstantiateNextChallenge();
			break;

		case State.ChallengeHiding:
			GUIPiece.Get<GUIPiece_GameChallengeAttack>().HideChallenge();
			break;
		}
	}

	private void OnStateUpdated(State state, float stateRealTime, float stateGameTime)
	{
		switch(m_stateMachine.State)
		{
		// Wait until initial delay has passed and then spawn the first challenge
		case State.Starting:
			if(stateGameTime >= startDelay)
			{
				InstantiateNextChallenge();
				m_stateMachine.SetState(State.ChallengeActive, false);
			}
			break;

		// While challenge is active, update timer and check completion & quit conditions
		case State.ChallengeActive:
			// Running out of time is checked before completion and scores nothing.
			if(stateGameTime >= m_challenge.multiplayerRequirements.activeDuration)
			{
				GUIPiece.Get<GUIPiece_GameChallengeAttack>().UpdateTimer(0f);
				m_stateMachine.SetState(State.ChallengeFinished, false);
			}
			else if(m_challenge.CompletionRatio >= 1f)
			{
				int score = scorePerChallenge;

				float activeDuration = m_challenge.multiplayerRequirements.activeDuration;
				float remainingTime = (activeDuration - stateGameTime);

				// The bonus needs at least minTimeForBonus left and a duration longer than that
				// threshold, which also keeps the divisor below positive.
				if(remainingTime >= minTimeForBonus && (activeDuration > minTimeForBonus))
				{
					// Runs from 0, with exactly minTimeForBonus left, up to 1 at zero elapsed
					// time. With activeDuration 20, minTimeForBonus 5 and 5 s elapsed, (15 - 5) /
					// (20 - 5) ≈ 0.67.
					float bonusFactor = ((remainingTime - minTimeForBonus) / (activeDuration - minTimeForBonus));
					float bonusScoreValue = timeBonusScoreRange.GetValue(bonusFactor);
					// Rounds up to a multiple of ten: a mapped value of 733.3 becomes ceil(73.33)
					// × 10 = 740, added to scorePerChallenge.
					int bonusScore = Mathf.CeilToInt(bonusScoreValue / 10.0f) * 10;
					score += bonusScore;
				}

				GUIPiece.Get<GUIPiece_GameChallengeAttack>().ShowChallengePoints(score);
				AddScore(score, true);
				m_stateMachine.SetState(State.ChallengeFinished, false);
			}
			else
			{
				// The timer shows the fraction of time left, so 5 s into a 20 s challenge gives
				// 0.75.
				float ratio = (1f - (stateGameTime / m_challenge.multiplayerRequirements.activeDuration));
				GUIPiece.Get<GUIPiece_GameChallengeAttack>().UpdateTimer(ratio);
			}
			break;

		// Completed: Prevent quit conditions from triggering
		case State.ChallengeFinished:
			if(stateGameTime >= challengeFinishDuration)
			{
				m_stateMachine.SetState(State.ChallengeHiding, false);
			}
			break;

		// Wait for effect then destroy challenge
		case State.ChallengeHiding:
			if(stateGameTime >= challengeHideDuration)
			{
				if(m_challenge == null)
				{
					// If at last challenge then quit else continue to the next...
					Finish();
				}
				else
				{
					m_stateMachine.SetState(State.ChallengeActive, false);
				}
			}
			break;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		
		// Subscribed once here, before any mission start sets a state.
		m_stateMachine.StateEntered += OnStateEntered;
		m_stateMachine.StateUpdated += OnStateUpdated;
	}
}
