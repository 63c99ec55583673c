/*
 * The "gift added" mark shown for a while where a follower's gift bag was picked up.
 */
using UnityEngine;

public class GUIPiece_SantaGift : GUIPiece
{
	public Transform anchor;
	public float showDuration = 1.5f;

	private float m_hideTime;

	public void ShowAddedGift(Vector3 worldPosition)
	{
		Camera worldCamera = Camera.main;
		Camera uiCamera = UICamera.mainCamera;
		if (worldCamera != null && uiCamera != null)
		{
			Vector3 screen = worldCamera.WorldToScreenPoint(worldPosition);
			anchor.position = uiCamera.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0f));
		}
		m_hideTime = Time.time + showDuration;
		Show();
	}

	protected override void OnUpdate()
	{
		if (Time.time >= m_hideTime)
		{
			Hide();
		}
	}
}
