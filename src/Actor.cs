/*
 * Moves a Rigidbody2D character each physics step. Subclass movement runs first, then burn decay,
 * ground suction, gravity applied by hand, buffered velocity and rotation changes, and a speed
 * cap, followed by a forward sweep that lets CollisionHandlers refuse upcoming hits. Writes to
 * Velocity and Rotation are buffered as deltas and only reach the rigidbody in FixedUpdate, so
 * several writers in one step add together. Collision callbacks sort each contact into ground or
 * ceiling, timestamp it, and pass it to the collider's CollisionHandler, which can abort it.
 * Update then reads those timestamps to drive animation flags, raycasts for height above ground,
 * and counts down voice-line timers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Actor : MonoBehaviour
{
	[Serializable]
	public class ModelEventSettings
	{
		public ModelMesh.ModelEvent[] jumpEvents;
	}

	[Serializable]
	public class BasePhysics
	{
		/// <summary>
		/// Speed cap enforced by ApplySpeedLimit; while burning, BurnModifyMaxSpeed is registered
		/// on it and raises the cap.
		/// </summary>
		public ModifiableFloat maxSpeed = 100;
		/// <summary>
		/// When this mask is zero, Awake allocates no sweep buffer and UpdateCollisionSweep returns
		/// early.
		/// </summary>
		public LayerMask sweepTestLayerMask;
		public LayerMask groundRaycastLayerMask;
		public ModifiableFloat gravityScale = 1;
		public Vector2 initialVelocity;
		public float suction;
		public float ceilingContactTimeThreshold = 0.1f;
		public float waterContactTimeThreshold = 0.1f;

		public bool collideWithRails;
		public List<string> breakOnTouchCategories;
		public float breakOnTouchNormalAngleThreshold;
		public List<string> destroyOnBreakCategories;

		public float laneFilter = 5f;
	}

	[Serializable]
	public class BurnSettings
	{
		public ModifiableBool immuneToBurn = false;
		public float multiplyVelocityOnBurn = 0.9f;
		public Vector2 launchVelocity = new Vector2(30f, 30f);
		public float extraMaxSpeed = 15f;
		public float burnDuration = 1f;
	}

	[Serializable]
	public class ActorVOSettings
	{
		public bool enableInitialVO;
		public float initialVODelay;

		public bool enableChatterVO = true;
		public float minTimeBetweenChatterVO = 3f;
		public float maxTimeBetweenChatterVO = 10f;
	}

	public class ContactInfo
	{
		public Collider2D collider;
		public CollisionHandler collisionHandler;
		public Vector2 position;
		public Vector2 normal;
		public float normalSpeed;
		public Vector2 relativeVelocity;
		public bool isGroundContact;
		public bool isCeilingContact;
	}

	private const int MaxCollisionSweepResultCount = 4;
	private const int MaxGroundRaycastResultCount = 2;
	private const float MaxGroundRaycastDistance = 1000f;

	/// <summary>
	/// Holds every enabled actor; OnEnable adds entries and OnDisable removes them.
	/// </summary>
	private static List<Actor> s_allActors = new List<Actor>();

	public BasePhysics basePhysics;

	public ModelRenderer model;
	public ModelEventSettings modelEventSettings;

	/// <summary>
	/// Grace window in seconds: OnGround stays true this long after the last ground contact, so
	/// short bounces do not count as airborne.
	/// </summary>
	public float GroundContactTimeThreshold = 0.15f;

	public List<PhysicsMaterial2D> grindAnimationMaterials;

	public BurnSettings burnSettings;

	public ActorVOSettings voSettings;

	/// <summary>
	/// Raised for each accepted contact in OnCollisionEnter2D, after OnCollisionHit and before the
	/// handler's CollisionEnter.
	/// </summary>
	public Action<ContactInfo> Collided;

	/// <summary>
	/// Raised when a handler's CollisionTest rejects a contact, from either the enter callback or
	/// the forward sweep.
	/// </summary>
	public Action<ContactInfo> AbortedCollision;

	public Action Burned;

	public static Action<Actor> ActorJumped;

	public static Action<Actor> ActorEnabled;

	public static Action<Actor> ActorDisabled;

	private Collider2D m_collider;
	private Rigidbody2D m_rigidbody;
	private ActorEffects m_effects;

	/// <summary>
	/// One instance is reused for every contact, so listeners must copy any values they need before
	/// the next contact overwrites them.
	/// </summary>
	private ContactInfo m_contactInfo = new ContactInfo();
	/// <summary>
	/// Distance from the transform down to the collider's bottom, measured once in Awake; ground
	/// ray distances subtract it so height is measured from the underside.
	/// </summary>
	private float m_minHeightAboveGround;

	private int m_startingLayer;
	private float m_liftInput;
	/// <summary>
	/// Pending velocity change, flushed as an impulse in FixedUpdate and then cleared.
	/// </summary>
	private Vector2 m_velocityDelta;
	/// <summary>
	/// Rigidbody velocity stored at the end of FixedUpdate; collision callbacks use it as the
	/// incoming velocity.
	/// </summary>
	private Vector2 m_lastVelocity;
	/// <summary>
	/// Pending rotation change in degrees, applied through MoveRotation in FixedUpdate and then
	/// cleared.
	/// </summary>
	private float m_rotationDelta;

	private float m_lastHeightAboveGround;

	private float m_lastGroundContactTime;
	private Vector2 m_lastGroundContactPosition;
	private Vector2 m_lastGroundContactNormal;
	private float m_lastGroundContactNormalSpeed;
	private PhysicsMaterial2D m_lastGroundContactMaterial;
	private Collider2D m_lastGroundContactCollider;
	public CollisionHandler m_lastGroundContactCollisionHandler;
	private float m_lastCeilingContactTime;
	private float m_lastWaterContactTime;
	private Vector2 m_lastWaterNormal;
	private float m_lastWaterDepth;
	private float m_submergeSpeed;
	private float m_burnTimer;
	private float m_currentGroundSuction;
	/// <summary>
	/// Time of the last jump; UpdateLastContact ignores ground contacts within 0.1 s of it.
	/// </summary>
	private float m_jumpStartTime;
	private bool m_isOffScreen;

	private RaycastHit2D[] m_collisionSweepResults;

	private RaycastHit2D[] m_groundRaycastResults;

	private float m_initialVOTimer;
	private float m_chatterVOTimer;

	public static List<Actor> AllActors
	{
		get
		{
			return s_allActors;
		}
	}

	public VOSource VO
	{
		get
		{
			return model && model.Mesh ? model.Mesh.VO : null;
		}
	}

	public ActorEffects Effects
	{
		get
		{
			return m_effects;
		}
	}

	public bool IsBurning
	{
		get
		{
			return m_burnTimer > 0f && !burnSettings.immuneToBurn;
		}
	}

	/// <summary>
	/// Reads include the pending delta, so a get followed by a set in the same step composes.
	/// Example: body (10,0) with delta (0,5) reads (10,5); setting (10,8) then stores delta (0,8).
	/// </summary>
	public Vector2 Velocity
	{
		get
		{
			return m_rigidbody.velocity + m_velocityDelta;
		}
		set
		{
			m_velocityDelta = value - m_rigidbody.velocity;
		}
	}

	public float Rotation
	{
		get
		{
			return m_rigidbody.rotation + m_rotationDelta;
		}
		set
		{
			m_rotationDelta = value - m_rigidbody.rotation;
		}
	}

	public bool OnGround
	{
		get
		{
			// With a threshold of 0.15, a contact at t=2.00 keeps this true until t=2.15.
			return Time.time - m_lastGroundContactTime <= GroundContactTimeThreshold;
		}
	}

	/// <summary>
	/// True only while Time.time still equals the time of the last ground contact.
	/// </summary>
	public bool OnGroundRightNow
	{
		get
		{
			return Time.time - m_lastGroundContactTime <= 0f;
		}
	}

	public Vector2 LastGroundContactPosition
	{
		get
		{
			return m_lastGroundContactPosition;
		}
	}

	public Vector2 LastGroundContactNormal
	{
		get
		{
			return m_lastGroundContactNormal;
		}
	}

	public float LastGroundContactNormalSpeed
	{
		get
		{
			return m_lastGroundContactNormalSpeed;
		}
	}

	public Collider2D LastGroundContactCollider
	{
		get
		{
			return m_lastGroundContactCollider;
		}
	}

	public PhysicsMaterial2D LastGroundContactMaterial
	{
		get
		{
			return m_lastGroundContactMaterial;
		}
	}

	public CollisionHandler LastGroundContactCollisionHandler
	{
		get
		{
			return m_lastGroundContactCollisionHandler;
		}
	}

	public float HeightAboveGround
	{
		get
		{
			return m_lastHeightAboveGround;
		}
	}

	public RaycastHit2D LastGroundRaycastResult
	{
		get
		{
			return m_groundRaycastResults[0];
		}
	}

	public float MinHeightAboveGround
	{
		get
		{
			return m_minHeightAboveGround;
		}
	}

	public bool OnCeiling
	{
		get
		{
			return Time.time - m_lastCeilingContactTime <= basePhysics.ceilingContactTimeThreshold;
		}
	}

	public bool InWater
	{
		get
		{
			return Time.time - m_lastWaterContactTime <= basePhysics.waterContactTimeThreshold;
		}
	}

	public Vector2 LastWaterNormal
	{
		get
		{
			return m_lastWaterNormal;
		}
	}

	public float LastWaterDepth
	{
		get
		{
			return m_lastWaterDepth;
		}
	}

	/// <summary>
	/// Negated depth, so a depth of 2 gives -2; after OnEnable the depth is float.MinValue, so this
	/// starts at float.MaxValue.
	/// </summary>
	public float HeightAboveWater
	{
		get
		{
			return -m_lastWaterDepth;
		}
	}

	public float SubmergeSpeed
	{
		get
		{
			return m_submergeSpeed;
		}
	}

	public bool IsOffScreen
	{
		get
		{
			return m_isOffScreen;
		}
	}

	public float CurrentDrag
	{
		get
		{
			return m_rigidbody.drag;
		}
		set
		{
			m_rigidbody.drag = value;
		}
	}

	public float CurrentGroundSuction
	{
		get
		{
			return m_currentGroundSuction;
		}
		set
		{
			m_currentGroundSuction = value;
		}
	}

	public virtual float LiftInput
	{
		get
		{
			return m_liftInput;
		}
		set
		{
			m_liftInput = value;
		}
	}


	/// <summary>
	/// Forwards the event to the model mesh's VO source; when there is none, nothing is sent.
	/// </summary>
	public void SendVOEvent(VOEvent ev, VOSource target = null)
	{
		VOSource v = VO;
		if (v)
		{
			v.HandleVOEvent(ev, target);
		}
		else if (model)
		{
		}
	}

	/// <summary>
	/// Adds the impulse to the buffered velocity, then backdates the ground and water times just
	/// past their thresholds so OnGround and InWater turn false at once. Suction is zeroed so
	/// ApplyGroundSuction stops pulling toward the ground, and the stored jump time makes
	/// UpdateLastContact ignore ground contacts for the next 0.1 s.
	/// </summary>
	public void ApplyJumpImpulse(Vector2 impulse)
	{
		Velocity += impulse;
		if (OnGround)
		{
			m_lastGroundContactTime = Time.time - GroundContactTimeThreshold - Mathf.Epsilon;
		}
		if (InWater)
		{
			m_lastWaterContactTime = Time.time - basePhysics.waterContactTimeThreshold - Mathf.Epsilon;
		}
		CurrentGroundSuction = 0f;
		m_jumpStartTime = Time.time;
	}

	/// <summary>
	/// Runs one full FixedUpdate pass on demand, flushing the pending velocity and rotation deltas
	/// immediately.
	/// </summary>
	public void ForceInitialFixedUpdate()
	{
		FixedUpdate();
	}

	public void IgnoreCollision(Collider2D otherCollider, bool ignore = true)
	{
		Physics2D.IgnoreCollision(m_collider, otherCollider, ignore);
	}

	protected virtual void OnCollisionHit(ContactInfo contactInfo)
	{
		UpdateLastContact(contactInfo);
		if (m_effects && contactInfo.isGroundContact)
		{
			m_effects.CalculateSurfaceEffect();
		}
	}

	protected virtual void OnCollisionAbort(ContactInfo contactInfo)
	{
		if (contactInfo.collisionHandler)
		{
			contactInfo.collisionHandler.CollisionIgnore(this, contactInfo);
		}
	}

	protected virtual void OnEnterWater(Vector2 waterPosition, Vector2 waterNormal)
	{
	}

	public void Burn()
	{
		OnBurn();
	}

	/// <summary>
	/// The speed bonus is subscribed only on the change into burning, so repeated burns do not
	/// stack callbacks; the timer then restarts. Each velocity axis becomes the larger of its
	/// scaled value and the launch value: with multiplier 0.9 and launch (30,30), a velocity of
	/// (50,-10) becomes (45,30). Rotation is aligned to the new velocity and lift is cleared.
	/// Burned fires even for immune actors.
	/// </summary>
	protected virtual void OnBurn()
	{
		if (!burnSettings.immuneToBurn)
		{
			if (!IsBurning)
			{
				basePhysics.maxSpeed.addCallback += BurnModifyMaxSpeed;
			}
			m_burnTimer = burnSettings.burnDuration;
			Vector2 velocity = Velocity;
			velocity = new Vector2(Mathf.Max(velocity.x * burnSettings.multiplyVelocityOnBurn, burnSettings.launchVelocity.x), Mathf.Max(velocity.y * burnSettings.multiplyVelocityOnBurn, burnSettings.launchVelocity.y));
			Velocity = velocity;
			if ((bool)Effects)
			{
				Effects.SetBurnAmount(1f);
			}
			SendVOEvent(VOEvent.Burn);
			LiftInput = 0f;
			Rotation = GeometryUtils.RotationFromRight(Velocity);
		}
		if (Burned != null)
		{
			Burned();
		}
	}

	/// <summary>
	/// Adds extraMaxSpeed scaled by the fraction of burn left: with duration 1, extra 15 and 0.4 s
	/// remaining, the cap rises by 6.
	/// </summary>
	private void BurnModifyMaxSpeed(ref float val)
	{
		float t = Mathf.Clamp01(m_burnTimer / burnSettings.burnDuration);
		val += burnSettings.extraMaxSpeed * t;
	}

	/// <summary>
	/// Decays the timer by the fixed step, clamped at zero. While time remains, lift is held at
	/// zero and the actor faces along its velocity. On the step the timer reaches zero, the speed
	/// bonus is unsubscribed, and IsBurning then turns false so this runs only once. The effect
	/// amount fades with the remaining fraction.
	/// </summary>
	private void UpdateBurn()
	{
		if (IsBurning)
		{
			m_burnTimer = Mathf.Max(m_burnTimer - Time.fixedDeltaTime, 0f);
			float num = Mathf.Clamp01(m_burnTimer / burnSettings.burnDuration);
			if (m_burnTimer > 0f)
			{
				LiftInput = 0f;
				Rotation = GeometryUtils.RotationFromRight(Velocity);
			}
			else
			{
				basePhysics.maxSpeed.addCallback -= BurnModifyMaxSpeed;
			}
			if ((bool)Effects)
			{
				Effects.SetBurnAmount(num);
			}
		}
	}

	protected virtual void OnUpdateMovement()
	{
	}

	protected virtual void OnUpdateVisuals()
	{
	}

	/// <summary>
	/// Any normal with a positive upward component counts as ground; anything else, including
	/// vertical walls, counts as ceiling. normalSpeed is the approach speed along the normal: a
	/// last velocity of (0,-10) against normal (0,1) gives 10.
	/// </summary>
	private bool UpdateContactInfo(Collision2D collision, ContactPoint2D contact)
	{
		if (Vector2.Dot(contact.normal, Vector2.up) > 0f)
		{
			m_contactInfo.isGroundContact = true;
			m_contactInfo.isCeilingContact = false;
		}
		else
		{
			m_contactInfo.isGroundContact = false;
			m_contactInfo.isCeilingContact = true;
		}
		m_contactInfo.collider = contact.collider;
		m_contactInfo.collisionHandler = contact.collider.GetComponent<CollisionHandler>();
		m_contactInfo.position = contact.point;
		m_contactInfo.normal = contact.normal;
		m_contactInfo.relativeVelocity = m_lastVelocity;
		m_contactInfo.normalSpeed = 0f - Vector2.Dot(m_contactInfo.relativeVelocity, m_contactInfo.normal);
		return true;
	}

	/// <summary>
	/// For each contact whose handler's CollisionTest fails, the buffered velocity is set back to
	/// m_lastVelocity, the handler is told to ignore the contact, and AbortedCollision fires.
	/// Accepted contacts first update ground or ceiling state, then reach Collided listeners, then
	/// the handler's CollisionEnter.
	/// </summary>
	private void OnCollisionEnter2D(Collision2D collision)
	{
		if (!collision.enabled)
		{
			return;
		}
		ContactPoint2D[] contacts = collision.contacts;
		foreach (ContactPoint2D contact in contacts)
		{
			if (!UpdateContactInfo(collision, contact))
			{
				continue;
			}
			if ((bool)m_contactInfo.collisionHandler && !m_contactInfo.collisionHandler.CollisionTest(this, m_contactInfo))
			{
				Velocity = m_contactInfo.relativeVelocity;
				OnCollisionAbort(m_contactInfo);
				if (AbortedCollision != null)
				{
					AbortedCollision(m_contactInfo);
				}
				continue;
			}
			OnCollisionHit(m_contactInfo);
			if (Collided != null)
			{
				Collided(m_contactInfo);
			}
			if ((bool)m_contactInfo.collisionHandler)
			{
				m_contactInfo.collisionHandler.CollisionEnter(this, m_contactInfo);
			}
		}
	}

	/// <summary>
	/// Refreshes contact timestamps on every step of sustained touching, which keeps OnGround true;
	/// the handler gets CollisionStay, with no test and no events.
	/// </summary>
	private void OnCollisionStay2D(Collision2D collision)
	{
		if (!collision.enabled)
		{
			return;
		}
		ContactPoint2D[] contacts = collision.contacts;
		foreach (ContactPoint2D contact in contacts)
		{
			if (UpdateContactInfo(collision, contact))
			{
				UpdateLastContact(m_contactInfo);
				if ((bool)m_contactInfo.collisionHandler)
				{
					m_contactInfo.collisionHandler.CollisionStay(this, m_contactInfo);
				}
			}
		}
	}

	/// <summary>
	/// Only collider, handler and a zero normalSpeed are refreshed here; position, normal and the
	/// ground and ceiling flags keep the previous contact's values.
	/// </summary>
	private void OnCollisionExit2D(Collision2D collision)
	{
		if (!collision.enabled)
		{
			return;
		}
		ContactPoint2D[] contacts = collision.contacts;
		foreach (ContactPoint2D contactPoint2D in contacts)
		{
			m_contactInfo.collider = contactPoint2D.collider;
			m_contactInfo.collisionHandler = contactPoint2D.collider.GetComponent<CollisionHandler>();
			m_contactInfo.normalSpeed = 0f;
			if ((bool)m_contactInfo.collisionHandler)
			{
				m_contactInfo.collisionHandler.CollisionExit(this, m_contactInfo);
			}
		}
	}

	/// <summary>
	/// Triggers reach their handler through a CollisionHandlerTrigger component on the trigger
	/// collider.
	/// </summary>
	private void OnTriggerEnter2D(Collider2D collider)
	{
		CollisionHandlerTrigger component = collider.GetComponent<CollisionHandlerTrigger>();
		if ((bool)component)
		{
			component.handler.TriggerEnter(this);
		}
	}

	private void OnTriggerExit2D(Collider2D collider)
	{
		CollisionHandlerTrigger component = collider.GetComponent<CollisionHandlerTrigger>();
		if ((bool)component)
		{
			component.handler.TriggerExit(this);
		}
	}

	/// <summary>
	/// Ground contacts within 0.1 s after a jump are skipped, so touching the launch surface right
	/// away does not re-ground the actor. Returns true only when ground state was recorded.
	/// </summary>
	private bool UpdateLastContact(ContactInfo contactInfo)
	{
		if (contactInfo.isGroundContact)
		{
			float num = 0.1f;
			if (Time.time - m_jumpStartTime > num)
			{
				m_lastGroundContactTime = Time.time;
				m_lastGroundContactPosition = contactInfo.position;
				m_lastGroundContactNormal = contactInfo.normal;
				m_lastGroundContactNormalSpeed = contactInfo.normalSpeed;
				m_lastGroundContactMaterial = contactInfo.collider.sharedMaterial;
				m_lastGroundContactCollider = contactInfo.collider;
				m_lastGroundContactCollisionHandler = contactInfo.collisionHandler;
				return true;
			}
		}
		else if (contactInfo.isCeilingContact)
		{
			m_lastCeilingContactTime = Time.time;
		}
		return false;
	}

	/// <summary>
	/// Pushes against the last ground normal while grounded. Example: suction 20, normal (0,1) and
	/// a 0.02 s step subtract 0.4 from the vertical velocity.
	/// </summary>
	private void ApplyGroundSuction()
	{
		if (OnGround && m_currentGroundSuction > 0f)
		{
			Velocity -= m_lastGroundContactNormal * m_currentGroundSuction * Time.deltaTime;
		}
	}

	/// <summary>
	/// Built-in gravity is zeroed, and gravity times the modifiable gravityScale times the step is
	/// added each step as an impulse.
	/// </summary>
	private void ApplyGravity()
	{
		m_rigidbody.gravityScale = 0f;
		m_rigidbody.AddForce(Physics2D.gravity * ((float)basePhysics.gravityScale * Time.deltaTime), ForceMode2D.Impulse);
	}

	/// <summary>
	/// Multiplying by mass makes the impulse change velocity by exactly m_velocityDelta.
	/// </summary>
	private void ApplyVelocityDelta()
	{
		m_rigidbody.AddForce(m_velocityDelta * m_rigidbody.mass, ForceMode2D.Impulse);
		m_velocityDelta = Vector2.zero;
	}

	private void ApplyRotationDelta()
	{
		m_rigidbody.MoveRotation(m_rigidbody.rotation + m_rotationDelta);
		m_rotationDelta = 0f;
	}

	/// <summary>
	/// Scales velocity down to exactly the cap while keeping its direction. Example: speed 120 and
	/// cap 100 give num2 = -20, an added velocity of velocity*(-20/120), and a final speed of 100.
	/// </summary>
	protected virtual void ApplySpeedLimit()
	{
		float magnitude = m_rigidbody.velocity.magnitude;
		float num = basePhysics.maxSpeed;
		if (magnitude > num)
		{
			float num2 = num - magnitude;
			Vector2 vector = m_rigidbody.velocity * (num2 / magnitude);
			m_rigidbody.AddForce(vector * m_rigidbody.mass, ForceMode2D.Impulse);
		}
	}

	private void UpdateLane()
	{
	}

	/// <summary>
	/// speed is the buffered speed divided by maxSpeed, with 0 when the cap is near zero;
	/// above_water is true when height above ground exceeds height above water by more than 3.
	/// </summary>
	private void UpdateAnimationParameters()
	{
		if ((bool)model)
		{
			model.SetBool("in_water", InWater);
			model.SetBool("on_ground", OnGround);
			model.SetFloat("rotation", base.transform.eulerAngles.z);
			model.SetFloat("speed", ((float)basePhysics.maxSpeed > Mathf.Epsilon) ? (Velocity.magnitude / (float)basePhysics.maxSpeed) : 0f);
			model.SetBool("grind", OnGround && grindAnimationMaterials.Contains(m_lastGroundContactMaterial));
			float num = 3f;
			model.SetBool("above_water", HeightAboveGround - HeightAboveWater > num);
		}
	}

	/// <summary>
	/// Casts 1000 units down; height is the hit distance (fraction times 1000) minus the bottom
	/// offset, floored at 0. Example: fraction 0.05 and offset 0.5 give 49.5. With no hit below, an
	/// upward cast looks for ground overhead. On a hit, it moves the transform up to that point
	/// plus the offset and 0.1 along the negated normal, and sets height to 0. With no hit either
	/// way, height is 1000 minus the offset.
	/// </summary>
	private void UpdateHeightAboveGround()
	{
		int num = Physics2D.RaycastNonAlloc(base.transform.position, -Vector2.up, m_groundRaycastResults, 1000f, basePhysics.groundRaycastLayerMask, 0f, 0f);
		if (num > 0)
		{
			m_lastHeightAboveGround = m_groundRaycastResults[0].fraction * 1000f - m_minHeightAboveGround;
			if (m_lastHeightAboveGround < 0f)
			{
				m_lastHeightAboveGround = 0f;
			}
		}
		else
		{
			num = Physics2D.RaycastNonAlloc(base.transform.position, Vector2.up, m_groundRaycastResults, 1000f, basePhysics.groundRaycastLayerMask);
			if (num > 0)
			{
				base.transform.position += Vector3.up * (m_groundRaycastResults[0].fraction * 1000f) + (Vector3)(-m_groundRaycastResults[0].normal * (m_minHeightAboveGround + 0.1f));
				m_lastHeightAboveGround = 0f;
			}
			else
			{
				m_lastHeightAboveGround = 1000f - m_minHeightAboveGround;
			}
		}
	}

	/// <summary>
	/// The initial line fires once, when its timer crosses zero. Chatter fires whenever its timer
	/// runs out and then rerolls a wait between min and max seconds. OnEnable adds m_initialVOTimer
	/// to the first chatter wait.
	/// </summary>
	private void UpdateVO()
	{
		if (voSettings.enableInitialVO && m_initialVOTimer > 0f)
		{
			m_initialVOTimer -= Time.deltaTime;
			if (m_initialVOTimer <= 0f)
			{
				SendVOEvent(VOEvent.Initial);
			}
		}
		if (voSettings.enableChatterVO)
		{
			m_chatterVOTimer -= Time.deltaTime;
			if (m_chatterVOTimer <= 0f)
			{
				SendVOEvent(VOEvent.Chatter);
				m_chatterVOTimer = UnityEngine.Random.Range(voSettings.minTimeBetweenChatterVO, voSettings.maxTimeBetweenChatterVO);
			}
		}
	}

	/// <summary>
	/// Casts the circle collider ahead by this step's travel distance (speed times the step) and
	/// runs CollisionTest for each hit collider that has a CollisionHandler and is not itself, not
	/// a trigger and not ignored. The relative velocity subtracts the other body's point velocity.
	/// A refusal goes to OnCollisionAbort and AbortedCollision without changing velocity. Only
	/// circle colliders cast, so other shapes get no sweep hits.
	/// </summary>
	private void UpdateCollisionSweep()
	{
		m_rigidbody.gravityScale = 0f;
		if (m_collisionSweepResults == null)
		{
			return;
		}
		Vector2 velocity = m_rigidbody.velocity;
		float magnitude = velocity.magnitude;
		if (!(magnitude <= Mathf.Epsilon))
		{
			Vector2 vector = velocity / magnitude;
			float num = magnitude * Time.deltaTime;
			int num2 = 0;
			CircleCollider2D circleCollider = m_collider as CircleCollider2D;
			if ((bool)circleCollider)
			{
				num2 = Physics2D.CircleCastNonAlloc(GetComponent<Rigidbody2D>().position, circleCollider.radius, vector, m_collisionSweepResults, num, basePhysics.sweepTestLayerMask.value);
			}
			for (int i = 0; i < num2; i++)
			{
				RaycastHit2D raycastHit2D = m_collisionSweepResults[i];
				if (!(raycastHit2D.collider == m_collider) && !raycastHit2D.collider.isTrigger && !Physics2D.GetIgnoreCollision(GetComponent<Collider2D>(), raycastHit2D.collider))
				{
					CollisionHandler component = raycastHit2D.collider.GetComponent<CollisionHandler>();
					if ((bool)component)
					{
						m_contactInfo.collider = raycastHit2D.collider;
						m_contactInfo.collisionHandler = component;
						m_contactInfo.relativeVelocity = m_rigidbody.GetPointVelocity(raycastHit2D.point);
						if ((bool)raycastHit2D.rigidbody)
						{
							m_contactInfo.relativeVelocity -= raycastHit2D.rigidbody.GetPointVelocity(raycastHit2D.point);
						}
						m_contactInfo.position = raycastHit2D.point;
						m_contactInfo.normal = raycastHit2D.normal;
						m_contactInfo.normalSpeed = 0f - Vector2.Dot(m_contactInfo.relativeVelocity, m_contactInfo.normal);
						if (!component.CollisionTest(this, m_contactInfo))
						{
							OnCollisionAbort(m_contactInfo);
							if (AbortedCollision != null)
							{
								AbortedCollision(m_contactInfo);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Caches components and the bottom offset; the sweep buffer of 4 hits exists only when a sweep
	/// mask is set, and the ground buffer holds 2.
	/// </summary>
	protected virtual void Awake()
	{
		m_collider = GetComponent<Collider2D>();
		m_rigidbody = GetComponent<Rigidbody2D>();
		m_effects = GetComponent<ActorEffects>();
		if ((bool)m_collider)
		{
			m_minHeightAboveGround = base.transform.position.y - m_collider.bounds.min.y;
		}
		m_startingLayer = base.gameObject.layer;
		if ((int)basePhysics.sweepTestLayerMask != 0)
		{
			m_collisionSweepResults = new RaycastHit2D[4];
		}
		m_groundRaycastResults = new RaycastHit2D[2];
	}

	/// <summary>
	/// Setting every contact time to float.MinValue makes OnGround, OnCeiling and InWater start
	/// false. The first chatter is pushed back by the initial delay. The initial velocity is
	/// buffered and reaches the body at the next FixedUpdate. The original layer and simulation are
	/// restored.
	/// </summary>
	protected virtual void OnEnable()
	{
		m_liftInput = 0f;
		m_lastGroundContactTime = float.MinValue;
		m_lastGroundContactPosition = Vector2.zero;
		m_lastGroundContactNormal = Vector2.up;
		m_lastGroundContactMaterial = null;
		m_lastGroundContactCollisionHandler = null;
		m_lastHeightAboveGround = 0f;
		m_lastCeilingContactTime = float.MinValue;
		m_lastWaterContactTime = float.MinValue;
		m_lastWaterNormal = Vector2.up;
		m_lastWaterDepth = float.MinValue;
		m_submergeSpeed = 0f;
		m_burnTimer = 0f;
		m_jumpStartTime = float.MinValue;
		m_isOffScreen = false;
		m_initialVOTimer = (voSettings.enableInitialVO ? voSettings.initialVODelay : 0f);
		m_chatterVOTimer = UnityEngine.Random.Range(voSettings.minTimeBetweenChatterVO, voSettings.maxTimeBetweenChatterVO) + m_initialVOTimer;
		m_currentGroundSuction = basePhysics.suction;
		Velocity = basePhysics.initialVelocity;
		base.gameObject.layer = m_startingLayer;
		m_rigidbody.simulated = true;
		s_allActors.Add(this);
		if (ActorEnabled != null)
		{
			ActorEnabled(this);
		}
	}

	/// <summary>
	/// Removes the burn bonus so that disabling mid-burn does not leave the cap raised.
	/// </summary>
	protected virtual void OnDisable()
	{
		s_allActors.Remove(this);
		basePhysics.maxSpeed.addCallback -= BurnModifyMaxSpeed;
		if (ActorDisabled != null)
		{
			ActorDisabled(this);
		}
	}

	/// <summary>
	/// Order matters. Subclass movement and burn set deltas, then suction and gravity add to them,
	/// the deltas are flushed, and the speed cap sees the final velocity. The sweep uses the capped
	/// velocity, and m_lastVelocity is stored last for the collision callbacks.
	/// </summary>
	private void FixedUpdate()
	{
		OnUpdateMovement();
		UpdateBurn();
		ApplyGroundSuction();
		ApplyGravity();
		ApplyVelocityDelta();
		ApplyRotationDelta();
		ApplySpeedLimit();
		UpdateCollisionSweep();
		m_lastVelocity = m_rigidbody.velocity;
		m_isOffScreen = !CameraUtils.IsPointVisible(base.transform.position);
	}

	/// <summary>
	/// Runs once per rendered frame and reads the state that the fixed step and collision callbacks
	/// left behind.
	/// </summary>
	private void Update()
	{
		UpdateAnimationParameters();
		UpdateHeightAboveGround();
		UpdateVO();
		OnUpdateVisuals();
	}

	protected virtual void OnDrawGizmosSelected()
	{
	}
}
