/*
 * Shows one starting mount choice, and its button only works once the mount is finalised. Setting
 * MissionStartingMount sets the icon and picks one of two looks. A finalised mount gets an enabled
 * sticky-toggle button, a white icon and no star count. Any other mount gets a disabled,
 * non-toggling button, a tinted icon and a label showing requiredStars.
 */
using UnityEngine;

public class GUIElement_HubMissionStartingMount : GUIElement_Base
{

	public UISprite iconSprite;
	public GUIButton button;
	public UILabel starCountLabel;

	public Color disabledSpriteColour = Color.grey;

	/// <summary>
	/// This is write-only and only forwards to the button.
	/// </summary>
	public bool IsSelected { set { button.IsSelected = value; } }

	private MissionStartingMount m_missionStartingMount;
	public MissionStartingMount MissionStartingMount
	{
		get { return m_missionStartingMount; }
		set {
			m_missionStartingMount = value;
			iconSprite.spriteName = m_missionStartingMount.iconName;

			if (m_missionStartingMount.IsFinalised) {
				button.toggleMode = GUIButton.ToggleMode.StickyToggle;
				button.IsDisabled = false;
				iconSprite.color = Color.white;
				starCountLabel.gameObject.SetActive(false);
			} else {
				button.toggleMode = GUIButton.ToggleMode.None;
				button.IsDisabled = true;
				iconSprite.color = disabledSpriteColour;
				starCountLabel.text = m_missionStartingMount.requiredStars.ToString();
				starCountLabel.gameObject.SetActive(true);
			}
		}
	}


}
