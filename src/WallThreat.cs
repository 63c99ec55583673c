/*
 * Moves a wall-like threat along x. Its close and far speeds ramp up with mission distance, it
 * picks a target speed from the player's lead, and it follows the ground with a damped vertical
 * spring. Each frame OnUpdate runs the speed ramp, the speed choice, destruction and audio;
 * movement runs in Update without a Rigidbody2D and in FixedUpdate with one. Destroyables near the
 * front shake, and those inside the threat are contained and optionally lifted through
 * OnLiftDestroyable. Subclasses hook in through the virtual update, movement and lift methods.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class WallThreat : Threat
{
	[Serializable]
	public class DistanceModifier
	{
		/// <summary>
		/// The mission distance this stage spans; its speed increases are blended in linearly
		/// across it.
		/// </summary>
		public float distance = 5000.0f;
		public float farSpeedIncrease = 5.0f;
		public float closeSpeedIncrease = 5.0f;
	}

	public float groundRaycastLookahead = 0.5f;
	public float secondaryGroundRaycastLookahead = -0.5f;
	public float minXVelocity = 2.0f;
	public float speedFilter = 5.0f;
	public float closeSpeed = 20.0f;
	public float closeDistance = 20.0f;
	public float farSpeed = 40.0f;
	public float farDistance = 100.0f;
	public float playerBehindSpeedRatio = 0.5f;
	public float caveHelperSpeedRatio = 0.85f;
	public float onGroundTolerance = 0.5f;
	public float verticalMaxVelocityUp = 40.0f;
	public float verticalMaxVelocityDown = -40.0f;
	public float verticalSpringConstant = 100.0f;
	public float verticalSpringDamping = 10.0f;
	public float verticalSpringMaxAccel = 800.0f;
	public float verticalSpringAccelDownFactor = 0.5f;

	[Header("Movement")]
	public LayerMask groundLayerMask;

	public bool enableSecondaryGroundRaycast;

	public DistanceModifier[] distanceModifiers;

	[Header("Shake")]
	public float shakeDistanceStart = 10.0f;
	public float shakePeriod = 0.25f;
	public Vector3Range shakeRotation = new Vector3Range(new Vector3(+10.0f, -20.0f, +5.0f), new Vector3(+20.0f, +20.0f, +20.0f));
	public GoEaseType shakeEaseType;

	/// <summary>
	/// Holds one shake per destroyable in range. An entry drops when it leaves range, when its
	/// destroyable is contained, or when its Update returns false.
	/// </summary>
	protected List<TornadoShake> m_shakeList = new List<TornadoShake>();

	protected AudioSource m_audioSource;
	protected Rigidbody2D m_rigidbody;

	/// <summary>
	/// Smoothed speed, eased toward the target chosen in UpdateCurrentSpeed.
	/// </summary>
	protected float m_currentSpeed;
	/// <summary>
	/// Unit direction of the last step; the next step starts from it.
	/// </summary>
	protected Vector2 m_direction;
	protected int m_distanceModifierIndex;
	/// <summary>
	/// Mission distance where the current stage began; the two fields below hold the speeds with
	/// all finished stages added.
	/// </summary>
	protected float m_previousDistance;
	protected float m_previousCloseSpeed;
	protected float m_previousFarSpeed;

	protected float m_currentVerticalVelocity;

	protected bool m_isOffScreen = false;

	public bool IsOnGround { get { return m_isOnGround; } }
	bool m_isOnGround = false;

	public float LastGroundHeight { get { return m_lastGroundHeight; } }
	float m_lastGroundHeight;

	/// <summary>
	/// Vertical change of the last step.
	/// </summary>
	protected float m_lastHeightDelta;

	public override float GetDistanceToPoint(Vector3 point)
	{
		// Signed x gap only: positive when the point is ahead of the threat.
		return point.x - transform.position.x;
	}

	protected void UpdateDistanceModifiers()
	{
		// Multiplayer uses zero, so there the ramp never advances and t stays 0.
		float currentDistance = Mission.Instance.IsMultiplayer ? 0f : (float)Mission.Instance.CurrentDistance;
		float distance = (float)(currentDistance - m_previousDistance);

		// Stage advance example: a 5000 stage begun at 0, with the mission at 5200, moves the
		// stage start to 5000, adds the full increases and selects the next stage, which sees 200
		// on the next call.
		if (distance > distanceModifiers[m_distanceModifierIndex].distance)
		{
			if (m_distanceModifierIndex < distanceModifiers.Length - 1)
			{
				// Increment m_distanceModifierIndex
				DistanceModifier distanceModifier = distanceModifiers[m_distanceModifierIndex];
				float extraDistance = distance - distanceModifier.distance;

				m_previousDistance = (float)currentDistance - extraDistance;

				m_previousFarSpeed += distanceModifier.farSpeedIncrease;
				m_previousCloseSpeed += distanceModifier.closeSpeedIncrease;

				m_distanceModifierIndex++;
			}
			else
			{
				// Past the last stage the distance is capped, so t stays 1.
				distance = distanceModifiers[m_distanceModifierIndex].distance;
			}
		}

		// distanceModifiers must hold at least one entry, since the current index is read
		// unconditionally.
		DistanceModifier currentModifier = distanceModifiers[m_distanceModifierIndex];

		float t = Mathf.Clamp01(distance / currentModifier.distance);
		// closeSpeed and farSpeed are overwritten every frame; their inspector values only matter
		// as the base captured in Start.
		farSpeed = m_previousFarSpeed + (t * currentModifier.farSpeedIncrease);
		closeSpeed = m_previousCloseSpeed + (t * currentModifier.closeSpeedIncrease);

		// Global threat speed modifiers apply only once the mission has moved, or in multiplayer.
		if (currentDistance > 0 || Mission.Instance.IsMultiplayer)
		{
			farSpeed *= Modifier_ThreatSpeed.CombinedFarSpeedMultiplier;
			farSpeed += Modifier_ThreatSpeed.CombinedFarSpeedIncrease;

			closeSpeed *= Modifier_ThreatSpeed.CombinedCloseSpeedMultiplier;
			closeSpeed += Modifier_ThreatSpeed.CombinedCloseSpeedIncrease;
		}
	}

	protected void UpdateCurrentSpeed()
	{
		float desiredSpeed = m_currentSpeed;
		if ((bool)Player.Instance)
		{
			Vector3 playerPosition = Player.Instance.transform.position;
			float playerXDelta = playerPosition.x - transform.position.x;

			// Tornado should stay behind the player causing them to close the distance
			// By happening his if they get far enough ahead we will give them a break to gather tickets/coins
			if (playerXDelta < 0)
			{
				// With the player behind the threat, it slows to half of closeSpeed by default.
				desiredSpeed = closeSpeed * playerBehindSpeedRatio;
			}
			else if (PhysicsManager.Instance.IsPositionInOrAboveCave((int)transform.position.x) && PhysicsManager.Instance.IsPointInCave(playerPosition))
			{
				// When the threat is in or above a cave and the player is in one, it uses a
				// reduced closeSpeed.
				desiredSpeed = closeSpeed * caveHelperSpeedRatio;
			}
			else
			{
				// Example with closeDistance 20 at speed 20 and farDistance 100 at speed 40: a 60
				// lead gives t = 0.5 and a target of 30; leads under 20 give closeSpeed.
				float t = Mathf.Clamp01((playerXDelta - closeDistance) / (farDistance - closeDistance));
				desiredSpeed = Mathf.Lerp(closeSpeed, farSpeed, t);
			}
		}
		else
		{
			// No player, tornado should never stop
			desiredSpeed = Mathf.Max(m_currentSpeed, closeSpeed);
		}

		// Exponential smoothing: at 60 fps with speedFilter 5, about 8% of the gap closes per
		// frame.
		m_currentSpeed = Mathf.Lerp(m_currentSpeed, desiredSpeed, speedFilter * Time.deltaTime);
	}

	protected virtual void UpdateMovement()
	{
		// Calculate the wanted position
		Vector2 actualPosition = m_rigidbody ? m_rigidbody.position : (Vector2)transform.position;

		// m_direction is the previous direction, not the new one
		Vector2 desiredPosition = actualPosition + (m_direction * m_currentSpeed + Physics2D.gravity * Time.deltaTime) * Time.deltaTime;

		// Calculate vertical position
		float groundHeight = 0.0f;
		Vector2 groundNormal = Vector2.up;
		// Ground is sampled groundRaycastLookahead ahead of the tentative position.
		if (PhysicsManager.Instance.GetDynamicHeightAndNormal(desiredPosition.x + groundRaycastLookahead, groundLayerMask, ref groundHeight, ref groundNormal))
		{
			if (enableSecondaryGroundRaycast)
			{
				float secondaryGroundHeight = 0.0f;
				Vector2 secondaryGroundNormal = Vector2.up;
				if (PhysicsManager.Instance.GetDynamicHeightAndNormal(desiredPosition.x + secondaryGroundRaycastLookahead, groundLayerMask, ref secondaryGroundHeight, ref secondaryGroundNormal))
				{
					// When both probes hit, the higher ground is used.
					groundHeight = Mathf.Max(groundHeight, secondaryGroundHeight);
					groundNormal = (groundNormal + secondaryGroundNormal) / 2.0f;
				}
			}

			// Height above the ground, which is the spring's displacement.
			float desiredDeltaY = actualPosition.y - groundHeight;

			// Implement wind up effect tornado
			float desiredAccel = -verticalSpringConstant * desiredDeltaY - verticalSpringDamping * m_currentVerticalVelocity;
			if (desiredAccel < 0.0f)
			{
				// Downward pulls are scaled (halved by default), so the threat climbs faster than
				// it settles. Example: 0.1 above ground at rest gives -10, scaled to -5, before
				// gravity is added.
				desiredAccel *= verticalSpringAccelDownFactor;
			}
			desiredAccel += Physics2D.gravity.y;
			desiredAccel = Mathf.Clamp(desiredAccel, -verticalSpringMaxAccel, verticalSpringMaxAccel);

			float desiredVelocityY = m_currentVerticalVelocity + desiredAccel * Time.deltaTime;
			m_currentVerticalVelocity = Mathf.Clamp(desiredVelocityY, verticalMaxVelocityDown, verticalMaxVelocityUp);

			// Move forward at a constant speed, up so that we never get stuck, and upwards/downwards so we stick to the ground
			desiredPosition.x = Mathf.Max(desiredPosition.x, actualPosition.x + minXVelocity * Time.deltaTime); // Faster than slowest ground at 60fps
			desiredPosition.y = actualPosition.y + m_currentVerticalVelocity * Time.deltaTime; // Make sure we follow the floor

			// Calculate the real direction based on the new desired position
			m_direction = (desiredPosition - actualPosition).normalized;

			// Grounded when no more than onGroundTolerance above the sampled ground height.
			m_isOnGround = desiredPosition.y <= groundHeight + onGroundTolerance;
			m_lastGroundHeight = groundHeight;
		}
		else
		{
			groundHeight = actualPosition.y; // Just to make sure animations making use of these have a somewhat sensible default
			// With no ground ahead, the threat flies straight at the player at its current speed;
			// without a player it keeps the tentative step.
			if ((bool)Player.Instance)
			{
				// No ground ahead, head towards the player
				Vector2 freeFallDirection = (Vector2)Player.Instance.transform.position - actualPosition;
				m_direction = freeFallDirection.normalized;
				desiredPosition = actualPosition + m_direction * (m_currentSpeed * Time.deltaTime);
			}

			m_isOnGround = false;
		}

		m_lastHeightDelta = desiredPosition.y - actualPosition.y;

		// Perform the movement
		if (m_rigidbody)
		{
			// MovePosition is used when a Rigidbody2D exists, matching the FixedUpdate path.
			m_rigidbody.MovePosition(desiredPosition);
		}
		else
		{
			transform.position = desiredPosition;
		}
	}

	protected void UpdateDestruction()
	{
		// Nothing is shaken or contained before the mission has moved, except in multiplayer.
		if (Mission.Instance.CurrentDistance <= 0 && !Mission.Instance.IsMultiplayer) { return; }

		float posX = transform.position.x;

		List<ThreatDestroyable> destroyables = ThreatDestroyable.FreeInstances;

		// find the closet destroyables
		for (int i = 0; i < destroyables.Count; ++i)
		{
			ThreatDestroyable destroyable = destroyables[i];
			if (!destroyable.allowTornadoShake) continue;

			// Negative for destroyables behind the front, which also count as within shake range.
			float distance = destroyable.TargetPos.x - posX;

			// find the shake for this destroyable
			TornadoShake shake = null;
			for (int j = 0; j < m_shakeList.Count; ++j)
			{
				if (m_shakeList[j].Target == destroyable)
				{
					shake = m_shakeList[j];
					break;
				}
			}

			if (distance < shakeDistanceStart)
			{
				// in shake distance
				if (shake == null) { m_shakeList.Add(new TornadoShake(destroyable, this)); }
			}
			else // not in distance
			{
				if (shake != null) { m_shakeList.Remove(shake); }
			}
		}

		int index = 0;
		// index advances only for destroyables that are not contained, so the loop relies on a
		// contained one no longer sitting at this index after ContainByThreat.
		while (index < destroyables.Count)
		{
			ThreatDestroyable destroyable = destroyables[index];
			if (Contains(destroyable.TargetPos))
			{
				destroyable.ContainByThreat(true);

				// find the shake for this destroyable
				TornadoShake shake = null;
				for (int i = 0; i < m_shakeList.Count; ++i)
				{
					if (m_shakeList[i].Target == destroyable)
					{
						shake = m_shakeList[i];
						break;
					}
				}

				// movoe to lift state
				if (shake != null)
				{
					m_shakeList.Remove(shake);
				}

				if (destroyable.allowTornadoLift)
				{
					OnLiftDestroyable(destroyable);
				}
			}
			else
			{
				index += 1;
			}
		}

		
		// Removes shakes whose Update returns false.
		ListUtils.RemoveAllNoAlloc(m_shakeList, delegate (TornadoShake s)
		{
			return !s.Update();
		});
	}

	protected virtual void OnLiftDestroyable(ThreatDestroyable destroyable) { }

	protected void UpdateAudio()
	{
		// Fades to silence when off screen or while the game over screen is open, moving 5 ×
		// deltaTime of the way each frame.
		float newVolume = (m_isOffScreen || GUIScreen.Get<GUIScreen_GameOver>().IsOpen) ? 0.0f : 1.0f;
		m_audioSource.volume = Mathf.Lerp(m_audioSource.volume, newVolume, 5.0f * Time.deltaTime);
	}

	protected virtual void OnLocationOriginChanged(Vector3 offset)
	{
		transform.position += offset;
		// The origin shift moved the transform, so the last height step is no longer meaningful.
		m_lastHeightDelta = 0.0f;
	}

	protected override void Awake()
	{
		base.Awake();

		// Sets the shared Instance, so the last wall threat to wake holds it.
		Instance = this;

		m_rigidbody = GetComponent<Rigidbody2D>();

		m_direction = Vector2.right;
		m_currentSpeed = closeSpeed;

		m_isOnGround = false;
		m_lastGroundHeight = 0.0f;

		// Subscribed for the object's lifetime and removed only in OnDestroy, so origin shifts
		// still move a disabled threat.
		Location.OriginChanged += OnLocationOriginChanged;
	}

	void Start()
	{
		m_distanceModifierIndex = 0;
		m_previousDistance = 0.0f;
		// Base values for the distance ramp, taken from the inspector before
		// UpdateDistanceModifiers first overwrites them.
		m_previousCloseSpeed = closeSpeed;
		m_previousFarSpeed = farSpeed;

		m_audioSource = GetComponent<AudioSource>();
	}

	protected virtual void OnDisable()
	{
		m_isOnGround = false;
		m_lastGroundHeight = 0.0f;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		Location.OriginChanged -= OnLocationOriginChanged;
	}

	void Update()
	{
		OnUpdate();
	}

	protected virtual void OnUpdate()
	{
		// A paused frame does nothing, leaving speed and position unchanged.
		if (Time.deltaTime == 0.0f)
		{
			return;
		}

		// The ramp runs before the speed choice, so the target uses this frame's close and far
		// speeds.
		UpdateDistanceModifiers();
		UpdateCurrentSpeed();

		if (!m_rigidbody)
		{
			UpdateMovement();
		}

		UpdateDestruction();
		UpdateAudio();
	}

	void LateUpdate()
	{
		OnLateUpdate();
	}

	protected virtual void OnLateUpdate() { }

	void FixedUpdate()
	{
		OnFixedUpdate();
	}

	protected virtual void OnFixedUpdate()
	{
		if (m_rigidbody)
		{
			UpdateMovement();
		}
	}

	protected virtual void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.green;
		// The line length equals the speed: one second of travel along the current direction.
		Gizmos.DrawLine(transform.position, transform.position + ((Vector3)m_direction * m_currentSpeed));
	}
}
