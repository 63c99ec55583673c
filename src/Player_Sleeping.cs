/*
 * A sleeping skier counts down after each enable, then sets its wake animation flag; when damaged,
 * it is swapped for the default player prefab, launched with a kick and a break-out effect.
 */
using UnityEngine;

public class Player_Sleeping : Player_Skier
{
  public ModelRenderer playerModel;
  public GameObject breakOutEffect;
  private float m_wakeTimer;
  public float delayBeforeWake = 2f;
  public float breakOutKickForwardSpeed = 20f;
  public float breakOutKickUpSpeed = 3f;

  protected override bool HandleDamageCollision(Player.DamageFlags damageFlags)
  {
    if (!enabled)
      return false;

    // Replace this player with the default player prefab at the same position
    Player playerPrefab = Mission.Instance.GetDefaultPlayerPrefab();
    Vector2 vel = breakOutKickForwardSpeed * transform.right + breakOutKickUpSpeed * transform.up;
    Vector3 dir = vel.normalized;
    // Rotating the kick direction 90° sets the new player's up across the launch path; defaults
    // give dir ≈ (0.989, 0.148), lookDir ≈ (-0.148, 0.989).
    Vector3 lookDir = new Vector3(-dir.y, dir.x, 0);
    Quaternion rot = GeometryUtils.QuaternionFromUp(lookDir);
    Vector3 position = transform.position;
    // The current velocity is added only after the rotation is derived, so it changes speed but
    // not orientation.
    vel = vel + Actor.Velocity;

    Player player = PlayerManager.ReplacePlayer(this, playerPrefab, position, rot, vel, FlamePowerup.Level.None);
    player.LiftInput = 1;
    Instantiate(breakOutEffect, position, rot);
    return true;
  }

  protected override void OnEnable()
  {
    base.OnEnable();
    m_wakeTimer = delayBeforeWake;
  }

  protected override void FixedUpdate()
  {
    base.FixedUpdate();
    if (IsDisabling)
      return;
    // Once the timer reaches zero it stops counting, so the wake flag is set once per enable.
    if (m_wakeTimer > 0)
    {
      m_wakeTimer -= Time.deltaTime;
      if (m_wakeTimer <= 0)
      {
        // WAKE UP!
        playerModel.SetBool("sleep_wake", true);
      }
    }
  }
}
