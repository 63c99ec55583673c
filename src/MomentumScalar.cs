/*
 * Turns drag input into a smoothed scroll-like value: Drag sets a speed, Update adds it into a
 * target clamped to limit with a bounce, and the filtered value eases toward that target. Call
 * Drag before Update in a frame, since Update clears the dragging flag. While released, the value
 * may settle to the soft limit or, after a delay, to defaultLimit instead of coasting. Unscaled
 * delta time keeps it moving while time is scaled.
 */
using UnityEngine;

[System.Serializable]
public class MomentumScalar
{
	/// <summary>
	/// Filters are Lerp rates per second: 20 at 0.016 s moves 0.32 of the gap per frame.
	/// </summary>
	public float trackingFilter = 20f;
	public float decelerationFilter = 5f;
	public FloatRange limit = new FloatRange(-1f, 1f);
	public float limitBounce = 0.25f;
	public float defaultValue = 0f;
	public bool useSoftLimit = false;
	public FloatRange softLimit = new FloatRange(-0.5f, 0.5f);
	public bool returnToDefault = false;
	public float returnToDefaultDelay = 3f;
	public FloatRange defaultLimit = new FloatRange(0, 0);
	
	private float m_targetValue; // Value equal to the sum of inputs in units.
	private float m_filteredValue; // The naturally deaccelerating value.
	private float m_speed; // The current movement speed.
	private bool m_isDragging = false; // True for drag updates.
	private bool m_isPressed = false;
	private float m_releasedTimer = 0f;
	
	public float FilteredValue 
	{ 
		get { return m_filteredValue; } 
		set { m_filteredValue = value; }
	}
	
	public float Speed { get { return m_speed; } }
	
	public void Reset()
	{
		Reset(defaultValue);
	}

	public void Reset(float value)
	{
		m_targetValue = value;
		m_filteredValue = value;
		m_speed = 0f;
		m_isDragging = false;
		m_isPressed = false;
	}

	public void SetTarget(float value)
	{
		m_targetValue = value;
	}

	public void SetIsPressed(bool value)
	{
		m_isPressed = value;
	}

	public void Drag(float amount)
	{
		float deltaTime = Time.unscaledDeltaTime;
		if ( deltaTime > float.Epsilon )
		{
			// Speed in units per second, so 0.1 over 0.02 s gives 5; the epsilon check avoids
			// dividing by zero.
			m_speed = amount / deltaTime;
		}
		else
		{
			m_speed = 0f;
		}
		m_isDragging = true;
	}

	public void Update()
	{
		float deltaTime = Time.unscaledDeltaTime;

		// Reset the release timer since it's still pressed.
		if (m_isPressed)
		{
			// Holding press keeps restarting the delay before the return to default.
			m_releasedTimer = 0;
		}
		// If no longer pressed then maybe lerp back to default.
		else
		{
			m_releasedTimer += deltaTime;
			if ( returnToDefault && m_releasedTimer >= returnToDefaultDelay)
			{
				m_targetValue = defaultLimit.Clamp(m_targetValue);
				
				m_speed = 0f;
				
				m_filteredValue = Mathf.Lerp(m_filteredValue, m_targetValue, decelerationFilter * deltaTime);
				
				return;
			}
			// During the release delay, lerp back to the soft limit if we are using it.
			else if ( useSoftLimit == true )
			{
				m_targetValue = softLimit.Clamp(m_targetValue);
				
				// With soft limits on, release stops momentum at once, and the early return skips
				// the limit and bounce steps.
				m_speed = 0f;
				
				m_filteredValue = Mathf.Lerp(m_filteredValue, m_targetValue, decelerationFilter * deltaTime);

				return;
			}
		}
		
		// If not dragging then lerp speed to zero...
		if ( !m_isDragging )
		{
			m_speed = Mathf.Lerp(m_speed, 0f, decelerationFilter * deltaTime);
		}
		
		// Add speed into target value...
		m_targetValue += m_speed * deltaTime;
		
		// Check if we hit the limit or min...
		if ( m_targetValue > limit.max)
		{
			// Bounce if not dragging...
			m_speed = m_isDragging ? 0f : -m_speed * limitBounce;
			// A speed of 4 past max becomes -1 with bounce 0.25; while dragging it just stops at
			// the edge.
			m_targetValue = limit.max;
		}
		else if ( m_targetValue < limit.min)
		{
			// Bounce if not dragging...
			m_speed = m_isDragging ? 0f : -m_speed * limitBounce;
			m_targetValue = limit.min;
		}
		
		// Track filter toward target value...
		m_filteredValue = Mathf.Lerp(m_filteredValue, m_targetValue, trackingFilter * deltaTime);
		
		// We stopped dragging while updating but set in Drag to avoid the naturalDecleration lerp above.
		m_isDragging = false;
	}
	
	// Implicit operator so we can use it in a float expression without needing .FilteredValue .
	public static implicit operator float( MomentumScalar scalar ) { return scalar.FilteredValue; }
}
