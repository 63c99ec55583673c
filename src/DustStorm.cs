/*
 * A threat that moves right each frame, faster the further ahead the player is: its speed lerps
 * from closeSpeed to farSpeed as the gap grows from 0 to farDistance. Both speeds rise with
 * mission distance through distanceModifiers, climbing linearly across each modifier's distance,
 * then banking that increase and moving on to the next. Contains treats a point as inside once it
 * lies more than destroyToleranceDistance behind the storm. Nothing updates while time is paused.
 */
using UnityEngine;

public class DustStorm : Threat 
{
	[System.Serializable]
	public class DistanceModifier
	{
		public float distance = 5000;
		public float farSpeedIncrease = 5;
		public float closeSpeedIncrease = 5;
	}

	public float closeSpeed = 20;
	public float farSpeed = 40;
	public float farDistance = 100;
	public float destroyToleranceDistance = 2;

	public DistanceModifier[] distanceModifiers;

	float m_currentSpeed;

	int m_distanceModifierIndex = 0;
	float m_previousDistance = 0;
	float m_previousCloseSpeed;
	float m_previousFarSpeed;
	float m_timeSincePlayerDead = 0;

	bool m_isOffScreen;

	public override bool Contains(Vector3 position)
	{
		if(position.x > transform.position.x - destroyToleranceDistance)
		{
			return false;
		}

		return true;
	}

    void UpdateDistanceModifiers()
	{
		float currentDistance = Mission.Instance.CurrentDistance;
		float distDiff = currentDistance - m_previousDistance;

		// Requires at least one modifier. Example: modifier distance 5000 and current 5200 leave
		// remainder 200, move the baseline to 5000, bank the increases and start the next modifier
		// at 200 along. On the last modifier distDiff is held at its distance, so the speeds stop
		// rising.
		if(distDiff > distanceModifiers[m_distanceModifierIndex].distance)
		{
			if(m_distanceModifierIndex < distanceModifiers.Length - 1)
			{
				DistanceModifier distanceModifier = distanceModifiers[m_distanceModifierIndex];

				float remainder = distDiff - distanceModifier.distance;
				m_previousDistance = currentDistance - remainder;
				distDiff = remainder;

				m_previousFarSpeed += distanceModifier.farSpeedIncrease;
				m_previousCloseSpeed += distanceModifier.closeSpeedIncrease;                
				m_distanceModifierIndex++;
			}
			else
			{
				distDiff = distanceModifiers[m_distanceModifierIndex].distance;
			}
		}

		DistanceModifier curDistanceModifier = distanceModifiers[m_distanceModifierIndex];
		float distLerp = Mathf.Clamp01(distDiff / curDistanceModifier.distance);
		// Overwrites the public speeds each frame, which is why Start copies their inspector
		// values first.
		farSpeed = m_previousFarSpeed + distLerp * curDistanceModifier.farSpeedIncrease;                
		closeSpeed = m_previousCloseSpeed + distLerp * curDistanceModifier.closeSpeedIncrease;
	}

	void UpdateMovement()
    {
        if(Player.Instance)
        {
			float distance = Player.Instance.transform.position.x - transform.position.x;
			float t = Mathf.Clamp01(distance / farDistance);
			m_currentSpeed = Mathf.Lerp(closeSpeed, farSpeed, t);
        }
        else
        {
            // With no player, the speed moves from closeSpeed to farSpeed over 5 seconds.
            m_timeSincePlayerDead += Time.deltaTime;
            const float ToZeroZeroSpeedTime = 5;
            float t = Mathf.Min(1, m_timeSincePlayerDead / ToZeroZeroSpeedTime);
            m_currentSpeed = Mathf.Lerp(closeSpeed, farSpeed, t);
        }

        Vector3 pos = transform.position;
		pos.x += m_currentSpeed * Time.deltaTime;
        transform.position = pos;
    }

	void UpdateAudio()
	{
		// Volume eases toward the target at a lerp rate of 5 per second, so it fades rather than
		// cuts.
		float targetVolume = m_isOffScreen || GUIScreen.Get<GUIScreen_GameOver>().IsOpen ? 0 : 1;
		GetComponent<AudioSource>().volume = Mathf.Lerp(GetComponent<AudioSource>().volume, targetVolume, 5 * Time.deltaTime);
	}

	protected override void Awake()
	{
		base.Awake();

		Threat.Instance = this;
	}

	/// <summary>
	/// Captures the starting speeds as the baseline the modifiers add onto.
	/// </summary>
	void Start()
	{
		m_distanceModifierIndex = 0;
		m_previousDistance = 0;
		m_previousCloseSpeed = closeSpeed;
		m_previousFarSpeed = farSpeed;
	}
	
	void Update()
	{
		if(Time.deltaTime == 0)
		{
			return;
		}

		UpdateDistanceModifiers();
		UpdateMovement();
		UpdateAudio();
	}

	void OnDrawGizmosSelected()
	{
	}
}
