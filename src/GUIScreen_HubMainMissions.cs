/*
 * The world map of the main missions: opens the map piece on the main missions, on the mission
 * asked for with SelectMission (else the current one). OnChangeGiftState refreshes the missions'
 * locks after a gift pack unlocked some.
 */
public class GUIScreen_HubMainMissions : GUIScreen
{
	private Mission m_missionToSelect;

	public void SelectMission(Mission mission)
	{
		m_missionToSelect = mission;
		if (IsOpen)
			ApplySelection();
	}

	public void OnChangeGiftState()
	{
		GUIPiece.Get<GUIPiece_HubMission>().thumbnailList.ForEachElement<GUIElement_HubMissionThumbnail>(e => e.IsUnlocked = e.Mission.Unlocked);
	}

	public override bool OnBack()
	{
		return GUIScreenManager.PopScreen();
	}

	public override void OnOpening()
	{
		base.OnOpening();
		GUIPiece.Get<GUIPiece_HubMission>().ShowMainMissions();
		ApplySelection();
	}

	public override void OnClosing()
	{
		base.OnClosing();
		GUIPiece.Get<GUIPiece_HubMission>().Hide();
	}

	private void ApplySelection()
	{
		if (m_missionToSelect)
		{
			GUIPiece.Get<GUIPiece_HubMission>().SetMission(m_missionToSelect, null);
			m_missionToSelect = null;
		}
	}
}
