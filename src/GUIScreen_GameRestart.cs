using System;
using UnityEngine;

/// <summary>
/// GUIScreen for restarting the game.
/// </summary>
public class GUIScreen_GameRestart : GUIScreen
{
	//--------------------------------------------------------------------------------------------------
	// Public members.
	
	public Action ReadyToRestart;
	
	/// <summary>
	/// Returning false opts this screen out of camera shake while it is open.
	/// </summary>
	public override bool UseCameraShake()
	{
		return false;
	}
	
	public override void OnOpening()
	{
		base.OnOpening();
		
		// Stop gameplay immediately.
		TimeScaleManager.SetTimeScale("game_restart", 0f);
		
		// Set random seed to initial value so we can recreate the exact same run.
		RandomUtils.InitialSeed = UnityEngine.Random.seed;
		
		// Reset state.
		m_hasStartedScreenCapture = false;
		GUIPiece.Get<GUIPiece_GiftBagButton>().isShowHandIcon = true;
		GUIScreen.Get<GUIScreen_GameDead>().UseResurge = false;
	}
	
	public override void OnClosed()
	{
		base.OnClosed();
		// Lifts the "game_restart" time scale of zero set in OnOpening so play resumes once the
		// screen has gone.
		TimeScaleManager.SetTimeScale("game_restart", 1f);
	}
	
	//--------------------------------------------------------------------------------------------------
	// Protected/private members.
	
	private bool m_hasStartedScreenCapture;
	
	public override void OnUpdate()
	{
		base.OnUpdate();
		
		// Capture waits until the opening transition is over, and the flag ensures FadeOut is
		// requested only once per opening.
		if (IsTransitioning == false)
		{
			if (m_hasStartedScreenCapture == false)
			{
				m_hasStartedScreenCapture = true;
				
				// Fade out and restart when the screen has been captured.
				ScreenTransitionManager.Instance.FadeOut(OnFadedOut, Mission.Instance.transitionName);
			}
		}
	}
	
	private void OnFadedOut()
	{
		// The local human player is removed before subscribers are told to restart, so a new run
		// can add one again.
		PlayerManager.RemovePlayer(PlayerManager.PlayerType.Human_Local);
		SoundManager.Instance.StopMusic();

		// Increment the number of runs.
		CommentManager.Instance.IncrementRuns();

		// Inform any subscribers that we are ready to restart.
		if (ReadyToRestart != null)
			ReadyToRestart();
	}
}
