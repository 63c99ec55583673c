/*
 * The booster (prop) in use during a run: its icon and how many the player still holds. UseTarget picks the booster
 * chosen on the load screen; Refresh shows the count again after the stock changed.
 */
using UnityEngine;

public class GUIPiece_GameProp : GUIPiece
{
	public UISprite iconSprite;
	public UILabel countLabel;

	private Item_Booster m_target;

	public void UseTarget(Item_Booster booster)
	{
		m_target = booster;
		Refresh();
	}

	public void Refresh()
	{
		iconSprite.enabled = m_target != null;
		countLabel.enabled = m_target != null;
		if (m_target != null)
		{
			iconSprite.spriteName = m_target.IconName;
			countLabel.text = m_target.CurrentCount.ToString();
		}
	}

	protected override void OnShowing()
	{
		Refresh();
	}
}
