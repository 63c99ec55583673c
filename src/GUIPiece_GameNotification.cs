/*
 * The run's target: the next medal to beat and the player's score against it. ShowForGame and ShowForPause show it
 * when the mission has a medal left to beat; SetScore passes the score on to the target row.
 */
using UnityEngine;

public class GUIPiece_GameNotification : GUIPiece
{
	public GUIElement_GameTargetScore targetScore;

	private bool m_hasTarget;

	public bool IsShowingTargetScore { get { return IsShowing && m_hasTarget; } }

	public void ShowForGame()
	{
		SetupTarget();
		Show();
	}

	public void ShowForPause()
	{
		Show();
	}

	public void SetScore(int score)
	{
		targetScore.PlayerScore = score;
	}

	private void SetupTarget()
	{
		MissionMedal medal = Mission.Instance.GetNextTargetMedal();
		m_hasTarget = medal != null;
		targetScore.gameObject.SetActive(m_hasTarget);
		if (m_hasTarget)
		{
			TargetScore target = new TargetScore();
			target.Source = TargetScoreSource.Medal;
			target.Score = medal.score;
			target.DisplayName = medal.Description;
			target.IconName = medal.IconName;
			target.RewardStars = medal.rewardStars;
			target.Reward = medal.reward;
			targetScore.Sorting = Mission.Instance.Sorting;
			targetScore.PlayerScore = 0;
			targetScore.SetupScore(target);
		}
	}
}
