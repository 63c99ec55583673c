/*
 * Shows one avatar item in a picker. Setup sets the icon and checks whether the item's requirement
 * item is unlocked. If it is, the button is enabled with a white sprite; if not, the button is
 * disabled and the sprite tinted with disabledSpriteColour.
 */
using UnityEngine;

public class GUIElement_HubPlayerAvatar : GUIElement_Base
{
	public GUIButton button;
	public UISprite sprite;
	public Color disabledSpriteColour;

	private Item m_avatar;
	public Item Avatar { get { return m_avatar; } }

	public bool IsSelected {
		get { return button.IsSelected; }
		set { button.IsSelected = value; }
	}
	
	public void Setup(Item avatar){
		m_avatar = avatar;
		sprite.spriteName = avatar.IconName;

		//only set disabled colour if player cannot select
		 if (m_avatar.requirements.item.Unlocked == true){
		 	sprite.color = Color.white;
		 	button.IsDisabled = false;
		 }else{
		 	sprite.color = disabledSpriteColour;
			button.IsDisabled = true;
		 }
	}
}
