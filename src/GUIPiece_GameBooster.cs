/*
 * The boosters the player can still use in the run: the mission's starting boosters held in stock, each a button.
 * A click uses it (Mission.SelectStartingBooster swaps the player when the booster brings its own) and hides the
 * panel; one booster a run.
 */
using UnityEngine;

public class GUIPiece_GameBooster : GUIPiece
{
	public GUIElementList boosterList;

	private Mission m_usedInMission;

	public void ShowIfNeeded()
	{
		if (m_usedInMission == Mission.Instance)
		{
			return;
		}
		boosterList.ClearElements();
		foreach (Item_Booster booster in Mission.Instance.startingBoosters)
		{
			if (booster.CanUse && booster.CurrentCount > 0)
			{
				GUIElement_GameBooster element = boosterList.AddElement<GUIElement_GameBooster>();
				element.BoosterItem = booster;
				element.button.Clicked = OnBoosterButtonClicked;
			}
		}
		if (boosterList.ElementCount > 0)
		{
			boosterList.UpdateElementPositions();
			Show();
		}
	}

	private void OnBoosterButtonClicked(GUIButton button)
	{
		GUIElement_GameBooster element = boosterList.FindElement<GUIElement_GameBooster>(e => e.button == button);
		m_usedInMission = Mission.Instance;
		Mission.Instance.SelectStartingBooster(element.BoosterItem);
		Hide();
	}

	private void OnMissionStarted(Mission mission)
	{
		m_usedInMission = null;
	}

	private void OnEnable()
	{
		Mission.MissionStarted += OnMissionStarted;
	}

	private void OnDisable()
	{
		Mission.MissionStarted -= OnMissionStarted;
	}
}
