#define LOCAL_DEBUG

using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

//NOTE:
// this class can be overwritten to use a custom backend for server discovery
// either to target a specific platform, or for more complex behaviors like
// device relay systems
public class NetDiscoveryImpl_TNet : NetDiscoveryImpl
{
	// how long to wait before we assume a server has timed out (going offline)
	private const float DiscoveryTimeout = 10.0f;

	// container for keeping track of discovered servers
	private List<NetDiscoveryServer> m_servers = new List<NetDiscoveryServer>();
	private TNet.UdpProtocol m_udpSocket = new TNet.UdpProtocol();

	//initialize this implementation
	public override bool Init()
	{
		m_servers.Clear();

		// ensure the multicast address is the local network address
		TNet.UdpProtocol.defaultNetworkInterface = NetUtilsTNet.DefaultLocalAddress ?? IPAddress.Any;

		bool isListening = false;
		try {
			// listen for updates (UDP broadcast) on the discovery port & set return address for any packets to us
			isListening = m_udpSocket.Start(NetManager.UDP_SEARCH_PORT);
		} catch (SocketException) {
		} catch (Exception) {
		}

		if (!isListening) {
			return false;
		}

		// start listening for servers
		LocalLog("[NetDiscovery:TNet] Starting wifi discovery; my IP: " + NetUtilsTNet.DefaultLocalAddress);
		WiFiUtils.AcquireMulticastLock();

		return true;
	}

	public override void Shutdown()
	{
		// stop listening for servers
		LocalLog("[NetDiscovery:TNet] Stopping wifi discovery");
		WiFiUtils.ReleaseMulticastLock();
		m_udpSocket.Stop();
		m_servers.Clear();
	}

	// manage our multicast and socket locks when the app is put to sleep or woken up
	private void OnApplicationPause(bool paused)
	{
		if (paused) {
			// release our multicast lock and let the socket close
			WiFiUtils.ReleaseMulticastLock();
		} else {
			// reacquire multicast lock and socket that were lost
			WiFiUtils.AcquireMulticastLock();
		}
	}

	private void OnApplicationQuit()
	{
		m_udpSocket.Stop();
	}

	private void OnDestroy()
	{
		// still listening: destroyed without Shutdown
		if (m_udpSocket.isActive) {
			WiFiUtils.ReleaseMulticastLock();
		}
		m_udpSocket.Stop();
	}

	private void Update()
	{
		// process network updates
		ProcessPackets(m_udpSocket);

		// update timeouts, tell listener for any that timed out
		float curTime = Time.realtimeSinceStartup;
		int i = 0;
		while (i < m_servers.Count) {
			NetDiscoveryServer server = m_servers[i];
			if (curTime > server.LastSeenTime + DiscoveryTimeout) {
				LocalLog("[NetDiscovery:TNet] Server timed out: {0}", server.Address);
				m_servers.RemoveAt(i);
				ServerRemoved(server);
			} else {
				i++;
			}
		}
	}

	// scan for messages at our udp socket, allow callbacks to add/remove servers as inferred from packet content
	private void ProcessPackets(TNet.UdpProtocol udpSocket)
	{
		IPEndPoint senderIP;
		TNet.Buffer buffer;

		int numTimesProcessed = 0;
		while (udpSocket != null &&
			++numTimesProcessed <= 100 &&
			udpSocket.ReceivePacket(out buffer, out senderIP)) {
			if (buffer.size >= 5) {
				// read the message id
				try {
					var reader = buffer.BeginReading();
					var requestType = reader.ReadByte();
					int discoveryMagic = reader.ReadInt32();

					if (discoveryMagic == 322420463) {
						switch (requestType) {
						case 240: // server announce
							var serverName = reader.ReadString();
							var serverAvatarName = reader.ReadString();
							LocalLog("[NetDiscovery:TNet] Found server: {0} at {1}", serverName, senderIP.Address);
							NetDiscoveryServer discoveredServer = m_servers.Find(s => s.Address == senderIP.Address.ToString());
							if (discoveredServer == null) {
								discoveredServer = new NetDiscoveryServer();
								discoveredServer.CommType = NetCommType.WiFi;
								discoveredServer.Address = senderIP.Address.ToString();
								discoveredServer.ServerName = serverName;
								discoveredServer.AvatarName = serverAvatarName;
								discoveredServer.GameCode = NetUtilsTNet.GenerateGameCode(senderIP.Address);
								discoveredServer.LastSeenTime = Time.realtimeSinceStartup;
								m_servers.Add(discoveredServer);
								ServerAdded(discoveredServer);
							} else {
								discoveredServer.ServerName = serverName;
								discoveredServer.AvatarName = serverAvatarName;
								discoveredServer.LastSeenTime = Time.realtimeSinceStartup;
							}
							break;
						case 241: // server shutdown
							NetDiscoveryServer shutdownServer = m_servers.Find(s => s.Address == senderIP.Address.ToString());
							if (shutdownServer != null) {
								LocalLog("[NetDiscovery:TNet] Server shut down: {0} at {1}", shutdownServer.ServerName, shutdownServer.Address);
								m_servers.Remove(shutdownServer);
								ServerRemoved(shutdownServer);
							} else {
								LocalLog("[NetDiscovery:TNet] Received shutdown message from unknown server: {0}", senderIP.ToString());
							}
							break;
						}
					} else {
						LocalLog("[NetDiscovery:TNet] Ignoring packet from {0} that did not contain discovery magic", senderIP.Address.ToString());
					}
				} catch (System.Exception) {
				}
			} else {
				LocalLog("[NetDiscovery:TNet] Ignoring packet that was too small ({0}) from {1}", buffer.size, senderIP.Address.ToString());
			}
			buffer.Recycle();
		}
	}

	[System.Diagnostics.Conditional("LOCAL_DEBUG")]
	static private void LocalLog(string format, params object[] args)
	{
	}
}
