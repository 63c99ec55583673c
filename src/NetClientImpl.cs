using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Transport abstraction owned by NetClient, which assigns all four callbacks before calling
/// Connect; subclasses call them without null checks.
/// </summary>
public abstract class NetClientImpl : MonoBehaviour
{
	public delegate void DataReceivedDelegate(byte[] data);

	public NetManager.SimpleNotificationDelegate	ConnectSuccessful;
	public NetManager.SimpleStringNotificationDelegate	ConnectFailed;
	public DataReceivedDelegate						DataRecieved;
	public NetClient.DisconnectedDelegate			Disconnected;

	public abstract bool		IsShutdownComplete	{ get; }
	public abstract string		GameCode			{ get; }
	public abstract NetCommType	CommType			{ get; }
	public virtual string		ProtocolUserData	{ get { return string.Empty; } }

	protected abstract void 	Awake();
	public abstract bool		Connect(string gameCode);
	public abstract void		Disconnect(NetDisconnectReason reason);
	public abstract bool		Send(NetMessageType messageType, params object[] args);
	public abstract void 		DebugLoseConnection();
}

public class NetClientImpl_Local : NetClientImpl
{
	private bool				m_isConnected;

	public override string			ProtocolUserData	{ get { return "local"; } }
	/// <summary>
	/// With no transport to drain, shutdown is complete as soon as the flag is cleared.
	/// </summary>
	public override bool			IsShutdownComplete	{ get { return !m_isConnected; } }
	public override string			GameCode			{ get { return NetServer.Instance.GameCode; } }
	public override NetCommType		CommType			{ get { return NetCommType.None; } }

	protected override void Awake()
	{
	}

	public override bool Connect(string address)
	{
		// Connection succeeds at once and synchronously; the address is ignored because packets go
		// straight to NetServer in the same process.
		m_isConnected = true;
		ConnectSuccessful();
		return true;
	}

	public override void Disconnect(NetDisconnectReason reason)
	{
		InternalDisconnect(reason);
	}

	private void InternalDisconnect(NetDisconnectReason reason)
	{
		// The guard makes Disconnected fire at most once per connection.
		if (m_isConnected)
		{
			m_isConnected = false;
			Disconnected(reason);
		}
	}


	public override void DebugLoseConnection()
	{
		InternalDisconnect(NetDisconnectReason.ConnectionLost);
	}

	public override bool Send(NetMessageType messageType, params object[] args)
	{
		if (m_isConnected)
		{
			// Packet layout is one message-type byte followed by the serialised args.
			using (MemoryStream s = new MemoryStream())
			using (BinaryWriter writer = new BinaryWriter(s))
			{
				writer.Write((byte)messageType);

				writer.WriteArray(args);
				NetServer.Instance.ProcessLocalClientPacket(s.ToArray());
			}
			return true;
		}
		return false;
	}
}

public class NetClientImpl_TNet : NetClientImpl
{
	private const int	CHANNEL_ID = 1;

	private const float	ShutdownWaitPeriod = 1f;	// (secs) of grace time before disconnecting upon game quit

	private string							m_address;
	private float							m_disconnectTime;
	private NetDisconnectReason				m_disconnectReason;
	private string							m_gameCode;
	private NetUtils.PacketQueue 			m_packetQueue = new NetUtils.PacketQueue();

	/// <summary>
	/// Shutdown counts as complete only when TNet is idle and at least ShutdownWaitPeriod (1 s) of
	/// real time has passed since the last disconnect timestamp.
	/// </summary>
	public override bool IsShutdownComplete	{ get { return !TNManager.isConnected && !TNManager.isTryingToConnect && Time.realtimeSinceStartup > m_disconnectTime + ShutdownWaitPeriod; } }
	public override string GameCode			{ get { return m_gameCode; } }
	public override NetCommType CommType	{ get { return NetCommType.WiFi; } }

	protected override void Awake()
	{
		// Set the player name we pass in so that the layer can give us his internal ID
		TNManager.playerName = NetManager.WritePlayerUID(NetManager.Instance.LocalPlayerUID);
	}

