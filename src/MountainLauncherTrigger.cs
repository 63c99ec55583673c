/*
 * A state machine for a launcher that fires a homing projectile at the player and then turns that
 * projectile into a mounted player. It waits in Idle until the player passes a set x distance to
 * its right. It then swings its pivot towards a predicted lead point over aimTime, and chases the
 * player at launchSpeed until it is close enough to call Mount. FixedUpdate advances the shared
 * state timer and dispatches on m_state. OnEnable restores the pose captured in Awake and returns
 * to Idle, so re-enabling the object re-arms it.
 */
using UnityEngine;

public class MountainLauncherTrigger : MonoBehaviour
{
	public Transform pivot;
	public GameObject ignitionEffects;
	public GameObject launchEffects;
	public GameObject projectile;


	public float triggerThresholdDistance = 10.0f;

	public float deployAngle = 45.0f;
	public float minLaunchAngle = 20.0f;
	public float maxLaunchAngle = 70.0f;

	public float launchSpeed = 200.0f;

	public float maxDistance = 1000.0f;
	public float mountRadius = 3.0f;

	public float kickTriggerHeight = 2.0f;
	public float deployTime = 0.25f;
	public float deployKickSpeed = 100.0f;
	public float deployKickAngle = 60.0f;
	public Vector3 deployCameraOffset = new Vector3(0.0f, 10.0f, -20.0f);
	public float deployKickCameraShakeDuration = 0.5f;
	public float deployKickCameraShakeMagnitude = 0.2f;

	public float aimTime = 0.75f;

	public AudioClip aimSound;
	public AudioClip launchSound;

	public Player_Mounted playerPrefab;
	public GameObject fizzleEffectPrefab;

	private bool m_initialised = false;

	private Vector3 m_initialProjectilePosition;
	private Quaternion m_initialProjectileRotation;

	/// <summary>
	/// World z euler angle of the pivot captured in Awake; both the deploy and aim rotations
	/// interpolate from it.
	/// </summary>
	private float m_startingAngle;

	private State m_state = State.Idle;
	/// <summary>
	/// Seconds since the last SetState call; each state derives its progress from it.
	/// </summary>
	private float m_stateTimer = 0.0f;

	private enum State
	{
		Idle,
		Deploying,
		Aiming,
		Following,
		Disabled
	}

	private void Mount()
	{
		Player player = Player.Instance.Mount(playerPrefab, projectile.transform.position, projectile.transform.rotation, false, new Vector2(launchSpeed, 0.0f));

		// Override the player's mounting settings.
		var mountedPlayer = player as Player_Mounted;
		// The new mount's auto-dismount delay is shortened by the time spent in Following, because
		// m_stateTimer counts from the launch. For example, a prefab delay of 5 s and a 1.2 s
		// flight leave 3.8 s.
		mountedPlayer.autoDismountSettings.delay = this.playerPrefab.autoDismountSettings.delay - m_stateTimer;

		projectile.SetActive(false);

		SetState(State.Disabled);
	}

	private Vector3 GetTargetPos()
	{
		Vector3 playerPos = Player.Instance.transform.position;
		Vector3 startPos = projectile.transform.position;

		// Predicts where the player will be when the projectile arrives: the flight time is
		// distance / launchSpeed, and the player's velocity is extrapolated over that time. For
		// example, 100 units at speed 200 gives 0.5 s, so a velocity of (20, 0) puts the target 10
		// units ahead.
		float distance = Vector3.Distance(playerPos, startPos);
		float time = distance / launchSpeed;

		return playerPos + (Vector3)Player.Instance.Actor.Velocity * time;
	}

	private void UpdateIdle()
	{
		if (Player.Instance)
		{
			Player player = Player.Instance;

			// Fires only once the player is at least triggerThresholdDistance to the right of the
			// launcher.
			if (player.transform.position.x >= (this.transform.position.x + triggerThresholdDistance))
			{
				this.ignitionEffects.SetActive(true);

				SetState(State.Aiming);
			}
		}
	}

