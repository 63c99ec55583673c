/*
 * Drives one object lifted by the Tornado. The object orbits the spine in the x–z plane while
 * rising, then flies off in a straight line. It is created in Tornado.OnLiftDestroyable, and its
 * Update is called each frame until it returns false. Update returns false when the target goes
 * inactive, or after a launched target passes the camera or background z limit and is despawned.
 */
using UnityEngine;

[System.Serializable]
public class TornadoDebris
{
	private ThreatDestroyable m_destroyable;

	private Transform m_target;

	private Tornado m_tornado;

	private float m_liftAxisRadius;

	private float m_liftAxisRadiusSpeed;

	private float m_liftAxisAngleRad;

	private float m_liftAxisAngularSpeedRad;

	private float m_liftVerticalOffset;

	private float m_liftVerticalSpeed;

	private Vector3 m_liftSelfAngularVelocity;

	private bool m_hasLaunched;

	private Vector3 m_launchVelocity;

	public ThreatDestroyable Target
	{
		get
		{
			return m_destroyable;
		}
	}

	public TornadoDebris(ThreatDestroyable destroyable, Tornado tornado)
	{
		m_destroyable = destroyable;
		// Moves the object's target transform when one is set, and otherwise the object's own
		// transform.
		m_target = (destroyable.target ? destroyable.target : destroyable.transform);
		m_tornado = tornado;
		Vector2 vector = m_target.position - tornado.transform.position;
		// The orbit starts on the side the object sits on: angle 0 on the right and PI on the
		// left. Its radius is the horizontal gap, but at least destroyDistanceTolerance.
		if (vector.x > 0f)
		{
			m_liftAxisRadius = Mathf.Max(vector.x, tornado.destroyDistanceTolerance);
			m_liftAxisAngleRad = 0f;
		}
		else
		{
			m_liftAxisRadius = Mathf.Max(0f - vector.x, tornado.destroyDistanceTolerance);
			m_liftAxisAngleRad = (float)System.Math.PI;
		}
		m_liftAxisRadiusSpeed = tornado.liftAxisRadiusSpeed.GetRandomValue();
		m_liftVerticalOffset = vector.y;
		m_liftVerticalSpeed = tornado.liftVerticalSpeedRange.GetRandomValue();
		m_liftAxisAngularSpeedRad = tornado.liftAxisAngularSpeedRange.GetRandomValue() * ((float)System.Math.PI / 180f);
		m_liftSelfAngularVelocity = tornado.liftSelfAngularVelocityRange.GetRandomValue();
	}

	public bool Update()
	{
		if (!m_target.gameObject.activeSelf)
		{
			return false;
		}
		Vector3 position = m_tornado.cone.transform.position;
		Vector3 position2 = m_target.position;
		if (!m_hasLaunched)
		{
			m_liftVerticalOffset += m_liftVerticalSpeed * Time.deltaTime;
			// Rising is smoothed. The y value only eases toward the cone y plus the growing
			// offset, at the rate liftVerticalAlignmentFilter times dt.
			position2.y = Mathf.Lerp(position2.y, position.y + m_liftVerticalOffset, m_tornado.liftVerticalAlignmentFilter * Time.deltaTime);
			m_liftAxisRadius += m_liftAxisRadiusSpeed * Time.deltaTime;
			m_liftAxisAngleRad += m_liftAxisAngularSpeedRad * Time.deltaTime;
			Vector3 spineIntersectPosition = m_tornado.GetSpineIntersectPosition(position2.y);
			// The orbit is centred on the spine at the object's current height, so it follows the
			// bend of the cone.
			position2.x = spineIntersectPosition.x + Mathf.Cos(m_liftAxisAngleRad) * m_liftAxisRadius;
			position2.z = spineIntersectPosition.z + Mathf.Sin(m_liftAxisAngleRad) * m_liftAxisRadius;
			// Launches only once it has risen above launchConeHeightRatio of the cone height and its
			// orbit angle falls in liftLaunchAxisAngle, which picks the side it is thrown toward.
			if (m_liftVerticalOffset > m_tornado.ConeHeight * m_tornado.launchConeHeightRatio && m_tornado.liftLaunchAxisAngle.IsInRange(Mathf.DeltaAngle(m_liftAxisAngleRad * 57.29578f, 180f)))
			{
				// Launch velocity is tangent to the circle: the derivative of (cos, sin) times
				// radius is (-sin, cos) times angular speed times radius. For example, 2π rad/s at
				// radius 3 gives about 18.85 units/s, with the lift speed kept as the vertical
				// part.
				float num = m_liftAxisAngularSpeedRad * m_liftAxisRadius;
				m_launchVelocity = new Vector3((0f - Mathf.Sin(m_liftAxisAngleRad)) * num, m_liftVerticalSpeed, Mathf.Cos(m_liftAxisAngleRad) * num);
				m_liftSelfAngularVelocity *= 2f;
				m_hasLaunched = true;
			}
		}
		else
		{
			position2 += m_launchVelocity * Time.deltaTime;
			// After launch, the object flies until z reaches the camera plus
			// launchDespawnCameraOffsetZ or the fixed background z.
			if (position2.z <= MainCamera.Instance.transform.position.z + m_tornado.launchDespawnCameraOffsetZ || position2.z >= m_tornado.launchDespawnBackgroundOffsetZ)
			{
				m_destroyable.Despawn();
				return false;
			}
		}
		m_target.position = position2;
		m_target.rotation *= Quaternion.Euler(m_liftSelfAngularVelocity * Time.deltaTime);
		return true;
	}
}
