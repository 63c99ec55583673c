/*
 * Receives native callbacks for discovery, hosting and joining events and relays each one to the
 * matching static delegate on MultipeerDiscovery, MultipeerServer or MultipeerClient. Incoming
 * data takes a separate path: static callbacks copy the native bytes into a managed array and push
 * it onto one of two static queues, one for server data and one for client data. Each Update
 * drains both queues on the main thread into MultipeerServer.DataReceived and
 * MultipeerClient.DataReceived. The queues are shared by every instance, and the Clear methods let
 * Stop calls discard data that has not yet been delivered.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using AOT;

namespace MitaTra {

	public class MultipeerManager : MonoBehaviour
	{
		public static MultipeerManager Instance;

		public string					serviceType 						= "mitatra-proj";
		
		class PeerData
		{ 
			public string				peer;
			public byte[]				data;
		};
		
		public delegate void			DataReceivedDelegate(string peer, byte[] data);
		
		
		/// <summary>
		/// Static so the static data callbacks can reach them without an instance; every access
		/// locks the queue object itself, so enqueueing and draining never interleave.
		/// </summary>
		static Queue<PeerData>			s_serverDataQueue 					= new Queue<PeerData>();
		static Queue<PeerData>			s_clientDataQueue					= new Queue<PeerData>();
		/// <summary>
		/// Per-queue cap for one Update; leftovers wait for later frames, e.g. 250 queued items are
		/// delivered as 100, 100 and then 50 over three frames.
		/// </summary>
		int								MaxQueuedDataProcessedPerUpdate 	= 100;
		
		
		public static string GetLocalPeer()
		{
			// Comes from Unity's device identifier, not from the native layer.
			return SystemInfo.deviceUniqueIdentifier;
		}
		
		public static void ClearServerDataQueue()
		{
			lock(s_serverDataQueue)
			{
				s_serverDataQueue.Clear();
			}
		}
		
		public static void ClearClientDataQueue()
		{
			lock(s_clientDataQueue)
			{
				s_clientDataQueue.Clear();
			}
		}
		
		//
		// Native -> MultipeerDiscovery callbacks
		//
		
		void OnDiscoveryError(string error)
		{
			// The null check is needed because invoking a delegate with no subscribers throws a
			// NullReferenceException.
			if (MultipeerDiscovery.Error != null)
			{
				MultipeerDiscovery.Error(error);
			}
		}
		
		void OnDiscoveryPeerFound(string infoJson)
		{
			// The whole parsed table goes to listeners so they can read any advertised fields; the
			// peer id falls back to an empty string when the "peer" key is absent.
			Hashtable info = MiniJsonExtensions.hashtableFromJson(infoJson);
			string peer = HashtableUtils.GetString(info, "peer", String.Empty);
			if (MultipeerDiscovery.PeerFound != null)
			{
				MultipeerDiscovery.PeerFound(peer, info);
			}
		}
		
		void OnDiscoveryPeerLost(string peer)
		{
			if (MultipeerDiscovery.PeerLost != null)
			{
				MultipeerDiscovery.PeerLost(peer);
			}
		}
		
		//
		// Native -> MulitpeerServer callbacks
		//
		
		void OnServerError(string error)
		{
			if (MultipeerServer.Error != null)
			{
				MultipeerServer.Error(error);
			}
		}
		
		void OnServerPeerConnecting(string peer)
		{
			if (MultipeerServer.PeerConnecting != null)
			{
				MultipeerServer.PeerConnecting(peer);
			}
		}
		
		void OnServerPeerConnected(string peer)
		{
			if (MultipeerServer.PeerConnected != null)
			{
				MultipeerServer.PeerConnected(peer);
			}
		}
		
		void OnServerPeerDisconnected(string peer)
		{
			if (MultipeerServer.PeerDisconnected != null)
			{
				MultipeerServer.PeerDisconnected(peer);
			}
		}
		
		void OnServerSendDataError(string error)
		{
			if (MultipeerServer.SendDataError != null)
			{
				MultipeerServer.SendDataError(error);
			}
		}
		
		/// <summary>
		/// Signature shared by both data callbacks; the MonoPInvokeCallback attributes name it so
		/// Mono's AOT compilation can let native code call these static methods.
		/// </summary>
		private delegate void	OnDataReceivedCallback(string peer, IntPtr dataBuf, int dataSize);
		
		[MonoPInvokeCallback(typeof(OnDataReceivedCallback))]
		static void OnServerDataReceived(string peer, IntPtr dataBuf, Int32 dataSize)
		{
			// Copying gives the queued item its own bytes, independent of the native buffer; a
			// negative size makes the allocation throw OverflowException.
			var buf = new byte[dataSize];
			Marshal.Copy(dataBuf, buf, 0, (Int32)dataSize);
			
			lock(s_serverDataQueue)
			{
				s_serverDataQueue.Enqueue(new PeerData{peer = peer, data = buf});
			}
		}
		
		//
		// Native -> MultipeerClient callbacks
		//
		
		void OnClientError(string error)
		{
			if (MultipeerClient.Error != null)
			{
				MultipeerClient.Error(error);
			}
		}
		
		void OnClientConnecting(string peer)
		{
			if (MultipeerClient.Connecting != null)
			{
				MultipeerClient.Connecting(peer);
			}
		}
		
		void OnClientConnected(string peer)
		{
			if (MultipeerClient.Connected != null)
			{
				MultipeerClient.Connected(peer);
			}
		}
		
		void OnClientDisconnected(string peer)
		{
			if (MultipeerClient.Disconnected != null)
			{
				MultipeerClient.Disconnected(peer);
			}
		}
	
		
		[MonoPInvokeCallback(typeof(OnDataReceivedCallback))]
		static void OnClientDataReceived(string peer, IntPtr dataBuf, Int32 dataSize)
		{
			var buf = new byte[dataSize];
			Marshal.Copy(dataBuf, buf, 0, (Int32)dataSize);
			
			lock(s_clientDataQueue)
			{
				s_clientDataQueue.Enqueue(new PeerData{peer = peer, data = buf});
			}
		}

		
		/// <summary>
		/// With no subscriber the queue is emptied instead of kept, so data arriving while nobody
		/// listens is dropped rather than delivered later. Callbacks run while the lock is held, so
		/// a callback that enqueues data waits until this drain ends.
		/// </summary>
		void ProcessQueue(Queue<PeerData> queue, DataReceivedDelegate callback)
		{
			lock(queue)
			{
				if (callback == null)
				{
					queue.Clear();
					return;
				}
				
				int count = 0;
				while(queue.Count > 0)
				{
					var pd = queue.Dequeue();
					callback(pd.peer, pd.data);
						
					// The count is raised after each delivery, so the loop stops right after the
					// hundredth callback.
					if (++count >= MaxQueuedDataProcessedPerUpdate)
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Server data is always delivered before client data within a frame.
		/// </summary>
		void Update()
        {	
			ProcessQueue(s_serverDataQueue, MultipeerServer.DataReceived);
			ProcessQueue(s_clientDataQueue, MultipeerClient.DataReceived);
        }

		void Awake ()
		{
		}
	
		/// <summary>
		/// Calls are removed at compile time unless the calling file defines LOCAL_DEBUG.
		/// </summary>
		[System.Diagnostics.Conditional("LOCAL_DEBUG")]
		static void LocalLog(
			string format, 
			params object[] args
		)
		{
		}
	}
}
