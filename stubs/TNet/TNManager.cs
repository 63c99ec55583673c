/*
 * Stand-in for TNet's TNManager: the static face of the one TNet client of this process (TNet is an
 * Asset-Store library, not served by a registry). A hidden "TNManager" object polls the connection each
 * frame and tells every MonoBehaviour what happened by calling, by name as TNet does,
 * OnNetworkConnect(bool, string), OnNetworkDisconnect(), OnNetworkJoinChannel(bool, string),
 * OnNetworkLeaveChannel() and OnNetworkError(string). Part of the TNet replacement in stubs/TNet.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using TNet;
using UnityEngine;

public class TNManager : MonoBehaviour
{
	static TNManager mInstance;
	static GameClient mClient;

	/// <summary>
	/// The client object; its packetHandlers take the packets the client doesn't handle itself.
	/// </summary>

	static public GameClient client
	{
		get
		{
			if (mClient == null)
			{
				mClient = new GameClient();
				mClient.onConnect = (success, message) => Broadcast("OnNetworkConnect", new Type[] { typeof(bool), typeof(string) }, success, message);
				mClient.onDisconnect = () => Broadcast("OnNetworkDisconnect", Type.EmptyTypes);
				mClient.onJoinChannel = (success, message) => Broadcast("OnNetworkJoinChannel", new Type[] { typeof(bool), typeof(string) }, success, message);
				mClient.onLeaveChannel = () => Broadcast("OnNetworkLeaveChannel", Type.EmptyTypes);
				mClient.onError = (message) => Broadcast("OnNetworkError", new Type[] { typeof(string) }, message);
			}
			return mClient;
		}
	}

	static public bool isConnected { get { return client.isConnected; } }
	static public bool isTryingToConnect { get { return client.isTryingToConnect; } }
	static public bool isJoiningChannel { get { return client.isJoiningChannel; } }

	static public bool noDelay
	{
		get { return client.noDelay; }
		set { client.noDelay = value; }
	}

	/// <summary>
	/// Name sent to the server when connecting.
	/// </summary>

	static public string playerName
	{
		get { return client.playerName; }
		set { client.playerName = value; }
	}

	static public void Connect (IPEndPoint externalIP, IPEndPoint internalIP)
	{
		EnsureInstance();
		client.Connect(externalIP, internalIP);
	}

	static public void Disconnect ()
	{
		client.Disconnect();
	}

	static public void JoinChannel (int channelID)
	{
		client.JoinChannel(channelID);
	}

	static public BinaryWriter BeginSend (byte packetID)
	{
		return client.BeginSend(packetID);
	}

	static public void EndSend ()
	{
		client.EndSend();
	}

	/// <summary>
	/// Create the object. This replacement's server keeps no channel objects, so it is created
	/// here only and not on the other clients.
	/// </summary>

	static public void Create (GameObject go, Vector3 pos, Quaternion rot, bool persistent)
	{
		if (go != null) Instantiate(go, pos, rot);
	}

	static void EnsureInstance ()
	{
		if (mInstance == null)
		{
			GameObject go = new GameObject("TNManager");
			mInstance = go.AddComponent<TNManager>();
			DontDestroyOnLoad(go);
		}
	}

	void Update ()
	{
		if (mClient != null) mClient.ProcessPackets();
	}

	void OnDestroy ()
	{
		if (mInstance == this) mInstance = null;
	}

	/// <summary>
	/// Call the named method with these parameter types on every MonoBehaviour that has one.
	/// </summary>

	static void Broadcast (string methodName, Type[] types, params object[] args)
	{
		foreach (MonoBehaviour mb in FindObjectsOfType<MonoBehaviour>())
		{
			for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo method = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, types, null);
				if (method != null)
				{
					method.Invoke(mb, args);
					break;
				}
			}
		}
	}
}
