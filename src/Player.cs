/*
 * The state component of a player, on the same object as its Actor, Rigidbody2D and Collider2D.
 * Each state (skiing, mounted, frozen, snowball, tumble, piledrive, dead, second chance) is its own
 * subclass and prefab; a change of state swaps the object for another prefab through
 * PlayerManager.ReplacePlayer, and the old one is marked IsDisabling and despawned. The base class
 * turns the actor's contacts and timers into the static events (left ground, landed, hard landing,
 * backflips, tricks), applies the damage rules (invulnerability, bad landings, hazards, the threat)
 * and picks the state prefab to swap in for damage, death, freezing and snowballs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Player : MonoBehaviour
{
	public enum TrickDirection
	{
		Left,
		Right,
		Up,
		Down
	}

	/// <summary>
	/// Bit n stands for TrickDirection n.
	/// </summary>
	[Flags]
	public enum TrickDirectionMask
	{
		None = 0,
		Left = 1 << (int)TrickDirection.Left,
		Right = 1 << (int)TrickDirection.Right,
		Up = 1 << (int)TrickDirection.Up,
		Down = 1 << (int)TrickDirection.Down,
		Any = Left | Right | Up | Down
	}

	[Flags]
	public enum DamageFlags
	{
		None = 0,
		IgnoreInvulnerability = 1
	}

	[Serializable]
	public class Trick
	{
		public string description = "Trick!";
		public TrickDirection direction;
		public float score = 100f;
		/// <summary>
		/// Seconds in the air the trick takes; landing sooner fails it.
		/// </summary>
		public float duration = 0.5f;
		public string animationTrigger;
		public FloatRange trickShotDelay = new FloatRange(0.1f, 0.3f);
	}

	[Serializable]
	public class CameraSettings
	{
		public float visualRadius = 2f;
		public float photoZoomOffset;
	}

	[Serializable]
	public class LandingSettings
	{
		/// <summary>
		/// A landing further than this from the ground's up is a crash.
		/// </summary>
		public float maxLandingAngle = 90f;
		/// <summary>
		/// A crash further than this from the ground's up lands head first.
		/// </summary>
		public float piledriveAngle = 135f;
		public float hardLandingSpeed = 30f;
		public float minHeightForTrick = 1f;
	}

	/// <summary>
	/// The prefabs this state turns into; a state without one cannot make that change.
	/// </summary>
	[Serializable]
	public class StatePrefabs
	{
		public Player damaged;
		public Player piledrive;
		public Player dead;
		public Player frozen;
		public Player snowball;
	}

	public delegate void CollidedDelegate(Player player, Actor.ContactInfo contactInfo);

	public static Player Instance;

	public static CollidedDelegate Collided;
	public static Action<Player, Player> DamageTaken;
	public static Action<Player, Player, Actor, bool> Mounted;
	public static Action<Player, Player> Dismounted;
	public static Action<Player, Player> Frozen;
	public static Action<Player> LeftGround;
	public static Action<Player> Landed;
	public static Action<Player> LandedHard;
	public static Action<Player> Backflipped;
	public static Action<Player> Burned;
	public static Action<Player> LeaderFollowed;
	public static Action<Player, InteractionTrigger> BypassedMount;
	public static Action<Player, Trick> TrickStarted;
	public static Action<Player, Trick, bool> TrickFinished;

	/// <summary>
	/// While set, lift input reaches the actor negated, so holding rotates the other way.
	/// </summary>
	public static bool ReverseControls;

	public string category;
	public string subCategory;
	public ModelRenderer model;
	public CameraSettings cameraSettings = new CameraSettings();
	public Vector3 lookAtOffset;
	public Trick[] tricks;
	public LandingSettings landingSettings = new LandingSettings();
	public StatePrefabs statePrefabs = new StatePrefabs();
	public AttachmentSeat[] attachmentSeats;
	public float invulnerableDuration = 1f;
	public float remountDelay = 0.5f;

	private Actor m_actor;
	private FlamePowerup m_flamePowerup;
	private List<Follower> m_followers = new List<Follower>();
	private bool m_isDisabling;
	private float m_enabledTime;
	private float m_liftInput;
	private bool m_wasOnGround;
	private bool m_isFirstStep;
	private float m_lastRotation;
	private float m_airRotation;
	private float m_airFacing;
	private Trick m_currentTrick;
	private float m_trickTimer;

	public Actor Actor { get { return m_actor; } }

	public FlamePowerup FlamePowerup { get { return m_flamePowerup; } }

	public List<Follower> Followers { get { return m_followers; } }

	public virtual string Category { get { return category; } }

	/// <summary>
	/// The name of the model this state shows; states of one character share it.
	/// </summary>
	public string ModelCategory { get { return model && model.model ? model.model.name : category; } }

	public Vector3 LookAtPos { get { return transform.position + transform.rotation * lookAtOffset; } }

	/// <summary>
	/// Set once this player is being swapped out; its updates stop from then on.
	/// </summary>
	public bool IsDisabling { get { return m_isDisabling; } set { m_isDisabling = value; } }

	public bool IsPerformingTrick { get { return m_currentTrick != null; } }

	public virtual float LiftInput
	{
		get
		{
			return m_liftInput;
		}
		set
		{
			m_liftInput = value;
			m_actor.LiftInput = ReverseControls ? -value : value;
		}
	}

	public virtual bool IsInvulnerable { get { return Time.time - m_enabledTime < invulnerableDuration; } }

	public virtual bool AlwaysBreakCombo { get { return false; } }

	public virtual bool HasTimeToLive { get { return false; } }

	public virtual float TimeToLiveRatio { get { return 1f; } }

	public virtual FlamePowerup.Level IgnitionLevel
	{
		get
		{
			return m_flamePowerup ? m_flamePowerup.IgnitionLevel : FlamePowerup.Level.None;
		}
	}

	public virtual bool CanIgniteToLevel(FlamePowerup.Level ignitionLevel)
	{
		return m_flamePowerup && m_flamePowerup.CanIgniteToLevel(ignitionLevel);
	}

	public virtual bool Ignite(FlamePowerup.Level minIgnitionLevel)
	{
		if (!m_flamePowerup || !m_flamePowerup.Ignite(minIgnitionLevel))
		{
			return false;
		}
		SendVOEvent(VOEvent.Ignite, null);
		return true;
	}

	public void Douse()
	{
		if (m_flamePowerup)
		{
			m_flamePowerup.Douse();
		}
	}

	public virtual bool CanDieByAvalanche()
	{
		return true;
	}

	public void SendVOEvent(VOEvent ev, VOSource target)
	{
		m_actor.SendVOEvent(ev, target);
	}

	public void StartTrick(TrickDirection direction)
	{
		if (IsDisabling || IsPerformingTrick || m_actor.OnGround || m_actor.HeightAboveGround < landingSettings.minHeightForTrick || tricks == null)
		{
			return;
		}
		if (ReverseControls)
		{
			direction = (TrickDirection)((int)direction ^ 1);
		}
		Trick trick = Array.Find(tricks, t => t.direction == direction);
		if (trick == null)
		{
			return;
		}
		m_currentTrick = trick;
		m_trickTimer = trick.duration;
		if (model && !string.IsNullOrEmpty(trick.animationTrigger))
		{
			model.SetTrigger(trick.animationTrigger);
		}
		if (TrickStarted != null)
		{
			TrickStarted(this, trick);
		}
	}

	private void FinishTrick(bool success)
	{
		Trick trick = m_currentTrick;
		m_currentTrick = null;
		if (TrickFinished != null)
		{
			TrickFinished(this, trick, success);
		}
	}

	/// <summary>
	/// Applies the hazard's damage and tells the hazard whether it did any; the result is that.
	/// </summary>
	public bool Hit(Hazard hazard)
	{
		bool wasDamageDone = TakeDamage(hazard.ignoreInvulnerability ? DamageFlags.IgnoreInvulnerability : DamageFlags.None);
		hazard.OnHit(wasDamageDone);
		return wasDamageDone;
	}

	public bool TakeDamage(DamageFlags damageFlags)
	{
		if (IsDisabling || (IsInvulnerable && (damageFlags & DamageFlags.IgnoreInvulnerability) == 0))
		{
			return false;
		}
		return HandleDamageCollision(damageFlags);
	}

	/// <summary>
	/// Swaps in the damaged state, or the piledrive state (stuck where it hit) when the player is
	/// upside down against the ground, and raises DamageTaken with both players.
	/// </summary>
	protected virtual bool HandleDamageCollision(DamageFlags damageFlags)
	{
		Player prefab = statePrefabs.damaged;
		bool piledrive = statePrefabs.piledrive && m_actor.OnGround && GetLandingAngle(m_actor.LastGroundContactNormal) > landingSettings.piledriveAngle;
		if (piledrive)
		{
			prefab = statePrefabs.piledrive;
		}
		if (!prefab)
		{
			return false;
		}
		if (IsPerformingTrick)
		{
			FinishTrick(false);
		}
		Player player = PlayerManager.ReplacePlayer(this, prefab, transform.position, transform.rotation, piledrive ? Vector2.zero : m_actor.Velocity, FlamePowerup.Level.None);
		Player_Piledrive player_Piledrive = player as Player_Piledrive;
		if (player_Piledrive)
		{
			player_Piledrive.PiledriveMaterial = m_actor.LastGroundContactMaterial;
			player.SendVOEvent(VOEvent.Piledrive, null);
		}
		if (DamageTaken != null)
		{
			DamageTaken(this, player);
		}
		return true;
	}

	public void Freeze()
	{
		if (IsDisabling || !statePrefabs.frozen)
		{
			return;
		}
		Player player = PlayerManager.ReplacePlayer(this, statePrefabs.frozen, transform.position, transform.rotation, m_actor.Velocity, FlamePowerup.Level.None);
		if (Frozen != null)
		{
			Frozen(this, player);
		}
	}

	/// <summary>
	/// Rolls the player into a snowball; false when this state cannot become one.
	/// </summary>
	public bool Snowball(SnowballTrigger trigger)
	{
		if (IsDisabling || !statePrefabs.snowball)
		{
			return false;
		}
		PlayerManager.ReplacePlayer(this, statePrefabs.snowball, transform.position, transform.rotation, m_actor.Velocity, IgnitionLevel);
		trigger.OnHit(false);
		return true;
	}

	/// <summary>
	/// Swaps in the dead state; Mission sees it arrive through PlayerManager.PlayerAdded.
	/// </summary>
	public void Kill()
	{
		if (IsDisabling || !statePrefabs.dead)
		{
			return;
		}
		PlayerManager.ReplacePlayer(this, statePrefabs.dead, transform.position, transform.rotation, m_actor.Velocity, FlamePowerup.Level.None);
	}

	/// <summary>
	/// A player passes through a passable surface it would otherwise crash into.
	/// </summary>
	public bool ShouldPass(PassableCollisionHandler handler, Actor.ContactInfo contactInfo)
	{
		return handler.passOnHardLanding && contactInfo.isGroundContact && !m_actor.OnGround && GetLandingAngle(contactInfo.normal) > landingSettings.maxLandingAngle;
	}

	public virtual bool CanMount(InteractionTrigger interactionTrigger, bool forceInstantRemount)
	{
		return CanMountNow(forceInstantRemount || interactionTrigger.mountConfig.instantMount);
	}

	public virtual bool CanMount(PlayerSkierMountTrigger mountTrigger, bool forceInstantRemount)
	{
		return CanMountNow(forceInstantRemount || mountTrigger.instantMount);
	}

	private bool CanMountNow(bool instant)
	{
		return !IsDisabling && (instant || Time.time - m_enabledTime >= remountDelay);
	}

	/// <summary>
	/// The new player, or null when this player cannot mount through the trigger now.
	/// </summary>
	public Player TryMount(PlayerSkierMountTrigger mountTrigger, bool sendEvents)
	{
		if (!mountTrigger.prefab || !CanMount(mountTrigger, false) || !mountTrigger.IsMountable(this))
		{
			return null;
		}
		return mountTrigger.Mount(this, sendEvents);
	}

	/// <summary>
	/// Swaps in the mount at the given pose; velocity is added to this player's velocity.
	/// </summary>
	public Player Mount(Player prefab, Vector3 position, Quaternion rotation, bool startIgnited, Vector2 velocity, Actor sourceActor = null, bool sendEvents = true)
	{
		if (IsPerformingTrick)
		{
			FinishTrick(true);
		}
		Player player = PlayerManager.ReplacePlayer(this, prefab, position, rotation, m_actor.Velocity + velocity, startIgnited ? FlamePowerup.Level.Yellow : FlamePowerup.Level.None);
		if (sendEvents && Mounted != null)
		{
			Mounted(this, player, sourceActor, false);
		}
		return player;
	}

	/// <summary>
	/// Seats a copy of the attachment in the first free seat of its category, or, with replace, in
	/// the first seat of its category.
	/// </summary>
	public bool TryAttach(Attachment attachment, bool replace, bool sendEvents)
	{
		if (attachmentSeats == null)
		{
			return false;
		}
		AttachmentSeat seat = Array.Find(attachmentSeats, s => s.Accepts(attachment) && !s.Occupant);
		if (!seat && replace)
		{
			seat = Array.Find(attachmentSeats, s => s.Accepts(attachment));
		}
		if (!seat)
		{
			return false;
		}
		seat.Attach(attachment);
		if (sendEvents)
		{
			SendVOEvent(VOEvent.AddAttachment, null);
		}
		return true;
	}

	public bool HasAttachment(string attachmentCategory)
	{
		return attachmentSeats != null && Array.Exists(attachmentSeats, s => s.Occupant && s.Occupant.category == attachmentCategory);
	}

	/// <summary>
	/// Harnesses a follower behind this player, when it leads followers of that kind.
	/// </summary>
	public bool TryAddFollower(Follower follower)
	{
		if (IsDisabling || !follower.leaderPrefab || follower.leaderPrefab.Category != Category || m_followers.Contains(follower))
		{
			return false;
		}
		m_followers.Add(follower);
		if (LeaderFollowed != null)
		{
			LeaderFollowed(this);
		}
		return true;
	}

	/// <summary>
	/// Hands the followers on to a player of the same kind; any other player lets them go.
	/// </summary>
	public void PassFollowersTo(Player player)
	{
		foreach (Follower follower in m_followers)
		{
			if (!player || !player.TryAddFollower(follower))
			{
				if (follower.detachedPrefab)
				{
					Pool.Spawn(follower.detachedPrefab, follower.transform.position, follower.transform.rotation);
				}
				Pool.Despawn(follower.gameObject);
			}
		}
		m_followers.Clear();
	}

	/// <summary>
	/// The angle between the player's up and the ground normal, 0 for a flat landing.
	/// </summary>
	protected float GetLandingAngle(Vector2 groundNormal)
	{
		return Mathf.Abs(Mathf.DeltaAngle(m_actor.Rotation, GeometryUtils.RotationFromUp(groundNormal)));
	}

	protected virtual void OnCollided(Actor.ContactInfo contactInfo)
	{
		if (Collided != null)
		{
			Collided(this, contactInfo);
		}
		Hazard hazard = contactInfo.collider.GetComponent<Hazard>();
		if (hazard && !(hazard is Hazard_Rect))
		{
			Hit(hazard);
		}
	}

	private void OnActorCollided(Actor.ContactInfo contactInfo)
	{
		if (!IsDisabling)
		{
			OnCollided(contactInfo);
		}
	}

	private void OnActorBurned()
	{
		if (Burned != null)
		{
			Burned(this);
		}
	}

	private void OnTriggerEnter2D(Collider2D collider)
	{
		if (IsDisabling)
		{
			return;
		}
		Hazard hazard = collider.GetComponent<Hazard>();
		if (hazard && !(hazard is Hazard_Rect))
		{
			Hit(hazard);
		}
		Follower follower = collider.GetComponent<Follower>();
		if (follower)
		{
			TryAddFollower(follower);
		}
	}

	/// <summary>
	/// Take-off, landing (with the crash and hard-landing rules), backflips counted from the
	/// rotation gathered in the air, and the running trick.
	/// </summary>
	private void UpdateGroundState()
	{
		bool onGround = m_actor.OnGround;
		float rotation = m_actor.Rotation;
		if (m_isFirstStep)
		{
			// The first step only reads the state: a body taken from the pool has not yet been
			// moved to its new pose.
			m_isFirstStep = false;
		}
		else if (m_wasOnGround && !onGround)
		{
			m_airRotation = 0f;
			m_airFacing = Mathf.Sign(Vector3.Dot(transform.right, Vector3.right));
			if (LeftGround != null)
			{
				LeftGround(this);
			}
		}
		else if (!m_wasOnGround && onGround)
		{
			OnLanded();
		}
		else if (!onGround)
		{
			// Facing right at take-off, a positive turn lifts the nose: a full turn that way is a
			// backflip.
			m_airRotation += Mathf.DeltaAngle(m_lastRotation, rotation) * m_airFacing;
			if (m_airRotation >= 360f)
			{
				m_airRotation -= 360f;
				if (Backflipped != null)
				{
					Backflipped(this);
				}
			}
			else if (m_airRotation <= -360f)
			{
				m_airRotation += 360f;
			}
		}
		m_wasOnGround = onGround;
		m_lastRotation = rotation;
		if (IsPerformingTrick && !IsDisabling)
		{
			m_trickTimer -= Time.deltaTime;
			if (m_trickTimer <= 0f)
			{
				FinishTrick(true);
			}
		}
	}

	private void OnLanded()
	{
		bool crashed = IsPerformingTrick || GetLandingAngle(m_actor.LastGroundContactNormal) > landingSettings.maxLandingAngle;
		if (IsPerformingTrick)
		{
			FinishTrick(false);
		}
		if (m_actor.LastGroundContactNormalSpeed > landingSettings.hardLandingSpeed && LandedHard != null)
		{
			LandedHard(this);
		}
		if (crashed && TakeDamage(DamageFlags.IgnoreInvulnerability))
		{
			return;
		}
		if (Landed != null)
		{
			Landed(this);
		}
	}

	protected virtual void Awake()
	{
		m_actor = GetComponent<Actor>();
		m_flamePowerup = GetComponent<FlamePowerup>();
	}

	protected virtual void OnEnable()
	{
		m_isDisabling = false;
		m_enabledTime = Time.time;
		m_liftInput = 0f;
		m_isFirstStep = true;
		m_airRotation = 0f;
		m_airFacing = 1f;
		m_currentTrick = null;
		m_actor.Collided += OnActorCollided;
		m_actor.Burned += OnActorBurned;
	}

	protected virtual void OnDisable()
	{
		m_actor.Collided -= OnActorCollided;
		m_actor.Burned -= OnActorBurned;
		if (attachmentSeats != null)
		{
			foreach (AttachmentSeat seat in attachmentSeats)
			{
				seat.Detach();
			}
		}
	}

	/// <summary>
	/// The threat kills a player it contains, unless this state cannot die by it.
	/// </summary>
	protected virtual void FixedUpdate()
	{
		if (IsDisabling)
		{
			return;
		}
		UpdateGroundState();
		if (!IsDisabling && Threat.Instance && CanDieByAvalanche() && Threat.Instance.Contains(transform.position))
		{
			Kill();
		}
	}

	protected virtual void Update()
	{
		if (m_followers.Count > 0)
		{
			UpdateFollowers();
		}
	}

	/// <summary>
	/// Each follower trails the one in front of it at its follow distance, facing the same way.
	/// </summary>
	private void UpdateFollowers()
	{
		Transform leader = transform;
		foreach (Follower follower in m_followers)
		{
			Vector3 back = leader.position - follower.transform.position;
			if (back.sqrMagnitude > follower.followDistance * follower.followDistance)
			{
				follower.transform.position = leader.position - back.normalized * follower.followDistance;
			}
			follower.transform.rotation = leader.rotation;
			leader = follower.transform;
		}
	}

	protected virtual void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere(LookAtPos, cameraSettings.visualRadius);
	}
}
