/*
 * The Wi-Fi server transport: a TNet game server on NetManager.TCP_PORT that the clients'
 * NetClientImpl_TNet connect to, announcing the game on the local network on
 * NetManager.UDP_SEARCH_PORT for NetDiscoveryImpl_TNet (and announcing its shutdown there). Message
 * frames that clients send as Packet.RequestRaw are handed on through DataRecieved; messages to the
 * clients go to everyone in the game channel as Packet.ResponseRaw.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using UnityEngine;

public class NetServerImpl_TNet : NetServerImpl
{
	private const int CHANNEL_ID = 1;				// channel NetClientImpl_TNet joins
	private const float AnnouncePeriod = 1.0f;		// (secs) between announcements; discovery drops a server after 10 s of silence
	private const byte AnnounceRequest = 240;
	private const byte ShutdownRequest = 241;
	private const int DiscoveryMagic = 0x1337BEEF;

	private TNet.GameServer m_server = new TNet.GameServer();
	private TNet.UdpProtocol m_udpSocket = new TNet.UdpProtocol();
	private Dictionary<TNet.TcpPlayer, int> m_playerUIDs = new Dictionary<TNet.TcpPlayer, int>();
	private TNet.TcpPlayer m_msgPlayer;			// sender of the frame being handed on
	private string m_gameCode = string.Empty;
	private string m_errorMessage = string.Empty;
	private float m_lastAnnounceTime;

	public override bool IsInitComplete { get { return m_server.isActive; } }
	public override bool IsShutdownComplete { get { return !m_server.isActive; } }
	public override string GameCode { get { return m_gameCode; } }
	public override NetCommType CommType { get { return NetCommType.WiFi; } }
	public override string ErrorMessage { get { return m_errorMessage; } }

	public override bool Init()
	{
		m_errorMessage = string.Empty;

		if (!m_server.Start(NetManager.TCP_PORT)) {
			m_errorMessage = "Unable to host a game on port " + NetManager.TCP_PORT;
			return false;
		}
		m_server.onCustomPacket = OnCustomPacket;
		m_server.onPlayerDisconnect = OnPlayerDisconnect;

		// announce on the local network of the address games are hosted on
		IPAddress localAddress = NetUtilsTNet.DefaultLocalAddress;
		TNet.UdpProtocol.defaultNetworkInterface = localAddress ?? IPAddress.Any;
		m_udpSocket.Start(0);

		m_gameCode = NetUtilsTNet.GenerateGameCode(localAddress);
		m_playerUIDs.Clear();

		Announce(AnnounceRequest);
		m_lastAnnounceTime = Time.realtimeSinceStartup;
		return true;
	}

	public override void Shutdown()
	{
		if (m_udpSocket.isActive) {
			Announce(ShutdownRequest);
			m_udpSocket.Stop();
		}
		m_server.Stop();
		m_playerUIDs.Clear();
	}

	public override void OnConnectionAccepted(string protocolUserData, int playerUID)
	{
		if (m_msgPlayer != null) {
			m_playerUIDs[m_msgPlayer] = playerUID;
		}
	}

	public override bool Send(NetMessageType messageType, NetMessageRecipient recipients, params object[] args)
	{
		if (!m_server.isActive) {
			return false;
		}

		// Every message goes to all clients; each one acts only on what concerns its own UID.
		byte[] packet;
		using (MemoryStream s = new MemoryStream())
		using (BinaryWriter writer = new BinaryWriter(s)) {
			writer.Write((byte)TNet.Packet.ResponseRaw);
			writer.Write(NetUtilsTNet.GetRFCIdForMessageType(messageType));
			writer.WriteArray(args);
			writer.Flush();
			packet = s.ToArray();
		}

		foreach (TNet.TcpPlayer player in m_server.players) {
			if (player.channelID == CHANNEL_ID) {
				player.SendBytes(packet);
			}
		}
		return true;
	}

	private void Update()
	{
		m_server.Update();

		if (m_udpSocket.isActive && Time.realtimeSinceStartup > m_lastAnnounceTime + AnnouncePeriod) {
			Announce(AnnounceRequest);
			m_lastAnnounceTime = Time.realtimeSinceStartup;
		}
	}

	private void OnDestroy()
	{
		Shutdown();
	}

	private void OnApplicationQuit()
	{
		Shutdown();
	}

	// Discovery packet: [byte request][int32 magic], and for an announcement the host's player and
	// avatar names.
	private void Announce(byte request)
	{
		TNet.Buffer buffer = TNet.Buffer.Create();
		BinaryWriter writer = buffer.BeginWriting();
		writer.Write(request);
		writer.Write(DiscoveryMagic);
		if (request == AnnounceRequest) {
			writer.Write(SaveGameManager.LocalPlayerName);
			writer.Write(SaveGameManager.LocalPlayerAvatar.name);
		}
		buffer.EndWriting();
		m_udpSocket.Broadcast(buffer, NetManager.UDP_SEARCH_PORT);
		buffer.Recycle();
	}

	private void OnCustomPacket(TNet.TcpPlayer player, TNet.Packet request, BinaryReader reader)
	{
		if (request != TNet.Packet.RequestRaw || DataRecieved == null) {
			return;
		}

		// the reader is at the frame's message id
		Stream s = reader.BaseStream;
		byte[] data = reader.ReadBytes((int)(s.Length - s.Position));

		m_msgPlayer = player;
		DataRecieved(this, data);
		m_msgPlayer = null;
	}

	private void OnPlayerDisconnect(TNet.TcpPlayer player)
	{
		int playerUID;
		if (m_playerUIDs.TryGetValue(player, out playerUID)) {
			m_playerUIDs.Remove(player);
			if (PlayerDisconnected != null) {
				PlayerDisconnected(playerUID);
			}
		}
	}
}
