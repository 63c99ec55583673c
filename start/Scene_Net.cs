/*
 * The boot scene's net part: the manager prefabs NetManager (with the popup texts shown when a LAN
 * game is lost), NetClient, NetServer and NetDiscovery, as the game's prefabs would hold them.
 * GameManager instantiates them; the transports are created by these managers when needed. Also whom
 * each of the world's powerups hits in a versus round, and what the players say in the versus lobby.
 */
using UnityEngine;

static partial class BootScene
{
	static partial void AddNet(Context ctx)
	{
		NetManager netManager = ctx.Prefab("NetManager", typeof(NetManager)).GetComponent<NetManager>();
		netManager.popupStringsOnDisconnect = new NetManager.DisconnectedPopupData[]
		{
			NetPopup(NetDisconnectReason.ConnectionLost, "MP_CONNECTION_LOST_TITLE", "MP_CONNECTION_LOST"),
			NetPopup(NetDisconnectReason.ServerShutdown, "MP_SERVER_SHUTDOWN_TITLE", "MP_SERVER_SHUTDOWN"),
			NetPopup(NetDisconnectReason.ServerFull, "MP_SERVER_FULL_TITLE", "MP_SERVER_FULL"),
			NetPopup(NetDisconnectReason.ServerVersionMismatch, "MP_VERSION_MISMATCH_TITLE", "MP_VERSION_MISMATCH"),
			NetPopup(NetDisconnectReason.ServerKicked, "MP_KICKED_TITLE", "MP_KICKED"),
		};
		ctx.ManagerPrefabs.Add(netManager.gameObject);

		ctx.ManagerPrefabs.Add(ctx.Prefab("NetClient", typeof(NetClient)));
		ctx.ManagerPrefabs.Add(ctx.Prefab("NetServer", typeof(NetServer)));
		ctx.ManagerPrefabs.Add(ctx.Prefab("NetDiscovery", typeof(NetDiscovery)));

		// Whom each of the world's powerups hits when a player of a versus round uses it.
		foreach (Powerup powerup in ctx.PrefabRoot.GetComponentsInChildren<Powerup>(true))
		{
			powerup.target = powerup is Powerup_Slap || powerup is Powerup_Obelisk ? PowerupTarget.SingleOther
				: powerup is Powerup_Missile ? PowerupTarget.Leader
				: powerup is Powerup_Flip || powerup is Powerup_ReverseControls ? PowerupTarget.AllOthers
				: PowerupTarget.Myself;
		}

		// The versus screen redraws the hub title's panel once it is open.
		ctx.SceneRoot.transform.Find("GUI/Screens/GUIPiece_HubScreenTitle").gameObject.AddComponent<UIPanel>();

		// What the players say in the versus lobby.
		GUIScreen_HubVersus versus = ctx.SceneRoot.transform.Find("GUI/Screens/GUIScreen_HubVersus").GetComponent<GUIScreen_HubVersus>();
		versus.speechOnJoin = AddSpeechBag(versus.gameObject, "SpeechOnJoin", "SPEECH_JOIN");
		versus.speechOnBored = AddSpeechBag(versus.gameObject, "SpeechOnBored", "SPEECH_BORED");
		versus.speechOnStartCountdown = AddSpeechBag(versus.gameObject, "SpeechOnStartCountdown", "SPEECH_START_COUNTDOWN");
		versus.speechOnCancelCountdown = AddSpeechBag(versus.gameObject, "SpeechOnCancelCountdown", "SPEECH_CANCEL_COUNTDOWN");
		versus.speechOnCountdownStopped = AddSpeechBag(versus.gameObject, "SpeechOnCountdownStopped", "SPEECH_COUNTDOWN_STOPPED");
		versus.speechOnPokeSelf = AddSpeechBag(versus.gameObject, "SpeechOnPokeSelf", "SPEECH_POKE_SELF");
		versus.speechOnPokePlayer = AddSpeechBag(versus.gameObject, "SpeechOnPokePlayer", "SPEECH_POKE_PLAYER");
	}

	static NetManager.DisconnectedPopupData NetPopup(NetDisconnectReason reason, string title, string message)
	{
		NetManager.DisconnectedPopupData data = new NetManager.DisconnectedPopupData();
		data.disconnectReason = reason;
		data.title = title;
		data.messages = new string[] { message };
		return data;
	}
}
