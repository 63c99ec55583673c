/*
 * Shows one player's podium entry: the name with a local, remote or disconnected theme, an avatar
 * dimmed to 30% grey when disconnected, and a placement sprite picked by the player's game
 * placement. Setup fills everything in one pass and stores the placement in Placement.
 */
using UnityEngine;

public class GUIElement_GameNetPodiumPlacement : GUIElement_Base
{
	public UILabel nameLabel;
	public GUILabelTheme localNameLabelTheme;
	public GUILabelTheme remoteNameLabelTheme;
	public GUILabelTheme disconnectedNameLabelTheme;

	public UISprite costumeSprite;
	public UISprite placementSprite;
	public string[] placementSpriteNames;

	private int m_playerUID;

	public int Placement { get; private set; }

	public bool IsLocalPlayer { get { return m_playerUID == NetManager.Instance.LocalPlayerUID; } }

	public void Setup(BlackboardPlayer player)
	{
		m_playerUID = player.uid;

		nameLabel.text = player.displayName;
		nameLabel.ApplyTheme(GetNameLabelTheme(player));
		costumeSprite.spriteName = player.GetAvatarIconName();

		float costumeSpriteColour = player.connectionState == BlackboardPlayer.ConnectionState.Connected ? 1f : 0.3f;
		costumeSprite.color = new Color(costumeSpriteColour, costumeSpriteColour, costumeSpriteColour);

		Placement = player.gamePlacement;
		// Placement is 1-based, so 1 uses index 0 and 3 uses index 2; a placement past the end of
		// the array hides the sprite.
		if (Placement - 1 < placementSpriteNames.Length)
		{
			placementSprite.enabled = true;
			placementSprite.spriteName = placementSpriteNames[Placement - 1];
		}
		else
		{
			placementSprite.enabled = false;
		}
	}

	private GUILabelTheme GetNameLabelTheme(BlackboardPlayer player)
	{
		// Local player is checked first, so a disconnected local player still gets the local
		// theme.
		if (player.uid == NetManager.Instance.LocalPlayerUID)
		{
			return localNameLabelTheme;
		}
		else if (player.connectionState == BlackboardPlayer.ConnectionState.Connected)
		{
			return remoteNameLabelTheme;
		}
		else
		{
			return disconnectedNameLabelTheme;
		}
	}
}
