/*
 * Runs a timed multiplayer mode where the server hands out one challenge at a time and the clients
 * follow its lead. On the server, OnUpdateServer moves the shared blackboard through Game,
 * Challenge and Points states, and SelectNextChallenge writes the chosen challenge into it. On
 * each client, a blackboard update sets m_synchroniseChallenge, and OnUpdateMission then calls
 * SynchroniseChallenge until it succeeds, so the local challenge instance matches the challenge
 * name on the blackboard. SynchroniseScreen opens the intro or result screen for the current
 * state. Once gameDuration has passed, only finalChallenge is handed out.
 */
using UnityEngine;
using System.Collections.Generic;

public class Mission_MultiplayerChallengeAttack : Mission_Multiplayer
{
	[Header("Challenge Attack")]
	public Challenge finalChallenge;
	/// <summary>
	/// Added to CurrentDistance to place a threat when finalChallenge starts. For example, distance
	/// 500 and offset -100 spawn it at 400.
	/// </summary>
	public float finalChallengeThreatOffset = -100f;
	public float gameDuration = 120f;
	public float initialChallengeDelay = 5f;

	/// <summary>
	/// The local instance created by InstantiateChallenge for the blackboard's current challenge,
	/// or null when there is none.
	/// </summary>
	private Challenge m_activeChallenge;
	private bool m_synchroniseChallenge;

	/// <summary>
	/// Challenges still waiting to be drawn in the current shuffled round. It is refilled and
	/// reshuffled from challenges when empty.
	/// </summary>
	private List<Challenge> m_challengeQueue = new List<Challenge>();
	/// <summary>
	/// Counts down on the server during Game. A new challenge may only be chosen once it reaches
	/// zero.
	/// </summary>
	private float m_newChallengeTimer;

	/// <summary>
	/// The server waits this long in real time before leaving the Challenge state, so the intro
	/// screen can finish.
	/// </summary>
	public float ShowChallengeDuration { get { return GUIScreen.Get<GUIScreen_GameNetChallengeIntro>().TotalShowDuration; } }
	public float ShowPointsDuration { get { return GUIScreen.Get<GUIScreen_GameNetChallengeResult>().TotalShowDuration; } }

	protected override void OnStartMission()
	{
		base.OnStartMission();

		// A large value holds off challenges until InvokeSpawnPlayer replaces it with
		// initialChallengeDelay.
		m_newChallengeTimer = 1000f;

		GUIPiece.Get<GUIPiece_GameCoinCount>().BlockAutoShow = true;
	}

	protected override void InvokeSpawnPlayer()
	{
		base.InvokeSpawnPlayer();

		// For example, with a delay of 5 the first challenge can be chosen no sooner than 5
		// seconds after the player spawns.
		m_newChallengeTimer = initialChallengeDelay;
	}

	protected override void OnStopMission(StopMissionResult result)
	{
		// Clears all local challenge state so a later start begins with an empty queue.
		DestroyChallenge(m_activeChallenge);
		m_activeChallenge = null;
		m_challengeQueue.Clear();

		GUIPiece.Get<GUIPiece_GameNetPoints>().HideNames();
		GUIPiece.Get<GUIPiece_GameNetPoints>().Hide();
		GUIPiece.Get<GUIPiece_GameNetChallenge>().Hide();

		GUIPiece.Get<GUIPiece_GameCoinCount>().BlockAutoShow = false;

		base.OnStopMission(result);
	}

	protected override void OnGameLoaded()
	{
		base.OnGameLoaded();

		m_synchroniseChallenge = true;
	}

