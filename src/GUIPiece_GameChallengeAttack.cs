/*
 * The challenge-attack panel of a run: the current challenge's description, a timer bar that empties as its time
 * runs out, and the points scored when it is completed in time.
 */
using UnityEngine;

public class GUIPiece_GameChallengeAttack : GUIPiece
{
	public GUITransition challengeTransition;
	public GUITransition attentionTransition;
	public UILabel descriptionLabel;
	public UILabel pointsLabel;
	public UISprite timerSprite;

	public void SetChallenge(Challenge challenge)
	{
		descriptionLabel.text = challenge.Description;
		pointsLabel.enabled = false;
		timerSprite.fillAmount = 1f;
		challengeTransition.Show();
		attentionTransition.Show();
	}

	public void HideChallenge()
	{
		challengeTransition.Hide();
	}

	public void HideAttention()
	{
		attentionTransition.Hide();
	}

	public void UpdateTimer(float ratio)
	{
		timerSprite.fillAmount = Mathf.Clamp01(ratio);
	}

	public void ShowChallengePoints(int score)
	{
		pointsLabel.text = "+" + score;
		pointsLabel.enabled = true;
	}
}
