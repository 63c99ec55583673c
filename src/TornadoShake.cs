/*
 * Rocks an object near a WallThreat. Every shakePeriod, it snaps to the last chosen rotation and
 * picks a new random one, then eases toward it with the threat's ease type. Update returns false
 * once the target is destroyed or inactive.
 */
using UnityEngine;

[System.Serializable]
public class TornadoShake
{
	private ThreatDestroyable m_destroyable;

	private Transform m_target;

	private WallThreat m_tornado;

	private Quaternion m_initialRotation;

	private Quaternion m_lastRotation;

	private Quaternion m_targetRotation;

	private float m_shakeTimer;

	public ThreatDestroyable Target
	{
		get
		{
			return m_destroyable;
		}
	}

	public TornadoShake(ThreatDestroyable destroyable, WallThreat tornado)
	{
		m_destroyable = destroyable;
		m_target = (destroyable.target ? destroyable.target : destroyable.transform);
		m_tornado = tornado;
		m_initialRotation = (m_lastRotation = (m_targetRotation = m_target.rotation));
		m_shakeTimer = 0f;
	}

	public bool Update()
	{
		if (!m_target)
		{
			return false;
		}
		if (!m_target.gameObject.activeSelf)
		{
			return false;
		}
		m_shakeTimer -= Time.deltaTime;
		// Because the timer starts at 0, the first Update picks a target at once. Rotations are
		// built from the initial rotation, so the object does not drift.
		if (m_shakeTimer <= 0f)
		{
			m_target.rotation = m_targetRotation;
			m_lastRotation = m_targetRotation;
			float x = m_target.position.x - m_tornado.transform.position.x;
			// Shake strength falls off with x distance. For example, with x 5 and
			// shakeDistanceStart 20, t is 0.75.
			float t = 1f - x / m_tornado.shakeDistanceStart;
			m_targetRotation = Quaternion.Euler(m_tornado.shakeRotation.GetRandomValue() * t) * m_initialRotation;
			m_shakeTimer = m_tornado.shakePeriod;
		}
		else
		{
			GoTweenUtils.EaseFunc easeFunc = GoTweenUtils.easeFunctionForType(m_tornado.shakeEaseType);
			float t2 = easeFunc(m_tornado.shakePeriod - m_shakeTimer, 0f, 1f, m_tornado.shakePeriod);
			m_target.rotation = Quaternion.Slerp(m_lastRotation, m_targetRotation, t2);
		}
		return true;
	}
}
