using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Special wall threat which raises the spaceship wall to consume the player.
/// </summary>
public class Spaceship : WallThreat
{
	//========================================================================
	// Constants
	//========================================================================
	
	public float beamHeight = 10.0f;						// Max height of the udpraising tractor beam.
	/// <summary>
	/// Units per second squared, scaled by how close the actor is to the saucer's X and by frame
	/// time.
	/// </summary>
	public float aboveSaucerPushAcceleration = 50.0f;		// Acceleration applied to the player just above the saucer.
	/// <summary>
	/// Compared directly against the X distance in world units, not multiplied by any saucer width.
	/// </summary>
	public float aboveSaucerPushRegionWidth = 0.5f;			// Width as a factor of the spaceship width.
	public FloatRange saucerRotateAnimSpeed = new FloatRange(1, 3);
	/// <summary>
	/// Distance at which the rotation speed reaches saucerRotateAnimSpeed.max; beyond it the speed
	/// stays at max.
	/// </summary>
	public float saucerRotateAnimMaxDistance = 20000;

	[Header("Destruction")]
	public FloatRange destroyDistance = new FloatRange(-1, 1);	// Acceptable range in which the ship will automatically destroy the player. Horizontal dist.
	public float destroyHeightBelowTolerance = 2f;				// Dist. below the platform currently in which the ship will destroy the player.
	public float destroyHeightAboveTolerance = 2f;				// Dist. above the platform currently in which the ship will destroy the player.
	
	[Header("Lift")]
	public FloatRange liftDuration = new FloatRange(0.8f, 1);				// How fast will destroyables be lifted.
	public float liftVerticalAlignmentFilter = 5;						// The lifting vertical alignment filter is used to get the destroyable vertically ajusted smoothly to the spaceship.
	public Vector3Range liftSelfAngularVelocityRange = new Vector3Range(	// Angular velocity of the destroyable while it's being lifted.
			new Vector3(30, 30, 0), new Vector3(90, 90, 30) );

	[Header("Scale")]
	public FloatRange scaleTarget = new FloatRange(0.1f, 0.15f);	// Target scale factor of the lifted destroyable at the end of the lifting.
	public GoEaseType scaleEaseType = GoEaseType.QuadIn;			// How will the destroyable scale as it's being destroyed.

	[Header("Camera")]
	public GoEaseType cameraEaseType = GoEaseType.QuadInOut;	// How will the camera move back and forth.
	public float cameraEaseDuration = 10;						// Time it takes to ease from offset to no-offset.
	public Vector3Range cameraOffsetRange = new Vector3Range(			// Offset, in space, from the camera to track the spaceship.
			new Vector3(0, 0, 0), new Vector3(0, 10, 0) );
	
	[Header("Beam")]
	public Transform beam;					// Transform of the entire beam, echoed..

	[Header("Saucer")]
	public Transform saucer;				// Transform of the raising saucer.
	public Animation saucerRotateAnim;
	public Collider2D collision;
	
	[Header("Effects")]
	public ParticleSystem consumeParticles;		// Particle system played when the saucer consumes the player.
	public Sound consumePlayerSound;
	public ParticleSystem[] groundParticles;	// Particles played just on the ground below the beam.
	
	//========================================================================
	// Privates
	//========================================================================

	protected List<SpaceshipDebris> m_debrisList = new List<SpaceshipDebris>();	// List of in-progress lift-up destroyables.
	protected float m_cameraEaseStartTime;				// When did the ease start.
	protected bool m_cameraEaseReversed = false;		// IS the current camera ease reversed?
	protected float m_cameraOffsetPercent = 0;			// Percent of the current camera offset.

	public Vector3 GroundPosition { get { return beam.transform.position; } }	// Ground position above which the ship is hovering.
	public Vector3 SaucerPosition { get { return saucer.transform.position; } }	// Current active salient position in which a destroyable lifted should aim to.
	public float BeamHeight { get { return beamHeight; } }						// Max height in which the player will be raised.
	public static Spaceship Instance;
	
	public override Vector3 GetCameraTarget()
	{
		// Offset percent 0 gives cameraOffsetRange's first value, 1 gives its second; UpdateCamera
		// and OnPlayerKilled drive it.
		return transform.position + cameraOffsetRange.GetValue(m_cameraOffsetPercent);
	}

