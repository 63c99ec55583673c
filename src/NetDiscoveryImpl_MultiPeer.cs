/*
 * A discovery back end driven by the static MultipeerDiscovery events. Init subscribes and starts
 * discovery, and Shutdown unsubscribes and stops it. Each found peer becomes a server entry with
 * the Multipeer comm type, the peer string as its address, and the name and avatar read from the
 * info table, defaulting to empty. Lost peers are looked up by address and removed. Defining
 * LOCAL_DEBUG keeps the Conditional LocalLog calls in the build.
 */
#define LOCAL_DEBUG

using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using MitaTra;

public class NetDiscoveryImpl_MultiPeer : NetDiscoveryImpl
{
	private List<NetDiscoveryServer>	m_servers = new List<NetDiscoveryServer>();

	public override bool Init()
	{
		LocalLog("[NetDiscovery:Multipeer] Init");
		m_servers.Clear();

		MultipeerDiscovery.Error += OnError;
		MultipeerDiscovery.PeerFound += OnPeerFound;
		MultipeerDiscovery.PeerLost += OnPeerLost;

		MultipeerDiscovery.Start();
		return true;
	}

	public override void Shutdown()
	{
		LocalLog("[NetDiscovery:Multipeer] Shutdown");

		MultipeerDiscovery.Error -= OnError;
		MultipeerDiscovery.PeerFound -= OnPeerFound;
		MultipeerDiscovery.PeerLost -= OnPeerLost;

		MultipeerDiscovery.Stop();
	}

	private void OnError(string error)
	{
		LocalLog("[NetDiscovery:Multipeer] OnClientError: " + error);
	}

	private void OnPeerFound(string peer, Hashtable info)
	{
		LocalLog("[NetDiscovery:Multipeer] OnPeerFound: {0}, {1}, {2}", peer, info.GetString("name", string.Empty), info.GetString("avatar", string.Empty));

		NetDiscoveryServer server = new NetDiscoveryServer
		{
			CommType = NetCommType.Multipeer,
			Address = peer,
			ServerName = info.GetString("name", string.Empty),
			AvatarName = info.GetString("avatar", string.Empty),
			LastSeenTime = Time.realtimeSinceStartup
		};

		// Entries are added without a duplicate check.
		m_servers.Add(server);
		ServerAdded(server);
	}

	private void OnPeerLost(string peerID)
	{
		LocalLog("[NetDiscovery:Multipeer] OnPeerLost: {0}", peerID);

		NetDiscoveryServer server = m_servers.Find(s => s.Address == peerID);
		// Peer IDs that were never recorded are ignored, and no ServerRemoved is raised for them.
		if (server == null) return;
		m_servers.Remove(server);

		ServerRemoved(server);
	}

	[System.Diagnostics.Conditional("LOCAL_DEBUG")]
	private static void LocalLog(string format, params object[] args)
	{
	}
}