	private void UpdateDeploying()
	{
		if (Player.Instance)
		{
			// Quadratic ease-out: t = 1 - (1 - progress)^2, which reaches exactly 1 when the timer
			// passes deployTime.
			float t = 1.0f - Mathf.Min(1.0f, m_stateTimer / deployTime);
			t = 1.0f - (t * t);

			this.pivot.rotation = Quaternion.AngleAxis(Mathf.Lerp(m_startingAngle, deployAngle, t), Vector3.forward);

			if (t >= 1.0f)
			{
				SetState(State.Aiming);
			}
		}
		else
		{
			SetState(State.Disabled);
		}
	}

	private void UpdateAiming()
	{
		if (Player.Instance)
		{
			// Same ease-out over aimTime. For example, with aimTime 0.75 and a timer of 0.375,
			// progress is 0.5 and t = 0.75.
			float t = 1.0f - Mathf.Min(1.0f, m_stateTimer / aimTime);
			t = 1.0f - (t * t);

			// Determine target position.
			Vector3 targetPos = GetTargetPos();
			Vector3 toTarget = targetPos - pivot.position;

			// Vector3.Angle is unsigned (0 to 180), so the aim angle is measured from +x and then
			// kept within [minLaunchAngle, maxLaunchAngle].
			float finalAngle = Mathf.Clamp(Vector3.Angle(Vector3.right, toTarget), this.minLaunchAngle, this.maxLaunchAngle);

			this.pivot.rotation = Quaternion.AngleAxis(Mathf.Lerp(m_startingAngle, finalAngle, t), Vector3.forward);

			if (t >= 1.0f)
			{
				this.launchEffects.SetActive(true);

				SetState(State.Following);
			}
		}
		else
		{
			SetState(State.Disabled);
		}
	}

	private void UpdateFollowing()
	{
		if (Player.Instance)
		{
			Vector3 targetPos = GetTargetPos();
			Vector3 toTarget = targetPos - this.projectile.transform.position;

			float distance = toTarget.magnitude;
			// The step is capped at the remaining distance, so the projectile never overshoots the
			// predicted target in a single step.
			float moveDistance = Mathf.Min(distance, this.launchSpeed * Time.deltaTime);

			this.projectile.transform.position += (distance > 0.0f ? moveDistance / distance : 0.0f) * toTarget;

			// The distance was measured before this step's move, so mounting happens on the step
			// after the projectile comes within mountRadius.
			if (distance <= mountRadius)
			{
				Mount();
			}
			else
			{
				// The target direction rotated 90 degrees counter-clockwise; it is passed as the
				// up vector for the projectile's orientation.
				Vector3 tangent = new Vector3(-toTarget.y, toTarget.x);

				projectile.transform.rotation = GeometryUtils.QuaternionFromUp(tangent.normalized);
			}
		}
		else
		{
			// If the player is gone mid-flight, a fizzle effect is spawned on the projectile, and
			// the launcher then disables itself.
			TransformUtils.Instantiate(this.fizzleEffectPrefab, this.projectile.transform, false);

			projectile.SetActive(false);

			SetState(State.Disabled);
		}
	}

	private void SetState(State state)
	{
		m_state = state;
		// Resetting the timer here is what lets each state measure its own elapsed time.
		m_stateTimer = 0.0f;
	}

	private void Awake()
	{
		m_initialProjectilePosition = this.projectile.transform.localPosition;
		m_initialProjectileRotation = this.projectile.transform.localRotation;

		m_startingAngle = this.pivot.transform.eulerAngles.z;

		m_initialised = true;
	}

	private void OnEnable()
	{
		if (m_initialised)
		{
			this.pivot.rotation = Quaternion.AngleAxis(m_startingAngle, Vector3.forward);

			this.projectile.transform.localPosition = m_initialProjectilePosition;
			this.projectile.transform.localRotation = m_initialProjectileRotation;

			projectile.SetActive(true);

			this.ignitionEffects.SetActive(false);
			this.launchEffects.SetActive(false);

			SetState(State.Idle);
		}
	}

	private void FixedUpdate()
	{
		// In FixedUpdate, Time.deltaTime returns the fixed timestep. Disabled has no case, so the
		// launcher stays inert until OnEnable resets it.
		m_stateTimer += Time.deltaTime;

		switch (m_state)
		{
			case State.Idle:
				UpdateIdle();
				break;
			case State.Deploying:
				UpdateDeploying();
				break;
			case State.Aiming:
				UpdateAiming();
				break;
			case State.Following:
				UpdateFollowing();
				break;
		}
	}
}