	protected override void OnUpdateServer()
	{
		base.OnUpdateServer();

		ServerBlackboard serverBlackboard = Singleton<NetServer>.Instance.ServerBlackboard;

		switch (serverBlackboard.ScreenState)
		{
		case BlackboardScreenState.Game:
		{
			// When there is a winner or everyone is dead, the TimeUntilPodium countdown runs,
			// clamped at zero. Placements are then calculated and every player is set to NotReady
			// before the podium is shown.
			if(serverBlackboard.IsAnyPlayerWinner() || serverBlackboard.AreAllPlayersDead())
			{
				TimeUntilPodium = Mathf.Max(TimeUntilPodium - Time.deltaTime, 0);
				if(TimeUntilPodium <= 0f)
				{
					serverBlackboard.CalculateGamePlacements();
					serverBlackboard.SetAllPlayerStates(BlackboardPlayer.State.NotReady);
					serverBlackboard.SetScreenState(BlackboardScreenState.Podium);
				}
			}
			else
			{
				m_newChallengeTimer = Mathf.Max(0f, m_newChallengeTimer - Time.deltaTime);
				// A resolved challenge moves to Points. Otherwise, a new challenge starts only
				// when none is active, the timer has run out and SelectNextChallenge found one.
				if((serverBlackboard.HasChallenge && serverBlackboard.IsChallengeResolved()) || serverBlackboard.AreAllPlayersDead())
				{
					serverBlackboard.CalculateChallengeResults();
					serverBlackboard.SetScreenState(BlackboardScreenState.Points);
				}
				else if(! serverBlackboard.HasChallenge && m_newChallengeTimer <= 0f && SelectNextChallenge())
				{
					serverBlackboard.SetScreenState(BlackboardScreenState.Challenge);
				}
			}

			break;
		}
		case BlackboardScreenState.Challenge:
		{
			// ScreenStateRealTime is compared with the intro screen's length, so every client sees
			// the full intro before play resumes.
			if(serverBlackboard.ScreenStateRealTime > ShowChallengeDuration)
			{
				if(serverBlackboard.IsPaused)
				{
					serverBlackboard.SetScreenState(BlackboardScreenState.Pause);
				}
				else
				{
					serverBlackboard.SetScreenState(BlackboardScreenState.Game);
				}
			}

			break;
		}
		case BlackboardScreenState.Points:
		{
			if(serverBlackboard.ScreenStateRealTime > ShowPointsDuration)
			{
				// Points are banked before the next state is chosen. If no challenge qualifies,
				// play returns to Game and the 10-second retry timer set by SelectNextChallenge
				// applies.
				serverBlackboard.AddChallengePointsAndReset();

				if(serverBlackboard.IsPaused)
				{
					serverBlackboard.SetScreenState(BlackboardScreenState.Pause);
				}
				else if(SelectNextChallenge())
				{
					serverBlackboard.SetScreenState(BlackboardScreenState.Challenge);
				}
				else
				{
					serverBlackboard.SetScreenState(BlackboardScreenState.Game);
				}
			}

			break;
		}
		}
	}

	protected override void OnUpdateMission()
	{
		// Retries every frame while the flag is set. The flag is cleared only after
		// SynchroniseChallenge returns true.
		if(IsLoadingComplete && ! GUIScreenManager.IsBlocked && IsLocalLoadComplete && m_synchroniseChallenge)
		{
			bool success = SynchroniseChallenge(Singleton<NetClient>.Instance.ClientBlackboard);
			m_synchroniseChallenge = ! success;
		}

		base.OnUpdateMission();
	}

	protected override void OnGameScreenOpening(GUIScreen screen)
	{
		base.OnGameScreenOpening(screen);

		// Reshows the active challenge whenever the game screen reopens, for example after an
		// intro, result or pause screen.
		if(m_activeChallenge)
		{
			GUIPiece.Get<GUIPiece_GameNetChallenge>().ShowChallenge(m_activeChallenge);
		}

		GUIPiece.Get<GUIPiece_GameNetPoints>().Show(string.Empty);
	}

	protected override void OnPauseScreenOpening(GUIScreen screen)
	{
		base.OnPauseScreenOpening(screen);

		GUIPiece.Get<GUIPiece_GameNetChallenge>().ShowPauseTransition();
		GUIPiece.Get<GUIPiece_GameNetPoints>().ShowNames();
	}

	protected override void OnPauseScreenClosing(GUIScreen screen)
	{
		base.OnPauseScreenClosing(screen);

		GUIPiece.Get<GUIPiece_GameNetChallenge>().HidePauseTransition();
		GUIPiece.Get<GUIPiece_GameNetPoints>().HideNames();
	}

	protected override void OnChallengeComplete(Challenge challenge)
	{
		base.OnChallengeComplete(challenge);

		// Only the challenge the blackboard asked for is reported, by name, to the client
		// blackboard.
		if(challenge == m_activeChallenge)
		{
			Singleton<NetClient>.Instance.ClientBlackboard.SetChallengeComplete(challenge.name);
		}
	}

	protected override void OnClientBlackboardUpdated(ClientBlackboard clientBlackboard)
	{
		base.OnClientBlackboardUpdated(clientBlackboard);

		// Any blackboard change may carry a new challenge name, so a resync is queued for the next
		// OnUpdateMission.
		m_synchroniseChallenge = true;
	}

