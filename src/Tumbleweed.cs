/*
 * A rolling tumbleweed that keeps a distance band ahead of Threat.Instance. FixedUpdate adds
 * horizontal acceleration scaled by that distance and caps the total speed. Collisions set a
 * target spin from the contact point's sliding speed, and LateUpdate eases the visual pivot's spin
 * toward it. OnEnable gives each spawn a random radius.
 */
using UnityEngine;

public class Tumbleweed : MonoBehaviour
{
	public Transform pivot;

	public float acceleration = 20f;

	public float maxSpeed = 20f;

	public float threatDistanceMin = 20f;

	public float threatDistanceMid = 100f;

	public float threatDistanceMax = 200f;

	public FloatRange randomRadius = new FloatRange(1f, 1.5f);

	public float rotationAcceleration = 360f;

	public float rotationDeceleration = 90f;

	private Rigidbody2D m_rigidbody;

	private CircleCollider2D m_collider;

	private float m_defaultRadius;

	private float m_rotation;

	private float m_rotationSpeed;

	private float m_targetAngularSpeed;

	private void UpdateTargetAngularSpeed(Collision2D collision)
	{
		ContactPoint2D contactPoint2D = collision.contacts[0];
		// Uses only the first contact. The point velocity along the contact tangent, divided by
		// the radius, is the rolling angular speed, converted here from radians to degrees.
		Vector2 pointVelocity = m_rigidbody.GetRelativePointVelocity(contactPoint2D.point);
		Vector2 b = GeometryUtils.RotateRight(contactPoint2D.normal);
		float num = Vector2.Dot(pointVelocity, b);
		m_targetAngularSpeed = num / m_collider.radius * 57.29578f;
	}

	private void Awake()
	{
		m_rigidbody = GetComponent<Rigidbody2D>();
		m_collider = GetComponent<CircleCollider2D>();
		// Awake runs before OnEnable, so this keeps the unscaled collider radius that each spawn
		// scales from.
		m_defaultRadius = m_collider.radius;
	}

	private void OnEnable()
	{
		float randomValue = randomRadius.GetRandomValue();
		// Keeps the visual matching the collider. For example, with a default radius of 0.5 and a
		// roll of 1.2, the pivot scale is 2.4.
		pivot.localScale = Vector3.one * (randomValue / m_defaultRadius);
		m_collider.radius = randomValue;
		m_rotation = 0f;
		m_rotationSpeed = 0f;
		m_targetAngularSpeed = 0f;
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
		UpdateTargetAngularSpeed(collision);
	}

	private void OnCollisionStay2D(Collision2D collision)
	{
		UpdateTargetAngularSpeed(collision);
	}

	private void FixedUpdate()
	{
		Vector2 velocity = m_rigidbody.velocity;
		// With no threat, the distance equals the max, which gives a factor of 1: full push
		// forward.
		float num = threatDistanceMax;
		if ((bool)Threat.Instance)
		{
			num = base.transform.position.x - Threat.Instance.transform.position.x;
		}
		// The factor is -1 below min, rises to 0 at mid, then to 1 at max. For example, at 60 with
		// min 20 and mid 100, it is -1 + 40/80, which is -0.5, so the push is toward negative x.
		float num2 = 0f;
		if (num > threatDistanceMax)
		{
			num2 = 1f;
		}
		else if (num > threatDistanceMid)
		{
			num2 = (num - threatDistanceMid) / (threatDistanceMax - threatDistanceMid);
		}
		else if (num < threatDistanceMin)
		{
			num2 = -1f;
		}
		else
		{
			num2 = -1f + (num - threatDistanceMin) / (threatDistanceMid - threatDistanceMin);
		}
		velocity.x += acceleration * num2 * Time.deltaTime;
		float magnitude = velocity.magnitude;
		// The cap applies to the full velocity, including the vertical part.
		if (magnitude > maxSpeed)
		{
			velocity *= maxSpeed / magnitude;
		}
		m_rigidbody.velocity = velocity;
	}

	private void LateUpdate()
	{
		// Spins up with rotationAcceleration and spins down with rotationDeceleration, never
		// overshooting the target.
		if (m_rotationSpeed > m_targetAngularSpeed)
		{
			m_rotationSpeed = Mathf.Max(m_targetAngularSpeed, m_rotationSpeed - rotationDeceleration * Time.deltaTime);
		}
		else
		{
			m_rotationSpeed = Mathf.Min(m_targetAngularSpeed, m_rotationSpeed + rotationAcceleration * Time.deltaTime);
		}
		m_rotation += m_rotationSpeed * Time.deltaTime;
		// The angle is negated so that positive rolling speed turns the pivot clockwise about z.
		pivot.localEulerAngles = new Vector3(0f, 0f, 0f - m_rotation);
	}
}
