/*
 * Manages a client's connection to a game server through a state machine ticked from Update.
 * Connect queues implementation component types for the chosen comm type. TryConnectNext builds
 * the next one as a child object, wires its callbacks and enters Connecting. Success moves the
 * client to Negotiating, which sends the negotiation message. The server's AcceptConnection moves
 * it to WaitingForData, and it becomes Ready once the blackboard holds the local player. Any
 * disconnect passes through ShuttingDown, which destroys the implementation and returns to None,
 * where the next queued type is tried. Blackboard updates from the server are deserialised into
 * the ClientBlackboard component, and unread messages are then dispatched.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class NetClient : Singleton<NetClient>
{
	public enum State
	{
		None,
		Connecting,
		Negotiating,
		WaitingForData,
		Ready,
		Quitting,
		ShuttingDown
	}

	public delegate void ConnectingDelegate(string address, NetCommType commType);
	public delegate void DisconnectedDelegate(NetDisconnectReason reason);
	public delegate void ReadyDelegate();
	public delegate void BlackboardUpdatedDelegate(ClientBlackboard clientBlackboard);
	public delegate void BlackboardMessageReceivedDelegate(BlackboardMessage message);

	public SpeechBag speechOnUserQuitting;

	public ConnectingDelegate Connecting;
	public DisconnectedDelegate Disconnected;
	public ReadyDelegate Ready;
	public BlackboardUpdatedDelegate BlackboardUpdated;
	public BlackboardMessageReceivedDelegate BlackboardMessageReceived;

	/// <summary>
	/// Real-time seconds spent in Quitting, after the UserQuitting message is sent on entry, before
	/// DoDisconnect runs.
	/// </summary>
	private const float			QuitDisconnectDelay = 2.0f;		// (secs) to delay before shutting the impl down

	private ClientBlackboard	m_clientBlackboard;
	private SimpleStateMachine<State> m_stateMachine = new SimpleStateMachine<State>();
	private NetCommType			m_commType;
	private NetClientImpl		m_impl;
	private List<string>		m_unlockedMissions = new List<string>();		// unlocked missions
	private NetMsgRouter		m_netMsgRouter = new NetMsgRouter();			// messages coming from the server
	private string				m_address = string.Empty;
	/// <summary>
	/// TryConnectNext removes entries from the front, in order; while entries remain, a failed
	/// attempt does not raise Disconnected.
	/// </summary>
	private List<Type>			m_implTypeQueue = new List<Type>();				// available implementation types
	private bool				m_waitForQuitMessage;
	private bool				m_abortMultiConnect;

	public ClientBlackboard ClientBlackboard
	{
		get { return m_clientBlackboard; }
	}

	public bool IsReadyToConnect
	{
		get { return m_stateMachine.State == State.None; }
	}

	public NetCommType CommType
	{
		get { return m_commType; }
	}

	public bool IsConnected
	{
		get { return m_stateMachine.State == State.Ready; }
	}

	public string GameCode
	{
		get { return m_impl != null ? m_impl.GameCode : string.Empty; }
	}

	public string ErrorMessage
	{
		get;
		protected set;
	}

	public List<string> UnlockedMissions
	{
		get { return m_unlockedMissions; }
	}

	#region API

	/// <summary>
	/// Fails and sets ErrorMessage unless the state is None and the previous implementation has
	/// been destroyed. NetCommType.None queues the local implementation and WiFi queues TNet; any
	/// other type leaves the queue empty, so TryConnectNext returns false.
	/// </summary>
	public bool Connect(string address, NetCommType commType)
	{
		if (m_stateMachine.State != State.None)
		{
			ErrorMessage = "Expected State to be None (not " + m_stateMachine.State + "); programmer error";
			return false;
		}

		if (m_impl != null)
		{
			ErrorMessage = "Expected m_impl to be null; programmer error";
			return false;
		}

		m_address = address;
		m_commType = commType;

		m_implTypeQueue.Clear();

		switch (commType)
		{
		case NetCommType.None:
			m_implTypeQueue.Add(typeof(NetClientImpl_Local));
			break;

		case NetCommType.WiFi:
			m_implTypeQueue.Add(typeof(NetClientImpl_TNet));
			break;
		}

		return TryConnectNext();
	}

	/// <summary>
	/// Reuses the last address and comm type, so it fails the same way Connect does if the previous
	/// shutdown has not yet reached None.
	/// </summary>
	public bool Reconnect()
	{
		return Connect(m_address, m_commType);
	}

	public void Disconnect()
	{
		// Emptying the queue first means the shutdown cannot fall through to another
		// implementation, and Disconnected is raised when it happens.
		m_implTypeQueue.Clear();

		switch (m_stateMachine.State)
		{
		case State.None:
		case State.Quitting:
		case State.ShuttingDown:
			break;

		default:
			if (speechOnUserQuitting != null)
			{
				if (!NetServer.Instance.IsHosting)
				{
					speechOnUserQuitting.Speak(0);
				}
			}

			m_stateMachine.SetState(State.Quitting);

			break;
		}
	}

	public bool Send(NetMessageType messageType, params object[] args)
	{
		if (m_impl != null)
		{
			return m_impl.Send(messageType, args);
		}
		else
		{
			return false;
		}
	}

	public void Receive(NetMessageType messageType, params object[] args)
	{
		m_netMsgRouter.Route(this, messageType, args);
	}

	public void DebugLoseConnection()
	{
		if (m_impl != null)
		{
			m_impl.DebugLoseConnection();
		}
	}

	#endregion	// API

	#region Impl switching

	/// <summary>
	/// Called from Connect and on every update in None, so after a failed implementation is
	/// destroyed the next queued type is attempted without further calls. With an empty queue it
	/// returns false and the state stays None.
	/// </summary>
	private bool TryConnectNext()
	{
		if (m_stateMachine.State != State.None)
		{
			ErrorMessage = "Expected State to be None (not " + m_stateMachine.State + "); programmer error";
			return false;
		}

		if (m_implTypeQueue.Count == 0)
		{
			return false;
		}

		Type impllType = m_implTypeQueue[0];
		m_implTypeQueue.RemoveAt(0);

		GameObject go = new GameObject(impllType.Name, impllType);
		go.transform.parent = this.transform;

		m_impl = go.GetComponent(impllType) as NetClientImpl;
		// Callbacks and the Connecting state are set before Connect, because the local
		// implementation calls ConnectSuccessful from inside Connect, and OnConnectSuccessful
		// ignores calls outside Connecting.
		m_impl.ConnectSuccessful = OnConnectSuccessful;
		m_impl.ConnectFailed = OnConnectFailed;
		m_impl.DataRecieved = OnDataReceived;
		m_impl.Disconnected = OnDisconnected;
		m_stateMachine.SetState(State.Connecting);

		if (m_impl.Connect(m_address))
		{
			return true;
		}
		else
		{
			// A failed start goes through the normal shutdown path, so the implementation is
			// destroyed before the next queued type is tried.
			DoDisconnect(NetDisconnectReason.ConnectionLost);
			return false;
		}
	}

	/// <summary>
	/// Does nothing in None or ShuttingDown, so repeated disconnect reports collapse into one
	/// shutdown.
	/// </summary>
	private void DoDisconnect(NetDisconnectReason reason)
	{
		switch (m_stateMachine.State)
		{
		case State.None:
		case State.ShuttingDown:
			break;

		default:
			// The state changes before m_impl.Disconnect because an implementation may report
			// Disconnected straight back into this method. The local one does, and the
			// ShuttingDown check then ignores it.
			m_stateMachine.SetState(State.ShuttingDown);
			m_impl.Disconnect(reason);

			// Only the final attempt is reported; earlier failures fall back to the next queued
			// type without notifying listeners.
			if (m_implTypeQueue.Count == 0)
			{
				if (this.Disconnected != null)
				{
					this.Disconnected(reason);
				}
			}

			break;
		}
	}

	private void OnConnectSuccessful()
	{
		// A success that arrives after a disconnect has started is ignored.
		if (m_stateMachine.State != State.Connecting)
		{
			return;
		}

		m_stateMachine.SetState(State.Negotiating);
	}

	private void OnConnectFailed(string error)
	{
		DoDisconnect(NetDisconnectReason.ConnectionLost);
	}

	private void OnDataReceived(byte[] data)
	{
		// Raw packets feed the same router as Receive, so transport data and local calls reach the
		// same NetMsgHandler methods.
		NetUtils.RouteRawPacket(this, m_netMsgRouter, data);
	}

	private void OnDisconnected(NetDisconnectReason reason)
	{
		this.DoDisconnect(reason);
	}

	#endregion	// Impl switching

	#region Messages

	/// <summary>
	/// Accept and reject messages for any UID other than the local player's are ignored, as are
	/// those that arrive outside Negotiating.
	/// </summary>
	[NetMsgHandler(NetMessageType.AcceptConnection)]
	public void Msg_AcceptConnection(int playerUID)
	{
		if (playerUID == NetManager.Instance.LocalPlayerUID)
		{
			if (m_stateMachine.State != State.Negotiating)
			{
				return;
			}

			m_stateMachine.SetState(State.WaitingForData);
		}
	}

	[NetMsgHandler(NetMessageType.RejectConnection)]
	public void Msg_RejectConnection(int playerUID, byte reasonByte)
	{
		NetRejectConnectionReason reason = (NetRejectConnectionReason)reasonByte;

		if (playerUID == NetManager.Instance.LocalPlayerUID)
		{
			if (m_stateMachine.State != State.Negotiating)
			{
				return;
			}

			// Reject reasons not mapped below fall back to ConnectionLost.
			NetDisconnectReason disconnectReason = NetDisconnectReason.ConnectionLost;
			switch (reason)
			{
			case NetRejectConnectionReason.VersionMismatch:
				disconnectReason = NetDisconnectReason.ServerVersionMismatch;
				break;

			case NetRejectConnectionReason.ServerFull:
				disconnectReason = NetDisconnectReason.ServerFull;
				break;

			case NetRejectConnectionReason.Kicked:
				disconnectReason = NetDisconnectReason.ServerKicked;
				break;
			}

			this.DoDisconnect(disconnectReason);
		}
	}

	[NetMsgHandler(NetMessageType.ServerQuitting)]
	public void Msg_ServerQuitting()
	{
		DoDisconnect(NetDisconnectReason.ServerShutdown);
	}

	[NetMsgHandler(NetMessageType.BlackboardUpdate)]
	public void Msg_BlackboardUpdate(byte[] data)
	{
		using (MemoryStream s = new MemoryStream(data))
		using (BinaryReader reader = new BinaryReader(s))
		{
			m_clientBlackboard.Deserialise(reader);
		}

		if (this.BlackboardUpdated != null)
		{
			this.BlackboardUpdated(m_clientBlackboard);
		}

		/* Proccess unread messages after we've updated the rest of the blackboard
		 */
		m_clientBlackboard.GetLocalMessages().ForEach(m =>
		{
			// Unread messages are handled once each: an UnlockMission message adds its dataString
			// unless already listed, listeners get the message, and it is marked read so the next
			// update does not deliver it again.
			if (!m.isRead)
			{
				if (m.type == BlackboardMessageType.UnlockMission)
				{
					if (!m_unlockedMissions.Contains(m.dataString))
					{
						m_unlockedMissions.Add(m.dataString);
					}
				}

				if (this.BlackboardMessageReceived != null)
				{
					this.BlackboardMessageReceived(m);
				}
				
				m_clientBlackboard.SetMessageRead(m);
			}
		});
	}

	[NetMsgHandler(NetMessageType.PingRequest)]
	private void Msg_PingRequest(float requestTime)
	{
		// Echoes the request time unchanged, together with the local UID.
		Send(NetMessageType.PingResponse, NetManager.Instance.LocalPlayerUID, requestTime);
	}

	#endregion	// Messages

	private void OnStateEntered(State state)
	{
		switch (state)
		{
		case State.Connecting:
			{
				// The blackboard and mission list are cleared on each attempt, and again when
				// ShuttingDown is left.
				m_clientBlackboard.Reset();
				m_unlockedMissions.Clear();

				if (Connecting != null)
				{
					Connecting(m_address, m_commType);
				}
				break;
			}

		case State.Negotiating:
			{
				// Sent the negotiation packet

				NetNegotiationData ncd = new NetNegotiationData();
				ncd.PlayerName = SaveGameManager.LocalPlayerName;
				ncd.AvatarName = SaveGameManager.LocalPlayerAvatar.name;

				Hashtable table = ncd.ToHashtable();
				string str = MiniJsonExtensions.toJson(table);

				// Clearing the queue here means a failure after negotiation starts raises
				// Disconnected instead of trying another implementation.
				m_implTypeQueue.Clear();

				Send(NetMessageType.NegotiateConnection,
					(byte)7,
					m_impl.ProtocolUserData,
					NetManager.Instance.LocalPlayerUID,
					str);
				break;
			}

		case State.WaitingForData:
			{
				// Copies the multiplayer missions unlocked locally into the blackboard.
				foreach (Mission_Multiplayer mission in MissionManager.Instance.multiplayerMissions)
				{
					if (mission.Unlocked)
					{
						m_clientBlackboard.SetMissionUnlocked(mission);
					}
				}
				break;
			}

		case State.Ready:
			{
				m_clientBlackboard.SetPlayerOnlinePlayerId(OnlineManager.Instance.LastPlayerId);

				if (Ready != null)
				{
					Ready();
				}
				break;
			}

		case State.Quitting:
			{
				// Sent the disconnect packet
				Send(NetMessageType.UserQuitting, NetManager.Instance.LocalPlayerUID);
				break;
			}

		case State.ShuttingDown:
			{
				break;
			}
		}
	}

	/// <summary>
	/// Leaving ShuttingDown clears the blackboard and unlocked missions, so no stale data remains
	/// in None.
	/// </summary>
	private void OnStateExited(State state, State nextState)
	{
		switch (state)
		{
		case State.ShuttingDown:
			{
				m_clientBlackboard.Reset();
				m_unlockedMissions.Clear();
				break;
			}
		}
	}

	/// <summary>
	/// Runs every frame through Update and UpdateState.
	/// </summary>
	private void OnStateUpdated(State state, float stateRealTime, float stateGameTime)
	{
		switch (state)
		{
		case State.None:
			{
				TryConnectNext();
				break;
			}

		case State.Connecting:
			break;

		case State.Negotiating:
			break;

		case State.WaitingForData:
			{
				// Wait for our player thingy
				if (m_clientBlackboard.GetLocalPlayer() != null && m_clientBlackboard.GetLocalPlayer().uid != 0)
				{
					// The client is Ready only when the blackboard has a local player with a
					// nonzero uid.
					m_stateMachine.SetState(State.Ready);
				}
				break;
			}

		// stateRealTime counts from entering Quitting, so with the delay of 2.0 the disconnect
		// happens on the first update after 2 seconds.
		case State.Quitting:
			{
				// Client is quitting, send user quitting message to server
				// Got to wait for a bit before the server will acknowledge
				if (stateRealTime > QuitDisconnectDelay)
				{
					DoDisconnect(NetDisconnectReason.UserInitiated);	// must be last of case block
				}
				break;
			}

		case State.ShuttingDown:
			{
				if (m_impl.IsShutdownComplete)
				{
					// The implementation is destroyed and nulled before returning to None, so
					// Connect's null check passes and TryConnectNext can create the next one.
					GameObject.Destroy(m_impl.gameObject);
					m_impl = null;

					m_stateMachine.SetState(State.None);	// must be last of case block
				}
				break;
			}
		}
	}

	private void Update()
	{
		m_stateMachine.UpdateState();
	}

	protected override void Awake()
	{
		base.Awake();

		// Handlers are attached before SetState(None) so the state machine's callbacks are in
		// place from the start; InitNetMsgHandlers then registers this object's NetMsgHandler
		// methods with the router.
		m_stateMachine.StateEntered += OnStateEntered;
		m_stateMachine.StateExited += OnStateExited;
		m_stateMachine.StateUpdated += OnStateUpdated;

		m_stateMachine.SetState(State.None);

		m_clientBlackboard = gameObject.AddComponent<ClientBlackboard>();

		m_netMsgRouter.InitNetMsgHandlers(this);
	}

	[System.Diagnostics.Conditional("LOCAL_DEBUG")]
	private static void LocalLog(string format, params object[] args)
	{
	}
}
