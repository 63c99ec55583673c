/*
 * Runs a temporary auto-flying player that holds a set height above ground or cave floor until its
 * lifetime runs out. Each FixedUpdate eases the time scale from its value at enable back to 1,
 * counts down the warn and release timers, and, while time remains, steers velocity with a clamped
 * spring-damper and picks a target pitch. Update then turns the rotation pivot toward that pitch.
 * When the release timer hits zero, ReplacePlayer swaps in the mission's default player, listeners
 * on OnPlayerReleased are called, and the screen is given the look-at offset. Effects spawned on
 * enable are despawned on disable.
 */
using System.Collections.Generic;
using UnityEngine;

public class Player_SecondChance : Player
{
	/// <summary>
	/// Receives the outgoing rescue player and the player that replaced it.
	/// </summary>
	public delegate void OnPlayerReleasedDelegate(Player_SecondChance previousPlayer, Player player);

	[Header("At Start of Lifetime")]
	public float timeTransitionDuration = 5f;

	[Header("During Lifetime")]
	public float lifetime = 16f;
	public float warnAtTime = 14f;
	public float targetHeightAboveGround = 5f;
	/// <summary>
	/// Target height used at full LiftInput; LiftInput 0.5 gives Lerp(5, 30, 0.5) = 17.5.
	/// </summary>
	public float targetHeightAboveGroundLiftInput = 30f;
	public float heightLookAheadDistance = 40f;
	/// <summary>
	/// Rays sit at x offsets of distance * r / rays, so 40 and 4 give 0, 10, 20 and 30 and never
	/// reach the full distance.
	/// </summary>
	public int heightLookAheadRays = 4;
	public float heightSpringConstant = 100f;
	public float heightDampingConstant = 10f;
	public float maxSpringAccel = 800f;
	public float collisionLookaheadSec = 0.2f;
	public float minForwardSpeed = 30f;
	public float maxForwardSpeed = 80f;
	public float forwardAccel = 15f;
	public float maxDownwardSpeed = 100f;
	public FloatRange rotationVerticalAccelRange = new FloatRange(-30f, 1f);
	public Vector3Range rotationRange = new Vector3Range(0f, 0f, -40f, 0f, 0f, 120f);
	public float rotationFilterCW = 1.2f;
	public float rotationFilterCCW = 2.5f;
	public float verticalVelocityFilter = 8f;

	[Header("At End of Lifetime")]
	public float releaseForwardSpeed = 50f;
	public float releaseUpSpeed = -15f;
	public Vector3 releasePositionOffset = new Vector3(0f, 0.1f);
	public FlamePowerup.Level releaseIgnitionLevel = FlamePowerup.Level.Yellow;

	public static OnPlayerReleasedDelegate OnPlayerReleased;

	public GameObject activationEffect;
	public GameObject activeEffect;
	public GameObject warnEffect;
	public ParticleSystem[] particleSystems;
	public FXTrail trailPrefab;
	/// <summary>
	/// Scales spring acceleration only when it is negative, so pulling down can be weaker than
	/// pushing up.
	/// </summary>
	public float springDownwardFactor;

	public GameObject rotationPivot;

	public Transform particleSystemsRoot;
	public JetpackSounds jetpackSounds;

	public GameObject releaseEffect;

	private float m_releaseTimer;
	private float m_warnTimer;

	private float m_initialTimeScale;
	private float m_enabledTime;

	private float m_targetVerticalVel;

	/// <summary>
	/// Cave raycasts keep at most five hits.
	/// </summary>
	private RaycastHit2D[] m_raycastResults = new RaycastHit2D[5];

	private bool m_isInsideCave;

	private float m_springAccel;

	private Quaternion m_targetRotation;

	private List<GameObject> m_activeEffects = new List<GameObject>();
	private List<ParticleSystem> m_particleSystemInstances = new List<ParticleSystem>();

	public override float LiftInput
	{
		get
		{
			return Actor.LiftInput;
		}
		set
		{
			Actor.LiftInput = value;
		}
	}

	public override bool HasTimeToLive
	{
		get
		{
			return true;
		}
	}

