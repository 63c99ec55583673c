/*
 * A wave threat that advances right across the level. Its speed blends between closeSpeed and
 * farSpeed by how far the player is ahead. Its height and both speeds rise in steps through
 * distanceModifiers as mission distance grows. A smoothed height offset lifts it over terrain, and
 * its audio fades out when off screen or at game over. Update does nothing when deltaTime is zero.
 */
using UnityEngine;

public class Tsunami : Threat
{
	[System.Serializable]
	public class DistanceModifier
	{
		public float distance = 5000f;

		public float farSpeedIncrease = 5f;

		public float closeSpeedIncrease = 5f;

		public float heightIncrease = 1f;
	}

	public static Tsunami Instance;

	public float closeSpeed = 20f;

	public float farSpeed = 40f;

	public float farDistance = 100f;

	public float caveHelperSpeedRatio = 0.75f;

	public float destroyToleranceDistance = 2f;

	public float initialHeight = 10f;

	public float minHeightAboveTerrain = 5f;

	public float maxHeightAboveOcean = 20f;

	public float heightOffsetIncreaseFilter = 1f;

	public float heightOffsetDecreaseFilter = 1f;

	public DistanceModifier[] distanceModifiers;

	private float m_currentSpeed;

	private float m_currentHeight;

	private float m_currentHeightOffset;

	private int m_distanceModifierIndex;

	private float m_previousDistance;

	private float m_previousCloseSpeed;

	private float m_previousFarSpeed;

	private float m_previousHeight;

	private float m_timeSincePlayerDead;

	private bool m_isOffScreen;

	public float CurrentHeight
	{
		get
		{
			return m_currentHeight;
		}
	}

	public float CurrentHeightOffset
	{
		get
		{
			return m_currentHeightOffset;
		}
	}