	public override bool Connect(string address)
	{
		if (TNManager.isConnected || TNManager.isTryingToConnect)
		{
			return false;
		}

		if (string.IsNullOrEmpty(address))
		{
			return false;
		}

		m_address = address;
		// Default reason for any drop not started through Disconnect.
		m_disconnectReason = NetDisconnectReason.ConnectionLost;

		// 5129 is used as the port when the address gives none.
		System.Net.IPEndPoint endPoint = TNet.Tools.ResolveEndPoint(address, 5129);
		if (endPoint == null)
		{
			return false;
		}

		m_gameCode = NetUtilsTNet.GenerateGameCode(endPoint.Address);

		TNManager.client.packetHandlers[(byte)251] = OnTNetPacketReceived;

		m_packetQueue.Clear();

		TNManager.Connect(endPoint, endPoint);

		return true;
	}

	public override void Disconnect(NetDisconnectReason reason)
	{
		DoDisconnect(reason);
	}

	private void DoDisconnect(NetDisconnectReason reason)
	{
		m_disconnectReason = reason;

		TNManager.Disconnect();
		m_disconnectTime = Time.realtimeSinceStartup;

		// The raw packet handler is removed and pending packets are dropped, so nothing is
		// delivered after a disconnect.
		TNManager.client.packetHandlers[(byte)251] = null;

		m_packetQueue.Clear();
	}

	#region MonoBehaviour

	private void Update()
	{
		// Packets are queued by the TNet handler and delivered here in Update, on the main thread
		// and in arrival order.
		m_packetQueue.ForEach(d =>
		{
			DataRecieved(d);
		});

		m_packetQueue.Clear();
	}

	private void OnApplicationQuit()
	{
		TNManager.Disconnect();
	}

	#endregion	// MonoBehaviour

	#region TNet Callbacks

	private void OnNetworkConnect(bool success, string message)
	{
		if (success)
		{
			TNManager.noDelay = true;
			// For TNet, connecting counts as successful only after the channel join, in
			// OnNetworkJoinChannel.
			TNManager.JoinChannel(CHANNEL_ID);
		}
		else
		{
			// Trailing whitespace and periods are trimmed from TNet's message before it is passed
			// on.
			char[] charsToTrim = {' ', '\t', '\r', '\n', '.'};
			string trimmedMessage = message.Trim(charsToTrim);

			ConnectFailed(trimmedMessage);
			TNManager.Disconnect();
			m_disconnectTime = Time.realtimeSinceStartup;
		}
	}

	private void OnNetworkError(string error)
	{
	}

	private void OnNetworkDisconnect()
	{
		m_disconnectTime = Time.realtimeSinceStartup;
		Disconnected(m_disconnectReason);
	}

	private void OnNetworkJoinChannel(bool success, string message)
	{
		// Finished connected!
		if (success)
		{
			ConnectSuccessful();
		}
		else
		{
			ConnectFailed(message);
			TNManager.Disconnect();
			m_disconnectTime = Time.realtimeSinceStartup;
		}
	}

	private void OnNetworkLeaveChannel()
	{
	}

	public override void DebugLoseConnection()
	{
		m_disconnectTime = Time.realtimeSinceStartup;
		m_disconnectReason = NetDisconnectReason.ConnectionLost;
		TNManager.Disconnect();
	}

	private void OnTNetPacketReceived(TNet.Packet response, BinaryReader reader, System.Net.IPEndPoint source)
	{
		if (response == TNet.Packet.ResponseRaw)
		{
			// NOTE: BinaryReader contains the RFC id and not a packet code
			m_packetQueue.Add(reader);
		}
	}

	#endregion	// TNet Callbacks

	public override bool Send(NetMessageType messageType, params object[] args)
	{
		if (TNManager.isConnected)
		{
			// The first byte is the RFC id mapped from the message type, not the raw
			// NetMessageType value.
			byte rfcID = NetUtilsTNet.GetRFCIdForMessageType(messageType);

			// BeginSend(): "Call this function to start sending a new packet."
			// Create a new packet "Container" ready for endpacket to finish it off
			System.IO.BinaryWriter binWriter = TNManager.BeginSend((byte)TNet.Packet.RequestRaw);

			// Write data...

			// First byte is index
			binWriter.Write(rfcID);

			binWriter.WriteArray(args);
			
			// EndSend(): Finish writting to the stream, making sure the packet is sent.
			// When outgoing messages are written to a stream, they will be sent as soon as the LateUpdate() 
			// function is called. This way multiple sends done in one frame can be combined into one packet, 
			// allowing to take advantage of UDP transfers and all the associated benefits.
			TNManager.EndSend();

			return true;
		}
		else
		{
			return false;
		}
	}
}