	public override bool Contains(Vector3 position)
	{
		// Z is dropped by the Vector2 conversion, so depth never affects containment.
		Vector2 distanceBounds = position - transform.position;

		if( ! destroyDistance.IsInRange(distanceBounds.x) )
			return false;
		// Vertical span runs from destroyHeightBelowTolerance under the pivot to beamHeight plus
		// destroyHeightAboveTolerance over it; with defaults, -2 to 12.
		if( distanceBounds.y < -destroyHeightBelowTolerance ||
		    distanceBounds.y > beamHeight + destroyHeightAboveTolerance )
			return false;

		return true;
	}
	
	protected override void OnLiftDestroyable(ThreatDestroyable destroyable)
	{
		m_debrisList.Add( new SpaceshipDebris(destroyable, this, OnDebrisConsumed) );
	}
	
	protected override void OnLocationOriginChanged(Vector3 offset)
	{
		base.OnLocationOriginChanged(offset);
	}
	
	// Called when destroyable reaches the consume top position.
	// param: destroyable The destroyable the comsumed.
	public void OnDebrisConsumed(SpaceshipDebris debris)
	{
		// Play consume.
		consumeParticles.Play();
		
		// Play player-consumed sfx.
		if(debris.PlayerRef)
		{
			SoundManager.Instance.PlaySound(consumePlayerSound, SoundGroup.UI);
		}
	}

	protected override void Awake()
	{
		base.Awake();

		Instance = this;
	}

	protected virtual void OnEnable()
	{
		Mission.PlayerKilled += OnPlayerKilled;

		GUIScreen.Get<GUIScreen_GameDead>().SecondChanceUsed += OnSecondChanceUsed;
		// Collision stays off at spawn and is switched on in OnFixedUpdate once the mission
		// distance is above zero.
		collision.enabled = false;
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		Mission.PlayerKilled -= OnPlayerKilled;

		GUIScreen.Get<GUIScreen_GameDead>().SecondChanceUsed -= OnSecondChanceUsed;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		Location.OriginChanged -= OnLocationOriginChanged;
	}

	protected override void OnFixedUpdate()
	{
		base.OnFixedUpdate();

		if(!collision.enabled && Mission.Instance && Mission.Instance.CurrentDistance > 0)
			collision.enabled = true;
		
		FixedUpdatePushPlayer();
	}
	
	// Special fixed updated that pushes the player in space.
	private void FixedUpdatePushPlayer()
	{
		Vector3 saucerPosition = saucer ? saucer.position : transform.position;
		
		List<Actor> allActors = Actor.AllActors;
		for(int i = 0; i < allActors.Count; ++i)
		{
			Actor actor = allActors[i];
			
			Vector2 saucerDistance = (Vector2)(actor.transform.position - saucerPosition);
			// Both sides of X are tested by absolute distance, so only actors within the region
			// width on either side pass this check.
			if( Mathf.Abs(saucerDistance.x) < aboveSaucerPushRegionWidth
			    && saucerDistance.y > 0 )
			{
				// Falls off linearly: at X distance 0 the factor is 1, at half the region width
				// 0.5, at the full width 0.
				float acceleration = 1.0f - Mathf.Clamp01(Mathf.Abs(saucerDistance.x) / aboveSaucerPushRegionWidth);
				actor.Velocity += new Vector2(aboveSaucerPushAcceleration * acceleration * Time.deltaTime, 0);
			}
		}
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();

		// Skipped while paused so the camera ease and debris lift don't advance on a zero time
		// step.
		if(Time.deltaTime == 0)
			return;
		
		// Update effects.
		UpdateEffects();
		UpdateCamera();
		UpdateDebris();
	}
	
