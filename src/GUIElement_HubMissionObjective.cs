/*
 * Fills one objective row from an IObjective in a single Setup call. Setup sets the icon and the
 * localised description, picks the label theme by completion, and resets the gift, reward and tick
 * to the incomplete look. Only a completed objective that has a reward then swaps the gift for the
 * reward icon and shows the tick.
 */
using UnityEngine;

public class GUIElement_HubMissionObjective : GUIElement_Base
{
	public UISprite iconSprite;
	public UILabel descriptionLabel;
	public GUILabelTheme descriptionNormalTheme;
	public GUILabelTheme descriptionCompleteTheme;
	public UISprite giftSprite;
	public UISprite rewardSprite;
	public GameObject tickObject;

	public void Setup(IObjective objective)
	{
		iconSprite.spriteName = objective.IconName;
		GUIUtils.SetTerm(descriptionLabel, objective.Description);
		descriptionLabel.ApplyTheme(objective.IsComplete ? descriptionCompleteTheme : descriptionNormalTheme);
		// Resetting first means a second Setup call on the same element does not keep the previous
		// objective's reward icon and tick.
		tickObject.SetActive(false);
		rewardSprite.enabled = false;
		giftSprite.enabled = true;

		// The reward icon only replaces the gift once the objective is complete; otherwise the
		// gift stays shown.
		if (objective.Reward != null && objective.IsComplete) {
			rewardSprite.spriteName = objective.Reward.iconName;
			rewardSprite.enabled = true;
			giftSprite.enabled = false;
			tickObject.SetActive(true);
		}
	}
}
