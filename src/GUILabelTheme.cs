using UnityEngine;

/// <summary>
/// Theme class encapsulating settings for a label. Use to make UI responsive to platforms.
/// </summary>
public class GUILabelTheme : ScriptableObject
{
	public UIFont bitmapFont;
	public bool applyGradient;
	public Color gradientTop = Color.white;
	public Color gradientBottom = Color.grey;
	public UILabel.Effect effectStyle;
	public Vector2 effectDistance = new Vector2(2, 2);
	public Color effectColor = Color.black;
	public Color color = Color.white;
	public int spacingX;
	public int spacingY;
	
	/// <summary>
	/// Copies settings from a label into this theme.
	/// </summary>
	/// <param name='label'>Label to copy from.</param>
	public void CopyFromLabel(UILabel label)
	{
		bitmapFont = label.bitmapFont;
		applyGradient = label.applyGradient;
		gradientTop = label.gradientTop;
		gradientBottom = label.gradientBottom;
		effectStyle = label.effectStyle;
		effectDistance = label.effectDistance;
		effectColor = label.effectColor;
		color = label.color;
		spacingX = label.spacingX;
		spacingY = label.spacingY;
	}
	
	/// <summary>
	/// Applies the theme's settings to a label.
	/// </summary>
	/// <param name='label'>Label to apply to.</param>
	public void ApplyToLabel(UILabel label)
	{
		label.bitmapFont = bitmapFont;
		label.applyGradient = applyGradient;
		label.gradientTop = gradientTop;
		label.gradientBottom = gradientBottom;
		label.effectStyle = effectStyle;
		label.effectDistance = effectDistance;
		label.effectColor = effectColor;
		label.color = color;
		label.spacingX = spacingX;	
		label.spacingY = spacingY;
	}
	
	/// <summary>
	/// Returns whether or not a label matches the theme.
	/// </summary>
	/// <returns><c>true</c> if label matches theme, <c>false</c> otherwise.</returns>
	/// <param name="label">Label to test.</param>
	public bool MatchesLabel(UILabel label)
	{
		return (bitmapFont == label.bitmapFont && applyGradient == label.applyGradient && 
				gradientTop == label.gradientTop && gradientBottom == label.gradientBottom && 
				effectStyle == label.effectStyle && effectDistance == label.effectDistance && 
				effectColor == label.effectColor && color == label.color && 
				spacingX == label.spacingX && spacingY == label.spacingY);
	}
}

/// <summary>
/// Class to allow applying themes to a label.
/// </summary>
public static class UILabelExtension
{
	/// <summary>
	/// Applies a theme to a label.
	/// </summary>
	/// <param name='label'>Label to apply to.</param>
	/// <param name='theme'>Theme to apply.</param>
	public static void ApplyTheme(this UILabel label, GUILabelTheme theme)
	{
		theme.ApplyToLabel(label);
	}
}
