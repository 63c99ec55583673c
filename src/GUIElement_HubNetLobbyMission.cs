/*
 * Shows a lobby mission. Setting Mission passes its imageName to the texture loader and sets the
 * localised name, and UpdateName refreshes only the name. IsLocked is simply lockedObject's active
 * state.
 */
using UnityEngine;

public class GUIElement_HubNetLobbyMission : GUIElement_Base
{
	public GUIButton button;
	public UILabel nameLabel;
	public TextureResourceLoader textureLoader;
	public GameObject lockedObject;

	private Mission m_mission;
	public Mission Mission 
	{
		get { return m_mission; }
		set
		{
			m_mission = value;
			textureLoader.TextureName = m_mission.imageName;
			UpdateName();
		}
	}

	public bool IsLocked { 
		get { return lockedObject.activeSelf; } 
		set { lockedObject.SetActive(value); }
	}
	
	public void UpdateName(){
		GUIUtils.SetTerm(nameLabel, m_mission.DisplayName);
	}
}
