/*
 * An on-screen panel for exercising discovery, client and server calls by hand. Awake loads or
 * seeds a display name and fun fact from PlayerPrefs and subscribes handlers to the static
 * delegates, which keep the discovered-peer list, connected-peer list and client state text
 * current. OnGUI draws three columns of buttons that call MultipeerDiscovery, MultipeerClient and
 * MultipeerServer, with a scrolling log below. Update rebuilds the log text from Logger only when
 * Logger.LastLogDate changes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace MitaTra {

	public class MultipeerTestGUI : MonoBehaviour
	{	
		/// <summary>
		/// These keys serve both as PlayerPrefs keys and as the keys of the table sent on Server
		/// Start, so the advertised fields match the saved ones.
		/// </summary>
		const string		DisplayNameKey			= "display_name";
		const string		FunFactKey				= "fun_fact";
	
		string 				m_displayName;
		string 				m_funFact;
		/// <summary>
		/// One entry is chosen at random on the first run, when no fun fact has been saved.
		/// </summary>
		string[] 			DefaultFunFacts			= new string[] {
			"Likes kittens"
			, "Watches daytime TV"
			, "Giggles incessantly"
			, "Has a pet condor"
			, "Makes games occasionally"
		};
	
		/// <summary>
		/// The last Logger.LastLogDate that was copied into m_log; Update compares it to decide
		/// whether a rebuild is needed.
		/// </summary>
		System.DateTime		m_lastLogDate;
		string				m_log							= string.Empty;
		Vector2				m_logScrollPos;
		bool				m_logSnapToBottom				= true;
		/// <summary>
		/// Longer text keeps only its newest end, e.g. 6200 characters become Substring(1200,
		/// 5000).
		/// </summary>
		int					MaxLogStringLength				= 5000;
		
		List<string>		m_discoveredPeers				= new List<string>();
		List<string>		m_connectedPeers				= new List<string>();
		string				m_lastClientState				= string.Empty;

	
//
//		MultipeerDiscovery
//
		
		void OnDiscoveryError(string error)
		{
		}
		
		void OnDiscoveryPeerFound(string peer, Hashtable info)
		{
			// List.Add does not check for duplicates, so a peer reported twice gets two Connect
			// buttons, and one loss removes only one entry.
			m_discoveredPeers.Add(peer);
		}
		
		void OnDiscoveryPeerLost(string peer)
		{
			m_discoveredPeers.Remove(peer);
		}
		
//
//		MultipeerServer
//
		
		void OnServerError(string error)
		{
		}
		
		void OnServerPeerConnecting(string peer)
		{
		}
		
		void OnServerPeerConnected(string peer)
		{
			// The same duplicate rule applies; each Drop button comes from this list.
			m_connectedPeers.Add(peer);
		}
		
		void OnServerPeerDisconnected(string peer)
		{
			m_connectedPeers.Remove(peer);
		}
		
		void OnServerSendDataError(string error)
		{
		}
		
		void OnServerDataReceived(string peer, byte[] data)
		{
		}
		
//
//		MultipeerClient
//
		
		void OnClientError(string error)
		{
		}
		
		void OnClientConnecting(string peer)
		{
			// This text is shown as the client column's label.
			m_lastClientState = "Connecting";
		}
		
		void OnClientConnected(string peer)
		{
			m_lastClientState = "Connected";
		}
		
		void OnClientDisconnected(string peer)
		{
			m_lastClientState = "Not connected";
		}
		
		void OnClientSendDataError(string error)
		{
		}
		
		void OnClientDataReceived(string peer, byte[] data)
		{
		}

		void Awake()
		{
			m_displayName = PlayerPrefs.GetString(DisplayNameKey);
			if (String.IsNullOrEmpty(m_displayName))
			{
				// A fallback name, saved at once so later runs read it back instead of reseeding.
				m_displayName = "小摔哥";
				PlayerPrefs.SetString(DisplayNameKey, m_displayName);
			}
			
			m_funFact = PlayerPrefs.GetString(FunFactKey);
			if (String.IsNullOrEmpty(m_funFact))
			{
				// The integer Random.Range excludes its maximum, so the index runs from 0 to
				// Length-1.
				m_funFact = DefaultFunFacts[UnityEngine.Random.Range(0, DefaultFunFacts.Length)];
				PlayerPrefs.SetString(FunFactKey, m_funFact);
			}
			
			// Subscribing in Awake means events from the first session already reach the peer
			// lists and state text.
			MultipeerDiscovery.Error 			+= OnDiscoveryError;
			MultipeerDiscovery.PeerFound 		+= OnDiscoveryPeerFound;
			MultipeerDiscovery.PeerLost 		+= OnDiscoveryPeerLost;
		
			MultipeerServer.Error 				+= OnServerError;
			MultipeerServer.PeerConnecting 		+= OnServerPeerConnecting;
			MultipeerServer.PeerConnected 		+= OnServerPeerConnected;
			MultipeerServer.PeerDisconnected 	+= OnServerPeerDisconnected;
			MultipeerServer.SendDataError 		+= OnServerSendDataError;
			MultipeerServer.DataReceived 		+= OnServerDataReceived;
			
			MultipeerClient.Error 				+= OnClientError;
			MultipeerClient.Connecting 			+= OnClientConnecting;
			MultipeerClient.Connected 			+= OnClientConnected;
			MultipeerClient.Disconnected 		+= OnClientDisconnected;
			MultipeerClient.SendDataError 		+= OnClientSendDataError;
			MultipeerClient.DataReceived 		+= OnClientDataReceived;
		}
	
		void Update()
		{
			// A DateTime comparison; the log string is rebuilt only when Logger reports a newer
			// entry.
			if (m_lastLogDate != Logger.LastLogDate)
			{
				m_log = String.Empty;
				foreach(string log in Logger.Logs)
				{
					m_log += log + "\n";
				}
				if (m_log.Length > MaxLogStringLength)
				{
					m_log = m_log.Substring(m_log.Length - MaxLogStringLength, MaxLogStringLength);
				}
				m_lastLogDate = Logger.LastLogDate;
			}
		}
		
		void OnGUI()
		{
			// Screen sizes are ints, so these divide as integers, e.g. a height of 1334 gives 111
			// and a width of 750 gives 246.
			float butHeight = Screen.height / 12;
			float third = Screen.width / 3 - 4;
			
			GUILayout.BeginVertical();
			
			GUILayout.BeginHorizontal();
			
			GUILayout.BeginVertical(GUILayout.Width(third));
			
			if (GUILayout.Button("Get local peer", GUILayout.Height(butHeight)))
			{
			}
			
			GUILayout.BeginVertical("box");
			
			GUILayout.Label("Discovery");
			
			if (GUILayout.Button("Discovery Start", GUILayout.Height(butHeight)))
			{
				MultipeerDiscovery.Start();
			}
			if (GUILayout.Button("Discovery Stop", GUILayout.Height(butHeight)))
			{
				MultipeerDiscovery.Stop();
			}
			if (GUILayout.Button("Discovery get peers", GUILayout.Height(butHeight)))
			{
				MultipeerDiscovery.GetPeers();
			}
			
			GUILayout.Space(20);
			
			GUILayout.Label("Discovered peers");
			
			foreach(var peer in m_discoveredPeers)
			{
				if (GUILayout.Button("Connect: " + peer, GUILayout.Height(butHeight)))
				{
					// Joins the chosen peer as a client; the outcome arrives later through
					// OnClientConnecting and OnClientConnected.
					MultipeerClient.Connect(peer);
				}
			}
			
			GUILayout.EndVertical();
			
			GUILayout.EndVertical();
			
			GUILayout.BeginVertical("box", GUILayout.Width(third));
	
			GUILayout.Label("Client " + m_lastClientState);
			
			if (GUILayout.Button("Client disconnect", GUILayout.Height(butHeight)))
			{
				MultipeerClient.Disconnect();
			}
			if (GUILayout.Button("Client get state", GUILayout.Height(butHeight)))
			{
			}
			if (GUILayout.Button("Client send Data", GUILayout.Height(butHeight)))
			{
				string data = "Hello world from the puny client!";
				MultipeerClient.SendData(UTF8Encoding.UTF8.GetBytes(data));
			}
					
			GUILayout.EndVertical();
				
			GUILayout.BeginVertical("box", GUILayout.Width(third));
			
			GUILayout.Label("Server");
			
			GUILayout.BeginHorizontal();
			
			GUILayout.Label("Name:", GUILayout.ExpandWidth(false));
			// OnGUI runs for every GUI event, so the edited value is written to PlayerPrefs on
			// each pass and persists immediately.
			m_displayName = GUILayout.TextField(m_displayName);
			PlayerPrefs.SetString(DisplayNameKey, m_displayName);
			
			GUILayout.Label("Fun fact:", GUILayout.ExpandWidth(false));
			m_funFact = GUILayout.TextField(m_funFact);
			PlayerPrefs.SetString(FunFactKey, m_funFact);
			
			GUILayout.EndHorizontal();
			
			if (GUILayout.Button("Server Start", GUILayout.Height(butHeight)))
			{
				// Built from the current text fields, so edits take effect on the next Server
				// Start.
				Hashtable userInfo = new Hashtable
				{
					{ DisplayNameKey, m_displayName },
					{ FunFactKey, 	  m_funFact },
				};
				MultipeerServer.Start(userInfo);
			}
			if (GUILayout.Button("Server Stop", GUILayout.Height(butHeight)))
			{
				MultipeerServer.Stop();
			}
			if (GUILayout.Button("Server get connected peers", GUILayout.Height(butHeight)))
			{
				MultipeerServer.GetConnectedPeers();
			}
			if (GUILayout.Button("Server send Data", GUILayout.Height(butHeight)))
			{
				string data = "Hello world from the magnificent server!";
				MultipeerServer.SendDataToAllPeers(UTF8Encoding.UTF8.GetBytes(data));
			}
			
			GUILayout.Space(20);
			
			GUILayout.Label("Connected peers");
			
			foreach(var peer in m_connectedPeers)
			{
				if (GUILayout.Button("Drop: " + peer, GUILayout.Height(butHeight)))
				{
					// The button disappears only once OnServerPeerDisconnected removes the peer.
					MultipeerServer.DropPeer(peer);
				}
			}
				
			GUILayout.EndVertical();
			
			GUILayout.EndHorizontal();
			
			GUILayout.FlexibleSpace();
			
			GUILayout.BeginVertical(String.Empty, "box");
		
			GUILayout.BeginHorizontal();

			GUILayout.Label("Log");
			
			GUILayout.Space(40);
			
			if (GUILayout.Button("Clear"))
			{
				// Setting m_lastLogDate to the current date keeps Update from rebuilding the old
				// text right after the clear.
				m_log = String.Empty;
				m_lastLogDate = Logger.LastLogDate;
				Logger.Logs.Clear();
			}
			
			m_logSnapToBottom = GUILayout.Toggle(m_logSnapToBottom, "Snap to bottom");
			// float.MaxValue is clamped by the scroll view to its end, keeping the newest lines
			// visible.
			if (m_logSnapToBottom)
				m_logScrollPos.y = float.MaxValue;
			
			GUILayout.FlexibleSpace();
			
			GUILayout.EndHorizontal();
		
			m_logScrollPos = GUILayout.BeginScrollView(m_logScrollPos);
			// Shows "<empty>" when there is no text, and limits the width to half the screen minus
			// 30 so long lines wrap.
			GUILayout.Label(
				m_log.Length > 0 ? m_log : "<empty>", 
				GUILayout.Width(Screen.width / 2 - 30)
			);
			GUILayout.EndScrollView();
			
			GUILayout.EndVertical();
		
			GUILayout.EndVertical();
		}
		
	}
}