	protected void UpdateEffects()
	{
		// Ground particles
		bool hasGround = IsOnGround;
		float groundHeight = LastGroundHeight;
		for(int i = 0; i < groundParticles.Length; ++i)
		{
			ParticleSystem system = groundParticles[i];
			
			// Emit if we have actual ground, otherwise don't allow.
			system.enableEmission = hasGround;
			
			Vector3 position = system.transform.position;
			position.y = groundHeight;
			system.transform.position = position;
		}

		if(saucerRotateAnim && saucerRotateAnim.clip && Mission.Instance)
		{
			// E.g. at distance 10000 of 20000 the percent is 0.5, giving speed 2 with the default
			// 1..3 range.
			float distancePercent = Mathf.Clamp01(Mission.Instance.CurrentDistance / saucerRotateAnimMaxDistance);
			saucerRotateAnim[saucerRotateAnim.clip.name].speed = 
				Mathf.Lerp(saucerRotateAnimSpeed.min, saucerRotateAnimSpeed.max, distancePercent);
		}
	}
	
	protected void UpdateCamera()
	{
		float time = Time.time;

		// Every cameraEaseDuration seconds the direction flips, so the offset swings back and
		// forth between 0 and 1.
		if(time > m_cameraEaseStartTime + cameraEaseDuration)
		{
			m_cameraEaseReversed = !m_cameraEaseReversed;
			m_cameraEaseStartTime = time;
		}
		
		GoTweenUtils.EaseFunc easeFunc = GoTweenUtils.easeFunctionForType(cameraEaseType);
		// Normalised time 0..1 through the ease; reversed runs read it as 1 - ease.
		float ease = easeFunc( (time - m_cameraEaseStartTime) / cameraEaseDuration, 0, 1, 1);
		
		m_cameraOffsetPercent = m_cameraEaseReversed ? (1.0f - ease) : ease;
	}
	
	protected void UpdateDebris()
	{
		// Update returns false once debris is finished or its target is gone, which removes it
		// here.
		m_debrisList.RemoveAllNoAlloc(d => !d.Update());
		
		Player player = Player.Instance;
		if(player && player is Player_Dead)
		{
			// Once no debris is left in flight, a dead player is held at the saucer.
			if(m_debrisList.Find(d => true) == null)
			{
				player.transform.position = saucer ? saucer.position : transform.position;
			}
		}
	}

	private void OnPlayerKilled()
	{
		// Restarts a reversed ease from full offset, so the camera eases from offset back to none.
		m_cameraEaseStartTime = Time.time;
		m_cameraEaseReversed = true;
		m_cameraOffsetPercent = 1;
	}

	private void OnSecondChanceUsed(Item_Booster booster)
	{
		if(Player.Instance)
		{
			Collider2D playerCollider = Player.Instance.GetComponent<Collider2D>();
			if(playerCollider)
			{
				// After a second chance the revived player no longer collides with the saucer.
				Physics2D.IgnoreCollision(collision, playerCollider);
			}
		}
	}

	private void OnTriggerEnter2D(Collider2D collider)
	{
		BreakableCollisionHandler handler = collider.GetComponent<BreakableCollisionHandler>();
		if(handler && handler.destroyableOwner)
		{
			handler.destroyableOwner.Destroy();
		}
	}
	
	protected override void OnDrawGizmosSelected()
	{
		base.OnDrawGizmosSelected();

		Gizmos.color = Color.red;
		{
			Rect destroyRect = new Rect();
			destroyRect.xMin = transform.position.x + destroyDistance.min;
			destroyRect.xMax = transform.position.x + destroyDistance.max;
			destroyRect.yMin = transform.position.y - destroyHeightBelowTolerance;
			destroyRect.yMax = transform.position.y + beamHeight + destroyHeightAboveTolerance;
			
			Gizmos.DrawWireCube(destroyRect.center, destroyRect.size);
		}
		
		Gizmos.color = IsOnGround ? Color.magenta : Color.cyan;
		{
			Vector3 position = transform.position;
			position.y = LastGroundHeight;
			
			Gizmos.DrawWireSphere(position, 1);
		}
	}
}

//========================================================================
// Spaceship Lift Destroyable
//========================================================================

/// <summary>
/// Destroyable that is being lifted by the spaceship.
/// </summary>
[System.Serializable]
public class SpaceshipDebris
{
	private ThreatDestroyable m_destroyable;	// The lifted destroyable's component.
	private Transform m_target;					// The target transform that we're working on.
	private Spaceship m_spaceship;				// Spaceship to get properties from.
	private Action<SpaceshipDebris> m_finishedCallback; // Call when done lifting.
	private Player m_player;					// Is our destroyable a player?

