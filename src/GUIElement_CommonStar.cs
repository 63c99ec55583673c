/*
 * A star counter: one star sprite, filled when earned, with an optional "current/max" label. It
 * shows an item's stars, a count of stars, or one star of a row.
 */
using UnityEngine;

public class GUIElement_CommonStar : GUIElement_Base
{
	public UISprite starSprite;
	public UILabel countLabel;
	public string earnedSpriteName = "gui_icon_star";
	public string emptySpriteName = "gui_icon_star_empty";

	public void Setup(Item item)
	{
		Setup(item.CurrentStars, item.MaxStars);
	}

	/// <summary> Shows "current/max", the star filled once all are earned. </summary>
	public void Setup(int current, int max)
	{
		starSprite.gameObject.SetActive(true);
		starSprite.spriteName = (max > 0 && current >= max) ? earnedSpriteName : emptySpriteName;
		countLabel.gameObject.SetActive(true);
		countLabel.text = current + "/" + max;
	}

	/// <summary> One star of a row: filled when earned; an unearned one shows empty or not at all. </summary>
	public void Setup(bool isEarned, bool showEmpty)
	{
		starSprite.gameObject.SetActive(isEarned || showEmpty);
		starSprite.spriteName = isEarned ? earnedSpriteName : emptySpriteName;
		countLabel.gameObject.SetActive(false);
	}
}
