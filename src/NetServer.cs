using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NetServer : Singleton<NetServer>
{
	private const float DisconnectOnQuitDelay = 0.5f;
	private const float PingRequestPeriod = 2.0f;
	private const float PingUpdatePeriod = 1.0f;
	private const float PingTimeMedium = 0.200f;
	private const float PingTimeHigh = 0.500f;

	private NetState m_internalState = NetState.None;
	private ServerBlackboard m_serverBlackboard;
	private List<NetServerImpl> m_impl = new List<NetServerImpl>();
	private NetMsgRouter m_netMsgRouter = new NetMsgRouter();
	private NetServerImpl m_msgImpl = null;
	private float m_sendQuitMessageTime;
	private bool m_hasShutdownImpl;
	private string m_errorMessage;
	private float m_lastPingRequestTime;
	private float m_lastPingUpdateTime;

	public ServerBlackboard ServerBlackboard { get { return m_serverBlackboard; } }

	public NetState State { get { return m_internalState; } }

	public bool IsHosting { get { return (State == NetState.Starting || State == NetState.Ready); } }

	public string GameCode
	{
		get
		{
			foreach (NetServerImpl impl in m_impl) {
				if (!string.IsNullOrEmpty(impl.GameCode)) {
					return impl.GameCode;
				}
			}
			return string.Empty;
		}
	}

	public NetCommType FirstCommType
	{
		get
		{
			foreach (NetServerImpl impl in m_impl) {
				if (impl.IsInitComplete) {
					return impl.CommType;
				}
			}
			return NetCommType.None;
		}
	}

	public string ErrorMessage
	{
		get
		{
			if (!string.IsNullOrEmpty(m_errorMessage)) {
				return m_errorMessage;
			}

			foreach (NetServerImpl impl in m_impl) {
				if (!string.IsNullOrEmpty(impl.ErrorMessage)) {
					return impl.ErrorMessage;
				}
			}
			return string.Empty;
		}
		protected set { m_errorMessage = value; }
	}

	public bool Init()
	{
		ErrorMessage = string.Empty;

		if (m_internalState != NetState.None) {
			ErrorMessage = "Expected internal state to be None";
			return false;
		}

		if (m_impl.Count > 0) {
			ErrorMessage = "Expected to have no existing impl";
			return false;
		}

		InitImplementation<NetServerImpl_TNet>();
		if (m_impl.Count == 0) {
			return false;
		}

		m_serverBlackboard.Reset();
		m_internalState = NetState.Starting;

		m_lastPingRequestTime = 0.0f;
		m_lastPingUpdateTime = 0.0f;

		NetClient.Instance.Connect(GameCode, NetCommType.None);

		return true;
	}

	private void InitImplementation<T>() where T : NetServerImpl
	{
		GameObject obj = new GameObject(typeof(T).Name, typeof(T));
		NetServerImpl impl = (NetServerImpl)obj.GetComponent<T>();
		if (!impl.Init()) {
			ErrorMessage = string.IsNullOrEmpty(impl.ErrorMessage) ? "Init failed for impl" : impl.ErrorMessage;
			Destroy(obj);
			return;
		}

		m_impl.Add(impl);
		obj.transform.parent = transform;
		InitCallbacks(impl);
	}

	// Tells the server to begin shutting down.
	// This triggers a host-client quit, send a QUITTING message to all connected clients, etc.
	// State will eventually progress to None when the shutdown is complete.
	public void Shutdown()
	{
		switch (m_internalState) {
		case NetState.None:
		case NetState.Stopping:
			// Do nothing.
			break;
		default:
			if (m_internalState == NetState.Ready) {
				// Tell clients that the host is going away
				try {
					Send(NetMessageType.ServerQuitting, NetMessageRecipient.All);
				} catch (Exception) {
					// ignore exception: calling send when the server is shutting down might cause problems in a release version
				}
				m_sendQuitMessageTime = Time.realtimeSinceStartup;
			}
			m_hasShutdownImpl = false;
			m_internalState = NetState.Stopping;
			break;
		}
	}

	public bool IsPlayerConnected(int playerUID)
	{
		return (m_serverBlackboard.GetPlayerConnectionState(playerUID) == BlackboardPlayer.ConnectionState.Connected);
	}

	public void ProcessLocalClientPacket(byte[] data)
	{
		OnDataReceived(null, data);
	}

	private void Update()
	{
		switch (m_internalState) {
		case NetState.Starting:
			if (m_impl.Count > 0 && m_impl.TrueForAll(i => i.IsInitComplete)) {
				m_internalState = NetState.Ready;
			}
			break;
		case NetState.Ready:
			UpdateReady();
			break;
		case NetState.Stopping:
			if (!m_hasShutdownImpl) {
				// Give some time to send the quit message
				if (Time.realtimeSinceStartup > (m_sendQuitMessageTime + DisconnectOnQuitDelay)) {
					foreach (NetServerImpl impl in m_impl) {
						impl.Shutdown();
						ResetCallbacks(impl);
					}
					m_hasShutdownImpl = true;
				}
			} else if (m_impl.Count == 0 || m_impl.TrueForAll(i => i.IsShutdownComplete)) {
				InternalCleanUp();
				m_internalState = NetState.None;
			}
			break;
		}
	}

	private void UpdateReady()
	{
		float curTime = Time.unscaledTime;

		if (curTime >= m_lastPingRequestTime + PingRequestPeriod) {
			Send(NetMessageType.PingRequest, NetMessageRecipient.All, curTime);
			m_lastPingRequestTime = curTime;
		}

		if (curTime >= m_lastPingUpdateTime + PingUpdatePeriod) {
			for (int i = 0; i < m_serverBlackboard.Players.Count; i++) {
				BlackboardPlayer player = m_serverBlackboard.Players[i];
				if (player.connectionState == BlackboardPlayer.ConnectionState.Connected && player.lastPingResponse != 0.0f) {
					float pingAge = (curTime - player.lastPingResponse);
					int pingMult = Mathf.FloorToInt((pingAge - PingTimeMedium) / PingRequestPeriod);
					if (player.ping >= PingTimeHigh || pingMult >= 2) {
						m_serverBlackboard.SetPingState(player.uid, BlackboardPlayer.PingState.High);
					} else if (player.ping >= PingTimeMedium || pingMult >= 1) {
						m_serverBlackboard.SetPingState(player.uid, BlackboardPlayer.PingState.Medium);
					} else {
						m_serverBlackboard.SetPingState(player.uid, BlackboardPlayer.PingState.Low);
					}
				} else {
					m_serverBlackboard.SetPingState(player.uid, BlackboardPlayer.PingState.Low);
				}
			}
			m_lastPingUpdateTime = curTime;
		}
	}

	//------------------
	// PROTECTED
	//------------------

	protected override void Awake()
	{
		// Be sure to call parent Awake()
		base.Awake();

		m_lastPingRequestTime = 0.0f;
		m_lastPingUpdateTime = 0.0f;

		// Add a component to replicate one possible description of the game state
		m_serverBlackboard = gameObject.AddComponent<ServerBlackboard>();
		m_netMsgRouter.InitNetMsgHandlers(this);
	}

	private void OnApplicationQuit()
	{
		Shutdown();
		InternalCleanUp();
	}

	// Called when the game state stops.
	protected void InternalCleanUp()
	{
		foreach (NetServerImpl impl in m_impl) {
			ResetCallbacks(impl);
			Destroy(impl.gameObject);
		}
		m_impl.Clear();
		ErrorMessage = string.Empty;
	}

	private void InitCallbacks(NetServerImpl impl)
	{
		impl.DataRecieved += OnDataReceived;
		impl.PlayerDisconnected += OnPlayerDisconnected;
	}

	private void ResetCallbacks(NetServerImpl impl)
	{
		impl.DataRecieved -= OnDataReceived;
		impl.PlayerDisconnected -= OnPlayerDisconnected;
	}

	// Attempts to send a message to one or more recipients (depending on the recipient type)
	public void Send(NetMessageType messageType, NetMessageRecipient recipients, params object[] args)
	{
		// don't do anything if we don't have a valid implementation (ie not hosting)
		if (m_impl.Count == 0) {
			return;
		}

		// Broadcast to all impl
		m_impl.ForEach(i => i.Send(messageType, recipients, args));

		// Bounce back to the client (e.g. respond to a client ping)
		NetClient.Instance.Receive(messageType, args);
	}

	private void OnDataReceived(NetServerImpl impl, byte[] data)
	{
		m_msgImpl = impl;
		NetUtils.RouteRawPacket(this, m_netMsgRouter, data);
		m_msgImpl = null;
	}

	private void OnPlayerDisconnected(int playerUID)
	{
		m_serverBlackboard.RemovePlayer(playerUID);
	}

	#region Server handlers

	[NetMsgHandler(NetMessageType.NegotiateConnection)]
	void Msg_NegotiateConnection(byte protocolVersion, string protocolUserData, int playerUID, string extraData)
	{

		// check protocol version
		if (protocolVersion != NetManager.PROTOCOL_VERSION) {
			Send(NetMessageType.RejectConnection, NetMessageRecipient.All, playerUID, (byte)NetRejectConnectionReason.VersionMismatch);
			return;
		}

		// Decode negotiation data
		Hashtable data = null;
		try {
			data = MiniJsonExtensions.hashtableFromJson(extraData);
		} catch (Exception) {
			// ignore exception (MiniJsonExtensions is sketchy)
		}
		if (data == null) {
			Send(NetMessageType.RejectConnection, NetMessageRecipient.All, playerUID, (byte)NetRejectConnectionReason.VersionMismatch);
			return;
		}

		NetNegotiationData negotiationData = new NetNegotiationData();
		negotiationData.FromHashtable(data);

		if (!m_serverBlackboard.AddPlayer(playerUID)) {
			Send(NetMessageType.RejectConnection, NetMessageRecipient.All, playerUID, (byte)NetRejectConnectionReason.ServerFull);
			return;
		}

		if (m_msgImpl != null) {
			m_msgImpl.OnConnectionAccepted(protocolUserData, playerUID);
		}

		m_serverBlackboard.SetPlayerConnectionState(playerUID, BlackboardPlayer.ConnectionState.Connected);
		m_serverBlackboard.SetPlayerDisplayName(playerUID, negotiationData.PlayerName);
		m_serverBlackboard.SetPlayerAvatarName(playerUID, negotiationData.AvatarName);
		Send(NetMessageType.AcceptConnection, NetMessageRecipient.All, playerUID);
	}

	//TNET:[0] - The guy we are disconnecting
	[NetMsgHandler(NetMessageType.UserQuitting)]
	void Msg_UserQuitting(int playerUID)
	{
		m_serverBlackboard.SetPlayerConnectionState(playerUID, BlackboardPlayer.ConnectionState.ManualQuit);
	}

	//TNET:[0] - Requested by
	//TNET:[1] - Name to use
	[NetMsgHandler(NetMessageType.SetPlayerDisplayName)]
	void Msg_SetPlayerDisplayName(int playerUID, string displayName)
	{
		m_serverBlackboard.SetPlayerDisplayName(playerUID, displayName);
	}

	[NetMsgHandler(NetMessageType.SetPlayerOnlinePlayerId)]
	void Msg_SetPlayerOnlinePlayerId(int playerUID, string onlinePlayerId)
	{
		m_serverBlackboard.SetPlayerOnlinePlayerId(playerUID, onlinePlayerId);
	}

	//TNET:[0] - Requested by
	//TNET:[1] - Avatar to use
	[NetMsgHandler(NetMessageType.SetPlayerAvatarName)]
	void Msg_SetPlayerAvatarName(int playerUID, string avatarName)
	{
		m_serverBlackboard.SetPlayerAvatarName(playerUID, avatarName);
	}

	//TNET:[0] - Requested by
	//TNET:[1] - which new state to use
	[NetMsgHandler(NetMessageType.SetPlayerState)]
	void Msg_SetPlayerState(int playerUID, BlackboardPlayer.State state)
	{
		m_serverBlackboard.SetPlayerState(playerUID, state);
	}

	//TNET:[0] - requested by
	//TNET:[1] - which mission to use
	[NetMsgHandler(NetMessageType.SetMission)]
	void Msg_SetMission(int playerUID, string missionName)
	{
		if (m_serverBlackboard.ScreenState == BlackboardScreenState.Lobby ||
			m_serverBlackboard.ScreenState == BlackboardScreenState.Podium) {
			m_serverBlackboard.SetMission(missionName);
		}
	}

	//TNET:[0] - request by
	//TNET:[1] - which map to vote for
	[NetMsgHandler(NetMessageType.VoteForMission)]
	void Msg_VoteForMission(int playerUID, string locationName)
	{
		m_serverBlackboard.VoteForMission(playerUID, locationName);
	}

	//TNET:[0] - request by
	[NetMsgHandler(NetMessageType.RequestStartGame)]
	void Msg_RequestStartGame(int playerUID)
	{
		if ((m_serverBlackboard.ScreenState == BlackboardScreenState.Lobby) && (m_serverBlackboard.Players.Count >= 2)) {
			m_serverBlackboard.SetScreenState(BlackboardScreenState.Countdown);
		}
	}

	//TNET:[0] - request by
	[NetMsgHandler(NetMessageType.CancelStartGame)]
	void Msg_CancelStartGame(int playerUID)
	{
		if (m_serverBlackboard.ScreenState == BlackboardScreenState.Countdown) {
			m_serverBlackboard.SetCountdownCancelPlayer(playerUID);
			m_serverBlackboard.SetScreenState(BlackboardScreenState.Lobby);
		}
	}

	//TNET:[0] - request by
	//TNET:[1] - map unlocked when finished
	[NetMsgHandler(NetMessageType.SetMissionUnlocked)]
	void Msg_SetMissionUnlocked(int playerUID, string itemName)
	{
		m_serverBlackboard.SetMissionUnlocked(playerUID, itemName);
	}

	//TNET:[0] - request by
	//TNET:[1] - Challenge done
	[NetMsgHandler(NetMessageType.ChallengeComplete)]
	void Msg_ChallengeComplete(int playerUID, string challengeName)
	{
		m_serverBlackboard.SetPlayerChallengeComplete(playerUID, challengeName);
	}

	//TNET:[0] - request by
	//TNET:[1] - points to add
	[NetMsgHandler(NetMessageType.AddPoints)]
	void Msg_AddPoints(int playerUID, int points)
	{
		m_serverBlackboard.AddPoints(playerUID, points);
	}

	//TNET:[0] - request by
	//TNET:[1] - Powerup type awarded
	[NetMsgHandler(NetMessageType.PowerupPickedUp)]
	void Msg_PowerupPickedUp(int playerUID, string powerupName)
	{
		m_serverBlackboard.GivePowerupToPlayer(playerUID, powerupName);
	}

	//TNET:[0] - request by
	//TNET:[1] - target of the evil deed
	[NetMsgHandler(NetMessageType.PowerupUsed)]
	void Msg_PowerupUsed(int playerUID, int targetPlayerUID)
	{
		m_serverBlackboard.ApplyPlayerPowerup(playerUID, targetPlayerUID);
	}

	//TNET:[0] - request by
	[NetMsgHandler(NetMessageType.PlayerDead)]
	void Msg_PlayerDead(int playerUID)
	{
		m_serverBlackboard.SetPlayerDead(playerUID);
	}

	//TNET:[0] - request by
	//TNET:[1] - speech to Ally
	//TNET:[2] - text to display
	//TNET:[3] - what params are needed to speak this (item names etc)
	[NetMsgHandler(NetMessageType.SendSpeech)]
	void Msg_SendSpeech(int playerUID, int toPlayerUID, string speechText, string speechParameter)
	{
		m_serverBlackboard.HandleSpeech(playerUID, toPlayerUID, speechText, speechParameter);
	}

	//TNET:[0] - request by
	//TNET:[1] - message id to remove [MessageFromAllies] text
	[NetMsgHandler(NetMessageType.MessageRead)]
	void Msg_MessageRead(int playerUID, int messageId)
	{
		m_serverBlackboard.RemovePlayerMessage(playerUID, messageId);
	}

	[NetMsgHandler(NetMessageType.IsPaused)]
	void Msg_IsPaused(bool isPaused, int playerUID, NetPauseReason pauseReason)
	{
		m_serverBlackboard.SetIsPaused(isPaused, playerUID, pauseReason);
	}

	[NetMsgHandler(NetMessageType.PingResponse)]
	void Msg_PingResponse(int playerUID, float requestTime)
	{
		float responseTime = Time.unscaledTime;
		float pingTime = responseTime - requestTime;
		m_serverBlackboard.SetPingTime(playerUID, requestTime, pingTime);
	}

	#endregion
}
