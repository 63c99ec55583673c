/*
 * A flying actor such as a bird: it eases its forward speed toward cruiseSpeed, climbs with its
 * lift input, and is carried up by an updraft it is in (the strongest updraft speed set this
 * step, cleared after each step).
 */
using UnityEngine;

public class Actor_Flyer : Actor
{
	public float cruiseSpeed = 20f;
	public float acceleration = 10f;
	public float liftAcceleration = 30f;

	private float m_updraftSpeed;

	public void SetUpdraftSpeed(float speed)
	{
		m_updraftSpeed = Mathf.Max(m_updraftSpeed, speed);
	}

	protected override void OnUpdateMovement()
	{
		base.OnUpdateMovement();
		Vector2 velocity = Velocity;
		velocity.x = Mathf.MoveTowards(velocity.x, cruiseSpeed, acceleration * Time.deltaTime);
		velocity.y += LiftInput * liftAcceleration * Time.deltaTime;
		if (velocity.y < m_updraftSpeed)
		{
			velocity.y = Mathf.MoveTowards(velocity.y, m_updraftSpeed, liftAcceleration * Time.deltaTime);
		}
		m_updraftSpeed = 0f;
		Velocity = velocity;
	}
}
