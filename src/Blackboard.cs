/*
 * Holds a shared session state (screen state, countdown, mission, challenge, pause and a player
 * list) that a client mirrors from binary snapshots and never edits directly. The abstract
 * Blackboard supplies the fields and read-only queries; ClientBlackboard fills them in Deserialise
 * and turns every change request into a NetClient message, so the local copy only changes when the
 * next snapshot arrives. BlackboardPlayer and BlackboardMessage each read and write their own part
 * of the stream, and existing objects are matched by uid or id and kept, while absent ones are
 * dropped by an isReferenced mark-and-sweep. Each reader must consume fields in exactly the order
 * and width the writer produced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Provide the elements of a shared data model between the client + server, to be synchronized
/// automatically. This ensures any components requiring to know the Game / Session state can access
/// it locally without querying the server directly. The server maintains this single source of 
/// truth and all clients simply follow it. Clients can request "environment changes" (new state) 
/// which are granted and distributed to clients by the server.
/// </summary>
public abstract class Blackboard : MonoBehaviour
{
    public const int MAX_PLAYERS = 4;

    /// <summary>
    /// The timestamp applied to the blackboard on the server at the last update.
    /// </summary>
    protected float m_lastUpdateTime = 0.0f;

    /// <summary>
    /// Stored on the wire as a single byte, so enum values must stay within 0 to 255.
    /// </summary>
    protected BlackboardScreenState m_screenState = BlackboardScreenState.Lobby;
    protected int m_countdown = 0;
    /// <summary>
    /// A player UID; 0 (BlackboardPlayer.INVALID_UID) means no player.
    /// </summary>
    protected int m_countdownCancelPlayerUID = 0;
    protected string m_missionName = string.Empty;
    protected float m_missionStartTime = 0.0f;
    protected string m_challengeName;
    protected float m_challengeEndTime = 0.0f;
    protected bool m_challengeFailOnComplete = false;
    protected bool m_challengeIsFinal = false;
    protected bool m_challengeIsResolved = false;
    protected bool m_enablePowerups = false;
    protected List<BlackboardPlayer> m_players = new List<BlackboardPlayer>();
    /// <summary>
    /// Compared against INVALID_UID by IsPaused, so any nonzero UID means the session is paused.
    /// </summary>
    protected int m_pausePlayerUID = 0;
    protected NetPauseReason m_pauseReason = NetPauseReason.None;
    protected string m_serverName = string.Empty;
    /// <summary>
    /// The server name.
    /// </summary>
    public string ServerName
    {
        get { return m_serverName; }
    }

    /// <summary>
    /// The current screen state.
    /// </summary>
    public BlackboardScreenState ScreenState
    {
        get { return m_screenState; }
    }

    /// <summary>
    /// Determines whether the game is in-game.
    /// </summary>
    /// <returns>True if the screen state is one of the in-game states, false otherwise.</returns>
    public bool IsInGame
    {
        // Lobby and any other screen state count as out of game; the five listed states, including
        // Loading and Points, all count as in game.
        get { return ScreenState == BlackboardScreenState.Loading || ScreenState == BlackboardScreenState.Game || ScreenState == BlackboardScreenState.Pause || ScreenState == BlackboardScreenState.Points || ScreenState == BlackboardScreenState.Challenge; }
    }

    public int Countdown
    {
        get { return m_countdown; }
    }

    public int CountdownCancelPlayerUID
    {
        get { return m_countdownCancelPlayerUID; }
    }

    public string MissionName
    {
        get { return m_missionName; }
    }

    public bool HasChallenge
    {
        // Both null (the initial value) and the empty string that Reset assigns mean there is no
        // challenge.
        get { return !string.IsNullOrEmpty(m_challengeName); }
    }

    public string ChallengeName
    {
        get { return m_challengeName; }
    }

    public float ChallengeEndTime
    {
        get { return m_challengeEndTime; }
    }

    public bool ChallengeFailOnComplete
    {
        get { return m_challengeFailOnComplete; }
    }

    public bool ChallengeIsFinal
    {
        get { return m_challengeIsFinal; }
    }

    public bool EnablePowerups
    {
        get { return m_enablePowerups; }
    }

    /// <summary>
    /// Determines whether the game has been paused (all players paused).
    /// </summary>
    /// <returns>True if the game has been paused for all players; false otherwise.</returns>
    public bool IsPaused
    {
        get { return !(m_pausePlayerUID == BlackboardPlayer.INVALID_UID); }
    }

    public List<BlackboardPlayer> Players
    {
        get { return m_players; }
    }

    public BlackboardPlayer FindPlayerByUID(int playerUID)
    {
        // Returns null when no player has this UID, so callers must check the result.
        return m_players.Find((BlackboardPlayer p) => { return p.uid == playerUID; });
    }

    public int GetRandomPlayerUID(int excludeUID)
    {
        // Only Connected players are candidates, so New, Lost and ManualQuit players are never
        // picked.
        List<BlackboardPlayer> players = m_players.FindAll((BlackboardPlayer p) => { return p.uid != excludeUID && p.connectionState == BlackboardPlayer.ConnectionState.Connected; });
        if (players.Count <= 0)
        {
            return 0;
        }

        // Random.Range with int arguments excludes the upper bound, so the index stays within 0 to
        // Count - 1.
        int i = UnityEngine.Random.Range(0, players.Count);
        return players[i].uid;
    }

    /// <summary>
    /// Picks one of the top scorers at random, skipping excludeUID; 0 means nobody is skipped, and
    /// 0 is returned when nobody qualifies.
    /// </summary>
    public int GetLeaderUID(int excludeUID)
    {
        if (m_players.Count <= 0)
        {
            return 0;
        }

        // Starts below any non-negative score. If every player is excluded it stays at -1, no
        // leader matches, and 0 is returned.
        int highestPoints = -1;
        m_players.ForEach((BlackboardPlayer p) =>
        {
            if (excludeUID == 0 || excludeUID != p.uid)
            {
                highestPoints = Mathf.Max(p.gamePoints, highestPoints);
            }
        });

        // Ties are kept. With A=10, B=10 and C=5 and no exclusion, leaders holds A and B and one
        // of them is chosen at random.
        List<BlackboardPlayer> leaders = m_players.FindAll((BlackboardPlayer p) => { return (p.gamePoints == highestPoints) && p.uid != excludeUID; });
        if (leaders.Count <= 0)
        {
            return 0;
        }

        int i = UnityEngine.Random.Range(0, leaders.Count);
        return leaders[i].uid;
    }

    public float GetElapsedMissionTime()
    {
        // Uses the subclass's idea of current game time, so on a client this is the estimated
        // server time minus the mission start.
        return GetCurrentGameTime() - m_missionStartTime;
    }

    public abstract float GetCurrentGameTime();

    public bool IsAnyPlayerWinner()
    {
        return m_players.Find((BlackboardPlayer p) => { return p.isWinner; }) != null;
    }

    public abstract bool IsChallengeResolved();

    /// <summary>
    /// Returns the shared fields to their lobby defaults; subclasses call this first and then clear
    /// their own state.
    /// </summary>
    public virtual void Reset()
    {
        m_serverName = string.Empty;
        m_lastUpdateTime = 0.0f;
        m_screenState = BlackboardScreenState.Lobby;
        m_countdown = 0;
        m_missionName = string.Empty;
        m_missionStartTime = 0.0f;
        m_challengeName = string.Empty;
        m_challengeEndTime = 0.0f;
        m_challengeFailOnComplete = false;
        m_challengeIsFinal = false;
        m_challengeIsResolved = false;
        m_enablePowerups = false;
        m_players.Clear();
        m_pausePlayerUID = 0;
    }
}

/// <summary>
/// One message in a player's mailbox. It is identified by Id, but Id is not part of its own
/// Serialise output: BlackboardPlayer writes the Id in front of each message.
/// </summary>
[Serializable]
public class BlackboardMessage
{
    public BlackboardMessageType type = BlackboardMessageType.None;
    public string dataString = string.Empty;
    public string extraDataString = string.Empty;
    public int dataInt = 0;
    public bool isRead = false;
    public bool isReferenced = false;

    /// <summary>
    /// A counter shared by every instance and used only by the parameterless constructor, so
    /// locally created ids start at 1 and rise by one per message.
    /// </summary>
    private static int nextId = 1;

    private int m_id = 0;

    /// <summary>
    /// Initializes a new instance of the <see cref="T:BlackboardMessage"></see> class.
    /// </summary>
    /// <remarks>
    /// Used when creating a new message on the server.
    /// </remarks>
    public BlackboardMessage()
    {
        // The id is taken before the counter is incremented, so the first message gets 1 and the
        // next one 2.
        m_id = BlackboardMessage.nextId;
        ++BlackboardMessage.nextId;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="T:BlackboardMessage"></see> class.
    /// </summary>
    /// <remarks>
    /// Used when constructing a new message from a network/storage packet.
    /// </remarks>
    /// <param name="id"></param>
    public BlackboardMessage(int id)
    {
        m_id = id;
    }

    /// <summary>
    /// Id of this message.
    /// </summary>
    public int Id
    {
        get { return m_id; }
    }

    /// <summary>
    /// Writes the type as one byte, then two length-prefixed strings, then a 32-bit int.
    /// Deserialise reads them back in the same order.
    /// </summary>
    public void Serialise(BinaryWriter writer)
    {
        writer.Write((byte)type);
        writer.Write(dataString);
        writer.Write(extraDataString);
        writer.Write(dataInt);
    }

    public void Deserialise(BinaryReader reader)
    {
        type = (BlackboardMessageType)reader.ReadByte();
        dataString = reader.ReadString();
        extraDataString = reader.ReadString();
        dataInt = reader.ReadInt32();
    }

    /// <summary>
    /// Clears the payload and flags but keeps Id, so the object still matches the same message.
    /// </summary>
    public void Reset()
    {
        type = BlackboardMessageType.None;
        dataString = string.Empty;
        extraDataString = string.Empty;
        dataInt = 0;
        isRead = false;
        isReferenced = false;
    }
}

/// <summary>
/// Client-side mirror: every setter sends a request to the server, and local state is replaced only
/// by Deserialise.
/// </summary>
public class ClientBlackboard : Blackboard
{
    private bool m_isValid = false;
    private float m_deserialiseTime;
    private NetClient m_client;

    /// <summary>
    /// Looks up the NetClient on the same GameObject on first use and caches it. Unity's bool check
    /// also treats a destroyed component as missing and fetches it again.
    /// </summary>
    private NetClient Client
    {
        get
        {
            if (!m_client)
            {
                m_client = GetComponent<NetClient>();
            }

            return m_client;
        }
    }

    public bool IsValid
    {
        get { return m_isValid; }
    }

    public override float GetCurrentGameTime()
    {
        // Estimates server time by adding local time since the last snapshot to the server's
        // timestamp: a snapshot stamped 100.0 and read 2.5 s ago gives 102.5.
        float timeElapsed = GetTimeSinceDeserialise();
        float gameTime = m_lastUpdateTime + timeElapsed;
        return gameTime;
    }

    public override bool IsChallengeResolved()
    {
        // Resolved only counts while a challenge is named, so a stale resolved flag with no
        // challenge reads false.
        return !string.IsNullOrEmpty(m_challengeName) && m_challengeIsResolved;
    }

    /// <summary>
    /// Gets the local player's display name.
    /// </summary>
    /// <returns>The local player's display name on success; string empty otherwise.</returns>
    public string GetPlayerDisplayName()
    {
        // If the local player is not in the list, GetLocalPlayer returns a placeholder, so this
        // yields an empty string rather than throwing.
        BlackboardPlayer localPlayer = GetLocalPlayer();
        return localPlayer.displayName;
    }

    /// <summary>
    /// Sets the local player's display name.
    /// </summary>
    /// <param name="displayName">Display name.</param>
    public void SetPlayerDisplayName(string displayName)
    {
        BlackboardPlayer localPlayer = GetLocalPlayer();
        // The compare uses the last snapshot, so calling twice before the server replies sends the
        // request twice.
        if (localPlayer.displayName != displayName)
        {
            Client.Send(NetMessageType.SetPlayerDisplayName, localPlayer.uid, displayName);
        }
    }

    /// <summary>
    /// Sets the local player's onlinePlayerId.
    /// </summary>
    /// <param name="onlinePlayerId">OnlineplayerId.</param>
    public void SetPlayerOnlinePlayerId(string onlinePlayerId)
    {
        BlackboardPlayer localPlayer = GetLocalPlayer();
        if (localPlayer.onlinePlayerId != onlinePlayerId)
        {
            Client.Send(NetMessageType.SetPlayerOnlinePlayerId, localPlayer.uid, onlinePlayerId);
        }
    }

    /// <summary>
    /// Gets the local player's avatar name.
    /// </summary>
    /// <returns>The local player's avatar name on success; string empty otherwise.</returns>
    public string GetPlayerAvatarName()
    {
        BlackboardPlayer localPlayer = GetLocalPlayer();
        return localPlayer.avatar;
    }

    /// <summary>
    /// Sets the local player's avatar name.
    /// </summary>
    /// <param name="avatarName">Avatar name.</param>
    public void SetPlayerAvatarName(string avatarName)
    {
        BlackboardPlayer localPlayer = GetLocalPlayer();
        if (localPlayer.avatar != avatarName)
        {
            Client.Send(NetMessageType.SetPlayerAvatarName, localPlayer.uid, avatarName);
        }
    }

    /// <summary>
    /// Gets the local player's state.
    /// </summary>
    /// <returns>The local player's state.</returns>
    public BlackboardPlayer.State GetPlayerState()
    {
        return GetLocalPlayer().state;
    }

    /// <summary>
    /// Sets the local player's state.
    /// </summary>
    /// <param name="state">State.</param>
    public void SetPlayerState(BlackboardPlayer.State state)
    {
        BlackboardPlayer localPlayer = GetLocalPlayer();
        if (localPlayer.state != state)
        {
            // Sent as one byte to match the byte-sized State field in the player snapshot.
            Client.Send(NetMessageType.SetPlayerState, localPlayer.uid, (byte)state);
        }
    }

    /// <summary>
    /// Sets the candidate mission name for the game session.
    /// </summary>
    /// <param name="missionName">Mission name.</param>
    public void SetMission(string missionName)
    {
        BlackboardPlayer localPlayer = GetLocalPlayer();
        Client.Send(NetMessageType.SetMission, localPlayer.uid, missionName);
    }
    public void VoteForMission(string missionName)
    {
        BlackboardPlayer localPlayer = GetLocalPlayer();
        Client.Send(NetMessageType.VoteForMission, localPlayer.uid, missionName);
    }
    public bool HasVotedForMission(string missionName)
    {
        BlackboardPlayer localPlayer = GetLocalPlayer();
        // Compares with the vote recorded in the last snapshot, so a vote just sent is not
        // reflected until the server echoes it.
        return localPlayer.votedMissionName == missionName;
    }
    public void RequestStartGame()
    {
        BlackboardPlayer localPlayer = GetLocalPlayer();
        Client.Send(NetMessageType.RequestStartGame, localPlayer.uid);
    }
    public void CancelStartGame()
    {
        BlackboardPlayer localPlayer = GetLocalPlayer();
        Client.Send(NetMessageType.CancelStartGame, localPlayer.uid);
    }
    public void SetMissionUnlocked(Item item)
    {
        BlackboardPlayer localPlayer = GetLocalPlayer();
        Client.Send(NetMessageType.SetMissionUnlocked, localPlayer.uid, item.name);
    }

    /// <summary>
    /// Sets the challenge as complete.
    /// </summary>
    /// <param name="challengeName">Challenge name.</param>
    public void SetChallengeComplete(string challengeName)
    {
        BlackboardPlayer localPlayer = GetLocalPlayer();
        Client.Send(NetMessageType.ChallengeComplete, localPlayer.uid, challengeName);
    }

    /// <summary>
    /// Gets the local player's points.
    /// </summary>
    /// <returns>The points on success; 0 otherwise.</returns>
    public int GetPoints()
    {
        BlackboardPlayer localPlayer = GetLocalPlayer();
        return localPlayer.gamePoints;
    }

    public void AddPoints(int points)
    {
        BlackboardPlayer localPlayer = GetLocalPlayer();
        Client.Send(NetMessageType.AddPoints, localPlayer.uid, points);
    }

    /// <summary>
    /// Gets the local player's powerup.
    /// </summary>
    /// <returns>The local player's powerup on success; null otherwise.</returns>
    public Powerup GetPowerup()
    {
        BlackboardPlayer localPlayer = GetLocalPlayer();
        return Singleton<PowerupManager>.Instance.FindPowerup(localPlayer.powerupName);
    }

    /// <summary>
    /// Sets the given powerup picked up.
    /// </summary>
    /// <param name="powerup">Powerup.</param>
    public void SetPowerupPickedUp(Powerup powerup)
    {
        BlackboardPlayer localPlayer = GetLocalPlayer();
        Client.Send(NetMessageType.PowerupPickedUp, localPlayer.uid, powerup.name);
    }

    /// <summary>
    /// Sets the current powerup used.
    /// </summary>
    public void SetPowerupUsed(int targetPlayerUID = BlackboardPlayer.INVALID_UID)
    {
        BlackboardPlayer localPlayer = GetLocalPlayer();
        Client.Send(NetMessageType.PowerupUsed, localPlayer.uid, targetPlayerUID);
    }

    /// <summary>
    /// Determines whether the player is dead.
    /// </summary>
    /// <param name="playerUID">Optional player UID. Otherwise local player assumed.</param>
    /// <returns>True if the player is dead; false otherwise.</returns>
    public bool IsPlayerDead(int playerUID = BlackboardPlayer.INVALID_UID)
    {
        // With no UID given, the local player is used; GetLocalPlayer never returns null, so an
        // absent local player reads as not dead via its placeholder.
        BlackboardPlayer player = (playerUID != BlackboardPlayer.INVALID_UID) ? FindPlayerByUID(playerUID) : GetLocalPlayer();
        if (player != null)
        {
            return player.isDead;
        }

        // An explicit UID that matches no player is treated as dead.
        return true;
    }

    public void SetPlayerDead()
    {
        BlackboardPlayer localPlayer = GetLocalPlayer();
        Client.Send(NetMessageType.PlayerDead, localPlayer.uid);
    }

    public void SendSpeech(int targetPlayerUID, string speechText, string speechParameter)
    {
        BlackboardPlayer localPlayer = GetLocalPlayer();
        Client.Send(NetMessageType.SendSpeech, localPlayer.uid, targetPlayerUID, speechText, speechParameter);
    }

    /// <summary>
    /// Marks the given message read on the server.
    /// </summary>
    /// <param name="message">Message.</param>
    public void SetMessageRead(BlackboardMessage message)
    {
        // isRead is a local flag that message deserialisation does not overwrite, so a message
        // that is kept across snapshots is reported to the server only once.
        if (message.isRead)
        {
            return;
        }

        BlackboardPlayer localPlayer = GetLocalPlayer();
        Client.Send(NetMessageType.MessageRead, localPlayer.uid, message.Id);
        // Set after sending so that later calls return early.
        message.isRead = true;
    }

    public void SetIsPaused(bool isPaused, NetPauseReason pauseReason)
    {
        BlackboardPlayer localPlayer = GetLocalPlayer();
        Client.Send(NetMessageType.IsPaused, isPaused, localPlayer.uid, (byte)pauseReason);
    }

    public string GetPausePlayerName()
    {
        // Returns an empty string when not paused, because no player has UID 0.
        BlackboardPlayer pausePlayer = FindPlayerByUID(m_pausePlayerUID);
        if (pausePlayer != null)
        {
            return pausePlayer.displayName;
        }

        return string.Empty;
    }

    /// <summary>
    /// Gets the persisted messages for the local player.
    /// </summary>
    /// <returns>The local player's messages.</returns>
    public List<BlackboardMessage> GetLocalMessages()
    {
        // For a missing local player this is the placeholder's new empty list, and anything added
        // to it is lost.
        return GetLocalPlayer().messages;
    }

    /// <summary>
    /// Gets the local player blackboard data. Returns an empty player when there is none.
    /// </summary>
    /// <returns>The local player on success; an empty player otherwise.</returns>
    public BlackboardPlayer GetLocalPlayer()
    {
        // Matches on the UID the NetManager assigns to this client.
        BlackboardPlayer player = FindPlayerByUID(NetManager.Instance.LocalPlayerUID);
        if (player != null)
        {
            return player;
        }

        // The placeholder is not added to m_players. Requests built from it carry UID 0, and edits
        // made to it are discarded.
        return new BlackboardPlayer(BlackboardPlayer.INVALID_UID);
    }

    #region Private Methods

    private float GetTimeSinceDeserialise()
    {
        return Time.time - m_deserialiseTime;
    }

    #endregion // Private Methods

    public override void Reset()
    {
        base.Reset();

        // Marks the blackboard invalid until the next snapshot is read.
        m_isValid = false;
        m_deserialiseTime = 0.0f;
    }

    /// <summary>
    /// Reads a full snapshot. The field order and widths must mirror the sender exactly, and the
    /// player section is reconciled by UID so existing BlackboardPlayer objects (and their
    /// local-only fields) survive.
    /// </summary>
    public void Deserialise(BinaryReader reader)
    {
        m_isValid = true;
        m_serverName = reader.ReadString();
        m_lastUpdateTime = reader.ReadSingle();
        m_screenState = (BlackboardScreenState)reader.ReadByte();
        m_countdown = reader.ReadInt32();
        m_countdownCancelPlayerUID = reader.ReadInt32();
        m_missionName = reader.ReadString();
        m_missionStartTime = reader.ReadSingle();
        m_challengeName = reader.ReadString();
        m_challengeEndTime = reader.ReadSingle();
        m_challengeFailOnComplete = reader.ReadBoolean();
        m_challengeIsFinal = reader.ReadBoolean();
        m_challengeIsResolved = reader.ReadBoolean();
        m_enablePowerups = reader.ReadBoolean();

        // The player count is one byte, so at most 255 players can be sent.
        int playerCount = reader.ReadByte();
        // Mark step: every known player starts unreferenced, and only those present in this
        // snapshot are marked again.
        m_players.ForEach((BlackboardPlayer p) => { p.isReferenced = false; });
        for (int i = 0; i < playerCount; ++i)
        {
            int uid = reader.ReadInt32();
            BlackboardPlayer player = FindPlayerByUID(uid);
            if (player == null)
            {
                player = new BlackboardPlayer(uid);
                m_players.Add(player);
            }

            player.Deserialise(reader);
            player.isReferenced = true;
        }

        // Sweep step: players the server no longer lists are removed, including the local player
        // if it was dropped.
        m_players.RemoveAll((BlackboardPlayer p) => { return !p.isReferenced; });

        m_pausePlayerUID = reader.ReadInt32();
        // Stamped last, so GetCurrentGameTime measures from when this snapshot was applied.
        m_deserialiseTime = Time.time;
    }
}

/// <summary>
/// Per-player synchronised data. The ping, lastPingResponse and isReferenced fields are not part of
/// the serialised snapshot and stay local.
/// </summary>
[Serializable]
public class BlackboardPlayer
{
    /// <summary>
    /// Values start at 1 and are written as a byte; 0 is not a defined state.
    /// </summary>
    public enum State
    {
        NotReady = 1,
        Ready = 2,
        Loading = 3,
        Loaded = 4,
        InGame = 5
    }

    public enum ConnectionState
    {
        None = 0,
        New = 1,
        Connected = 2,
        Lost = 3,
        ManualQuit = 4
    }

    public enum PingState
    {
        Low = 0,
        Medium = 1,
        High = 2
    }

    public enum ChallengeStatus
    {
        None = 0,
        Successful = 1,
        Failed = 2
    }

    /// <summary>
    /// UID 0 means no player. It is used as the default in optional parameters, in the local-player
    /// placeholder and in the pause check.
    /// </summary>
    public const int INVALID_UID = 0;

    public string displayName = string.Empty;
    public string onlinePlayerId = string.Empty;
    public string avatar = string.Empty;
    public State state = State.NotReady;
    public ConnectionState connectionState = ConnectionState.New;
    public string votedMissionName = string.Empty;
    public PingState pingState = BlackboardPlayer.PingState.Low;
    public int challengePlacement = 0;
    public int challengePoints = 0;
    public ChallengeStatus challengeStatus = ChallengeStatus.None;
    public int gamePoints = 0;
    public int gamePlacement = 0;
    public string powerupName;
    public bool isDead = false;
    public bool isWinner = false;
    public List<BlackboardMessage> messages = new List<BlackboardMessage>();
    public bool isReferenced = false;
    public float ping = 0.0f;
    public float lastPingResponse = 0.0f;
    public int uid;

    public BlackboardPlayer(int uid = BlackboardPlayer.INVALID_UID)
    {
        this.uid = uid;
    }

    /// <summary>
    /// Connected, Lost and ManualQuit all count as complete; only None and New do not.
    /// </summary>
    public bool IsNegotiationComplete
    {
        get { return connectionState != ConnectionState.None && connectionState != ConnectionState.New; }
    }

    public BlackboardMessage FindMessage(int id)
    {
        return messages.Find((BlackboardMessage m) => { return m.Id == id; });
    }

    /// <summary>
    /// Writes the fields in the fixed order that Deserialise reads. Enums are written as bytes and
    /// ints as 32 bits, followed by a message count and each message's Id before its body.
    /// </summary>
    public void Serialise(BinaryWriter writer)
    {
        writer.Write(displayName);
        writer.Write(onlinePlayerId);
        writer.Write(avatar);
        writer.Write((byte)state);
        writer.Write((byte)connectionState);
        writer.Write(votedMissionName);
        writer.Write(challengePlacement);
        writer.Write(challengePoints);
        writer.Write((byte)challengeStatus);
        writer.Write(gamePoints);
        writer.Write(gamePlacement);
        // BinaryWriter throws on a null string, so a null or empty powerup name is written as an
        // empty string.
        writer.Write(!string.IsNullOrEmpty(powerupName) ? powerupName : string.Empty);
        writer.Write(isDead);
        writer.Write(isWinner);
        writer.Write((byte)pingState);
        writer.Write(messages.Count);
        messages.ForEach((BlackboardMessage m) =>
        {
            writer.Write(m.Id);
            m.Serialise(writer);
        });
    }

    public void Deserialise(BinaryReader reader)
    {
        displayName = reader.ReadString();
        onlinePlayerId = reader.ReadString();
        avatar = reader.ReadString();
        state = (State)reader.ReadByte();
        connectionState = (ConnectionState)reader.ReadByte();
        votedMissionName = reader.ReadString();
        challengePlacement = reader.ReadInt32();
        challengePoints = reader.ReadInt32();
        challengeStatus = (ChallengeStatus)reader.ReadByte();
        gamePoints = reader.ReadInt32();
        gamePlacement = reader.ReadInt32();
        powerupName = reader.ReadString();
        isDead = reader.ReadBoolean();
        isWinner = reader.ReadBoolean();
        pingState = (PingState)reader.ReadByte();
        int messageCount = reader.ReadInt32();
        // Same mark-and-sweep as the player list: messages are matched by Id, so existing objects
        // and their local isRead flag survive the update.
        messages.ForEach((BlackboardMessage m) => { m.isReferenced = false; });
        for (int i = 0; i < messageCount; ++i)
        {
            int id = reader.ReadInt32();
            BlackboardMessage message = messages.Find((BlackboardMessage m) => { return m.Id == id; });
            if (message == null)
            {
                // The id from the stream is used as is, without touching the static counter.
                message = new BlackboardMessage(id);
                messages.Add(message);
            }

            message.Deserialise(reader);
            message.isReferenced = true;
        }

        messages.RemoveAll((BlackboardMessage m) => { return !m.isReferenced; });
    }

    /// <summary>
    /// Clears per-game results and the mailbox. Points start at the mission's startingPoints, or 0
    /// when no mission is given.
    /// </summary>
    public void PrepareForNewGame(Mission_Multiplayer mission)
    {
        challengePlacement = 0;
        challengePoints = 0;
        challengeStatus = ChallengeStatus.None;
        // Unity's bool conversion also treats a destroyed mission object as absent.
        gamePoints = (mission) ? mission.startingPoints : 0;
        gamePlacement = 0;
        powerupName = string.Empty;
        isDead = false;
        isWinner = false;
        votedMissionName = string.Empty;
        messages.Clear();
    }

    /// <summary>
    /// Unlike PrepareForNewGame, this keeps gamePoints, isDead, isWinner and the mission vote, and
    /// it also resets the ping tracking.
    /// </summary>
    public void PrepareForReconnection()
    {
        challengePlacement = 0;
        challengePoints = 0;
        challengeStatus = ChallengeStatus.None;
        gamePlacement = 0;
        powerupName = string.Empty;
        messages.Clear();

        pingState = BlackboardPlayer.PingState.Low;
        ping = 0.0f;
        lastPingResponse = 0.0f;
    }

    public string GetAvatarIconName()
    {
        Item item = ItemManager.Instance.GetItem("avatar", avatar);
        if (!item)
        {
            // Falls back to the avatar set's default item when the chosen avatar is not found, and
            // returns an empty string if that is missing too.
            item = ItemManager.Instance.GetItemSet("avatar").DefaultItem;
        }

        return (item) ? item.IconName : string.Empty;
    }
}
