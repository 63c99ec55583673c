/*
 * Gives a fixed time to score with stunts, with a temporary cap on the stunt combo. The timer
 * counts down from gameDuration each frame and is shown on the HUD until it reaches zero, at which
 * point the mission finishes. The combo cap is set at start and cleared at stop.
 */
using UnityEngine;

public class Mission_StuntAttack : Mission_Singleplayer
{
	public float gameDuration = 60f;
	public int maxCombo = 12;

	private float m_gameTimer;
	private int m_oldMaxCombo;

	public override bool ShowDistanceSigns { get { return false; } }
	public override bool ShowBestDistanceSign { get { return false; } }
	public override bool AllowStuntPoints { get { return true; } }

	protected override void OnStartMission()
	{
		base.OnStartMission();

		m_gameTimer = gameDuration;
		// ClearTemporaryMaxCombo in OnStopMission undoes this, so the cap does not carry into
		// other missions.
		Singleton<StuntManager>.Instance.SetTemporaryMaxCombo(maxCombo);
	}

	protected override void OnStopMission(StopMissionResult result)
	{
		Singleton<StuntManager>.Instance.ClearTemporaryMaxCombo();
		GUIPiece.Get<GUIPiece_GameTimer>().Hide();

		base.OnStopMission(result);
	}

	protected override void OnUpdateMission()
	{
		// Once the timer reaches zero or below, Finish is called instead of updating the HUD
		// timer.
		m_gameTimer -= Time.deltaTime;
		if(m_gameTimer <= 0f)
		{
			Finish();
		}
		else
		{
			GUIPiece.Get<GUIPiece_GameTimer>().SetTime(m_gameTimer, true);
		}
	}

	protected override void OnGameScreenOpening(GUIScreen screen)
	{
		base.OnGameScreenOpening(screen);

		GUIPiece.Get<GUIPiece_GameTimer>().Show(string.Empty);
	}
}
