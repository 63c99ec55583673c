using UnityEngine;

/// <summary>
/// Holds settings for how GUIButtons should behave.
/// </summary>
public class GUIButtonTheme : ScriptableObject
{
	#region Normal
	/// <summary> Sprite name to use when in the Normal state. </summary>
	[Header("Normal")]
	public string normalSpriteName;
	/// <summary> Theme to apply to the content label when in the Normal state. </summary>
	public GUILabelTheme normalContentLabelTheme;
	#endregion

	#region Pressed
	/// <summary> Sprite name to use when in the Pressed state. </summary>
	[Header("Pressed")]
	public string pressedSpriteName;
	/// <summary> Theme to apply to the content label when in the Pressed state. </summary>
	public GUILabelTheme selectedContentLabelTheme;
	#endregion

	#region Normal + Focused
	/// <summary> Sprite name to use when in the Normal state but focused. </summary>
	[Header("Normal + Focused")]
	public string normalFocusedSpriteName;
	/// <summary> Theme to apply to the content label when in the Normal state but focused. </summary>
	public GUILabelTheme normalFocusedContentLabelTheme;
	#endregion

	#region Pressed + Focused
	/// <summary> Sprite name to use when in the Pressed state but focused. </summary>
	[Header("Pressed + Focused")]
	public string pressedFocusedSpriteName;
	#endregion

	#region Normal + Disabled
	/// <summary> Sprite name to use when in the Normal state but disabled. </summary>
	[Header("Normal + Disabled")]
	public string normalDisabledSpriteName;
	/// <summary> Sprite name to use when in the Pressed state but disabled. </summary>
	[Header("Pressed + Disabled")]
	public string pressedDisabledSpriteName;
	/// <summary> Theme to apply to the content label when in the Normal state but disabled. </summary>
	public GUILabelTheme normalDisabledContentLabelTheme;
	#endregion

	#region Size and offset variables
	/// <summary> The size of the base sprite, used for offset calculation. </summary>
	[Header("Size and offset")]
	public Vector2 defaultSpriteSize = new Vector2(512, 512);
	/// <summary> Offset of the content of a GUIButton when in the Pressed state. </summary>
	public Vector2 pressedContentOffset = new Vector2(0, -15f);
	/// <summary> Scale of the GUIButton when pressed. </summary>
	public float pressedScale = 1;
	/// <summary> Scale of the GUIButton when selected. </summary>
	public float selectedScale = 1;
	public Color normalContentTintColour = Color.white;
	/// <summary> Colour to tint the tintContent widget array when in the Selected state. </summary>
	[Header("Selected")]
	public Color selectedContentTintColour = Color.white;
	/// <summary> Colour to tint the tintContent widget array when in the Normal + Focused state. </summary>
	public Color normalFocusedContentTintColour = Color.white;
	/// <summary> Colour to tint the tintContent widget array when in the Normal + Disabled state. </summary>
	public Color normalDisabledContentTintColour = Color.white;
	#endregion

	/// <summary>
	/// Applies the theme's settings to a GUIButton.
	/// </summary>
	/// <param name='button'>Button to modify.</param>
	/// <param name='state'>State to apply in.</param>
	/// <param name='isDisabled'>Whether the button should be treated as disabled.</param>
	/// <param name='isFocused'>Whether the button should be treated as focused.</param>
	public void ApplyToButton(GUIButton button, GUIButton.State state, bool isDisabled, bool isFocused)
	{
		// Focus doesn't make sense when using touch, so only treat the Selected state as focused.
		if(UICamera.currentScheme == UICamera.ControlScheme.Touch)
		{
			isFocused = (state == GUIButton.State.Selected);
		}
		
		if(button.sprite)
		{
			// Apply sprite
			switch(state)
			{
			case GUIButton.State.Normal:
				button.sprite.spriteName = isFocused ? normalFocusedSpriteName : (isDisabled ? normalDisabledSpriteName : normalSpriteName);
				
				break;
			case GUIButton.State.Pressed:
				button.sprite.spriteName = isFocused ? pressedFocusedSpriteName : (isDisabled ? pressedDisabledSpriteName : pressedSpriteName);
				
				break;
				
			case GUIButton.State.Selected:
				button.sprite.spriteName = isFocused ? pressedFocusedSpriteName : pressedSpriteName;
				
				break;
			}
			
			// Apply content label offset correction
			if(button.content)
			{
				Vector3 offsetCorrection = (state == GUIButton.State.Normal) ? Vector3.zero : CalculatePressedContentOffset(button.sprite);
				button.content.localPosition = offsetCorrection;
			}
		}
		
		// Apply content scaling
		if(pressedScale != 1 || selectedScale != 1)
		{
			// Scale content either by the content transform or the GUIButton transform
			Transform scalingTransform = button.content ? button.content : button.transform;
			
			switch(state)
			{
			case GUIButton.State.Normal:
				scalingTransform.localScale = button.InitialLocalScale;
				break;
			
			case GUIButton.State.Pressed:
				scalingTransform.localScale = button.InitialLocalScale * pressedScale;
				break;
			
			case GUIButton.State.Selected:
				scalingTransform.localScale = button.InitialLocalScale * selectedScale;
				
				break;
			}
		}
		
		// Apply tint colours
		if(button.contentTintWidgets.Length > 0)
		{
			Color tintColour = Color.white;
			
			if(state == GUIButton.State.Selected){ tintColour = selectedContentTintColour; }
			else if(isFocused){ tintColour = normalFocusedContentTintColour; }
			else if(isDisabled){ tintColour = normalDisabledContentTintColour; }
			else{ tintColour = normalContentTintColour; }
			
			foreach(UIWidget widget in button.contentTintWidgets)
			{
				widget.color = tintColour;
			}
		}
		
		// Apply label themes
		if(button.contentLabels.Length > 0)
		{
			GUILabelTheme labelTheme = null;
			
			if(state == GUIButton.State.Selected){ labelTheme = selectedContentLabelTheme; }
			else if(isFocused){ labelTheme = normalFocusedContentLabelTheme; }
			else if(isDisabled){ labelTheme = normalDisabledContentLabelTheme; }
			else{ labelTheme = normalContentLabelTheme; }
			
			foreach(UILabel label in button.contentLabels)
			{
				label.ApplyTheme(labelTheme);
			}
		}
	}
	
	/// <summary>
	/// Calculates the offset of content, including scaling.
	/// </summary>
	/// <returns>Content offset.</returns>
	/// <param name='sprite'>UISprite used to size the button.</param>
	public Vector3 CalculatePressedContentOffset(UISprite sprite)
	{
		return new Vector3( ((sprite.width / defaultSpriteSize.x) * pressedContentOffset.x),
		                    ((sprite.height / defaultSpriteSize.y) * pressedContentOffset.y) );
	}
}
