/*
 * Launches a projectile that waits at a fixed viewport spot for a warning period and then homes in
 * on the player. `LateUpdate` drives the state machine: during Warning it keeps the missile on
 * screen, ages the owner label and launches once line of sight is clear. During Launched it steers
 * toward an intercept point. `FixedUpdate` checks for overlaps and scales time by distance, and
 * each hit path sends the owner a speech and reports to the `Hazard`. Time scale goes through a
 * per-instance request id and is restored to 1 on reset and disable.
 */
using UnityEngine;

public class MissileBehaviour : MonoBehaviour
{
	private enum State
	{
		Warning,
		Launched
	};

	public AudioSourceSettings audioSourceSettings;
	public LayerMask raycastToPlayerLayerMask;
	public Sound launchSound;
	public LayerMask collisionLayerMask;
	public Sound[] slowTimeSounds;
	public FXTrail trail;

	public string iconName = "gui_powerup_snowball";
	public Vector2Range spawnScreenPos = new Vector2Range(new Vector2( 1.3f, 0.7f ), new Vector2( 1.4f, 0.8f ));
	public float warningDuration = 3.0f;
	public float timeBetweenRaycasts = 0.2f;
	public float launchVelocity = 50.0f;
	public float collisionRadius = 1.3f;
	public Vector2 collisionKickNPC = new Vector2( -40.0f, 40.0f );
	public string powerupPrefabName = "Powerup_Snowball";
	public Vector3 ownerLabelOffset = new Vector3( 0, -150, 0 );
	public float ownerLabelDuration = 5.0f;
	public FloatRange slowTimeIntroRange = new FloatRange( 6.0f, 30.0f );
	public FloatRange slowTimeOutroRange = new FloatRange( 3.0f, 5.0f );
	public float slowTimeAmount = 0.1f;

	AudioSource m_audio;

	SimpleStateMachine<State> m_state = new SimpleStateMachine<State>();
	GUIWorldSpaceLabel m_ownerLabel;
	float m_ownerLabelTimer;

	PowerupOwner m_powerupOwner;
	Hazard m_hazard;

	Vector2 m_spawnScreenPos;
	float m_lastRaycastTime;
	string m_slowTimeRequestId;
	bool m_hasStartedSlowTime;

	protected void Awake()
	{
		// Unique per instance, so every `SetTimeScale` call from this missile uses the same key
		// and two missiles never share one.
		m_slowTimeRequestId = name + "_" + GetInstanceID().ToString();

		// Created once for the object's life; `Reset` and `OnDisable` only stop it.
		m_audio = audioSourceSettings.CreateSource( gameObject );

		m_state.StateEntered += OnStateEntered;
	}


	protected void OnEnable()
	{
		// Clears all per-flight state so a re-enabled object starts again in Warning with normal
		// time.
		Reset();

		// With the defaults x is 1.3–1.4 in viewport units, so the missile sits just past the
		// right edge of the view.
		m_spawnScreenPos = spawnScreenPos.GetRandomValue();
		transform.position = ScreenToWorldSpace( m_spawnScreenPos );

		m_powerupOwner = GetComponent<PowerupOwner>();
		if ( m_powerupOwner )
		{
			// The label is built from this event, so the unsubscribe in `OnDisable` has to stay
			// paired with it.
			m_powerupOwner.OwnerPlayerUIDChanged += OnOwnerPlayerChanged;
		}

		m_hazard = GetComponent<Hazard>();
	}

	protected void OnDisable()
	{
		HideOwnerLabel();

		// Without this, a missile disabled mid-approach would leave its slow-time request in
		// force.
		SetTimeScale( 1.0f );
		m_audio.Stop();

		if ( m_powerupOwner )
		{
			m_powerupOwner.OwnerPlayerUIDChanged -= OnOwnerPlayerChanged;
		}
	}