	public override float TimeToLiveRatio
	{
		get
		{
			// Falls from 1 at enable to 0 at release.
			return m_releaseTimer / lifetime;
		}
	}

	public override FlamePowerup.Level IgnitionLevel { get { return FlamePowerup.Level.None; } }

	public override bool CanIgniteToLevel(FlamePowerup.Level ignitionLevel)
	{
		return false;
	}

	public override bool Ignite(FlamePowerup.Level minIgnitionLevel)
	{
		return false;
	}

	public override bool CanDieByAvalanche()
	{
		return false;
	}

	public override bool CanMount(InteractionTrigger interactionTrigger, bool forceInstantRemount)
	{
		// Only instant mounts are accepted while this mode is active.
		return base.CanMount(interactionTrigger, forceInstantRemount) && interactionTrigger.mountConfig.instantMount;
	}

	public override bool CanMount(PlayerSkierMountTrigger mountTrigger, bool forceInstantRemount)
	{
		return base.CanMount(mountTrigger, forceInstantRemount) && mountTrigger.instantMount;
	}

	private void ReleasePlayer()
	{
		if (IsDisabling)
		{
			return;
		}
		Player playerPrefab = Mission.Instance.GetDefaultPlayerPrefab();

		Vector3 lookAt = LookAtPos;

		// Release velocity is built in the body's frame: with identity rotation it is (50, -15),
		// giving an up vector of (15, 50) normalised for the new rotation.
		Vector2 baseVel = releaseForwardSpeed * transform.right + releaseUpSpeed * transform.up;
		Vector2 fwdVector = baseVel.normalized;
		Vector2 upVector = new Vector2(-fwdVector.y, fwdVector.x);
		Quaternion newRotation = GeometryUtils.QuaternionFromUp(upVector);
		Vector3 newPosition = transform.position + releasePositionOffset;

		// Current velocity is added after the rotation is fixed, so the new player faces only the
		// release direction.
		baseVel += Actor.Velocity;

		Player newPlayer = PlayerManager.ReplacePlayer(this, playerPrefab, newPosition, newRotation, baseVel, releaseIgnitionLevel);

		if (releaseEffect)
		{
			TransformUtils.Instantiate(releaseEffect, newPlayer.transform, false);
		}

		if (OnPlayerReleased != null)
		{
			OnPlayerReleased(this, newPlayer);
		}

		// Look-at is sampled before replacement so the screen can absorb the jump between the two
		// look-at points.
		GUIScreen.Get<GUIScreen_Game>().AddPlayerChangeOffset(newPlayer.LookAtPos - lookAt);
	}

	private void WarnPlayer()
	{
		if (warnEffect)
		{
			m_activeEffects.Add(TransformUtils.Instantiate(warnEffect, transform));
		}
	}

