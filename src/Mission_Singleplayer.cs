/*
 * Provides the shared base for single-player missions: a local score, optional stunt scoring, and
 * modifiers for hard mode and equipped items. OnStartMission resets the score, instantiates
 * modifiers under this object and, when AllowStuntPoints is true, subscribes to StuntManager
 * events. OnStopMission unsubscribes from those events, and OnReadyToRestart destroys the
 * modifiers. Subclasses add score through AddScore, or through AddScoreFloat for fractional
 * amounts. Loading the game spawns the player at once, and the player's death finishes the
 * mission.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class Mission_Singleplayer : Mission
{
	[Header("Hard mode")]
	public List<Modifier> hardModeModifiers = new List<Modifier>();

	private int m_score;
	/// <summary>
	/// Fractional score not yet added, always kept below 1 after each call to AddScoreFloat.
	/// </summary>
	private float m_scoreToAdd;
	/// <summary>
	/// Modifier instances owned by this mission. They are destroyed and cleared in
	/// OnReadyToRestart.
	/// </summary>
	private List<Modifier> m_modifiers = new List<Modifier>();

	public override int Score { get { return m_score; } }
	public override bool IsMultiplayer { get { return false; } }
	public override bool EnablePowerups { get { return false; } }
	public virtual bool AllowStuntPoints { get { return false; } }

	// Singleplayer missions must set their own score
	protected override void OnStartMission()
	{
		m_score = 0;
		m_scoreToAdd = 0f;

		AnalyticsManager.SendEvent("mission_started", "id", MissionId);

		GUIPiece.Get<GUIPiece_GameScore>().SetScore(0, false);

		// OnStopMission unsubscribes using the same getter, so AllowStuntPoints must give the same
		// value for the whole mission.
		if(AllowStuntPoints)
		{
			Singleton<StuntManager>.Instance.ComboBroken += OnStuntComboBroken;
			Singleton<StuntManager>.Instance.PointsAdded += OnStuntPointsAdded;
		}

		if(Mission.Instance.tokensToPlay > 0)
		{
			GUIPiece.Get<GUIPiece_GameEvent>().Show(string.Empty);
		}
		// Hard mode modifiers are added first, then the modifiers of each equipped item, all
		// parented to this object.
		if(Singleton<RankManager>.Instance.CurrentDifficulty == Difficulty.Hard)
		{
			foreach(Modifier modifierPrefab in hardModeModifiers)
			{
				m_modifiers.Add(TransformUtils.Instantiate(modifierPrefab, transform, true, false));
			}
		}
		foreach(ItemSet itemSet in ItemManager.Instance.itemSets)
		{
			if(itemSet.EquippedItem)
			{
				foreach(Modifier modifierPrefab in itemSet.EquippedItem.modifiers)
				{
					m_modifiers.Add(TransformUtils.Instantiate(modifierPrefab, transform, true, false));
				}
			}
		}
	}

	protected override void OnStopMission(StopMissionResult result)
	{
		GUIPiece.Get<GUIPiece_GameNotification>().Hide();
		GUIPiece.Get<GUIPiece_GameScore>().Hide();

		if(AllowStuntPoints)
		{
			Singleton<StuntManager>.Instance.ComboBroken -= OnStuntComboBroken;
			Singleton<StuntManager>.Instance.PointsAdded -= OnStuntPointsAdded;
		}

		// Integer division drops the remainder, so 250 coins are reported as 2.
		Yodo1SDKManager.EventWithJson("MISSION_COIN", (SaveGameManager.CurrentMissionTotalCoins / 100).ToString());
		Yodo1SDKManager.EventWithJson("MISSION_TOKEN", SaveGameManager.CurrentMissionTotalTokens.ToString());

		base.OnStopMission(result);
	}

	protected override void OnPauseMission()
	{
		if(GUIScreen.Get<GUIScreen_Game>().IsOpen)
		{
			GUIScreenManager.PushScreen<GUIScreen_GamePause>();
		}
	}

	protected override void OnResumeMission()
	{
		if(GUIScreen.Get<GUIScreen_GamePause>().IsOpen)
		{
			GUIScreenManager.PopScreen();
		}
	}

	protected override void OnGameLoaded()
	{
		GUIPiece.Get<GUIPiece_GameNotification>().ShowForGame();

		// There is no ready step in single-player, so the player is spawned as soon as loading
		// ends.
		InvokeSpawnPlayer();
	}

	protected override void OnPlayerSpawned()
	{
		GUIScreenManager.SetScreen<GUIScreen_Game>();
	}

	protected override void OnPlayerKilled()
	{
		Finish();
	}

	protected override void OnGameScreenOpening(GUIScreen screen)
	{
		base.OnGameScreenOpening(screen);

		GUIPiece.Get<GUIPiece_GameNotification>().ShowForGame();
		GUIPiece.Get<GUIPiece_GameScore>().Show(string.Empty);
	}

	protected override void OnTrickShotScreenOpening(GUIScreen screen)
	{
		// The HUD stays up for automatic photos. It is hidden only for a manual trick shot.
		if(! GUIScreen.Get<GUIScreen_GamePhoto>().IsAutomaticPhoto)
		{
			GUIPiece.Get<GUIPiece_GamePauseToggle>().Hide();
			GUIPiece.Get<GUIPiece_GameScore>().Hide();
			GUIPiece.Get<GUIPiece_GameEvent>().Hide();
		}
	}

	protected override void OnTrickShotScreenClosing(GUIScreen screen)
	{
		// The score and pause button return only if a player exists and is not Player_Dead.
		if(Player.Instance && ! (Player.Instance is Player_Dead))
		{
			GUIPiece.Get<GUIPiece_GamePauseToggle>().Show(string.Empty);
		    GUIPiece.Get<GUIPiece_GameScore>().Show(string.Empty);
		}

		if(Mission.Instance.tokensToPlay > 0)
		{
			GUIPiece.Get<GUIPiece_GameEvent>().Show(string.Empty);
		}
	}

	protected override void OnReadyToRestart()
	{
		GUIPiece.Get<GUIPiece_GameEvent>().Hide();
		foreach(Modifier modifier in m_modifiers)
		{
			Destroy(modifier.gameObject);
		}
		m_modifiers.Clear();

		base.OnReadyToRestart();
	}

	public void AddScore(int scoreToAdd, bool highlight = false)
	{
		// The scale is applied after the caller's value and then floored. For example, ratio_Score
		// 1.5 and an input of 3 give 4.5, which adds 4.
		m_score += Mathf.FloorToInt(Mission.Instance.ratio_Score * (float)scoreToAdd);

		GUIPiece.Get<GUIPiece_GameScore>().SetScore(m_score, highlight);
		GUIPiece.Get<GUIPiece_GameNotification>().SetScore(m_score);
	}

	protected void AddScoreFloat(float scoreToAdd)
	{
		// Only whole points are passed on, and the fraction carries over. For example, 0.4 added
		// three times gives 1.2, which adds 1 and keeps 0.2. A negative amount lowers the carried
		// fraction instead of the score.
		m_scoreToAdd += scoreToAdd;

		int newScore = Mathf.FloorToInt(m_scoreToAdd);
		if(newScore > 0)
		{
			m_scoreToAdd -= newScore;

			AddScore(newScore);
		}
	}

	private void OnStuntComboBroken()
	{
		GUIPiece.Get<GUIPiece_GameScore>().BreakCombo();
	}

	private void OnStuntPointsAdded(int points, int combo, string description, bool ignited)
	{
		AddStuntPoints(points, combo, description, ignited);
	}

	protected void AddStuntPoints(int points, int combo, string description, bool ignited)
	{
		// The score is updated only when the GUI calls OnStuntPointsFinishAdded, not at once.
		GUIPiece.Get<GUIPiece_GameScore>().AddStuntPoints(points, combo, description, ignited, OnStuntPointsFinishAdded);
	}

	private void OnStuntPointsFinishAdded(int points, int combo)
	{
		// A combo below 1 counts as 1. For example, 50 points with combo 0 add 50, and with combo
		// 3 add 150, before ratio_Score is applied.
		AddScore(points * Mathf.Max(1, combo), true);
	}
}
