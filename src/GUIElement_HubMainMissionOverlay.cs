/*
 * Pins a mission overlay to a world object. Setup stores the mission, target and camera, fills the
 * icon and name, and shows the transition. Every LateUpdate then maps the target's world position
 * through the camera into the parent's local space, after Update has moved things for the frame.
 * With no target, the overlay stays where it is.
 */
using UnityEngine;

public class GUIElement_HubMainMissionOverlay : GUIElement_Base
{
	public GUITransition transition;
	public UISprite iconSprite;
	public UILabel nameLabel;
	public GUIButton button;

	private Mission m_mission;

	private Transform m_target;
	private Camera m_camera;

	public Mission Mission { get { return m_mission; } }

	public void Setup(Mission mission, Transform target, Camera camera)
	{
		m_mission = mission;

		m_target = target;
		m_camera = camera;

		iconSprite.spriteName = m_mission.IconName;
		nameLabel.SetTerm(m_mission.DisplayName);

		transition.Show();
	}

	private void LateUpdate()
	{
		if (m_target)
		{
			transform.localPosition = GUIUtils.WorldToLocalPosition(m_camera, m_target.position, transform.parent);
		}
	}
}
