/*
 * Shows a countdown label, and each frame shows or hides its notification transition to match the
 * game notification's target-score state.
 */
using UnityEngine;

public class GUIPiece_GameTimer : GUIPiece
{
	public UILabel timerText;
	public GUITransition notificationTransition;

	public void SetTime(float time, bool roundUpToSeconds = false)
	{
		if(roundUpToSeconds)
		{
			timerText.text = Mathf.CeilToInt(time).ToString();
		}
		else
		{
			timerText.text = time.ToString("0.00");
		}
	}

	protected override void OnUpdate()
	{
		notificationTransition.SetVisible(Get<GUIPiece_GameNotification>().IsShowingTargetScore, false);
	}
}
