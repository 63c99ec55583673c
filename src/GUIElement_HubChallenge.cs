/*
 * Fills a hub objective row when Objective is assigned, based on the object's runtime type. Medals
 * show a medal icon with the skip button hidden. Challenges show an icon, mirrored in mirror mode,
 * with the theme and skip button both driven by HasBasicRequirements. Null or other objective
 * types are stored, but the widgets keep whatever they showed before.
 */
using UnityEngine;

public class GUIElement_HubChallenge : GUIElement_Base 
{
	public UISprite iconSprite;
	public UISprite medalIconSprite;
	
	public UILabel descriptionLabel;
	public GUILabelTheme descriptionEnabledTheme;
	public GUILabelTheme descriptionDisabledTheme;

	public GUIButton skipButton;

	private IObjective m_objective;

	public IObjective Objective 
	{
		get { return m_objective; }
		set 
		{ 
			m_objective = value;
			
			if (m_objective != null)
			{
				if (m_objective is MissionMedal)
				{
					medalIconSprite.spriteName = m_objective.IconName;
					medalIconSprite.enabled = true;
					
					iconSprite.enabled = false;

					// A medal's description is passed as a localization term, whereas a
					// challenge's description below is set as plain text.
					descriptionLabel.SetTerm(m_objective.Description);
					descriptionLabel.ApplyTheme(descriptionEnabledTheme);

					skipButton.gameObject.SetActive(false);
				}
				else if (m_objective is Challenge)
				{
					Challenge challenge = m_objective as Challenge;

					iconSprite.spriteName = m_objective.IconName;																		
					iconSprite.enabled = true;
					iconSprite.flip = challenge.mirrorMode ? UIBasicSprite.Flip.Horizontally : UIBasicSprite.Flip.Nothing;
					
					medalIconSprite.enabled = false;

					descriptionLabel.text = m_objective.Description;
					descriptionLabel.ApplyTheme(challenge.HasBasicRequirements ? descriptionEnabledTheme : descriptionDisabledTheme);

					// The skip button is switched on only for challenges meeting the basic requirements.
					if (challenge.HasBasicRequirements)
					{
						skipButton.gameObject.SetActive(true);
					}
					else
					{
						skipButton.gameObject.SetActive(false);
					}
				}
			}
		}
	}

	/// <summary>
	/// Only stored here; nothing in this class reads it.
	/// </summary>
	public Item_ChallengeStar ChallengeStar { get; set; }
}