	protected void Reset()
	{
		m_state.SetState( State.Warning );

		SetTimeScale( 1.0f );
		m_audio.Stop();

		m_ownerLabel = null;
		m_lastRaycastTime = 0.0f;
		m_hasStartedSlowTime = false;

		if ( trail )
		{
			trail.Clear();
			trail.gameObject.SetActive( false );
		}
	}
	
	/// <summary>
	/// 0 stands for no owner, and both the speech and label code skip it.
	/// </summary>
	int GetOwnerPlayerUID()
	{
		return m_powerupOwner ? m_powerupOwner.OwnerPlayerUID : 0;
	}

	protected void Start()
	{

	}

	protected Vector3 ScreenToWorldSpace( Vector2 screenPos )
	{
		// Keeps the missile's current depth from the camera, so only x and y follow the viewport
		// point.
		float cameraDistance = transform.position.z - MainCamera.Instance.GetComponent<Camera>().transform.position.z;
		return MainCamera.Instance.GetComponent<Camera>().ViewportToWorldPoint( new Vector3(screenPos.x, screenPos.y, cameraDistance) );
	}

	protected Vector2 WorldToScreenSpace( Vector3 worldPos )
	{
		var screenPos = MainCamera.Instance.GetComponent<Camera>().WorldToViewportPoint( new Vector3(worldPos.x, worldPos.y, worldPos.z) );
		return new Vector2( screenPos.x, screenPos.y );
	}

	protected void SetTimeScale( float scale )
	{
		TimeScaleManager.SetTimeScale( m_slowTimeRequestId, scale );
	}

	private void OnStateEntered( State state )
	{
		switch ( state )
		{
		case State.Warning:
			if ( trail )
			{
				trail.Clear();
				trail.gameObject.SetActive( false );
			}
			break;

		case State.Launched:
			if ( trail )
			{
				trail.Clear();
				trail.gameObject.SetActive( true );
			}
			break;
		}
	}
	
	protected void Update()
	{
		m_state.UpdateState();
	}

	protected void FixedUpdate()
	{
		// The player takes priority over an actor on the same collider, and terrain is tested only
		// when no collider overlaps.
		State state = m_state.State;
		if ( state == State.Launched )
		{
			//try to collide with something
			bool hasHit = false;
			Vector2 p = new Vector2(transform.position.x, transform.position.y);
			Collider2D c = Physics2D.OverlapCircle(p, collisionRadius, collisionLayerMask);

			if (c)
			{
				//hit something
				Player player = c.GetComponent<Player>();

				//try to hit the player
				if ( player )
				{
					HitPlayer();
					hasHit = true;
				}
				else
				{
					//try to hit an npc
					Actor actor = c.GetComponent<Actor>();
					if ( actor )
					{
						HitNPC( actor );
						hasHit = true;
					}
				}
			}
			else if ( IsCollidingWithTerrain() )
			{
				//we hit some terrain
				HitTerrain();
				hasHit = true;
			}

			// 1 means normal speed and 0 means full slow. With the defaults, scaling follows
			// distance over 6–30, is inverted over 3–5 and is 0 between 5 and 6. It stays 1 on a
			// hit or under 3.
			float slowScale = 1.0f;
			if ( !hasHit && Player.Instance )
			{
				Player player = Player.Instance;
				Vector3 diff = player.transform.position - transform.position;
				float distToPlayer = diff.magnitude;
				if ( slowTimeIntroRange.IsInRange( distToPlayer ) )
				{
					slowScale = slowTimeIntroRange.GetNormalisedValue( distToPlayer );
				}
				else if ( slowTimeOutroRange.IsInRange( distToPlayer ) )
				{
					slowScale = 1.0f - slowTimeOutroRange.GetNormalisedValue( distToPlayer );
				}
				else if ( distToPlayer <= slowTimeIntroRange.min && distToPlayer >= slowTimeOutroRange.max )
				{
					slowScale = 0.0f;
				}
			}

			// The flag is cleared only by `Reset`, so the sound plays once per flight.
			if ( !m_hasStartedSlowTime && slowScale < 1.0f )
			{
				m_hasStartedSlowTime = true;

				//start playing slow sound
				if (slowTimeSounds.Length > 0)
				{
					m_audio.Stop();
					m_audio.clip = slowTimeSounds[Random.Range(0, slowTimeSounds.Length)].clip;
					m_audio.loop = false;
					m_audio.Play();
				}
			}
			// For example, `slowScale` 0.5 gives Lerp(0.1, 1, 0.5) = 0.55.
			SetTimeScale( Mathf.Lerp( slowTimeAmount, 1.0f, slowScale ) );
		}
	}

