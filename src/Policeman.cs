/*
 * Rides a vehicle as a child transform until Attack, waits launchDelay in WindUp, then unparents
 * and flies under its own gravity until the ground height from PhysicsManager stops it.
 * FixedUpdate advances the wind-up timer and launch first, then moves. While parented, velocity is
 * measured from each step's displacement, so a launch adds launchVelocity on top of the vehicle's
 * motion. Contains reports hits only while in the air, and Reset reparents the object for reuse.
 */
using UnityEngine;

public class Policeman : MonoBehaviour
{
	public float collisionRadius = 2;

	/// <summary>
	/// States only move forward: OnVehicle, WindUp, AwaitingLaunch, InAir, OnGround; only Reset and
	/// Start set OnVehicle again.
	/// </summary>
	public enum State
	{
		OnVehicle,
		WindUp,
		AwaitingLaunch,
		InAir,
		OnGround,
	}

	State m_state;
	public float gravity = 30;

	public float launchDelay = 0.5f;
	public Vector3 launchVelocity = new Vector3(10, 8);

	Vector3 m_velocity;
	Vector3 m_lastPosition;
	float m_launchTimer;

	void UpdateMovement()
	{
		if(IsAttachedToVehicle == false)
		{
			m_velocity.y -= gravity * Time.deltaTime;

			Vector3 newPosition = transform.position;
			newPosition += m_velocity * Time.deltaTime;

			float height = 0;
			Vector2 normal = Vector2.up;
			Singleton<PhysicsManager>.Instance.GetGroundHeightAndNormal(newPosition, ref height, ref normal);

			// Landing halves both velocity components on every step spent at ground height, so a
			// 10 units/s slide becomes 5, then 2.5.
			if(newPosition.y <= height)
			{
				m_state = State.OnGround;
				newPosition.y = height;
				m_velocity.y *= 0.5f;
				m_velocity.x *= 0.5f;

				transform.rotation = GeometryUtils.QuaternionFromUp(normal);
			}
			else
			{
			}

			transform.position = newPosition;
		}
		else
		{
			// Calculate our velocity in case we get launched
			if(Time.fixedDeltaTime > 0)
				m_velocity = (transform.position - m_lastPosition) / Time.fixedDeltaTime;
			else
				m_velocity = Vector3.zero;
		}
		m_lastPosition = transform.position;
	}

	/// <summary>
	/// True in every state but OnVehicle, so a landed policeman never attacks again until Reset.
	/// </summary>
	public bool IsAttacking
	{
		get
		{
			return m_state != State.OnVehicle;
		}
	}

	public bool IsLaunched
	{
		get
		{
			return m_state == State.InAir;
		}
	}

	public bool CanAttack()
	{
		if(IsAttacking == true)
			return false;
		return true;
	}

	public void Attack()
	{
		if(IsAttachedToVehicle == true && IsAttacking == false)
		{
			m_state = State.WindUp;
			m_launchTimer = launchDelay;
		}
	}

	void Launch()
	{
		// Unparenting makes IsAttachedToVehicle false, which switches UpdateMovement to free
		// flight.
		transform.parent = null;
		m_velocity += launchVelocity;
		m_state = State.InAir;
	}
	bool CanLaunch()
	{
		return true;
	}

	public void Reset(Vector3 localPos, Quaternion localRot, Transform parent)
	{
		transform.parent = parent;
		transform.localPosition = localPos;
		transform.localRotation = localRot;

		m_lastPosition = transform.position;

		m_state = State.OnVehicle;
		m_launchTimer = 0;
	}

	public bool IsAttachedToVehicle
	{
		get
		{
			return transform.parent != null;
		}
	}

	void UpdateAudio()
	{
	}

	// Use this for initialization
	void Start()
	{
		// Adjust our position and rotation to match the ground below us
		Vector3 position = transform.position;
		float height = position.y;
		Vector2 normal = Vector2.up;
		Singleton<PhysicsManager>.Instance.GetGroundHeightAndNormal(position, ref height, ref normal);
		position.y = height;

		transform.position = position;
		transform.rotation = GeometryUtils.QuaternionFromUp(normal);

		m_state = State.OnVehicle;
		m_launchTimer = 0;
	}

	void FixedUpdate()
	{
		// Skips everything while physics time is stopped.
		if(Time.fixedDeltaTime == 0)
		{
			return;
		}

		// Launch timer
		if(m_state == State.WindUp)
		{
			// A 0.5 s delay with 0.02 s steps runs out after 25 steps, and the launch follows in
			// that same step.
			m_launchTimer = Mathf.Max(0, m_launchTimer - Time.fixedDeltaTime);
			if(m_launchTimer <= 0)
			{
				m_state = State.AwaitingLaunch;
			}
		}
		if(m_state == State.AwaitingLaunch && CanLaunch() == true)
		{
			Launch();
		}

		UpdateMovement();
		UpdateAudio();
	}

	public bool IsCollisionEnabled
	{
		get
		{
			if(m_state == State.InAir)
				return true;
			return false;
		}
	}

	/// <summary>
	/// Strict distance test, and only while InAir.
	/// </summary>
	public bool Contains(Vector3 position)
	{
		if(IsCollisionEnabled)
		{
			float distance = (position - transform.position).magnitude;
			if(distance < collisionRadius)
				return true;
		}
		return false;
	}

	void OnDrawGizmosSelected()
	{
		Gizmos.color = IsCollisionEnabled ? Color.red : IsAttacking ? Color.yellow : Color.black;
		Gizmos.DrawWireSphere(transform.position, collisionRadius);
	}
}
