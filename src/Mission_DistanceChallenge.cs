/*
 * A single-player distance run whose score grows with the distance travelled, in metres. A set of
 * fail challenges runs alongside it, and the first one completed or gone ends the mission. Fail
 * challenge instances live from mission start until stop.
 */
using UnityEngine;
using System.Collections.Generic;

public class Mission_DistanceChallenge : Mission_Singleplayer
{
	public Challenge[] failChallenges;

	private float m_lastDistance = 0f;
	private List<Challenge> m_challengeInstances = new List<Challenge>();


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
			return true; 
		}
	}

	public override LeaderboardUnits Units 
	{ 
		get 
		{
			return LeaderboardUnits.Metre; 
		}
	}
	
	protected override void OnStartMission()
	{
		base.OnStartMission();
		
		m_lastDistance = 0f;
		
		foreach(Challenge failChallenge in failChallenges)
		{
			Challenge challenge = InstantiateChallenge(failChallenge, false);
			m_challengeInstances.Add(challenge);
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
		// Adds only this update's gain, so the score follows total distance: moving from 12.5 to
		// 13.0 adds 0.5.
		float delta = (CurrentDistance - m_lastDistance);
		m_lastDistance = CurrentDistance;
		AddScoreFloat(delta);
		
		// Check for challenges complete
		foreach(Challenge challenge in m_challengeInstances)
		{
			// A destroyed challenge compares equal to null under Unity's object equality, so
			// losing one also ends the run; the return stops Finish being called twice in one
			// update.
			if(challenge == null || challenge.CompletionRatio >= 1f)
			{
				Finish();
				return;
			}
		}
	}
}
