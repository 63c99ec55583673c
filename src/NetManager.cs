using TNet;
using UnityEngine;
using System;

public class NetManager : MonoBehaviour
{
	// singleton pattern
	public static NetManager Instance;

	// Any strings that we want to display in the game should go here.
	// Because this object will persist between scene changes, it's nice for
	// showing messages that should be visible after scene changes, such as
	// connection issues. 
	public DisconnectedPopupData[] popupStringsOnDisconnect;

	[Serializable]
	public class DisconnectedPopupData
	{
		public string title;
		public NetDisconnectReason disconnectReason;
		public string[] messages;
	}

	public delegate void SimpleNotificationDelegate();
	public delegate void SimpleStringNotificationDelegate(string data);

	// Ports to use for local network stuff.
	public const int TCP_PORT = 5129;
	public const int UDP_SEARCH_PORT = 5130;		// for server discovery (udp broadcast)
	public const byte PROTOCOL_VERSION = 7;

	private int m_localPlayerUID = 0;
	public int LocalPlayerUID
	{
		get
		{
			if (m_localPlayerUID == 0) {
				m_localPlayerUID = UnityEngine.Random.Range(1000000, int.MaxValue);
			}
			return m_localPlayerUID;
		}
	}

	public Item LocalPlayerAvatar
	{
		get
		{
			return ItemManager.Instance.GetItemSet("avatar").EquippedItem;
		}
	}

	//------------------
	// PUBLIC METHODS
	//------------------

	void Start()
	{
	}

	public static NetWiFiStatus GetWiFiStatus()
	{
		return NetWiFiStatus.Connected;
	}

	public static string GetWiFiSSID()
	{
		string rawSSID = WiFiUtils.GetSSID();
		rawSSID = rawSSID.Trim(new char[1] { '\"' });
		return rawSSID;
	}

	public static void GetNetPopupStrings(NetDisconnectReason disconnectReason, out string title, out string content)
	{
		if (!Instance) {
			title = string.Empty;
			content = string.Empty;
			return;
		}

		DisconnectedPopupData popupData = ListUtils.Find(Instance.popupStringsOnDisconnect, d => d.disconnectReason == disconnectReason);
		if (popupData != null) {
			title = popupData.title;
			content = (popupData.messages.Length > 0) ? popupData.messages[UnityEngine.Random.Range(0, popupData.messages.Length)] : string.Empty;
		} else {
			title = string.Empty;
			content = string.Empty;
		}
	}

	/////////////////
	// Core MonoBehavior methods
	/////////////////

	void Awake()
	{
		// singleton
		Instance = this;
	}

	public static NetBluetoothStatus GetBluetoothStatus()
	{
		return NetBluetoothStatus.Unsupported;
	}

	public static int ParsePlayerUID(string playerUID)
	{
		int localUID;
		return (int.TryParse(playerUID, out localUID)) ? localUID : 0;
	}

	public static string WritePlayerUID(int playerUID)
	{
		return playerUID.ToString();
	}
}
