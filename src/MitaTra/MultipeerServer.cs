/*
 * Static delegates that MultipeerManager raises for hosting-side events, including DataReceived
 * for queued incoming data, plus the commands the test panel calls. LOCAL_DEBUG is defined here,
 * so the LocalLog calls in this file are compiled in and their arguments are evaluated.
 */
#define LOCAL_DEBUG

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MitaTra {
	public class MultipeerServer
	{
		public delegate void SimplePeerDelegate(string peer);
		
		public static SimplePeerDelegate	Error;
		
		public static SimplePeerDelegate	PeerConnecting;
		
		public static SimplePeerDelegate	PeerConnected;
		
		public static SimplePeerDelegate	PeerDisconnected;
		
		public static SimplePeerDelegate	SendDataError;
	
		public static MultipeerManager.DataReceivedDelegate	DataReceived;
		
		
		static List<string> 		s_connectedPeers = new List<string>();
		
		public static List<string>	ConnectedPeers
		{
			get { return s_connectedPeers; }
		}
		
		
		public static bool Start(Hashtable info)
		{
			// The info table is turned into JSON text; the test panel passes display_name and
			// fun_fact entries.
			string infoJson = MiniJsonExtensions.toJson(info);
			
			LocalLog("[MultipeerServer] Start {0}", infoJson);
			
			return false;
		}
		
		public static void Stop()
		{
			LocalLog("[MultipeerServer] Stop");
			
			// Stop discards server data still queued in MultipeerManager, so nothing received
			// before stopping is delivered afterwards.
			MultipeerManager.ClearServerDataQueue();
		}
		
		public static void DropPeer(string peer)
		{
			LocalLog("[MultipeerServer] DropPeer {0}", peer);
		}
		
		public static string[] GetConnectedPeers()
		{
			LocalLog("[MultipeerServer] GetConnectedPeers");
			
			string[] peers = new string[]{};
						
			return peers;
		}
		
		public static void SendDataToAllPeers(byte[] data)
		{
			// Because LOCAL_DEBUG is defined, data.Length is read here and a null array throws.
			LocalLog("[MultipeerServer] SendDataToAllPeers: {0}", data.Length);
		}
		
		[System.Diagnostics.Conditional("LOCAL_DEBUG")]
		static void LocalLog(
			string format, 
			params object[] args
		)
		{
		}
	}
}
