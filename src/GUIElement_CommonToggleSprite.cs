/*
 * A sprite that is on or off (a point or a count tick): on and off sprite names, with a punch of
 * its scale when it changes with animation.
 */
using UnityEngine;

public class GUIElement_CommonToggleSprite : GUIElement_Base
{
	public UISprite sprite;
	public string onSpriteName = "gui_toggle_on";
	public string offSpriteName = "gui_toggle_off";
	public float punchScale = 1.5f;
	public float punchDuration = 0.3f;

	private bool m_isToggled;

	public bool IsToggled { get { return m_isToggled; } }

	public void SetToggled(bool isToggled, bool animate)
	{
		bool changed = isToggled != m_isToggled;
		m_isToggled = isToggled;
		sprite.spriteName = isToggled ? onSpriteName : offSpriteName;

		if (animate && changed)
		{
			Go.killAllTweensWithTarget(sprite.transform);
			sprite.transform.localScale = Vector3.one;
			Go.to(sprite.transform, punchDuration, new GoTweenConfig().scale(punchScale, false).setEaseType(GoEaseType.Punch));
		}
	}
}