	private Vector3 m_originalScale;						// Scale at start of lift.
	private Vector3 m_finalScale;								// Target scale.
	private float m_liftVerticalOffset;							// How far is the destroyable placed from the spaceship beam?
	private float m_liftVerticalSpeed;							// How fast is the destroyable being ascended?
	private Vector3 m_liftSelfAngularVelocity;					// Its own rotation while spinning around the beam.
	
	public ThreatDestroyable Target	{ get { return m_destroyable; } }
	public bool PlayerRef
	{
		get { return m_player != null; }
	}

	public SpaceshipDebris(ThreatDestroyable destroyable, Spaceship spaceship, Action<SpaceshipDebris> finishedCallback)
	{
		this.m_destroyable = destroyable;
		// Lifting moves the alternative target transform when one is set.
		m_target = destroyable.target ? destroyable.target : destroyable.transform;
		this.m_spaceship = spaceship;
		this.m_finishedCallback = finishedCallback;
		m_player = destroyable.GetComponent<Player>();
		
		// Cache scale values
		m_originalScale = m_target.localScale;
		// E.g. scale 1 with a picked factor of 0.12 ends at 0.12.
		m_finalScale = m_target.localScale * spaceship.scaleTarget.GetRandomValue();
		
		// Cache offset
		m_liftVerticalOffset = m_target.position.y - spaceship.transform.position.y;
		float verticalDistance = spaceship.SaucerPosition.y - m_target.position.y;
		// Speed covers the gap up to the saucer within the picked lift duration, e.g. 8 units over
		// 0.8 s is 10 units/s.
		m_liftVerticalSpeed = verticalDistance / spaceship.liftDuration.GetRandomValue();
		
		// Cache self_rotation
		m_liftSelfAngularVelocity = spaceship.liftSelfAngularVelocityRange.GetRandomValue();
	}
	
	public bool Update()
	{
		// A removed or hidden target ends the lift early and gets its original scale back.
		if(! m_target || !m_target.gameObject.activeSelf)
		{
			if(m_target)
				m_target.localScale = m_originalScale;
			
			return false;
		}
		
		// Take ground position.
		Vector3 beamGroundPosition = m_spaceship.GroundPosition;
		Vector3 targetPosition = m_target.position;
		
		// Take position between destroyable and beam.
		m_liftVerticalOffset += m_liftVerticalSpeed * Time.deltaTime;
		
		// Align with current vertical position, pretty neatly.
		targetPosition.y = Mathf.Lerp(targetPosition.y, 
		                              beamGroundPosition.y + m_liftVerticalOffset,
		                              m_spaceship.liftVerticalAlignmentFilter * Time.deltaTime);
		
		// Alight X and Z
		targetPosition.x = beamGroundPosition.x;
		targetPosition.z = beamGroundPosition.z;
		
		// Take delta of updraft to its new position.
		m_target.position = targetPosition;
		
		// Take delta of rotation.
		m_target.rotation *= Quaternion.Euler(m_liftSelfAngularVelocity * Time.deltaTime);
		
		// Take scale towards destroyable.
		GoTweenUtils.EaseFunc easeFunction = GoTweenUtils.easeFunctionForType(m_spaceship.scaleEaseType);
		
		// Scale progress follows the offset as a fraction of beam height, not elapsed time.
		float percent = easeFunction(m_liftVerticalOffset / m_spaceship.BeamHeight, 0, 1, 1);
		m_target.localScale = Vector3.Lerp(m_originalScale, m_finalScale, percent);
		
		// Check whether we reach the end of the lift.
		if(m_liftVerticalOffset >= m_spaceship.BeamHeight)
		{
			// Destroy it.
			if(m_finishedCallback != null)
				m_finishedCallback(this);
			
			// Reset scale and Despawn.
			m_target.localScale = m_originalScale;
			// Scale is restored before despawn so a pooled object comes back at full size.
			m_destroyable.Despawn();
			
			return false;
		}
		else
		{
			return true;
		}
	}
}