	protected void LateUpdate()
	{
		State state = m_state.State;
		if ( state == State.Warning )
		{
			// follow the players position
			transform.position = ScreenToWorldSpace( m_spawnScreenPos );

			//update fade
			if ( m_ownerLabel )
			{
				// Counts down only while in Warning, because a launch hides the label anyway.
				m_ownerLabelTimer = Mathf.Max( 0, m_ownerLabelTimer - Time.deltaTime );
				if ( m_ownerLabelTimer <= 0 )
				{
					HideOwnerLabel();
				}
			}

			// when we reach the duration, try to launch
			if ( m_state.StateGameTime >= warningDuration )
			{
				bool timeToRaycast = false;

				// don't do this every frame, the test will quite possible never(?) return true the first time, but could take 300+ attempts otherwise
				float curTime = Time.time;
				// 0 marks no attempt yet, so the first raycast happens immediately and later ones
				// come every `timeBetweenRaycasts` (0.2 s by default).
				if ( m_lastRaycastTime == 0.0f || curTime >= m_lastRaycastTime + timeBetweenRaycasts )
				{
					m_lastRaycastTime = curTime;
					timeToRaycast = true;
				}

				if (timeToRaycast && Player.Instance && CanSeeTarget()
					&& !Singleton<PhysicsManager>.Instance.IsPointInCave(Player.Instance.transform.position)
					&& !Singleton<PhysicsManager>.Instance.IsPointInCave(transform.position))
				{
					// launch!
					m_state.SetState( State.Launched );
					
					HideOwnerLabel();

					// play launch sound effect
					if ( launchSound )
					{
						SoundManager.Instance.PlaySound( launchSound, SoundGroup.World );
					}
				}
			}
		}
		else if ( state == State.Launched )
		{
			if ( Player.Instance )
			{
				Vector3 targetPos = Player.Instance.transform.position;
				Vector3 targetVel = Player.Instance.Actor.Velocity;
				Vector3 newdir = targetPos - transform.position;
				
				// Solves |newdir + targetVel·t| = launchVelocity·t as a·t² + b·t + c = 0. For a
				// still target at distance d: a = −2500, b = 0, so t1 = d/50 and t2 = −d/50, and
				// t1 is chosen.
				float a = Vector3.Dot( targetVel, targetVel ) - launchVelocity * launchVelocity;
				float b = 2 * Vector3.Dot( targetVel, newdir );
				float c = Vector3.Dot( newdir, newdir );

				float p = -b / (2 * a);
				float q = Mathf.Sqrt( (b * b) - 4 * a * c) / (2 * a);

				float t1 = p - q;
				float t2 = p + q;
				float t;

				// `t2` is used only when it is positive and smaller than `t1`.
				if ( t1 > t2 && t2 > 0 )
					t = t2;
				else
					t = t1;

				Vector3 aimspot = targetPos + targetVel * t;
				Vector3 direction = aimspot - transform.position;

				// Moves at constant speed and re-aims every frame, so the course bends as the
				// player's velocity changes.
				transform.position += direction.normalized * launchVelocity * Time.deltaTime;
			}
			else
			{
				// With no player to chase, this is reported to the hazard as a non-player hit.
				m_hazard.OnHit( false );
			}
		}
	}

