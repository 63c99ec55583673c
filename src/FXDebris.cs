/*
 * Moves debris as a projectile, using a random launch and spin chosen on each enable and applying
 * 2D gravity by hand each frame.
 */
using UnityEngine;

public class FXDebris : MonoBehaviour
{
	public float gravityScale = 1f;

	public Vector3Range initialVelocity = new Vector3Range();

	public Vector3Range rotationVelocity = new Vector3Range(new Vector3(0f, 0f, 90f), new Vector3(0f, 0f, 180f));

	private Vector3 m_velocity;

	private Vector3 m_rotationVelocity;

	private void OnEnable()
	{
		m_velocity = initialVelocity.GetRandomValue();
		m_rotationVelocity = rotationVelocity.GetRandomValue();
	}

	private void Update()
	{
		// Velocity is updated before position, so each step already includes that frame's gravity.
		m_velocity += (Vector3)Physics2D.gravity * (gravityScale * Time.deltaTime);
		base.transform.position += m_velocity * Time.deltaTime;
		base.transform.localEulerAngles += m_rotationVelocity * Time.deltaTime;
	}
}
