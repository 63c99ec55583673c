/*
 * Watches whether its object's position is in the camera's view and raises BecameVisible when it
 * comes into view.
 */
using System;
using UnityEngine;

public class VisibilityMonitor : MonoBehaviour
{
	public Action BecameVisible;

	private bool m_isVisible;

	public bool IsVisible { get { return m_isVisible; } }

	private void OnEnable()
	{
		m_isVisible = false;
	}

	private void LateUpdate()
	{
		bool isVisible = CameraUtils.IsPointVisible(transform.position);
		if (isVisible && !m_isVisible && BecameVisible != null)
		{
			BecameVisible();
		}
		m_isVisible = isVisible;
	}
}
