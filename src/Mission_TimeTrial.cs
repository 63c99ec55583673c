/*
 * Scores distance travelled within a time limit. Each frame, the change in CurrentDistance since
 * the last frame is passed to AddScoreFloat, and the countdown from gameBaseDuration is shown
 * until it reaches zero, when the mission finishes.
 */
using UnityEngine;

public class Mission_TimeTrial : Mission_Singleplayer
{
	public float gameBaseDuration = 60f;

	private float m_lastDistance;
	private float m_gameTime;

	public override bool ShowDistanceSigns { get { return false; } }
	public override bool ShowBestDistanceSign { get { return true; } }
	public override LeaderboardUnits Units { get { return LeaderboardUnits.Metre; } }

	protected override void OnStartMission()
	{
		base.OnStartMission();

		m_lastDistance = 0f;
		m_gameTime = gameBaseDuration;
	}

	protected override void OnStopMission(StopMissionResult result)
	{
		GUIPiece.Get<GUIPiece_GameTimer>().Hide();

		base.OnStopMission(result);
	}

	protected override void OnUpdateMission()
	{
		// Only the change since last frame is scored. For example, moving from 10.3 to 10.9 passes
		// 0.6, which is kept as a fraction until whole metres build up.
		float newDistance = CurrentDistance - m_lastDistance;
		m_lastDistance = CurrentDistance;

		AddScoreFloat(newDistance);

		m_gameTime -= Time.deltaTime;
		if(m_gameTime <= 0f)
		{
			Finish();
		}
		else
		{
			GUIPiece.Get<GUIPiece_GameTimer>().SetTime(m_gameTime, true);
		}
	}

	protected override void OnGameScreenOpening(GUIScreen screen)
	{
		base.OnGameScreenOpening(screen);

		GUIPiece.Get<GUIPiece_GameTimer>().Show(string.Empty);
	}
}
