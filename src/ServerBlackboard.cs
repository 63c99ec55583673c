/*
 * Runs the server's copy of the shared game blackboard. It holds lobby, mission, challenge and
 * per-player state, and queues messages on each player. Most mutators end by calling SetDirty,
 * which flags the state for sending and may set a short delay. Update counts that delay down and
 * then serialises the blackboard into one BlackboardUpdate message for every client through
 * NetServer. A challenge runs in this order: SetChallenge, then SetPlayerChallengeComplete for
 * each finisher, then polls of IsChallengeResolved, then CalculateChallengeResults, and last
 * AddChallengePointsAndReset, which folds the points into game totals and picks winners.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ServerBlackboard : Blackboard
{
	/// <summary>
	/// Seconds to hold a snapshot after a points change, so a burst of AddPoints calls goes out as
	/// one send.
	/// </summary>
	private const float LAZY_SEND_DELAY_ADDPOINTS = 0.3f;
	private const float LAZY_SEND_DELAY_PINGSTATE = 1f;

	/// <summary>
	/// Set by SetDirty and cleared by Update once the countdown in m_timeUntilSendDirty reaches
	/// zero.
	/// </summary>
	private bool m_isDirty;
	private float m_timeUntilSendDirty;

	/// <summary>
	/// Baselines taken in Awake and Reset; GetElapsedGameTime and GetElapsedRealTime subtract them,
	/// so every time stored on the blackboard counts from server start or the last Reset.
	/// </summary>
	private float m_serverStartGameTime;
	private float m_serverStartRealTime;

	/// <summary>
	/// Elapsed times at which the current screen state began, set only when SetScreenState sees a
	/// real change.
	/// </summary>
	protected float m_screenStateBeginGameTime;
	protected float m_screenStateBeginRealTime;

	/// <summary>
	/// Set by PrepareForNewGame; AddPoints reads its maxPoints with a null check, and
	/// AddChallengePointsAndReset reads it without one.
	/// </summary>
	private Mission_Multiplayer m_mission;

	private NetServer m_server;
	
	private List<String> m_unlockedMissions = new List<String>();

	public List<String> UnlockedMissions { get { return m_unlockedMissions; } }

	/// <summary>
	/// Looks up NetServer on this GameObject the first time it is needed and caches it; the check
	/// uses Unity's object truthiness, so a destroyed component is looked up again.
	/// </summary>
	private NetServer Server
	{
		get
		{
			if (!m_server)
			{
				m_server = GetComponent<NetServer>();
			}
			return m_server;
		}
	}

	/// <summary>
	/// Seconds spent in the current screen state, on both clocks.
	/// </summary>
	public float ScreenStateGameTime { get { return GetElapsedGameTime() - m_screenStateBeginGameTime; } }
	public float ScreenStateRealTime { get { return GetElapsedRealTime() - m_screenStateBeginRealTime; } }

	public override float GetCurrentGameTime()
	{
		return GetElapsedGameTime();
	}

	private void Awake()
	{
		m_serverStartGameTime = Time.time;
		m_serverStartRealTime = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Restarts both clocks, so later elapsed times start from zero again, and drops any pending
	/// send, so nothing goes out until the next change.
	/// </summary>
	public override void Reset()
	{
		base.Reset();
		m_unlockedMissions.Clear();
		m_isDirty = false;
		m_timeUntilSendDirty = 0f;
		m_serverStartGameTime = Time.time;
		m_serverStartRealTime = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Setting the state it already has does nothing, so the screen-state timers keep running.
	/// </summary>
	public void SetScreenState(BlackboardScreenState screenState)
	{
		if (m_screenState != screenState)
		{
			m_screenState = screenState;
			m_screenStateBeginGameTime = GetElapsedGameTime();
			m_screenStateBeginRealTime = GetElapsedRealTime();
		
			SetDirty();
		}
	}

	public void SetCountdown(int countdown)
	{
		if (countdown != m_countdown)
		{
			m_countdown = countdown;
			SetDirty();
		}
	}

	/// <summary>
	/// Marks dirty even when the UID has not changed.
	/// </summary>
	public void SetCountdownCancelPlayer(int playerUID)
	{
		m_countdownCancelPlayerUID = playerUID;
		SetDirty();
	}

	/// <summary>
	/// Only names found in MissionManager's multiplayer list are accepted, and a repeated name is
	/// ignored. The unlock goes to players present now, and AddPlayer replays the list to anyone
	/// who joins later.
	/// </summary>
	public void SetMissionUnlocked(int playerUID, String missionName)
	{
		Mission_Multiplayer missionConfig = MissionManager.Instance.multiplayerMissions.Find(m => m.name == missionName);
		if (missionConfig != null)
		{
			if (!m_unlockedMissions.Contains(missionName))
			{
				m_unlockedMissions.Add(missionName);
				BroadcastPlayerMessage(new BlackboardMessage { type = BlackboardMessageType.UnlockMission, dataString = missionName });
			}
		}
	}
	
	/// <summary>
	/// Clearing the challenge name makes IsChallengeResolved return false until SetChallenge runs.
	/// </summary>
	public void PrepareForNewGame(Mission_Multiplayer mission)
	{
		m_countdown = 0;
		m_missionName = mission.name;
		m_missionStartTime = GetElapsedGameTime();
		m_challengeName = String.Empty; //set to default name in Mission_Multiplayer
		m_players.ForEach(p => p.PrepareForNewGame(mission));
		m_mission = mission;

		SetDirty();
	}

	/// <summary>
	/// Players who are not connected never block loading; an empty player list counts as loaded.
	/// </summary>
	public bool IsLoadingComplete()
	{
		return m_players.TrueForAll(p => p.state == BlackboardPlayer.State.Loaded || p.connectionState != BlackboardPlayer.ConnectionState.Connected);
	}

	/// <summary>
	/// A known UID is revived in place as Connected. A new UID takes a free slot, up to four
	/// players. When full, it replaces a ManualQuit player first and a Lost one second, and the
	/// call returns false if neither exists. Either way the player gets an Initialise message
	/// followed by every unlocked mission.
	/// </summary>
	public bool AddPlayer(int playerUID)
	{
		// check to see if the player already exists
		BlackboardPlayer existingPlayer = FindPlayerByUID(playerUID);
		if (existingPlayer != null)
		{
			existingPlayer.connectionState = BlackboardPlayer.ConnectionState.Connected;
			existingPlayer.PrepareForReconnection();
		}
		else
		{
			BlackboardPlayer replacePlayer = null;

			// is the blackboard full?
			if (m_players.Count >= 4)
			{
				// is there a player that has quit?
				replacePlayer = m_players.Find(p => p.connectionState == BlackboardPlayer.ConnectionState.ManualQuit);
				if (replacePlayer == null)
				{
					// is there a player that has lost their connection?
					replacePlayer = m_players.Find(p => p.connectionState == BlackboardPlayer.ConnectionState.Lost);
				}

				// can we free a slot to create a new user?
				if (replacePlayer == null)
				{
					return false;
				}
			}

			// if we've got this far then we need to add a new player
			existingPlayer = new BlackboardPlayer(playerUID);
			existingPlayer.PrepareForNewGame(m_mission);
			
			// New players start with the first item of the "avatar" item set.
			ItemSet itemSet = ItemManager.Instance.GetItemSet("avatar");
			existingPlayer.avatar = itemSet.itemsList[0].name;

			// if we're replacing a player, insert it before, and remove the existing player
			if (replacePlayer != null)
			{
				// Inserting before removing keeps the slot position. For example, with a Lost
				// player at index 2, the new player lands at index 2 and the list stays at four.
				m_players.Insert(m_players.IndexOf(replacePlayer), existingPlayer);
				m_players.Remove(replacePlayer);
			}
			else
			{
				// otherwise just add it to the end of the list
				m_players.Add(existingPlayer);
			}
		}

		SendPlayerMessage(playerUID, new BlackboardMessage { type = BlackboardMessageType.Initialise });
		m_unlockedMissions.ForEach(missionName => SendPlayerMessage(playerUID, new BlackboardMessage { type = BlackboardMessageType.UnlockMission, dataString = missionName }));
		SetDirty();
		return true;
	}

	/// <summary>
	/// Uses the same capacity rule as AddPlayer, but it does not know about a returning UID, which
	/// AddPlayer accepts even when this returns false.
	/// </summary>
	public bool HasFreePlayerSlot()
	{
		if (m_players.Count >= 4)
		{
			BlackboardPlayer replacePlayer = m_players.Find(p => p.connectionState == BlackboardPlayer.ConnectionState.ManualQuit ||
																p.connectionState == BlackboardPlayer.ConnectionState.Lost);
			return replacePlayer != null;
		}
		else
		{
			return true;
		}
	}

	/// <summary>
	/// Drops every Lost and ManualQuit player, and sends only if at least one was removed.
	/// </summary>
	public void RemoveDisconnectedPlayers()
	{
		int removeCount = m_players.RemoveAll(p => p.connectionState == BlackboardPlayer.ConnectionState.Lost ||
												p.connectionState == BlackboardPlayer.ConnectionState.ManualQuit);
		if (removeCount > 0)
		{
			SetDirty();
		}
	}

	/// <summary>
	/// A player who quit on purpose is deleted. Anyone else is kept as Lost, so AddPlayer can
	/// restore them with their points when the same UID reconnects.
	/// </summary>
	public void RemovePlayer(int playerUID)
	{
		BlackboardPlayer player = FindPlayerByUID(playerUID);
		if (player != null)
		{
			if (player.connectionState == BlackboardPlayer.ConnectionState.ManualQuit)
			{
				m_players.Remove(player);
			}
			else
			{
				player.connectionState = BlackboardPlayer.ConnectionState.Lost;
			}
			SetDirty();
		}
	}

	public void SetPlayerDisplayName(int playerUID, String displayName)
	{
		BlackboardPlayer player = FindPlayerByUID(playerUID);
		if (player != null)
		{
			player.displayName = displayName;
			SetDirty();
		}
	}

	public void SetPlayerOnlinePlayerId(int playerUID, String onlinePlayerId)
	{
		BlackboardPlayer player = FindPlayerByUID(playerUID);
		if (player != null)
		{
			player.onlinePlayerId = onlinePlayerId;
			SetDirty();
		}
	}

	public void SetPlayerAvatarName(int playerUID, String avatarName)
	{
		BlackboardPlayer player = FindPlayerByUID(playerUID);
		if (player != null)
		{
			if (player.avatar != avatarName)
			{
				player.avatar = avatarName;
				
				SetDirty();
			}
		}
	}

	public void SetPlayerState(int playerUID, BlackboardPlayer.State state)
	{
		BlackboardPlayer player = FindPlayerByUID(playerUID);
		if (player != null)
		{
			player.state = state;
			SetDirty();
		}
	}

	/// <summary>
	/// Marks dirty even if no player's state changed, and even when the list is empty.
	/// </summary>
	public void SetAllPlayerStates(BlackboardPlayer.State state)
	{
		m_players.ForEach(p => p.state = state);
		SetDirty();
	}

	public void SetMission(String missionName)
	{
		m_missionName = missionName;
		SetDirty();
	}

	public void VoteForMission(int playerUID, String missionName)
	{
		BlackboardPlayer player = FindPlayerByUID(playerUID);
		if (player != null)
		{
			player.votedMissionName = missionName;
			SetDirty();
		}
	}

	/// <summary>
	/// An unknown UID reports None.
	/// </summary>
	public BlackboardPlayer.ConnectionState GetPlayerConnectionState(int playerUID)
	{
		BlackboardPlayer player = FindPlayerByUID(playerUID);
		return player != null ? player.connectionState : BlackboardPlayer.ConnectionState.None;
	}

	public void SetPlayerConnectionState(int playerUID, BlackboardPlayer.ConnectionState connectionState)
	{
		BlackboardPlayer player = FindPlayerByUID(playerUID);
		if (player != null)
		{
			player.connectionState = connectionState;
			SetDirty();
		}
	}

	/// <summary>
	/// With no active challenge the answer is false, and once the end time passes it is true.
	/// Otherwise a player counts as valid if connected or already finished, so a finisher who
	/// disconnects still counts. For example, four valid players with three finished gives 3 &gt;=
	/// max(1, 3), which resolves; with one valid player, that player must finish.
	/// </summary>
	public override bool IsChallengeResolved()
	{
		if (String.IsNullOrEmpty(m_challengeName))
		{
			return false;
		}

		if (GetCurrentGameTime() >= m_challengeEndTime)
		{
			return true;
		}

		int completedCount = 0;
		int validPlayerCount = 0;
		m_players.ForEach(p =>
		{
			if (p.challengeStatus != BlackboardPlayer.ChallengeStatus.None)
			{
				completedCount++;
			}

			if (p.connectionState == BlackboardPlayer.ConnectionState.Connected ||
				p.challengeStatus != BlackboardPlayer.ChallengeStatus.None)
			{
				validPlayerCount++;
			}
		});

		if (m_challengeFailOnComplete)
		{
			// make sure they ALL complete or fail
			return (completedCount == validPlayerCount);
		}
		else
		{
			// make sure they've mostly completed - allow at most only one player still to complete
			return (completedCount >= Mathf.Max(1, validPlayerCount - 1));
		}
	}

	/// <summary>
	/// Only a new name starts a challenge, so repeating the current name does not extend the timer.
	/// Placements are cleared here, but statuses are cleared only by AddChallengePointsAndReset.
	/// </summary>
	public void SetChallenge(String challengeName, float duration, bool challengeFailOnComplete, bool challengeIsFinal)
	{
		if (m_challengeName != challengeName)
		{
			m_challengeName = challengeName;
			m_challengeEndTime = GetElapsedGameTime() + duration;
			m_challengeFailOnComplete = challengeFailOnComplete;
			m_challengeIsFinal = challengeIsFinal;
			m_challengeIsResolved = false;

			m_players.ForEach(p => p.challengePlacement = 0);

			SetDirty();
		}
	}

	/// <summary>
	/// Only a player's first completion of the current challenge counts. Placement is one past the
	/// highest so far, so the first finisher gets 1 and the next gets 2. Finishing in a
	/// fail-on-complete challenge marks the player Failed.
	/// </summary>
	public void SetPlayerChallengeComplete(int playerUID, String challengeName)
	{
		BlackboardPlayer player = FindPlayerByUID(playerUID);
		if (player != null)
		{
			if (challengeName == m_challengeName)
			{
				if (player.challengeStatus == BlackboardPlayer.ChallengeStatus.None)
				{
					// find the max placement
					int maxPlacement = 0;
					int connectedPlayers = 0;
					m_players.ForEach(p =>
					{
						maxPlacement = Mathf.Max(maxPlacement, p.challengePlacement);
						if (p.connectionState == BlackboardPlayer.ConnectionState.Connected) connectedPlayers++;
					});

					// do we need to speak the first complete line?
					if (maxPlacement == 0 && !m_challengeFailOnComplete && connectedPlayers > 2)
					{
						// Falls back to no speech if there is no ChallengeManager or no speech bag
						// on it.
						string speech = ChallengeManager.Instance && ChallengeManager.Instance.speechOnFirstToComplete ? ChallengeManager.Instance.speechOnFirstToComplete.ServerGetSpeechLine() : String.Empty;
						if (!String.IsNullOrEmpty(speech))
						{
							HandleSpeech(playerUID, 0, speech, String.Empty);
						}
					}

					// set this player's placement
					player.challengePlacement = maxPlacement + 1;
					player.challengeStatus = m_challengeFailOnComplete ? BlackboardPlayer.ChallengeStatus.Failed : BlackboardPlayer.ChallengeStatus.Successful;
					SetDirty();
				}
			}
		}
	}

	/// <summary>
	/// Players who neither finished nor remain connected score 0 and are left out of ranking. In
	/// fail-on-complete challenges, those who never triggered completion succeed with one point and
	/// those who did get nothing.
	/// </summary>
	public void CalculateChallengeResults()
	{
		m_challengeIsResolved = true;
		SetDirty();

		List<BlackboardPlayer> validPlayers = new List<BlackboardPlayer>();

		// disqualify invalid players
		m_players.ForEach(p =>
		{
			if (p.challengeStatus != BlackboardPlayer.ChallengeStatus.None || p.connectionState == BlackboardPlayer.ConnectionState.Connected)
			{
				validPlayers.Add(p);
			}
			else
			{
				p.challengePoints = 0;
			}
		});

		// all successful in FailOnComplete challenges recieve one point
		if (m_challengeFailOnComplete)
		{
			foreach (BlackboardPlayer player in validPlayers)
			{
				if (player.challengeStatus == BlackboardPlayer.ChallengeStatus.None)
				{
					player.challengePoints = 1;
					player.challengeStatus = BlackboardPlayer.ChallengeStatus.Successful;
				}
				else
				{
					player.challengePoints = 0;
				}
			}
		}
		else
		{
			// Unfinished players share the placement after the last finisher. For example, with
			// finishers at 1 and 2 and one unfinished player, that player gets placement 3, Failed
			// and -1. With two unfinished players, both get 3 and score 0.
			int unrankedPlayerCount = 0;
			int maxPlacement = 0;

			// count players without placements, and find the highest used placement
			validPlayers.ForEach(p =>
			{
				if (p.challengeStatus == BlackboardPlayer.ChallengeStatus.None)
				{
					unrankedPlayerCount++;
				}
				else
				{
					maxPlacement = Mathf.Max(p.challengePlacement, maxPlacement);
				}
			});

			foreach (BlackboardPlayer player in validPlayers)
			{
				if (player.challengeStatus == BlackboardPlayer.ChallengeStatus.Successful && player.challengePlacement == 1)
				{
					// give 1st place successful players a point
					player.challengePoints = 1;
				}
				else if (player.challengeStatus == BlackboardPlayer.ChallengeStatus.None)
				{
					player.challengePlacement = maxPlacement + 1;
					player.challengeStatus = BlackboardPlayer.ChallengeStatus.Failed;
					if (unrankedPlayerCount == 1)
					{
						// give last place losers a penalty
						player.challengePoints = -1;
					}
					else
					{
						player.challengePoints = 0;
					}
				}
				else
				{
					player.challengePoints = 0;
				}
			}
		}
	}

	/// <summary>
	/// The winner check runs before the loop, so players who reach maxPoints this round win only if
	/// nobody had already won, and several can win at once. Totals are clamped to [0, maxPoints],
	/// so 9 + 1 with a maximum of 10 wins, and 0 - 1 stays 0.
	/// </summary>
	public void AddChallengePointsAndReset()
	{
		bool hasWinner = IsAnyPlayerWinner();
		
		m_players.ForEach(p =>
		{
			p.gamePoints = Mathf.Clamp(p.gamePoints + p.challengePoints, 0, m_mission.maxPoints);
			p.challengePlacement = 0;
			p.challengePoints = 0;
			p.challengeStatus = BlackboardPlayer.ChallengeStatus.None;

			if (!hasWinner && p.gamePoints >= m_mission.maxPoints && p.connectionState == BlackboardPlayer.ConnectionState.Connected)
			{
				p.isWinner = true;
			}
		});

		// for FINAL challenges the connected players with the highest points win
		if (m_challengeIsFinal && !IsAnyPlayerWinner())
		{
			int highestPoints = 0;
			// find winning score
			m_players.ForEach(p =>
			{
				if (p.connectionState == BlackboardPlayer.ConnectionState.Connected) highestPoints = Mathf.Max(highestPoints, p.gamePoints);
			});

			// award win
			m_players.ForEach(p =>
			{
				if (p.gamePoints == highestPoints && p.connectionState == BlackboardPlayer.ConnectionState.Connected)
				{
					p.isWinner = true;
				}
			});
		}

		// Ends the challenge, so IsChallengeResolved returns false and SetChallenge accepts even
		// the same name again.
		m_challengeName = String.Empty;
		
		SetDirty();
	}

	/// <summary>
	/// Once anyone has won, no more points are accepted. Reaching exactly the maximum sets winner
	/// and sends on the next Update; for example, 8 + 5 with a maximum of 10 clamps to 10. Any
	/// other change waits 0.3 s, so nearby changes merge into one send.
	/// </summary>
	public void AddPoints(int playerUID, int points)
	{
		BlackboardPlayer player = FindPlayerByUID(playerUID);
		if (player != null)
		{
			if (IsAnyPlayerWinner())
			{
				// this prevents further adding of points (due to e.g. awarding lead changes at end of game)
				return;
			}
			int maxPoints = m_mission != null ? m_mission.maxPoints : 0;
			player.gamePoints = Mathf.Clamp(player.gamePoints + points, 0, maxPoints);
			float sendDelay = LAZY_SEND_DELAY_ADDPOINTS;
			if (player.gamePoints == maxPoints)
			{
				player.isWinner = true;
				sendDelay = 0f;
			}
			SetDirty(sendDelay);
		}
	}

	public void GivePowerupToPlayer(int playerUID, String powerupName)
	{
		BlackboardPlayer player = FindPlayerByUID(playerUID);
		if (player != null)
		{
			player.powerupName = powerupName;

			SetDirty();
		}
	}

	/// <summary>
	/// Dead players cannot use powerups. The held powerup is cleared even when its name is not
	/// found. The message carries the powerup name and the user's UID, and the same message object
	/// is queued on every recipient.
	/// </summary>
	public void ApplyPlayerPowerup(int playerUID, int targetPlayerUID)
	{
		BlackboardPlayer player = FindPlayerByUID(playerUID);
		if (player != null && !player.isDead)
		{
			Powerup powerup = PowerupManager.Instance.FindPowerup(player.powerupName);
			if (powerup)
			{
				BlackboardMessage message = new BlackboardMessage();
				message.type = BlackboardMessageType.ApplyPowerup;
				message.dataString = powerup.name;
				message.dataInt = playerUID;

				// One line is drawn per use, and it may be empty through chanceToSpeak.
				string speechLine = powerup.speechOnApply ? powerup.speechOnApply.ServerGetSpeechLine() : String.Empty;
				
				switch (powerup.target)
				{
					case PowerupTarget.Myself:
					{
						SendPlayerMessage(player.uid, message);
						if (!String.IsNullOrEmpty(speechLine))
						{
							HandleSpeech(playerUID, 0, speechLine, String.Empty);
						}
					}
					break;
					
					case PowerupTarget.AllOthers:
					{
						m_players.ForEach(p =>
						{
							if (p.uid != playerUID)
							{
								SendPlayerMessage(p.uid, message);
							}
						});
						
						if (!String.IsNullOrEmpty(speechLine))
						{
							HandleSpeech(playerUID, 0, speechLine, String.Empty);
						}
					}
					break;
					
					case PowerupTarget.SingleOther:
					{
						// A target of 0 or an unknown UID falls back to GetRandomPlayerUID. If
						// that also gives 0, nothing is sent and no speech plays.
						int otherPlayerUID = targetPlayerUID;
						if (otherPlayerUID == 0 || FindPlayerByUID(otherPlayerUID) == null)
						{
							otherPlayerUID = GetRandomPlayerUID(playerUID);
						}
						if (otherPlayerUID != 0)
						{
							SendPlayerMessage(otherPlayerUID, message);

							if (!String.IsNullOrEmpty(speechLine))
							{
								HandleSpeech(playerUID, otherPlayerUID, speechLine, String.Empty);
							}
						}
					}
					break;
					
					case PowerupTarget.Leader:
					{
						int otherPlayerUID = GetLeaderUID(playerUID);
						if (otherPlayerUID != 0)
						{
							SendPlayerMessage(otherPlayerUID, message);

							if (!String.IsNullOrEmpty(speechLine))
							{
								HandleSpeech(playerUID, otherPlayerUID, speechLine, String.Empty);
							}
						}
					}
					break;
					
					case PowerupTarget.All:
					{
						m_players.ForEach(p => SendPlayerMessage(p.uid, message));
						if (!String.IsNullOrEmpty(speechLine))
						{
							HandleSpeech(playerUID, 0, speechLine, String.Empty);
						}
					}
					break;
				}
			}

			player.powerupName = String.Empty;
			SetDirty();
		}
	}

	/// <summary>
	/// Also clears any held powerup, so it can no longer be applied.
	/// </summary>
	public void SetPlayerDead(int playerUID)
	{
		BlackboardPlayer player = FindPlayerByUID(playerUID);
		if (player != null)
		{
			player.isDead = true;
			player.powerupName = String.Empty;
			SetDirty();
		}
	}

	/// <summary>
	/// Disconnected players count as dead, and an empty list returns true.
	/// </summary>
	public bool AreAllPlayersDead()
	{
		return m_players.TrueForAll(p => p.isDead || p.connectionState != BlackboardPlayer.ConnectionState.Connected);
	}

	
	/// <summary>
	/// A toPlayerUID of 0 sends to everyone. Otherwise the recipient and the sender each get the
	/// message, so a player speaking to themselves receives it twice.
	/// </summary>
	public void HandleSpeech(int fromPlayerUID, int toPlayerUID, String speechText, String speechParameter)
	{
		BlackboardMessage message = new BlackboardMessage();
		message.type = BlackboardMessageType.Speech;
		message.dataString = speechText;
		message.extraDataString = speechParameter;
		message.dataInt = fromPlayerUID;

		if (toPlayerUID == 0)
		{
			// send to everyone
			m_players.ForEach(p => SendPlayerMessage(p.uid, message));
		}
		else
		{
			// send message to recipients
			SendPlayerMessage(toPlayerUID, message);

			// and echo it back to the sender, so that they get localised speech (for translation)
			SendPlayerMessage(fromPlayerUID, message);
		}
	}
	
	/// <summary>
	/// Only players in the list right now get the message.
	/// </summary>
	public void BroadcastPlayerMessage(BlackboardMessage msg)
	{
		m_players.ForEach(p => p.messages.Add(msg));
		SetDirty();
	}

	/// <summary>
	/// An unknown UID is ignored without marking dirty.
	/// </summary>
	public void SendPlayerMessage(int playerUID, BlackboardMessage msg)
	{
		BlackboardPlayer player = FindPlayerByUID(playerUID);
		if (player != null)
		{
			player.messages.Add(msg);
			SetDirty();
		}
	}

	/// <summary>
	/// Does not mark dirty; the removal reaches clients with the next snapshot that some other
	/// change causes.
	/// </summary>
	public void RemovePlayerMessage(int playerUID, int messageId)
	{
		BlackboardPlayer player = FindPlayerByUID(playerUID);
		if (player != null)
		{
			BlackboardMessage message = player.FindMessage(messageId);
			if (message != null)
			{
				player.messages.Remove(message);
			}
		}
	}

	/// <summary>
	/// Players whose gamePlacement is already non-zero are skipped, so placements must start at 0.
	/// For each point value, in descending order, every unplaced player with at least that many
	/// points is placed. place then moves on by the number just placed, so a repeated value places
	/// nobody.
	/// </summary>
	public void CalculateGamePlacements()
	{
		int place = 1;
		List<int> points = new List<int>(4);
		foreach (BlackboardPlayer player in m_players)
		{
			points.Add(player.gamePoints);
		}

		// sort points
		points.Sort((int a, int b) => b.CompareTo(a));

		// assign placements, incase of draws place at USUAL POSITION e.g. players on 10, 5, 5, 1 will go ranks 1, 2, 2, 4
		foreach (int point in points)
		{
			int playerCount = 0;
			foreach (BlackboardPlayer player in m_players)
			{
				if (player.gamePlacement == 0 && player.gamePoints >= point)
				{
					player.gamePlacement = place;
					playerCount++;
				}
			}
			place += playerCount;
		}

		SetDirty();
	}

	/// <summary>
	/// A pause player UID of 0 means not paused. On unpause the old reason is kept. Neither path
	/// marks dirty.
	/// </summary>
	public void SetIsPaused(bool isPaused, int playerUID, NetPauseReason pauseReason)
	{
		if (isPaused)
		{
			m_pausePlayerUID = playerUID;
			m_pauseReason = pauseReason;
		}
		else
		{
			m_pausePlayerUID = 0;
		}
	}

	/// <summary>
	/// Does not mark dirty.
	/// </summary>
	public void SetPingTime(int playerUID, float requestTime, float ping)
	{
		BlackboardPlayer player = FindPlayerByUID(playerUID);
		if (player != null)
		{
			player.ping = ping;
			player.lastPingResponse = requestTime;
		}
	}

	/// <summary>
	/// Ping state changes are batched with a one-second delay.
	/// </summary>
	public void SetPingState(int playerUID, BlackboardPlayer.PingState pingState)
	{
		BlackboardPlayer player = FindPlayerByUID(playerUID);
		if (player != null)
		{
			if (player.pingState != pingState)
			{
				player.pingState = pingState;
				SetDirty(LAZY_SEND_DELAY_PINGSTATE);
			}
		}
	}

	public void SetEnablePowerups(bool enable)
	{
		if (m_enablePowerups != enable)
		{
			m_enablePowerups = enable;
			SetDirty();
		}
	}

	/// <summary>
	/// A pending send keeps the shorter delay. For example, if 0.2 s remain and SetDirty(1)
	/// arrives, 0.2 s stays, while SetDirty() with its default 0 makes the send happen on the next
	/// Update.
	/// </summary>
	public void SetDirty(float timeUntilSend = 0f)
	{
		// override and reset the delay if we have a lower update delay now or aren't pending a send
		m_timeUntilSendDirty = m_isDirty ? Mathf.Min(timeUntilSend, m_timeUntilSendDirty) : timeUntilSend;
		m_isDirty = true;
	}

	private float GetElapsedGameTime()
	{
		return Time.time - m_serverStartGameTime;
	}

	private float GetElapsedRealTime()
	{
		return Time.realtimeSinceStartup - m_serverStartRealTime;
	}

	/// <summary>
	/// Uses unscaled time, so snapshots still go out when Time.timeScale is 0. m_lastUpdateTime is
	/// stamped before serialising, so each snapshot carries its own send time.
	/// </summary>
	private void Update()
	{
		if (m_isDirty)
		{
			m_timeUntilSendDirty = Mathf.Max(m_timeUntilSendDirty - Time.unscaledDeltaTime, 0f);
			if (m_timeUntilSendDirty <= 0f)
			{
				m_isDirty = false;
				m_timeUntilSendDirty = 0f;
				m_lastUpdateTime = GetElapsedGameTime();

				using (MemoryStream memoryStream = new MemoryStream())
				{
					using (BinaryWriter writer = new BinaryWriter(memoryStream))
					{
						Serialise(writer);
						Server.Send(NetMessageType.BlackboardUpdate, NetMessageRecipient.All, memoryStream.GetBuffer());
					}
				}
			}
		}
	}

	/// <summary>
	/// Field order here is the wire format, and the client reader must match it exactly. The player
	/// count goes out as one byte.
	/// </summary>
	protected void Serialise(BinaryWriter writer)
	{
		writer.Write(m_serverName);
		
		writer.Write(m_lastUpdateTime);

		writer.Write((Byte)m_screenState);
		writer.Write(m_countdown);
		writer.Write(m_countdownCancelPlayerUID);
		writer.Write(m_missionName);
		writer.Write(m_missionStartTime);
		// BinaryWriter.Write(string) throws on null, so a null challenge name is written as empty.
		writer.Write(!String.IsNullOrEmpty(m_challengeName) ? m_challengeName : String.Empty);
		writer.Write(m_challengeEndTime);
		writer.Write(m_challengeFailOnComplete);
		writer.Write(m_challengeIsFinal);
		writer.Write(m_challengeIsResolved);
		writer.Write(m_enablePowerups);

		writer.Write((Byte)m_players.Count);
		foreach (BlackboardPlayer player in m_players)
		{
			// Each player record starts with its UID, followed by the player's own serialised
			// data.
			writer.Write(player.uid);
			player.Serialise(writer);
		}
		
		writer.Write(m_pausePlayerUID);
	}
}
