/*
 * Drives a pooled ghost that floats around a point set relative to the player, using a clamped
 * spring, and tilts with its sideways speed. It plays a haunt sound once, and after a random
 * lifetime it springs toward a high departure target while shrinking, then despawns itself.
 * Position and velocity are kept relative to the player, and changes in the player's velocity are
 * fed back as a kick. A static list tracks the enabled ghosts, and GhostSpawned and GhostHaunt let
 * other code react.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GhostBehaviour : MonoBehaviour
{
  public static System.Action<GhostBehaviour> GhostSpawned;
  public static System.Action<GhostBehaviour> GhostHaunt;

  private Vector3 m_hoverPosRelative;
  private Vector3 m_hoverTargetRelative;
  private float m_nextHoverTargetTime;
  private Vector3 m_velocity;
  private Vector2 m_previousPlayerVel;
  private float m_hauntSoundTime;

  private bool m_isDeparting;
  private float m_departureTime;
  private Vector3 m_departureTargetRelative;

  [Header("On Spawn")]
  public Vector3 startScale = new Vector3(0.01f, 0.01f, 0.01f);
  public float scaleDuration = 0.6f;
  public GoEaseType scaleEaseType = GoEaseType.BackOut;

  public Vector3 initialVelocity = new Vector3(100, 10, 0);

  [Header("During Lifetime")]
  public FloatRange hoverTargetDuration = new FloatRange(2f, 3f);
  public Vector3Range hoverTargetRange = new Vector3Range(new Vector3(-2, -4, 25f), new Vector3(25, 10, 40f));
  public float springConstant = 120;
  public float springDamping = 80;
  public float springMaxAccel = 40;
  public float springLateralBraking = 0.5f;
  public float playerVelocityFactor = 0.5f;
  [Header("Rotation")]
  public float rotationRange = 30f;
  public float rotationMaxVel = 20f;
  public float rotationSlerpFactor = 1f;

  [Header("End of Lifetime")]
  public FloatRange departAfterTime = new FloatRange(10f, 15f);
  public Vector3Range departureTargetRange = new Vector3Range(new Vector3(-5f, 100f, 25f), new Vector3(25, 100f, 40f));
  public float departureScaleDelay = 1f;
  public float departureScaleDuration = 1.5f;
  public GoEaseType departureScaleEaseType;
  public FloatRange hauntSoundDelay = new FloatRange(1f, 2.5f);

  [Header("Effects")]
  public GameObject initialEffect;
  public ParticleSystem[] particleEmitters;
  public RandomSoundEffect hauntSound;

  /// <summary>
  /// Added to in OnEnable and removed from in OnDisable, so it holds only currently enabled ghosts.
  /// </summary>
  private static List<GhostBehaviour> m_instances = new List<GhostBehaviour>();

  public static List<GhostBehaviour> Instances
  {
    get { return m_instances; }
  }

  private void SelectNextHoverTarget()
  {
    m_hoverTargetRelative = hoverTargetRange.GetRandomValue();
    // Targets are offsets from the player; with the defaults a new one is picked every 2 to 3
    // seconds.
    m_nextHoverTargetTime = Time.time + hoverTargetDuration.GetRandomValue();
  }

  private void BeginDeparture()
  {
    m_isDeparting = true;

    // Stops the spawn scale-up before starting the shrink, so two scale tweens never run together.
    Go.killAllTweensWithTarget(transform);
    // Shrinks to 0.01 after departureScaleDelay; on completion the ghost is returned to the pool,
    // which ends its lifetime.
    Go.to(transform, departureScaleDuration,
      new GoTweenConfig()
      .scale(0.01f, false)
      .setDelay(departureScaleDelay)
      .setEaseType(departureScaleEaseType)
      .onComplete(OnDepartureCompleted));

    // Stops new particles from being emitted; particles already alive play out.
    for (int i = 0; i < particleEmitters.Length; ++i)
      particleEmitters[i].enableEmission = false;
  }

  private void OnDepartureCompleted(AbstractGoTween tween)
  {
    Pool.Despawn(gameObject);
  }

  private void OnEnable()
  {
    m_instances.Add(this);
    transform.localScale = startScale;

    if (Player.Instance)
    {
      // Player-relative space: subtracting the player's velocity means the ghost starts moving at
      // initialVelocity in world space.
      m_hoverPosRelative = transform.position - Player.Instance.transform.position;
      Vector2 playerVel = Player.Instance.Actor.Velocity;
      m_velocity = initialVelocity - new Vector3(playerVel.x, playerVel.y);
      m_previousPlayerVel = playerVel;
    }
    else
    {
      m_hoverPosRelative = Vector3.zero;
      m_velocity = initialVelocity;
      m_previousPlayerVel = Vector3.zero;
    }
    SelectNextHoverTarget();

    m_isDeparting = false;
    m_departureTime = Time.time + departAfterTime.GetRandomValue();
    m_departureTargetRelative = departureTargetRange.GetRandomValue();

    m_hauntSoundTime = Time.time + hauntSoundDelay.GetRandomValue();

    // A zero-delay Invoke runs PostEnable after OnEnable instead of inside it; the CancelInvoke in
    // OnDisable drops it if the ghost is disabled first.
    Invoke("PostEnable", 0);
  }

  private void PostEnable()
  {
    Go.to(transform, scaleDuration,
      new GoTweenConfig()
      .scale(1, false)
      .setEaseType(scaleEaseType));

    for (int i = 0; i < particleEmitters.Length; ++i)
      particleEmitters[i].enableEmission = true;

    if (initialEffect)
    {
      Pool.Spawn(initialEffect, transform.position, transform.rotation);
    }

    if (GhostSpawned != null)
    {
      GhostSpawned(this);
    }
  }

  private void OnDisable()
  {
    m_instances.Remove(this);
    // Kills pending tweens and invokes, so a ghost reused from the pool does not keep scaling or
    // run a stale PostEnable.
    Go.killAllTweensWithTarget(transform);
    CancelInvoke();
  }

  private void Update()
  {
    float gameTime = Time.time;

    if (gameTime >= m_nextHoverTargetTime)
    {
      SelectNextHoverTarget();
    }
    if (!m_isDeparting && gameTime >= m_departureTime)
    {
      BeginDeparture();
    }

    Vector3 targetRelative = (m_isDeparting ? m_departureTargetRelative : m_hoverTargetRelative);
    // delta points from the target to the ghost, so dirAway faces outward and a negative accel
    // pulls inward.
    Vector3 delta = m_hoverPosRelative - targetRelative;
    float dist = delta.magnitude;
    if (dist > Mathf.Epsilon)
    {
      Vector3 dirAway = delta / dist;
      float speed = m_velocity.magnitude;
      // vDot is the cosine between velocity and the outward direction: positive when moving away,
      // negative when approaching.
      float vDot = speed > Mathf.Epsilon ? Vector3.Dot(m_velocity / speed, dirAway) : 0f;
      // Spring plus damping along the outward axis: dist 0.5 and speed 1 straight away (vDot 1)
      // give -120*0.5 - 80*1 = -140, clamped to -40.
      float accel = -springConstant * dist - springDamping * speed * vDot;
      accel = Mathf.Clamp(accel, -springMaxAccel, springMaxAccel);

      // Braking is full when the ghost moves sideways or toward the target (vDot ≤ 0) and zero
      // when it moves straight away.
      Vector3 lateral = (1f - Mathf.Clamp01(vDot)) * m_velocity;
      Vector3 playerVel = Vector3.zero;
      if (Player.Instance)
      {
        Vector2 playerVel2D = Player.Instance.Actor.Velocity;
        // Change in player velocity since last frame. It is subtracted without deltaTime because
        // it is a velocity change: a factor of 1 would leave the ghost's world velocity unaffected
        // by player acceleration, and 0.5 lets it follow half.
        playerVel = new Vector3(playerVel2D.x - m_previousPlayerVel.x, playerVel2D.y - m_previousPlayerVel.y);
        m_previousPlayerVel = playerVel2D;
      }

      m_velocity += ((accel * dirAway) - (lateral * springLateralBraking))*Time.deltaTime - playerVel*playerVelocityFactor;
    }

    m_hoverPosRelative += m_velocity * Time.deltaTime;
    if (Player.Instance)
    {
      // World position is rebuilt from the player's position each frame, so the ghost is carried
      // along with the player.
      transform.position = Player.Instance.transform.position + m_hoverPosRelative;

      // When the player is in a cave, departure time is pulled to now, so the ghost starts
      // departing on the next Update.
      if (gameTime < m_departureTime && Singleton<PhysicsManager>.Instance.IsPointInCave(Player.Instance.transform.position))
      {
        m_departureTime = gameTime;
      }
    }

    UpdateRotation();

    // Zero marks the sound as played, so it fires once per enable.
    if (m_hauntSoundTime > 0 && gameTime >= m_hauntSoundTime)
    {
      if (hauntSound)
        hauntSound.PlayRandomSound();
      m_hauntSoundTime = 0;

      if (GhostHaunt != null)
        GhostHaunt(this);
    }
  }

  private void UpdateRotation()
  {
    // Tilt about the view axis is proportional to horizontal velocity and saturates at
    // ±rotationRange: with the defaults, vx 10 gives 10/20*30 = 15 degrees.
    float targetRotation = Mathf.Clamp(m_velocity.x / rotationMaxVel, -1, 1) * rotationRange;
    Quaternion targetRot = Quaternion.AngleAxis(targetRotation, Vector3.forward);
    // Slerping by factor*deltaTime eases toward the tilt instead of snapping.
    transform.localRotation = Quaternion.Slerp(transform.localRotation, targetRot, rotationSlerpFactor * Time.deltaTime);
  }

  private void OnDrawGizmos()
  {
    if (Player.Instance)
    {
      Gizmos.color = (m_isDeparting ? Color.magenta : Color.cyan);

      Vector3 playerPos = Player.Instance.transform.position;
      Gizmos.DrawWireSphere(playerPos + m_hoverTargetRelative, 0.1f);
      Gizmos.DrawLine(playerPos + m_hoverPosRelative, playerPos + m_hoverTargetRelative);

      Gizmos.color = Color.green;
      Gizmos.DrawLine(transform.position, transform.position + m_velocity * 4);
    }
  }
}