	protected override void Awake()
	{
		base.Awake();

		foreach (ParticleSystem pSystem in this.particleSystems)
		{
			this.m_particleSystemInstances.Add(TransformUtils.Instantiate<ParticleSystem>(pSystem, this.particleSystemsRoot));
		}

		if (trailPrefab)
		{
			TransformUtils.Instantiate<FXTrail>(this.trailPrefab, transform);
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// Every enable starts a fresh lifetime and warning.
		m_releaseTimer = lifetime;
		m_warnTimer = warnAtTime;
		m_initialTimeScale = Time.timeScale;
		// Real time is used so the time-scale ease is not slowed by the slow time it restores.
		m_enabledTime = Time.realtimeSinceStartup;
		m_isInsideCave = false;
		m_springAccel = 0;
		m_targetVerticalVel = 0;
		m_targetRotation = Quaternion.identity;

		if (activationEffect)
		{
			m_activeEffects.Add(TransformUtils.Instantiate(activationEffect, transform));
		}

		if (activeEffect)
		{
			m_activeEffects.Add(TransformUtils.Instantiate(activeEffect, transform));
		}

		for (int i = 0; i < this.m_particleSystemInstances.Count; i++)
		{
			m_particleSystemInstances[i].enableEmission = true;
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		// Clearing the list stops the next enable from despawning these effects a second time.
		m_activeEffects.ForEach(e => Pool.Despawn(e));
		m_activeEffects.Clear();
		for (int i = 0; i < this.m_particleSystemInstances.Count; i++)
		{
			m_particleSystemInstances[i].Clear();
		}
	}

	protected void UpdatePlayerMovement()
	{
		Terrain terrain = Terrain.Instance;

		// Inside a cave, rays start 8 above the player and keep the lowest hit, so they find the
		// floor beneath the player and not the cave roof.
		m_isInsideCave = PhysicsManager.Instance.IsPointInCave(transform.position);

		// Despite its name, this holds the highest ground height among the rays that hit.
		float averagedHeightAboveGround = 0;
		bool firstMeasurement = true;

		// get raycasts to simulate front of face, back of face and a few inbetween
		for (int r = 0; r < heightLookAheadRays; r++)
		{
			float faceX = transform.position.x + heightLookAheadDistance * r / heightLookAheadRays;
			Vector2 faceRayOrigin = new Vector2(faceX, transform.position.y + (m_isInsideCave ? 8 : 40f));
			float faceHeight = transform.position.y - 100;

			if (m_isInsideCave)
			{
				int numResults = Physics2D.RaycastNonAlloc(faceRayOrigin, -Vector2.up, m_raycastResults, 200f, Actor.basePhysics.groundRaycastLayerMask, 0f, 0f);

				if (numResults > 0)
				{
					int nearestIndex = 0;
					for (int i = 1; i < numResults; i++)
					{
						if (m_raycastResults[i].point.y < m_raycastResults[nearestIndex].point.y)
						{
							nearestIndex = i;
						}
					}
					faceHeight = m_raycastResults[nearestIndex].point.y;

					averagedHeightAboveGround = firstMeasurement ? faceHeight : Mathf.Max(averagedHeightAboveGround, faceHeight);
					firstMeasurement = false;
				}
			}
			else
			{
				if (terrain.IsPositionInBounds(faceX) && PhysicsManager.Instance.GetDynamicHeight(faceX, Actor.basePhysics.groundRaycastLayerMask, ref faceHeight))
				{
					averagedHeightAboveGround = firstMeasurement ? faceHeight : Mathf.Max(averagedHeightAboveGround, faceHeight);
					firstMeasurement = false;
				}
			}
		}

		if (firstMeasurement)
		{
			// With no ray hits, the ground height is taken from Actor.HeightAboveGround.
			averagedHeightAboveGround = transform.position.y - Actor.HeightAboveGround;
		}

		// Adds velocity times the lookahead time, so at 10 upward speed and 0.2 s the height reads
		// 2 higher and the spring reacts early.
		float currentRidingHeight = transform.position.y - averagedHeightAboveGround + Actor.Velocity.y * collisionLookaheadSec;

		float targetRidingHeight = Mathf.Lerp(targetHeightAboveGround, targetHeightAboveGroundLiftInput, LiftInput);

		float heightError = currentRidingHeight - targetRidingHeight;

		// Example: height 7 against target 5 at rest gives -100 * 2 = -200, within the ±800 clamp.
		m_springAccel = -heightSpringConstant * heightError - heightDampingConstant * Actor.Velocity.y;
		m_springAccel = Mathf.Clamp(m_springAccel, -maxSpringAccel, maxSpringAccel);

		float springMultiplier = m_springAccel > 0 ? 1 : springDownwardFactor;

		// Gravity is added here because the velocity is overwritten below.
		m_targetVerticalVel = Actor.Velocity.y + (m_springAccel * springMultiplier + Physics2D.gravity.y * Actor.basePhysics.gravityScale) * Time.fixedDeltaTime;
		float finalVerticalVel = Mathf.Lerp(Actor.Velocity.y, m_targetVerticalVel, Time.fixedDeltaTime * verticalVelocityFilter);
		finalVerticalVel = Mathf.Max(finalVerticalVel, -maxDownwardSpeed);

		// Forward speed grows by forwardAccel each step but stays between min and max forward
		// speed.
		Actor.Velocity = new Vector2(Mathf.Clamp(Actor.Velocity.x + forwardAccel * Time.fixedDeltaTime, minForwardSpeed, maxForwardSpeed), finalVerticalVel);

		// set pitch
		float rotationNormalisedValue = rotationVerticalAccelRange.GetNormalisedValue(m_springAccel);

		m_targetRotation = Quaternion.Euler(rotationRange.GetValue(rotationNormalisedValue));
		// The body is kept level; pitch is only shown through rotationPivot.
		Actor.transform.rotation = Quaternion.identity;
	}

	protected void UpdateEffects(float timeRemaining)
	{
		for (int i = 0; i < this.m_particleSystemInstances.Count; i++)
		{
			// Emission stops in the last 0.3 seconds so particles are not still emitting when the
			// player is replaced.
			m_particleSystemInstances[i].enableEmission = (timeRemaining >= 0.3f);
		}

		jetpackSounds.ActorLiftInput = LiftInput;
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();

		if (IsDisabling)
		{
			return;
		}

		// With time at 2.5 seconds real and a 5 second transition, t is 0.5 and the scale is
		// halfway to 1.
		if (Time.timeScale != 1)
		{
			float t = Mathf.Clamp01((Time.realtimeSinceStartup - m_enabledTime) / timeTransitionDuration);
			TimeScaleManager.SetTimeScale("game_secondchance", Mathf.Lerp(m_initialTimeScale, 1f, t));
		}

		// The >0 guard makes the warning fire once, on the step it reaches zero.
		if (m_warnTimer > 0)
		{
			m_warnTimer = Mathf.Max(0, m_warnTimer - Time.fixedDeltaTime);
			if (m_warnTimer <= 0)
			{
				WarnPlayer();
			}
		}

		m_releaseTimer = Mathf.Max(0, m_releaseTimer - Time.fixedDeltaTime);
		// ReleasePlayer returns early once IsDisabling is set, and FixedUpdate also stops on that
		// flag.
		if (m_releaseTimer <= 0)
		{
			ReleasePlayer();
		}
		else
		{
			UpdatePlayerMovement();
			UpdateEffects(m_releaseTimer);
		}
	}

	protected override void Update()
	{
		base.Update();

		// update pitch rotation
		float filter = Mathf.DeltaAngle(rotationPivot.transform.localRotation.eulerAngles.z, m_targetRotation.eulerAngles.z) < 0 ? rotationFilterCW : rotationFilterCCW;

		rotationPivot.transform.localRotation = Quaternion.Slerp(rotationPivot.transform.localRotation, m_targetRotation, Time.deltaTime * filter);
	}

	protected override void OnDrawGizmos()
	{
		base.OnDrawGizmos();

		// Cyan is target velocity, magenta is actual velocity, green is target up, yellow is pivot
		// up, and the black bar shows spring acceleration as a fraction of its maximum.
		if (Application.isPlaying)
		{
			Gizmos.color = Color.cyan;
			Vector3 targetVelocity = new Vector3(Actor.Velocity.x, m_targetVerticalVel, 0);
			Gizmos.DrawLine(transform.position, transform.position + targetVelocity * 0.1f);

			Gizmos.color = Color.magenta;
			Gizmos.DrawLine(transform.position, transform.position + new Vector3(Actor.Velocity.x, Actor.Velocity.y) * 0.1f);

			Gizmos.color = Color.green;
			Gizmos.DrawLine(transform.position, transform.position + m_targetRotation * (Vector3.up * 2));

			Gizmos.color = Color.yellow;
			Gizmos.DrawLine(transform.position, transform.position + rotationPivot.transform.rotation * (Vector3.up * 2));

			Gizmos.color = Color.black;
			Vector3 o = new Vector3(2f, 0);
			Gizmos.DrawLine(transform.position + o + new Vector3(0, 2), transform.position + o + new Vector3(0, -2));

			Gizmos.color = Color.yellow;
			Gizmos.DrawLine(transform.position + o, transform.position + o + new Vector3(0, 2) * (m_springAccel / maxSpringAccel));
		}
	}
}
