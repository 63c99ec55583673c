/*
 * Shows one target score row, with its name, a score formatted in the mission's units, and either
 * a medal or an optional icon. Each frame it checks whether PlayerScore, set by the caller, equals
 * or beats the target under Sorting. SetupScore hides the star, reward and tick transitions at
 * once and stores the reward data. Update then shows stars if any were set, else the reward if one
 * exists, else a tick, and switches the name to the complete theme.
 */
using UnityEngine;

public class GUIElement_GameTargetScore : GUIElement_Base
{
	public UISprite iconSprite;
	public UISprite medalSprite;
	public UILabel nameLabel;
	public GUILabelTheme normalNameLabelTheme;
	public GUILabelTheme completeNameLabelTheme;
	public UILabel scoreLabel;

	public GUITransition tickTransition;

	public GUITransition starTransition;

	public GUITransition rewardTransition;

	public GameObject unitsIndicatorSeconds;

	private int m_targetScore;
	private int m_rewardStars;
	private Reward m_reward;

	public int PlayerScore { get; set; }

	public LeaderboardSorting Sorting { get; set; }
	
	public void SetupScore(TargetScore targetScoreData)
	{		
		m_targetScore = targetScoreData.Score;
		nameLabel.text = targetScoreData.DisplayName;
		nameLabel.ApplyTheme(normalNameLabelTheme);
		UpdateScoreText();
		scoreLabel.enabled = true;

		if (targetScoreData.Source == TargetScoreSource.Medal)
		{
			medalSprite.enabled = true;
			medalSprite.spriteName = targetScoreData.IconName;
			iconSprite.enabled = false;
		}
		else
		{
			if (!string.IsNullOrEmpty(targetScoreData.IconName))
			{
				iconSprite.spriteName = targetScoreData.IconName;
				iconSprite.enabled = true;
			}
			else
			{
				iconSprite.enabled = false;
			}
			medalSprite.enabled = false;
		}

		// The seconds marker shows only for missions scored in seconds.
		unitsIndicatorSeconds.SetActive(Mission.Instance.Units == LeaderboardUnits.Second);

		tickTransition.SnapHide();

		starTransition.SnapHide();

		rewardTransition.SnapHide();

		m_rewardStars = targetScoreData.RewardStars;
		m_reward = targetScoreData.Reward;
	}

	private void UpdateScoreText()
	{
		scoreLabel.text = Mission.Instance.Units.FormatScore(m_targetScore);
	}
	
	private void Update()
	{
		// A target of 0 is never marked as reached.
		if (m_targetScore != 0)
		{
			// Once the score is reached, Show and ApplyTheme are called every frame, and nothing
			// here hides them again until SetupScore runs.
			if (LeaderboardUtils.IsScoreEqualOrBetter(Sorting, PlayerScore, m_targetScore))
			{
				if (m_rewardStars > 0)
				{
					starTransition.Show();
				}
				else if (m_reward)
				{
					rewardTransition.Show();
				}
				else
				{
					tickTransition.Show();
				}

				nameLabel.ApplyTheme(completeNameLabelTheme);
			}
		}
	}
}
