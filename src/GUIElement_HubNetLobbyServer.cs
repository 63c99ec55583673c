/*
 * Shows one discovered server in the lobby list from a NetDiscoveryServer. Setup keeps its Address
 * for the caller and uses the default avatar icon when the avatar item is not found. It uses the
 * default player name when the server name is null or empty, and picks the Multipeer or wifi icon
 * by comm type.
 */
using UnityEngine;

public class GUIElement_HubNetLobbyServer : GUIElement_Base
{
	public GUIButton button;
	public UISprite iconSprite;
	public UILabel nameLabel;
	public UISprite commTypeSprite;
	public UILabel gameCodeLabel;
    public string wifiSpriteName = "gui_icon_bw_wifi";
	public string multiPeerSpriteName = "gui_icon_bw_multipeer";

	public string Address { private set; get; }

	public void Setup(NetDiscoveryServer serverInfo){
		Address = serverInfo.Address;

		Item avatarItem = ItemManager.Instance.GetItem("avatar", serverInfo.AvatarName);
		iconSprite.spriteName = avatarItem ? avatarItem.iconName : ItemManager.Instance.GetItemSet("avatar").DefaultItem.iconName;
		nameLabel.text = !string.IsNullOrEmpty(serverInfo.ServerName) ? serverInfo.ServerName : SaveGameManager.DefaultPlayerName;
		commTypeSprite.spriteName = serverInfo.CommType == NetCommType.Multipeer ? multiPeerSpriteName : wifiSpriteName;
		gameCodeLabel.text = serverInfo.GameCode;
	}
}