	private bool SynchroniseChallenge(ClientBlackboard clientBlackboard)
	{
		// An empty name means no challenge is running. The local instance is removed, and the
		// challenge panel is hidden only when a player has won.
		if(string.IsNullOrEmpty(clientBlackboard.ChallengeName))
		{
			if(m_activeChallenge)
			{
				DestroyChallenge(m_activeChallenge);
				m_activeChallenge = null;

				if(clientBlackboard.IsAnyPlayerWinner())
				{
					GUIPiece.Get<GUIPiece_GameNetChallenge>().Hide();
				}
			}

			return true;
		}

		// Returns false when the name matches nothing in challenges, which leaves the resync flag
		// set so the lookup is tried again next frame.
		Challenge challenge = challenges.Find(p => p.name == clientBlackboard.ChallengeName);
		if(!challenge)
		{
			return false;
		}

		// The instance is replaced only when the name changes, so repeated blackboard updates for
		// the same challenge do not restart it.
		if(!m_activeChallenge || m_activeChallenge.name != challenge.name)
		{
			DestroyChallenge(m_activeChallenge);
			m_activeChallenge = InstantiateChallenge(challenge);

			if(challenge == finalChallenge)
			{
				Location.Instance.SpawnThreat(CurrentDistance + finalChallengeThreatOffset);
			}

			GUIPiece.Get<GUIPiece_GameNetChallenge>().ShowChallenge(m_activeChallenge);
		}

		return true;
	}

	protected override bool SynchroniseScreen(ClientBlackboard clientBlackboard)
	{
		switch(clientBlackboard.ScreenState)
		{
		// Stacks the intro or result screen with the game screen only if it is not already open,
		// then lets the base class handle the other states.
		case BlackboardScreenState.Challenge:
		{
			if(!GUIScreen.Get<GUIScreen_GameNetChallengeIntro>().IsOpen)
			{
				GUIScreenManager.SetScreens(new GUIScreen[] { GUIScreen.Get<GUIScreen_GameNetChallengeIntro>(), GUIScreen.Get<GUIScreen_Game>() });
			}

			break;
		}
		case BlackboardScreenState.Points:
		{
			if(!GUIScreen.Get<GUIScreen_GameNetChallengeResult>().IsOpen)
			{
				GUIScreenManager.SetScreens(new GUIScreen[] { GUIScreen.Get<GUIScreen_GameNetChallengeResult>(), GUIScreen.Get<GUIScreen_Game>() });
			}

			break;
		}
		}

		return base.SynchroniseScreen(clientBlackboard);
	}

	private bool SelectNextChallenge()
	{
		ServerBlackboard serverBlackboard = Singleton<NetServer>.Instance.ServerBlackboard;
		// Returns false when there is no server blackboard or a player has already won.
		if(!serverBlackboard) { return false; }

		if(serverBlackboard.IsAnyPlayerWinner()) { return false; }

		float elapsedTime = serverBlackboard.GetElapsedMissionTime();
		if(elapsedTime >= gameDuration)
		{
			serverBlackboard.SetChallenge(finalChallenge.name, finalChallenge.multiplayerRequirements.activeDuration, finalChallenge.multiplayerRequirements.failOnComplete, true);
			return true;
		}

		// Draws at most challenges.Count entries. Any draw whose multiplayerRequirements.startTime
		// has not yet been reached, or that is finalChallenge, is dropped for this round. For
		// example, at 30 seconds, a challenge with startTime 45 is discarded and the next one is
		// drawn.
		for(int c = challenges.Count; c > 0; c--)
		{
			if(m_challengeQueue.Count == 0)
			{
				m_challengeQueue.AddRange(challenges);
				m_challengeQueue.Shuffle();
			}

			Challenge challenge = m_challengeQueue[0];
			m_challengeQueue.RemoveAt(0);

			if(elapsedTime >= (float) challenge.multiplayerRequirements.startTime && challenge != finalChallenge)
			{
				serverBlackboard.SetChallenge(challenge.name, challenge.multiplayerRequirements.activeDuration, challenge.multiplayerRequirements.failOnComplete, false);
				return true;
			}
		}

		// Nothing qualified, so the Game state waits 10 seconds before trying again.
		m_newChallengeTimer = 10f;
		return false;
	}
}
