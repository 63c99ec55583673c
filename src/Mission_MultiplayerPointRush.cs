/*
 * Runs a multiplayer mode where points come from collectables and are lost by tumbling, with no
 * challenges. OnStartMission subscribes to the static point-collection and player-added events,
 * and OnStopMission unsubscribes from both, so the two calls must stay paired. The server only
 * moves from Game to Podium once there is a winner or everyone is dead, and it leaves Challenge or
 * Points straight away.
 */
using UnityEngine;

public class Mission_MultiplayerPointRush : Mission_Multiplayer
{
	[Header("Point Rush")]
	public int pointsLostOnTumble = 5;
	public GameObject losePointsEffect;

	protected override void OnStartMission()
	{
		base.OnStartMission();

		// The handlers are static events, so they stay subscribed until OnStopMission removes
		// them.
		Collectable_Point.OnCollectPoint += OnCollect;
		PlayerManager.PlayerAdded += OnPlayerAdded;
	}

	protected override void OnStopMission(StopMissionResult result)
	{
		GUIPiece.Get<GUIPiece_GameNetPoints>().HideNames();
		GUIPiece.Get<GUIPiece_GameNetPoints>().Hide();

		Collectable_Point.OnCollectPoint -= OnCollect;
		PlayerManager.PlayerAdded -= OnPlayerAdded;

		base.OnStopMission(result);
	}

	protected override void OnUpdateServer()
	{
		base.OnUpdateServer();

		ServerBlackboard serverBlackboard = Singleton<NetServer>.Instance.ServerBlackboard;

		switch(serverBlackboard.ScreenState)
		{
		case BlackboardScreenState.Game:
		{
			if(serverBlackboard.IsAnyPlayerWinner() || serverBlackboard.AreAllPlayersDead())
			{
				// TimeUntilPodium is clamped at zero, then placements are calculated and every
				// player is set to NotReady before the podium is shown.
				TimeUntilPodium = Mathf.Max(TimeUntilPodium - Time.deltaTime, 0);
				if(TimeUntilPodium <= 0f)
				{
					serverBlackboard.CalculateGamePlacements();
					serverBlackboard.SetAllPlayerStates(BlackboardPlayer.State.NotReady);
					serverBlackboard.SetScreenState(BlackboardScreenState.Podium);
				}
			}

			break;
		}
		case BlackboardScreenState.Challenge:
		case BlackboardScreenState.Points:
		{
			// This mode has no challenges, so these states are left as soon as they are entered.
			if(serverBlackboard.IsPaused)
			{
				serverBlackboard.SetScreenState(BlackboardScreenState.Pause);
			}
			else
			{
				serverBlackboard.SetScreenState(BlackboardScreenState.Game);
			}

			break;
		}
		}
	}

	protected override void OnUpdateMission()
	{
		base.OnUpdateMission();
	}

	protected override void OnGameScreenOpening(GUIScreen screen)
	{
		base.OnGameScreenOpening(screen);

		GUIPiece.Get<GUIPiece_GameNetPoints>().Show(string.Empty);
	}

	protected override void OnPauseScreenOpening(GUIScreen screen)
	{
		base.OnPauseScreenOpening(screen);

		GUIPiece.Get<GUIPiece_GameNetPoints>().ShowNames();
	}

	protected override void OnPauseScreenClosing(GUIScreen screen)
	{
		base.OnPauseScreenClosing(screen);

		GUIPiece.Get<GUIPiece_GameNetPoints>().HideNames();
	}

	protected override void OnClientBlackboardUpdated(ClientBlackboard clientBlackboard)
	{
		base.OnClientBlackboardUpdated(clientBlackboard);
	}

	protected override bool SynchroniseScreen(ClientBlackboard clientBlackboard)
	{
		return base.SynchroniseScreen(clientBlackboard);
	}

	private void OnCollect(Collectable_Point point)
	{
		// Each collected point adds exactly 1 to the local client's blackboard, whatever the point
		// object is.
		Singleton<NetClient>.Instance.ClientBlackboard.AddPoints(1);
	}

	private void OnPlayerAdded(Player player, Player oldPlayer)
	{
		// Only a switch to a Player_Tumble costs points.
		if(player is Player_Tumble)
		{
			// Checked before the deduction, so the effect plays only if the player had points to
			// lose. Whether the total can go below zero depends on AddPoints.
			bool pointsWereSpent = Singleton<NetClient>.Instance.ClientBlackboard.GetPoints() > 0;
			Singleton<NetClient>.Instance.ClientBlackboard.AddPoints(-pointsLostOnTumble);

			if(pointsWereSpent && losePointsEffect)
			{
				Pool.Spawn(losePointsEffect, player.transform.position, Quaternion.identity);
			}
		}
	}
}
