/*
 * The run's active challenges, one line each with its progress, shown during the game and on the pause screen.
 * The first time, with showTutorial, a hint points them out.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class GUIPiece_GameChallengeList : GUIPiece
{
	public UILabel challengesLabel;
	public GUITransition tutorialTransition;

	private List<Challenge> m_challenges = new List<Challenge>();

	public void SetChallenges(List<Challenge> challenges, bool showTutorial)
	{
		m_challenges = challenges;
		tutorialTransition.SetVisible(showTutorial, true);
		Refresh();
	}

	public void ShowForGame()
	{
		if (m_challenges.Count > 0)
		{
			Show();
		}
	}

	public void ShowForPause()
	{
		tutorialTransition.SetVisible(false, true);
		Show();
	}

	public void SetHide()
	{
		tutorialTransition.SetVisible(false, true);
		Hide();
	}

	protected override void OnUpdate()
	{
		Refresh();
	}

	private void Refresh()
	{
		StringBuilder text = new StringBuilder();
		foreach (Challenge challenge in m_challenges)
		{
			if (challenge == null)
				continue;
			text.Append(challenge.Description).Append(challenge.IsComplete ? " ✓" : " " + Mathf.FloorToInt(challenge.CompletionRatio * 100f) + "%").Append('\n');
		}
		challengesLabel.text = text.ToString().TrimEnd('\n');
	}
}
