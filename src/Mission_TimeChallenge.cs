/*
 * Scores survival time while a threat chases the player and a set of fail challenges runs. Score
 * grows with elapsed time, and the mission finishes once any fail challenge is destroyed or fully
 * complete.
 */
using System.Collections.Generic;
using UnityEngine;

public class Mission_TimeChallenge : Mission_Singleplayer
{
	public Challenge[] failChallenges;
	public float threatStartDistance = -200f;

	private List<Challenge> m_challengeInstances = new List<Challenge>();

	public override bool ShowDistanceSigns { get { return false; } }
	public override bool ShowBestDistanceSign { get { return false; } }
	public override LeaderboardUnits Units { get { return LeaderboardUnits.Second; } }

	protected override void OnStartMission()
	{
		base.OnStartMission();

		foreach(Challenge challenge in failChallenges)
		{
			// These instances are owned here and destroyed in OnStopMission.
			Challenge instance = InstantiateChallenge(challenge);
			m_challengeInstances.Add(instance);
		}
	}

	protected override void OnStopMission(StopMissionResult result)
	{
		foreach(Challenge challenge in m_challengeInstances)
		{
			DestroyChallenge(challenge);
		}
		m_challengeInstances.Clear();

		base.OnStopMission(result);
	}

	protected override void OnUpdateMission()
	{
		// Goes through AddScoreFloat so the fraction from each frame carries over. One full second
		// adds 1000 before ratio_Score is applied.
		AddScoreFloat(Time.deltaTime * 1000f); // 1000 points per second

		foreach(Challenge challenge in m_challengeInstances)
		{
			// A destroyed instance counts as failed, just as a completion ratio of 1 does.
			if(! challenge || challenge.CompletionRatio >= 1f)
			{
				Finish();
				break;
			}
		}
	}

	protected override void InvokeSpawnPlayer()
	{
		base.InvokeSpawnPlayer();

		// The threat is placed relative to the start, for example at -200 when StartPos.x is 0.
		Location.Instance.SpawnThreat(StartPos.x + threatStartDistance);
	}
}
