/*
 * Pushes the player with a drifting random acceleration. Each segment draws random start and end
 * vectors from accelRange and a random length from period; FixedUpdate lerps between them and adds
 * the result, scaled by frame time and Strength, to the player's velocity, drawing a new segment
 * once the current one ends.
 */
using UnityEngine;

public class DisorientAcceleration : MonoBehaviour 
{
	public Vector2Range accelRange = new Vector2Range(new Vector2(-10, -20), new Vector2(20, 20));
	public FloatRange period = new FloatRange(.3f, 1);

	/// <summary>
	/// Reset to 1 on every enable.
	/// </summary>
	public float Strength { get; set; }

	Vector2 m_lerpStartValue;
	Vector2 m_lerpEndValue;
	float m_lerpStartTime;
	float m_lerpEndTime;

	Vector2 m_debugLerpLastValue;

	void OnEnable()
	{
		Strength = 1;
		PickNextTarget();
	}

	void PickNextTarget()
	{
		m_lerpStartValue = accelRange.GetRandomValue();
		m_lerpEndValue = accelRange.GetRandomValue();
		m_lerpStartTime = Time.fixedTime;
		m_lerpEndTime = m_lerpStartTime + period.GetRandomValue();
	}

	void FixedUpdate()
	{
		if(Player.Instance)
		{
			float timeNow = Time.fixedTime;
			if(timeNow >= m_lerpEndTime)
			{
				PickNextTarget();
			}
			// Runs 0 to 1 across the segment: start 2, end 2.5, now 2.25 gives 0.5.
			float lerpValue = (timeNow - m_lerpStartTime) / (m_lerpEndTime - m_lerpStartTime);

			Vector2 factorValue = Vector2.Lerp(m_lerpStartValue, m_lerpEndValue, lerpValue);
			Player.Instance.Actor.Velocity += factorValue * Time.deltaTime * Strength;

			m_debugLerpLastValue = factorValue;
		}
	}

	void OnDrawGizmosSelected()
	{
		if(Player.Instance)
		{
			Vector3 pos = Player.Instance.transform.position;

			Gizmos.color = Color.red;
			Gizmos.DrawLine(pos, pos + new Vector3(m_lerpStartValue.x, m_lerpStartValue.y) * 5);

			Gizmos.color = Color.green;
			Gizmos.DrawLine(pos, pos + new Vector3(m_lerpEndValue.x, m_lerpEndValue.y) * 5);

			Gizmos.color = Color.yellow;
			Gizmos.DrawLine(pos, pos + new Vector3(m_debugLerpLastValue.x, m_debugLerpLastValue.y) * 5);
		}
	}
}
