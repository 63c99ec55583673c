/*
 * Base for a server transport that NetServer creates, calls Init on, then polls each frame through
 * IsInitComplete and IsShutdownComplete; packets and disconnects come back through the two
 * delegates.
 */
using UnityEngine;

public abstract class NetServerImpl : MonoBehaviour
{
	public delegate void DataReceivedDelegate(NetServerImpl impl, byte[] data);
	public delegate void PlayerDisconnectedDelegate(int playerUID);

	public DataReceivedDelegate DataRecieved;
	public PlayerDisconnectedDelegate PlayerDisconnected;

	public abstract bool IsInitComplete { get; }
	public abstract bool IsShutdownComplete { get; }
	public abstract string GameCode { get; }
	public abstract NetCommType CommType { get; }
	public abstract string ErrorMessage { get; }

	public abstract bool Init();
	public abstract void Shutdown();
	/// <summary>
	/// Called by NetServer once a negotiating player has been added to the blackboard.
	/// </summary>
	public abstract void OnConnectionAccepted(string protocolUserData, int playerUID);

	//Returns true if sent, false if error
	public abstract bool Send(NetMessageType messageType, NetMessageRecipient recipients, params object[] args);
}
