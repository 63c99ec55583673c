/*
 * Moves a 2D skier actor each frame under one of three regimes (water, ground or air), adjusting
 * velocity, rotation, suction and drag for each. OnUpdateMovement runs after the base movement
 * update. It ages the dive and lift-input timers and sets suction and drag for the current medium.
 * It then computes a forward-speed ratio against basePhysics.maxSpeed, runs UpdateJump, runs
 * exactly one regime update, and clears the one-frame jump request that the LiftInput setter
 * raises. Each regime update resets the timers of the other regimes, so timers such as m_airTimer
 * measure unbroken time in one medium. Enabled skiers are tracked in a shared static list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Actor_Skier : Actor
{
	/// <summary>
	/// In water and air, eases rotation toward the velocity direction instead of applying
	/// lift-input and correction rotation.
	/// </summary>
	public bool rotateTowardsVelocity;
	public bool rotateTowardsVelocityWhenJumping;
	/// <summary>
	/// When set, every collision snaps rotation to velocity and the ceiling check below is skipped.
	/// </summary>
	public bool rotateTowardsVelocityOnCollision;
	/// <summary>
	/// Only consulted for non-ground contacts whose normal points downward.
	/// </summary>
	public bool rotateTowardsVelocityOnCeilingContact;

	/// <summary>
	/// Makes jumps push along the actor's up axis, or along the ground normal when grounded,
	/// instead of world up.
	/// </summary>
	public bool applyJumpInLocalSpace;
	/// <summary>
	/// Degrees added to rotation at jump time when positive and the rotation check in Jump passes.
	/// </summary>
	public float jumpSnapRotation;

	public FXWaterEffects waterEffectsPrefab;

	/// <summary>
	/// Raised at the end of every Jump, after ActorJumped.
	/// </summary>
	public System.Action Jumped;
	/// <summary>
	/// Raised only when entering water produces a skim bounce.
	/// </summary>
	public System.Action Skimmed;

	/// <summary>
	/// Created in Awake from waterEffectsPrefab under this transform; it stays null without a
	/// prefab, so every use is null-checked.
	/// </summary>
	private FXWaterEffects m_waterEffects;

	private bool m_isGliding;

	/// <summary>
	/// The jump impulse is lerped between these two values by the forward-speed ratio. A max of
	/// zero or less disables ground jumps and keeps ground or water suction on even while lift is
	/// pressed.
	/// </summary>
	public ModifiableFloat minJumpImpulse = 10.0f;
	public ModifiableFloat maxJumpImpulse = 20.0f;

	public float liftInputBlendDuration = 0.5f;
	/// <summary>
	/// Counts up while lift input is held, capped at liftInputBlendDuration, and drives the input
	/// rotation-speed lerps. It resets on release, on ground, and whenever air gravity rotation
	/// applies.
	/// </summary>
	private float LiftInputTimer;

	/// <summary>
	/// Added to in OnEnable and removed from in OnDisable, so it holds the enabled skiers.
	/// </summary>
	private static List<Actor_Skier> s_allSkiers = new List<Actor_Skier>();

    [Serializable]
	public class AirPhysics
	{
		public float maxSpeedForAcceleration = 50.0f;
		public float acceleration;

		public float drag;
		public ModifiableFloat minLateralDrag = 5.0f;
		public ModifiableFloat maxLateralDrag = 50.0f;

		public float reverseDrag = 20.0f;

		//used to stop player jumping multiple times in the air and gaining significant boosts
		public float timeBetweenAirJumps = -1.0f;

		/// <summary>
		/// Per-second lerp rate toward the velocity angle when rotateTowardsVelocity is on;
		/// UpdateInWater uses it too.
		/// </summary>
		public float airRotationFilter = 20.0f;

		public float rotationFilter = 20.0f;

		/// <summary>
		/// Gravity rotation speed is lerped from max at a forward ratio of 0 to min at 1, so faster
		/// skiers tip more slowly.
		/// </summary>
		public float minGravityRotationSpeed = 30.0f;
		public float maxGravityRotationSpeed = 90.0f;
		/// <summary>
		/// Gravity rotation, and the height-based input term, apply only while the normalised
		/// rotation is above this angle.
		/// </summary>
		public float minGravityRotation = -90.0f;

		/// <summary>
		/// Extra lateral drag applied within maxGroundPaddingHeight of the ground; a height of zero
		/// or less turns this off.
		/// </summary>
		public float minGroundPaddingLateralDrag;
		public float maxGroundPaddingLateralDrag;
		public float maxGroundPaddingHeight;

		public bool alwaysApplyGravityRotation;

		/// <summary>
		/// Input rotation speed is lerped between these by LiftInputRatio, so it builds up over
		/// liftInputBlendDuration.
		/// </summary>
		public ModifiableFloat minInputRotationSpeed = 90.0f;
		public ModifiableFloat maxInputRotationSpeed = 180.0f;

		/// <summary>
		/// Multiplies the summed air rotation speed before it is applied.
		/// </summary>
		public ModifiableFloat rotateScale = 1.0f;

		/// <summary>
		/// Upward input rotation stops once rotation reaches this limit, unless rotation is 180 or
		/// more.
		/// </summary>
		public float maxInputRotation = 360.0f;

		public bool maxInputRotationIsRelativeToVelocity;

		/// <summary>
		/// Height band above terrain for the extra height-based input rotation, which is active
		/// only when the max is positive.
		/// </summary>
		public float maxHeightAboveTerrainForInput = -1.0f;
		public float minHeightAboveTerrainForInput = -1.0f;

		/// <summary>
		/// Gliding needs forward speed above this and an up-axis speed no larger in magnitude than
		/// maxLateralSpeedForGlide.
		/// </summary>
		public float minForwardSpeedForGlide = 20.0f;
		public float maxLateralSpeedForGlide = 5.0f;
	}

	public AirPhysics airPhysics = new AirPhysics();

    [Serializable]
    public class GroundPhysics
	{
		public float maxSpeedForAcceleration = 100.0f;
		/// <summary>
		/// When positive, along-slope speed below this is raised to it at once.
		/// </summary>
		public ModifiableFloat minSpeed;
		public ModifiableFloat acceleration;

		/// <summary>
		/// A push adds pushSpeed along the slope once, then waits pushDuration before the next push
		/// can fire.
		/// </summary>
		public float pushDuration = 0.5f;
		public float pushSpeed;
		public float maxSpeedForPush;

		/// <summary>
		/// Both ramp in over the first 0.25 s on the ground, as set in OnUpdateMovement.
		/// </summary>
		public ModifiableFloat suction;
		public ModifiableFloat drag;

		public float rotationFilter = 5.0f;
		/// <summary>
		/// Degrees added to the slope angle to form the ground rotation target.
		/// </summary>
		public float rotationOffset = 5.0f;
	}

	public GroundPhysics groundPhysics = new GroundPhysics();

    [Serializable]
	public class WaterPhysics
	{
		/// <summary>
		/// Depth at which water effects reach full strength: depth divided by radius, clamped to
		/// 0..1, scales tension, buoyancy and lateral drag.
		/// </summary>
		public float radius = 1.0f;

		public float suction;
		public float drag;

		public float acceleration = 10.0f;
		public float maxSpeedForAcceleration = 50.0f;
		public float brakeDeceleration = 40.0f;
		public float maxLateralDrag = 100.0f;
		public float minLateralDrag;
		public float backwardsDragConstant = 0.1f;

		public bool allowWaterJump = true;
		/// <summary>
		/// A water jump is allowed only while depth is under maxDepthBelowWaterForJump, height is
		/// under maxHeightAboveWaterForJump, and the normalised z angle exceeds
		/// minAngleForWaterJump.
		/// </summary>
		public float maxHeightAboveWaterForJump = 1.0f;
		public float maxDepthBelowWaterForJump = 2.0f;
		public float minAngleForWaterJump = -10.0f;

		public float minInputRotationSpeed;
		public float maxInputRotationSpeed = 90.0f;
		public float minInputRotation = -45.0f;
		public float maxInputRotation = 45.0f;
		public bool inputRotationIsRelativeToVelocity;

		/// <summary>
		/// Acceleration along the water normal, scaled by the depth ratio and capped so the normal
		/// speed does not pass maxBuoyancySpeed.
		/// </summary>
		public float buoyancy = 100.0f;
		public float maxBuoyancySpeed = 20.0f;

		/// <summary>
		/// Pull toward the surface that applies until the surface is broken, within the top radius
		/// of depth.
		/// </summary>
		public float surfaceTension;
		public float surfaceTensionDownDrag;
		public float surfaceTensionUpDrag;
		public float maxSurfaceTensionSpeed;

		public float surfaceRotationFilter = 5.0f;
		public float surfaceRotationOffset = 5.0f;
		public float minSurfaceRotationSubmergeSpeed = -5.0f;
		public float maxSurfaceRotationSubmergeSpeed = 10.0f;

		/// <summary>
		/// Set when lift goes negative and counted down every frame.
		/// </summary>
		public float diveInputTimeout = 0.5f;

		/// <summary>
		/// An entry whose facing lies within this many degrees of straight into the water breaks
		/// the surface at once.
		/// </summary>
		public float diveSurfaceBreakAngle = 45.0f;
		public float diveSurfaceBreakSpeed = 40.0f;

		/// <summary>
		/// For this long after leaving the water, a jump still counts as a water jump.
		/// </summary>
		public float jumpTimeout = 0.2f;

		public float skimSurfaceSpeed = 100.0f;

		/// <summary>
		/// A skim needs an entry angle between min and max to the surface and at least this total
		/// speed.
		/// </summary>
		public float minSpeedToSkim = 100.0f;
		public float minAngleToSkim = 10.0f;
		public float maxAngleToSkim = 40.0f;
		public float skimBounce = 1.0f;
		public float minSkimBounceSpeed = 5.0f;

		/// <summary>
		/// Chooses terrain-height depth correction over correction toward a fixed angle.
		/// </summary>
		public bool useDepthCorrectionRotation;

		public float correctionRotationOffset = 20.0f;
		public float minCorrectionAngle = 20.0f;
		public float maxCorrectionAngle = 180.0f;
		public float maxCorrectionRotationSpeed = 360.0f;

		public float maxDesiredDepth = 5.0f;
		public float minDesiredHeightAboveTerrain = 5.0f;
		public float maxDesiredHeightAboveTerrain = 15.0f;
		public float maxDepthCorrectionRotationSpeed = 360.0f;
		public float maxDepthCorrectionRotation = 45.0f;
		public float depthCorretionAngleThreshold = 30.0f;

	}

	public WaterPhysics waterPhysics = new WaterPhysics();

	/// <summary>
	/// A landing whose speed into the ground exceeds this plays the BadLand voice event instead of
	/// Land.
	/// </summary>
	public float badLandSpeed = 20.0f;

	/// <summary>
	/// One-frame jump request, set by the LiftInput setter and cleared at the end of
	/// OnUpdateMovement.
	/// </summary>
	private float m_jumpInput;

	private float m_groundTimer;
	private float m_groundPushTimer;
	private float m_airTimer;

	private float m_airJumpTimer;
	private float m_waterTimer;

	/// <summary>
	/// Once set, surface tension stops applying until the ground or air update clears it.
	/// </summary>
	private bool m_isSurfaceTensionBroken;

	private float m_diveInputTimer;
	/// <summary>
	/// True from a jump started in water until the skier falls, lands, or jumps again out of water.
	/// </summary>
	private bool m_isWaterJumping;
	private bool m_isWaterSkimming;

	public override float LiftInput
	{
		get
		{
			return base.LiftInput;
		}
		set
		{
			// Only a change from zero to nonzero requests a jump, so holding the input does not
			// repeat it, and either sign requests one. Positive input clears the dive timer;
			// negative input restarts it.
			if( value > 0.0f )
			{
				if( LiftInput == 0.0f )
				{
					m_jumpInput = 1.0f;
				}
				m_diveInputTimer = 0.0f;
			}
			else if( value < 0.0f )
			{
				if( LiftInput == 0.0f )
				{
					m_jumpInput = 1.0f;
				}
				m_diveInputTimer = waterPhysics.diveInputTimeout;
			}

			// The base value is stored last, so the zero checks above read the previous input.
			base.LiftInput = value;
		}
	}

	public static List<Actor_Skier> AllSkiers { get { return s_allSkiers; } }

	public bool IsGliding { get { return m_isGliding; } }

	public bool IsRotatingFromInput { get
		{
			// True once lift has been held for the full blend duration.
			return LiftInputTimer >= liftInputBlendDuration;
			
		}
	}
	public float LiftInputRatio { get
		{
			// Runs from 0 to 1 because the timer is capped; holding for 0.25 s with a 0.5 s
			// duration gives 0.5.
			return LiftInputTimer/liftInputBlendDuration;
		}
	}

	protected override void OnCollisionHit(Actor.ContactInfo contactInfo)
	{
		base.OnCollisionHit(contactInfo);

		if( rotateTowardsVelocityOnCollision )
		{
			RotateTowardsVelocity();
		}
		else if( contactInfo.isGroundContact == false )
		{
			if( rotateTowardsVelocityOnCeilingContact )
			{
				// A negative dot means the normal points downward, so the surface was hit from
				// below.
				float dotNormalUnit = Vector2.Dot( contactInfo.normal, Vector2.up );
				if( dotNormalUnit < 0.0f )
				{
					RotateTowardsVelocity();
				}
			}
		}
	}

	protected override void OnEnterWater( Vector2 waterPosition, Vector2 waterNormal )
	{
		base.OnEnterWater( waterPosition, waterNormal );

		// Speed into the surface: positive when moving against the water normal.
		float speed = -Vector3.Dot(Velocity, waterNormal);
		// Degrees between the facing and straight into the water.
		float dot = Vector3.Angle( transform.right, -waterNormal );
		if( dot < waterPhysics.diveSurfaceBreakAngle )
		{
			m_isSurfaceTensionBroken = true;

			if( m_waterEffects )
			{
				m_waterEffects.Splash(waterPosition, waterNormal, speed);
			}
		}
		else
		{

			// The normal turned 90 degrees clockwise, running along the surface; a normal of (0,1)
			// gives (1,0).
			Vector2 skimDirection = new Vector2(waterNormal.y, -waterNormal.x);
			
			// Angle between velocity and skim
			float newAngle = Vector3.Angle( Velocity, skimDirection ) * Mathf.Sign(speed);

			// The angle is signed by the entry speed, so it can fall in the skim range only when
			// moving into the water.
			if( newAngle >= waterPhysics.minAngleToSkim && newAngle <= waterPhysics.maxAngleToSkim && Velocity.magnitude >= waterPhysics.minSpeedToSkim )
			{
				float newAngleRad = newAngle * Mathf.Deg2Rad * waterPhysics.skimBounce;
				float mag = Velocity.magnitude;
				
				// Keeps the speed and leaves at newAngle times skimBounce above the surface; a
				// 20-degree entry at speed 120 with skimBounce 1 leaves at 20 degrees upward with
				// speed 120.
				Vector2 newVelocity = ( skimDirection * Mathf.Cos( newAngleRad )  * mag) + ( waterNormal * Mathf.Sin( newAngleRad ) * mag);
				
				Velocity = newVelocity;
				RotateTowardsVelocity();
				
				m_isWaterSkimming = true;
				
				if( m_waterEffects )
				{
					m_waterEffects.Skim(waterPosition, waterNormal);
				}
				
				if( Skimmed != null )
				{
					Skimmed();
				}
			}
			else if( speed > waterPhysics.diveSurfaceBreakSpeed )
			{
				// A fast entry that is not a skim breaks the surface, and part of the inward speed
				// is cancelled along the normal. At speed 50 the push is capped at 20.
				m_isSurfaceTensionBroken = true;
				
				if( m_waterEffects )
				{
					m_waterEffects.Splash(waterPosition, waterNormal, speed);
				}
				
				const float maxSpeedAddition = 20.0f;
				Velocity += waterNormal * Mathf.Min(speed, maxSpeedAddition);
			}
			else
			{
                // A slow, shallow entry only plays the skim effect and leaves surface tension in
                // place.
                if (m_waterEffects)
				{
					m_waterEffects.Skim(waterPosition, waterNormal);
				}
			}
		}
	}

	void RotateTowardsVelocity()
	{
		// Points the actor's right axis along the current velocity.
		Rotation = GeometryUtils.RotationFromRight( Velocity );
	}

	/// <summary>
	/// Turns the actor if configured, plays jump feedback, applies an impulse lerped by
	/// forwardSpeedRatio, and raises both jump events. With useAbsoluteImpulse, speed already along
	/// the jump axis is subtracted first.
	/// </summary>
	void Jump( float forwardSpeedRatio, float minImpulse, float maxImpulse, bool useAbsoluteImpulse )
	{
		float rotation = Rotation;
		float additionalRotation = 0.0f;
		if( jumpSnapRotation > 0.0f )
		{
			if( rotation > 180.0f || rotation < airPhysics.maxInputRotation )
			{
				additionalRotation = jumpSnapRotation;
			}
		}

		float speed = Velocity.magnitude;
		// The velocity is re-aimed along transform.right with its magnitude kept, so a snap also
		// bends the travel direction.
		if( rotateTowardsVelocityWhenJumping && speed > Mathf.Epsilon)
		{
			float newRot = GeometryUtils.RotationFromRight( Velocity );
			Rotation = newRot + additionalRotation;
			Velocity = transform.right * speed;
		}
		else if( additionalRotation != 0.0f )
		{
			Rotation += additionalRotation;
		}

		// Voice and ground effects play only on screen.
		if( IsOffScreen == false )
		{
			SendVOEvent(VOEvent.Jump);

			if( Effects && OnGround )
			{
				Effects.Jump();
			}
		}

		// With min 10, max 20 and a ratio of 0.5, the impulse is 15.
		float jumpImpulse = Mathf.Lerp(minImpulse, maxImpulse, forwardSpeedRatio);

		// Local space is used when configured, or when grounded on a normal that leans to the
		// right.
		if( applyJumpInLocalSpace || ( OnGround && LastGroundContactNormal.x > 0.0f) )
		{
			if( useAbsoluteImpulse )
			{
				// With an impulse of 15 and an up-axis speed of 5, the impulse passed on is 10.
				float y = Vector3.Dot( transform.up, Velocity );
				jumpImpulse -= y;
			}

			Vector3 normal = transform.up;
			if( OnGround )
			{
				normal = LastGroundContactNormal;
			}

			ApplyJumpImpulse(normal * jumpImpulse);	
		}
		else
		{
			if( useAbsoluteImpulse )
			{
				jumpImpulse -= Velocity.y;
			}

			ApplyJumpImpulse(new Vector3(0.0f, jumpImpulse, 0.0f));
		}

		// Records whether this jump began in water, which blocks a second water jump.
		m_isWaterJumping = InWater;

		if( model )
		{
			model.SendEvents( modelEventSettings.jumpEvents );
		}

		if( ActorJumped != null )
		{
            ActorJumped(this);
		}

		if( Jumped != null )
		{
			Jumped();
		}
    }

	void UpdateJump( float forwardSpeedRatio )
	{
		// Ground jumps use the absolute impulse only when also in water.
		if( OnGround )
		{
			m_isWaterJumping = false;

			if( (m_jumpInput > 0.0f) && ((float)maxJumpImpulse > 0.0f) )
			{
                Jump(forwardSpeedRatio, minJumpImpulse, maxJumpImpulse, InWater);
			}
		}
		else
		{
			// Falling ends both the water-jump and skim states.
			if( Velocity.y <= 0.0f )
			{
				m_isWaterJumping = false;
				m_isWaterSkimming = false;
			}

			if( airPhysics.timeBetweenAirJumps > 0.0f )
			{
				m_airJumpTimer += Time.deltaTime;
			}

			if( m_jumpInput > 0.0f)
			{
				// Normalised to -180..180 so it can be compared with minAngleForWaterJump.
				float zRot = GeometryUtils.NormaliseAngle180( transform.eulerAngles.z );

				if( !m_isWaterJumping && waterPhysics.allowWaterJump && LastWaterDepth < waterPhysics.maxDepthBelowWaterForJump && HeightAboveWater < waterPhysics.maxHeightAboveWaterForJump && zRot > waterPhysics.minAngleForWaterJump )
				{
					// Needs to be in water or within jumpTimeout of air time after leaving it.
					if( InWater || (m_airTimer < waterPhysics.jumpTimeout) )
					{

						Jump(forwardSpeedRatio, minJumpImpulse, maxJumpImpulse, true);
						m_isWaterJumping = true;
						// Returning skips the air-jump check, so one request gives at most one
						// jump.
						return;
					}
				}

				// Air jumps are off unless timeBetweenAirJumps is positive. The timer advances
				// every airborne frame, so the gap is measured in elapsed time.
				if( airPhysics.timeBetweenAirJumps > 0.0f )
				{
					if( m_jumpInput > 0.0f && m_airJumpTimer > airPhysics.timeBetweenAirJumps )
					{
						Jump(forwardSpeedRatio, minJumpImpulse, maxJumpImpulse, false);
						m_airJumpTimer = 0.0f;
					}
				}
			}
		}
	}

	void UpdateOnGround()
	{
		// The slope tangent taken from the ground normal.
		Vector2 right = GeometryUtils.RotateRight(LastGroundContactNormal);
		float currentSpeed = Vector3.Dot( right, Velocity );

		float minSpeed = minSpeed = groundPhysics.minSpeed;
		// With a min of 8 and a current speed of 3, 5 is added along the slope.
		if( minSpeed > 0 )
		{
			if( currentSpeed < minSpeed )
			{
				float difference = minSpeed - currentSpeed;
				Velocity += (right * difference);

				currentSpeed += difference;
			}
		}

		if( currentSpeed < groundPhysics.maxSpeedForAcceleration )
		{
			Velocity += right * groundPhysics.acceleration * Time.deltaTime;
		}

		if( m_groundPushTimer <= 0.0f )
		{
            // Fires only when pushSpeed is positive, the skier is slower than maxSpeedForPush, and
            // its up axis faces upward.
            if ( (groundPhysics.pushSpeed > 0.0f) && (currentSpeed < groundPhysics.maxSpeedForPush) && (Vector3.Dot(transform.up, Vector3.up) > 0.0f) )
			{
				m_groundPushTimer = (float)groundPhysics.pushDuration;
				Velocity += right * (float)groundPhysics.pushSpeed;
            }

		}
		else
		{
            m_groundPushTimer -= Time.deltaTime;
		}

		// Only floors whose normal faces up set the ground rotation.
		if( Vector3.Dot( (Vector3)LastGroundContactNormal, Vector3.up) >= 0.0f )
		{
			float rot = GeometryUtils.RotationFromUp( LastGroundContactNormal );
			rot += groundPhysics.rotationOffset;

			// The lerp fraction is rate times delta; 5 × 0.02 gives 0.1 per frame.
			Rotation = Mathf.LerpAngle(Rotation, rot, groundPhysics.rotationFilter * Time.deltaTime);
		}

		if( IsOffScreen == false )
		{
			// m_airTimer is positive only on the first ground frame after flight, so the landing
			// voice event plays once.
			if( m_airTimer > 0.0f )
			{
				if( -LastGroundContactNormalSpeed > badLandSpeed )
				{
					SendVOEvent(VOEvent.BadLand);
				}
				else
				{
					SendVOEvent(VOEvent.Land);
				}
			}
		}

		// Clears all air and water state so the next flight starts fresh.
		m_isGliding = false;

		m_airTimer = 0.0f;

		LiftInputTimer = 0.0f;

		m_airJumpTimer = 0.0f;

		m_waterTimer = 0.0f;

		m_isWaterJumping = false;
		m_isWaterSkimming = false;
		m_isSurfaceTensionBroken = false;

		m_groundTimer += Time.deltaTime;
	}

	void UpdateInWater( float forwardSpeedRatio )
	{
		Vector2 right = transform.right;
		float lateralSpeed = Vector2.Dot( right, Velocity );
		// Moving backward along the facing applies braking toward forward.
		if( lateralSpeed < 0.0f )
		{
			Velocity += right * (waterPhysics.brakeDeceleration * Time.deltaTime);

		}
		else if( lateralSpeed < waterPhysics.maxSpeedForAcceleration )
		{
			Velocity += right * waterPhysics.acceleration * Time.deltaTime;
		}

		// A depth of 0.5 with radius 1 gives 0.5.
		float waterHeightRatio = Mathf.Clamp01( LastWaterDepth / waterPhysics.radius );
		if( !m_isSurfaceTensionBroken )
		{
			// Deeper than the radius, or with zero tension, the surface counts as broken.
			if( waterPhysics.surfaceTension > 0.0f && LastWaterDepth <= waterPhysics.radius )
			{
				float surfaceVelocity = Vector3.Dot( LastWaterNormal, Velocity );
				
				if( surfaceVelocity < waterPhysics.maxSurfaceTensionSpeed )
				{

					// Pushes outward with strength scaled by depth. Moving inward adds extra push
					// in proportion to that speed, and moving outward is damped unless jumping or
					// skimming.
					float tension = waterPhysics.surfaceTension * waterHeightRatio * Time.deltaTime;
					if( surfaceVelocity < 0.0f )
					{
						tension -= (waterPhysics.surfaceTensionDownDrag * surfaceVelocity * Time.deltaTime);
					}
					else if( !m_isWaterJumping && !m_isWaterSkimming )
					{
						tension -= (waterPhysics.surfaceTensionUpDrag * surfaceVelocity * Time.deltaTime);
					}

					// Capped so the outward normal speed reaches at most maxSurfaceTensionSpeed.
					Velocity += LastWaterNormal * Mathf.Min( (waterPhysics.maxSurfaceTensionSpeed - surfaceVelocity), tension );
				}
			}
			else
			{
				m_isSurfaceTensionBroken = true;
			}
		}


		if( waterHeightRatio > 0.0f )
		{
			float velocityNormalSpeed = Vector3.Dot( LastWaterNormal, Velocity );
			if( velocityNormalSpeed < waterPhysics.maxBuoyancySpeed )
			{
				// With a cap of 20, a current speed of 15, buoyancy 100, full depth and delta
				// 0.02, min(5, 2) adds 2.
				Velocity += LastWaterNormal * Mathf.Min( (waterPhysics.maxBuoyancySpeed - velocityNormalSpeed), (waterPhysics.buoyancy * waterHeightRatio * Time.deltaTime) );
			}
		}

		if( rotateTowardsVelocity )
		{
			float rot = GeometryUtils.RotationFromRight(Velocity);
			Rotation = Mathf.LerpAngle( Rotation, rot, airPhysics.airRotationFilter * Time.deltaTime );
		}
		else
		{
			float r = GeometryUtils.NormaliseAngle180(Rotation);
			float additionalRotationSpeed = 0.0f;
			{

				if( LiftInput != 0.0f )
				{
					float minInputRotation = waterPhysics.minInputRotation;
					float maxInputRotation = waterPhysics.maxInputRotation;
				
					if(waterPhysics.inputRotationIsRelativeToVelocity)
					{
						Vector2 v = Velocity;
						// In relative mode, both limits become offsets from the velocity angle.
						float velAngle = GeometryUtils.NormaliseAngle180( Mathf.Atan2( v.y, v.x )*Mathf.Rad2Deg );
						minInputRotation = (GeometryUtils.NormaliseAngle180(velAngle+minInputRotation));
						maxInputRotation = (GeometryUtils.NormaliseAngle180(velAngle+maxInputRotation));
					}

					if( LiftInput > 0.0f )
					{
						if( r < maxInputRotation )
						{
							additionalRotationSpeed = Mathf.Lerp(waterPhysics.minInputRotationSpeed, waterPhysics.maxInputRotationSpeed, LiftInputRatio);
						}
					}
					else
					{
						if( r > minInputRotation )
						{
							additionalRotationSpeed = -Mathf.Lerp(waterPhysics.minInputRotationSpeed, waterPhysics.maxInputRotationSpeed, LiftInputRatio);
						}
					}
				}
			}

			if( waterPhysics.useDepthCorrectionRotation )
			{
					
				if( r < waterPhysics.maxDepthCorrectionRotation )
				{
					float height = 0.0f;
					Singleton<PhysicsManager>.Instance.GetGroundHeight( transform.position, ref height );
					
					// Height of the body's lower edge above the terrain below it.
					float heightAboveBottom = transform.position.y - waterPhysics.radius - height;
					
					// Blend is 1 at minDesiredHeightAboveTerrain and 0 at the max. With 5 and 15,
					// a height of 10 gives 0.5, which squares to 0.25.
					float blend = 1.0f - ( (heightAboveBottom - waterPhysics.minDesiredHeightAboveTerrain)/(waterPhysics.maxDesiredHeightAboveTerrain - waterPhysics.minDesiredHeightAboveTerrain) );
					float desiredDepth = Mathf.Clamp01(blend);
					desiredDepth *= desiredDepth;
					
					float additionalAngle = Mathf.DeltaAngle( r, waterPhysics.maxDepthCorrectionRotation );
					// Scales the correction down as rotation nears maxDepthCorrectionRotation.
					float multiplier = Mathf.Min( 1.0f, additionalAngle/waterPhysics.depthCorretionAngleThreshold );
					desiredDepth *= multiplier;
					
					additionalRotationSpeed += (waterPhysics.maxDepthCorrectionRotationSpeed * desiredDepth);
				}
			}
			else
			{
				// With an offset of 20 and r of -40, the angle is 60. The multiplier is
				// (60-20)/160 = 0.25, which squares to 0.0625, giving 22.5 degrees per second at a
				// max of 360.
				float angle = Mathf.DeltaAngle( r, waterPhysics.correctionRotationOffset );
				
				if( angle > waterPhysics.minCorrectionAngle )
				{
					float angleMultiplier = Mathf.Min(1.0f, (angle - waterPhysics.minCorrectionAngle) / (waterPhysics.maxCorrectionAngle - waterPhysics.minCorrectionAngle) );
					
					additionalRotationSpeed += (waterPhysics.maxCorrectionRotationSpeed * angleMultiplier * angleMultiplier);
				}
				else if( angle < -waterPhysics.minCorrectionAngle )
				{
					float angleMultiplier = Mathf.Min(1.0f, ((-angle) - waterPhysics.minCorrectionAngle) / (waterPhysics.maxCorrectionAngle - waterPhysics.minCorrectionAngle) );
					
					additionalRotationSpeed -= (waterPhysics.maxCorrectionRotationSpeed * angleMultiplier * angleMultiplier);
				}
			}

			float debugAdditionalRotation = additionalRotationSpeed * Time.deltaTime;
			// Skips the turn when the sum is NaN.
			if( float.IsNaN(debugAdditionalRotation) == false )
			{
				Rotation += debugAdditionalRotation;
			}
		}

		// Ground alignment takes priority over surface alignment.
		if( OnGround && Vector3.Dot( (Vector3)LastGroundContactNormal, Vector3.up) >= 0.0f )
		{

			float rot = GeometryUtils.RotationFromUp( LastGroundContactNormal );
			rot += groundPhysics.rotationOffset;

			Rotation = Mathf.LerpAngle( Rotation, rot, groundPhysics.rotationFilter * Time.deltaTime );
		}
		else if( InWater && !m_isSurfaceTensionBroken && (SubmergeSpeed > waterPhysics.minSurfaceRotationSubmergeSpeed))
		{
			// With min -5 and max 10, a submerge speed of 2.5 gives a ratio of 0.5 on the lerp
			// rate.
			float submergeRatio = Mathf.Min(1.0f, (SubmergeSpeed-waterPhysics.minSurfaceRotationSubmergeSpeed)/(waterPhysics.maxSurfaceRotationSubmergeSpeed-waterPhysics.minSurfaceRotationSubmergeSpeed));
			
			float rot = GeometryUtils.RotationFromUp( LastWaterNormal );
			rot += waterPhysics.surfaceRotationOffset;
			
			Rotation = Mathf.LerpAngle( Rotation, rot, waterPhysics.surfaceRotationFilter * submergeRatio * Time.deltaTime );
		}

		float forwardSpeed = Vector3.Dot( transform.up, Velocity );

		// Scaled by the depth ratio and the global lateral drag multiplier.
		float drag = Mathf.Lerp( waterPhysics.minLateralDrag, waterPhysics.maxLateralDrag, forwardSpeedRatio ) * (waterHeightRatio) * Singleton<PhysicsManager>.Instance.LateralDragMultiplier;

		if( forwardSpeed > 0.0f )
		{
			if( !m_isWaterJumping && !m_isWaterSkimming )
			{
				Vector2 dragVector = transform.up * Mathf.Min( forwardSpeed, drag * Time.deltaTime);
				Velocity += -dragVector;
			}
		}
		else
		{
			// Backward drag shrinks as the facing turns away from world right and is zero when
			// facing left.
			forwardSpeed *= Mathf.Max( 0.0f, Vector3.Dot( transform.right, Vector3.right ) ); //backard drag should only occur when travelling forwards

			// Capped at the current speed, so drag never reverses the motion.
			Vector2 dragVector = transform.up * Mathf.Min( -forwardSpeed, drag * Time.deltaTime );
			Velocity +=  dragVector;
		}

		m_isGliding = false;

		m_waterTimer += Time.deltaTime;

		// Water time breaks ground and air continuity.
		m_airTimer = 0.0f;
		m_groundTimer = 0.0f;
		m_groundPushTimer = 0.0f;
    }

	void UpdateInAir( float forwardSpeed, float forwardSpeedRatio )
	{
        // forwardSpeed is speed along the facing, passed in from OnUpdateMovement.
        if (forwardSpeed < airPhysics.maxSpeedForAcceleration)
        {
            Vector2 acceleration = transform.right * airPhysics.acceleration * Time.deltaTime;
            Velocity += acceleration;
        }

		if( rotateTowardsVelocity )
		{
			float rot = GeometryUtils.RotationFromRight(Velocity);
			Rotation = Mathf.LerpAngle( Rotation, rot, airPhysics.airRotationFilter * Time.deltaTime );
		}
		else
		{
			float rot = Rotation;

			float r = GeometryUtils.NormaliseAngle180(rot);
			float additionalRotationSpeed = 0.0f;
			{

				if( LiftInput != 0.0f )
				{

					float maxInputRotation = airPhysics.maxInputRotation;
					if( airPhysics.maxInputRotationIsRelativeToVelocity )
					{
						Vector2 v = Velocity;
						float velAngle = Mathf.Atan2( v.y, v.x )*Mathf.Rad2Deg;
						// In relative mode, the limit can only tighten below maxInputRotation.
						maxInputRotation = Mathf.Min( airPhysics.maxInputRotation, velAngle + airPhysics.maxInputRotation );
					}


					if( LiftInput > 0.0f )
					{
						if( rot >= 180.0f || rot < maxInputRotation )
						{
							additionalRotationSpeed = Mathf.Lerp(airPhysics.minInputRotationSpeed, airPhysics.maxInputRotationSpeed, LiftInputRatio);
						}
						else if( airPhysics.maxInputRotationIsRelativeToVelocity )
						{
							additionalRotationSpeed = (-(float)airPhysics.maxInputRotationSpeed);
						}
                    }
					else
					{
						additionalRotationSpeed = -Mathf.Lerp(airPhysics.minInputRotationSpeed, airPhysics.maxInputRotationSpeed, LiftInputRatio);
                    }

					// When high above terrain, a term in the direction of m is added: m is -1
					// facing right and +1 facing left. With a band of 5..15, a height of 10 gives
					// half strength.
					if( airPhysics.maxHeightAboveTerrainForInput > 0.0f && r > airPhysics.minGravityRotation )
					{
						float height = 0.0f;
						if( Singleton<PhysicsManager>.Instance.GetGroundHeight( transform.position, ref height ) )
						{
							float heightAboveTerrain = transform.position.y-height;
							if( heightAboveTerrain > airPhysics.minHeightAboveTerrainForInput )
							{
								float ratio = Mathf.Min( 1.0f, (heightAboveTerrain-airPhysics.minHeightAboveTerrainForInput)/(airPhysics.maxHeightAboveTerrainForInput-airPhysics.minHeightAboveTerrainForInput));

								float m = -Mathf.Sign( Vector3.Dot( transform.right, Vector3.right ) );

								additionalRotationSpeed += airPhysics.maxInputRotationSpeed * 1.5f * m * ratio;
							}
						}
					}
				}
			}

			// Gravity rotation applies with no input, or always if configured. It resets
			// LiftInputTimer, and with 90 and 30 at a ratio of 0.5 it turns at 60 degrees per
			// second.
			if( airPhysics.alwaysApplyGravityRotation || LiftInput == 0.0f )
			{
				if( r > airPhysics.minGravityRotation )
				{
					LiftInputTimer = 0.0f;
					float m = -Mathf.Sign( Vector3.Dot( transform.right, Vector3.right ) );

                    additionalRotationSpeed += Mathf.Lerp( airPhysics.maxGravityRotationSpeed, airPhysics.minGravityRotationSpeed, forwardSpeedRatio ) * m;
				}
			}

			additionalRotationSpeed *= (float)airPhysics.rotateScale;
				
			
			float debugAdditionalRotation = additionalRotationSpeed * Time.deltaTime;
			if( float.IsNaN(debugAdditionalRotation) == false )
			{
				Rotation += debugAdditionalRotation;
				// Adds the applied rotation to the tutorial's rotation total during the rotating
				// step.
				if( Yodo1TutorialManager.Step == Yodo1TutorialManager.Yodo1TutorialStep.Yodo1TutorialStep_Rotating )
				{
					Yodo1TutorialManager.Total_Rotate += debugAdditionalRotation;
				}
            }
		}

		// Speed along the up axis, unlike forwardSpeed along the facing.
		float fwdSpeed = Vector3.Dot( transform.up, Velocity );

		float drag = Mathf.Lerp( (float)airPhysics.minLateralDrag, (float)airPhysics.maxLateralDrag, forwardSpeedRatio ) * Singleton<PhysicsManager>.Instance.LateralDragMultiplier;
		if( (HeightAboveGround <= airPhysics.maxGroundPaddingHeight) && (airPhysics.maxGroundPaddingHeight > 0.0f) )
		{
			// A height of 1 with a padding height of 4 gives 0.75.
			float r = 1.0f - (HeightAboveGround / airPhysics.maxGroundPaddingHeight);
			drag += Mathf.Lerp( airPhysics.minGroundPaddingLateralDrag, airPhysics.maxGroundPaddingLateralDrag, r * forwardSpeedRatio);
		}
		// Lateral drag applies only when up-axis speed is zero or negative.
		if( fwdSpeed <= 0.0f )
		{
			fwdSpeed *= Mathf.Max( 0.0f, Vector3.Dot( transform.right, Vector3.right));//backward drag only occurs when travelling forwards
			
			Vector2 dragVector = transform.up * Mathf.Min( -fwdSpeed, drag * Time.deltaTime );
			Velocity += dragVector;
        }

		m_isGliding = (forwardSpeed > airPhysics.minForwardSpeedForGlide && Mathf.Abs( fwdSpeed ) <= airPhysics.maxLateralSpeedForGlide );

		// Ceiling contact keeps the air timer at zero, so touching it counts as not airborne for
		// landing and water-jump timing.
		if( OnCeiling )
		{
			m_airTimer = 0.0f;
		}
		else
		{
			m_airTimer += Time.deltaTime;
		}
		m_groundTimer = 0.0f;
		m_groundPushTimer = 0.0f;
		
		m_waterTimer = 0.0f;
		m_isSurfaceTensionBroken = false;
	}

	protected override void Awake()
	{
		base.Awake();

		// Without a prefab, the effects stay null.
		if( waterEffectsPrefab )
		{
			m_waterEffects = TransformUtils.Instantiate( waterEffectsPrefab, transform, true );
			m_waterEffects.Actor = this;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		// Clears all per-life state before rejoining the shared list.
		m_isGliding = false;

		m_jumpInput = 0.0f;

		m_groundTimer = 0.0f;
		m_groundPushTimer = 0.0f;
		m_airTimer = 0.0f;

		LiftInputTimer = 0.0f;
		
		m_airJumpTimer = 0.0f;
		m_waterTimer = 0.0f;
		m_isSurfaceTensionBroken = false;

		m_isWaterJumping = false;
		m_isWaterSkimming = false;

		s_allSkiers.Add(this);
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		s_allSkiers.Remove(this);
	}

	protected override void OnUpdateMovement()
	{
		base.OnUpdateMovement();

        // Counts down to zero and stops there.
        m_diveInputTimer = Mathf.Max( 0.0f, m_diveInputTimer - Time.deltaTime);

		if( LiftInput != 0.0f )
		{
			LiftInputTimer = Mathf.Min( liftInputBlendDuration, LiftInputTimer + Time.deltaTime );
        }
		else
		{
			LiftInputTimer = 0.0f;
		}

		if( OnGround || InWater )
		{
			// Pressing lift up with jumps enabled drops suction so the skier can leave the
			// surface.
			if( (float)maxJumpImpulse <= 0 || LiftInput <= 0.0f )
			{
				if( InWater )
				{
					const float WaterToGroundTime = 0.25f;
					
					// Water suction ramps in over 0.25 s; at 0.1 s it is 40 %.
					float ratio = Mathf.Min(1.0f, m_waterTimer / WaterToGroundTime);
					
					CurrentGroundSuction = waterPhysics.suction * ratio;
					CurrentDrag = waterPhysics.drag;
				}
				else
				{
					const float GroundToAirTime = 0.25f;
					
					float ratio = Mathf.Min(1.0f, m_groundTimer / GroundToAirTime);
					
					CurrentGroundSuction = Mathf.Lerp( 0.0f, (float)groundPhysics.suction, ratio );
					CurrentDrag = (float)groundPhysics.drag * ratio;
				}
			}
			else
			{
				CurrentGroundSuction = 0.0f;
				CurrentDrag = airPhysics.drag;
			}
		}
		else
		{
			CurrentGroundSuction = 0.0f;
			CurrentDrag = airPhysics.drag;
		}


		float fwdSpeed = Vector3.Dot( transform.right, Velocity );
		// Backward motion gives 0, and speeds over maxSpeed give 1.
		float forwardSpeedRatio = Mathf.Clamp( fwdSpeed/((float)basePhysics.maxSpeed), 0.0f, 1.0f );

		// The jump runs before the regime update in the same frame.
		UpdateJump( forwardSpeedRatio );

		// Water takes precedence over ground when both are true.
		if( InWater )
		{
			UpdateInWater( forwardSpeedRatio );

		}
		else if( OnGround )
		{
			UpdateOnGround();

		}
		else
		{
			UpdateInAir( fwdSpeed, forwardSpeedRatio );
			
		}

		// Clears the request so an unused press does not carry into the next frame.
		m_jumpInput = 0.0f;

        if (model)
        {
            // Passes the held-rotation and active-push states to the model.
            model.SetBool("is_rotating", IsRotatingFromInput);
            model.SetBool("push", (m_groundPushTimer > 0.0f));
        }
    }
}
