/*
 * Represents one player slot in the network lobby. OnEnable resets the slot to empty, with UID 0
 * and no name. The owner then fills in PlayerUID and PlayerName and calls UpdateColours and
 * UpdatePingState with the slot's BlackboardPlayer. UpdateColours shows the empty panel for null;
 * otherwise it picks the name theme in order: local player first, then connected remote player,
 * then disconnected.
 */
using UnityEngine;

public class GUIElement_HubNetLobbyPlayer : GUIElement_Base
{
	public GameObject emptyPanel;
	public GameObject mainPanel;
	public UILabel nameLabel;
	public GUILabelTheme localNameLabelTheme;
	public GUILabelTheme remoteNameLabelTheme;
	public GUILabelTheme disconnectedNameLabelTheme;
	public UISprite avatarSprite;
	public GUIButton button;
	public GameObject waitingObject;
	public GameObject pingWarningRoot;

	private int m_playerUID;
	public int PlayerUID {
		get { return m_playerUID; }
		set
		{
			m_playerUID = value;
			UpdateNameLabel();
		}
	}

	private string m_playerName;
	public string PlayerName {
		get { return m_playerName; }
		set
		{
			m_playerName = value;
			UpdateNameLabel();
		}
	}

	private GUISpeechBubble m_speechBubble;

	public bool IsWaiting {
		get { return waitingObject.activeSelf; } 
		set { waitingObject.SetActive(value); }
	}

	/// <summary>
	/// A freshly enabled slot has UID 0, so it counts as local only if the local UID is also 0.
	/// </summary>
	public bool IsLocalPlayer { get { return m_playerUID == NetManager.Instance.LocalPlayerUID; } }

	void OnEnable(){
		m_playerUID = 0;
		m_playerName = string.Empty;
		emptyPanel.SetActive(true);
		mainPanel.SetActive(false);
		if (m_speechBubble) {
			m_speechBubble.HideSpeech(animate:false);
		}
	}

	void OnDisable(){

	}

	void Awake(){
		// Unity runs Awake before OnEnable, so the bubble is cached in time for OnEnable to hide
		// speech without animation. If no GUISpeechBubble is found, that step is skipped.
		m_speechBubble = GetComponent<GUISpeechBubble>();
		pingWarningRoot.SetActive(false);
	}

	public void UpdatePingState(BlackboardPlayer player){
		// The warning shows for any ping state other than Low and stays hidden for a null player.
		pingWarningRoot.SetActive(player != null && player.pingState != BlackboardPlayer.PingState.Low);
	}

	public void UpdateColours(BlackboardPlayer blackboardPlayer){
		if(blackboardPlayer == null){
			emptyPanel.SetActive(true);
			mainPanel.SetActive(false);
		}
		else{
			emptyPanel.SetActive(false);
			mainPanel.SetActive(true);

			bool isConnected = blackboardPlayer.connectionState == BlackboardPlayer.ConnectionState.Connected;

			if(IsLocalPlayer)
				nameLabel.ApplyTheme(localNameLabelTheme);
			else if(isConnected)
				nameLabel.ApplyTheme(remoteNameLabelTheme);
			else
				nameLabel.ApplyTheme(disconnectedNameLabelTheme);
		}
	}
	
	private void UpdateNameLabel(){
		nameLabel.text = m_playerName;
	}
}