	public override bool Contains(Vector3 position)
	{
		// A point is inside the wave only if it is at least destroyToleranceDistance behind the
		// front and at or below the base height.
		if (position.x > base.transform.position.x - destroyToleranceDistance)
		{
			return false;
		}
		if (position.y > m_currentHeight)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Each modifier ramps its increases linearly over its distance, starting from baselines that
	/// include all earlier modifiers. The farSpeed and closeSpeed fields are overwritten here every
	/// frame.
	/// </summary>
	private void UpdateDistanceModifiers()
	{
		float currentDistance = Mission.Instance.CurrentDistance;
		float num = currentDistance - m_previousDistance;
		if (num > distanceModifiers[m_distanceModifierIndex].distance)
		{
			if (m_distanceModifierIndex < distanceModifiers.Length - 1)
			{
				DistanceModifier distanceModifier = distanceModifiers[m_distanceModifierIndex];
				// Crossing a modifier carries the overshoot into the next one. For example, with
				// distance 5000 and 5200 travelled, the baseline moves to 5000, the increases are
				// added to the baselines, and 200 counts toward the next modifier. At most one
				// modifier is crossed per frame.
				float num2 = num - distanceModifier.distance;
				m_previousDistance = currentDistance - num2;
				m_previousFarSpeed += distanceModifier.farSpeedIncrease;
				m_previousCloseSpeed += distanceModifier.closeSpeedIncrease;
				m_previousHeight += distanceModifier.heightIncrease;
				m_distanceModifierIndex++;
				num = num2;
			}
			else
			{
				// The last modifier does not advance. Its progress is capped at full, so its
				// increases are held.
				num = distanceModifiers[m_distanceModifierIndex].distance;
			}
		}
		DistanceModifier distanceModifier2 = distanceModifiers[m_distanceModifierIndex];
		float num3 = Mathf.Clamp01(num / distanceModifier2.distance);
		farSpeed = m_previousFarSpeed + num3 * distanceModifier2.farSpeedIncrease;
		closeSpeed = m_previousCloseSpeed + num3 * distanceModifier2.closeSpeedIncrease;
		m_currentHeight = m_previousHeight + num3 * distanceModifier2.heightIncrease;
	}

	private void UpdateMovement()
	{
		if ((bool)Player.Instance)
		{
			int x = (int)base.transform.position.x;
			// If both the wave's x and the player are over a cave, the speed is closeSpeed scaled
			// by caveHelperSpeedRatio instead of the distance blend.
			if (Singleton<PhysicsManager>.Instance.IsPositionInOrAboveCave(x) && Singleton<PhysicsManager>.Instance.IsPointAboveCave(Player.Instance.transform.position))
			{
				m_currentSpeed = closeSpeed * caveHelperSpeedRatio;
			}
			else
			{
				float value = Player.Instance.transform.position.x - base.transform.position.x;
				// For example, with the player 50 ahead and farDistance 100, t is 0.5, which gives
				// 30 with speeds of 20 and 40.
				float t = Mathf.Clamp01(value / farDistance);
				m_currentSpeed = Mathf.Lerp(closeSpeed, farSpeed, t);
			}
		}
		else
		{
			m_timeSincePlayerDead += Time.deltaTime;
			// After the player dies, the speed ramps from close to far over 5 seconds.
			float num = 5f;
			float t2 = Mathf.Min(1f, m_timeSincePlayerDead / num);
			m_currentSpeed = Mathf.Lerp(closeSpeed, farSpeed, t2);
		}
		float currentHeight = m_currentHeight;
		Vector3 position = base.transform.position;
		float groundHeight = 0f;
		if (Singleton<PhysicsManager>.Instance.GetGroundHeight(new Vector3(position.x, 0f), ref groundHeight))
		{
			// The required height is at least the terrain plus minHeightAboveTerrain, and at most
			// maxHeightAboveOcean. A sample 10 units behind, when found, replaces the result of
			// the first sample.
			currentHeight = Mathf.Min(Mathf.Max(m_currentHeight, groundHeight + minHeightAboveTerrain), maxHeightAboveOcean);
		}
		if (Singleton<PhysicsManager>.Instance.GetGroundHeight(new Vector3(position.x - 10f, 0f), ref groundHeight))
		{
			currentHeight = Mathf.Min(Mathf.Max(m_currentHeight, groundHeight + minHeightAboveTerrain), maxHeightAboveOcean);
		}
		// The offset is only the extra needed above the base height. For example, with base 10,
		// ground 8 and a minimum of 5, the height is 13, so the target offset is 3.
		float num2 = currentHeight - m_currentHeight;
		if (num2 > m_currentHeightOffset)
		{
			// Uses separate filters so rising over terrain and settling back can be tuned
			// independently.
			m_currentHeightOffset = Mathf.Lerp(m_currentHeightOffset, num2, heightOffsetIncreaseFilter * Time.deltaTime);
		}
		else
		{
			m_currentHeightOffset = Mathf.Lerp(m_currentHeightOffset, num2, heightOffsetDecreaseFilter * Time.deltaTime);
		}
		position.x += m_currentSpeed * Time.deltaTime;
		base.transform.position = position;
	}

	private void UpdateAudio()
	{
		float b = ((m_isOffScreen || GUIScreen.Get<GUIScreen_GameOver>().IsOpen) ? 0f : 1f);
		// Fades the volume toward 0 or 1 at a rate of 5 times dt rather than switching at once.
		base.GetComponent<AudioSource>().volume = Mathf.Lerp(base.GetComponent<AudioSource>().volume, b, 5f * Time.deltaTime);
	}

	protected override void Awake()
	{
		base.Awake();
		Instance = this;
	}

	private void Start()
	{
		m_distanceModifierIndex = 0;
		m_previousDistance = 0f;
		// Captures the inspector speeds and the initial height as the first baselines before any
		// Update modifies them.
		m_previousCloseSpeed = closeSpeed;
		m_previousFarSpeed = farSpeed;
		m_previousHeight = (m_currentHeight = initialHeight);
	}

	private void Update()
	{
		if (!(Time.deltaTime == 0f))
		{
			UpdateDistanceModifiers();
			UpdateMovement();
			UpdateAudio();
		}
	}

	private void OnDrawGizmosSelected()
	{
	}
}