	private void SendReturnSpeech( bool hitPlayer )
	{
		// The speech bag is looked up by prefab name: the hit bag when `hitPlayer` is true, the
		// denied bag otherwise. It is spoken only when the powerup, the bag and a nonzero owner
		// are all present.
		Powerup powerup = Singleton<PowerupManager>.Instance.FindPowerup( powerupPrefabName );
		SpeechBag speechBag = powerup
			? ( hitPlayer ? powerup.speechOnHit : powerup.speechOnDenied )
			: null;
		int ownerUID = GetOwnerPlayerUID();
		if ( powerup && speechBag && ownerUID != 0 )
		{
			speechBag.Speak( ownerUID );
		}
	}

	private void HitPlayer()
	{
		// Only a true result from `Player.Hit` selects the hit speech; a false one sends the
		// denied speech.
		bool playerDied = Player.Instance.Hit( m_hazard );

		SendReturnSpeech( playerDied );
	}

	private void HitNPC( Actor actor )
	{
		// give the npc a kick
		actor.ApplyJumpImpulse( collisionKickNPC );
		actor.SendVOEvent( VOEvent.Collide );

		SendReturnSpeech( false );

		m_hazard.OnHit( false );
	}

	private void HitTerrain()
	{
		SendReturnSpeech( false );

		m_hazard.OnHit( false );
	}

	bool CanSeeTarget()
	{
		// Assigning to a `Vector2` drops z, so the ray test is purely 2D.
		Vector2 ray = Player.Instance.transform.position - transform.position;
		float dist = ray.magnitude;
		Vector2 dir = ray / dist;

		// Any collider in the mask blocks the shot; only the count from the shared buffer is used.
		int numHits = Physics2D.RaycastNonAlloc( transform.position, dir, Singleton<PhysicsManager>.Instance.RaycastResults, dist, raycastToPlayerLayerMask );

		// if we didn't hit anything between us and the target
		return ( numHits == 0 );
	}

	private bool IsCollidingWithTerrain()
	{
		float height = 0;
		// At or below the ground at this x counts as a hit, and with no ground information there
		// is never a terrain hit.
		if ( Singleton<PhysicsManager>.Instance.GetGroundHeight( transform.position.x, ref height ) )
		{
			return transform.position.y <= height;
		}

		return false;
	}

	private void HideOwnerLabel()
	{
		// The null check lets every path call this repeatedly.
		if ( m_ownerLabel )
		{
			m_ownerLabel.HideLabel();
			m_ownerLabel = null;
		}
	}

	private void OnOwnerPlayerChanged()
	{
		HideOwnerLabel();
		// A label appears only for a nonzero owner found on the blackboard, and its timer restarts
		// each time.
		if ( m_powerupOwner && m_powerupOwner.OwnerPlayerUID != 0)
		{
			BlackboardPlayer player = Singleton<NetClient>.Instance.ClientBlackboard.FindPlayerByUID(GetOwnerPlayerUID()) ;
			if (player != null)
			{
				m_ownerLabel = GUIPiece.Get<GUIPiece_GameNetPowerupLabels>().AddLabel(player.GetAvatarIconName(), player.displayName, iconName, gameObject, ownerLabelOffset);
				m_ownerLabelTimer = ownerLabelDuration;
			}
		}
	}

	public void DebugShowFakeOwnerLabel()
	{
		HideOwnerLabel();
		// Takes the same label and timer path as a real owner, but with fixed avatar and name
		// strings.
		m_ownerLabel = GUIPiece.Get<GUIPiece_GameNetPowerupLabels>().AddLabel( "gui_item_costume_sven_default", "DebugNameHere", iconName, gameObject, ownerLabelOffset );
		m_ownerLabelTimer = ownerLabelDuration;
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		// Draws the same radius that `FixedUpdate` uses for its overlap test.
		Gizmos.DrawWireSphere( transform.position, collisionRadius );
	}
}
