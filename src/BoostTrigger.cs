/*
 * Ignites the current player at a set flame level while a player stays in contact with this
 * collider. Contact must first last contactTimeBeforeBoost, and later boosts come no faster than
 * timeBetweenBoosts, each one raising Boosted. The enter and exit callbacks only set a flag and a
 * start time, and FixedUpdate does the timing. Player removal, enabling and disabling all clear
 * the flag.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(Collider2D))]
public class BoostTrigger : CollisionHandler
{
	[Header("Boost Trigger")]
	public FlamePowerup.Level ignitionLevel = FlamePowerup.Level.Yellow;
	public float contactTimeBeforeBoost = 0.05f;
	public float timeBetweenBoosts = 0.5f;
	
	bool m_isPlayerColliding;
	float m_collisionStartTime;
	float m_lastBoostTime;
	
	public static Action Boosted;
	
	public override void CollisionEnter(Actor actor, Actor.ContactInfo contactInfo)
	{
		base.CollisionEnter(actor, contactInfo);
		
		Player player = actor.GetComponent<Player>();
		if (player) {
			m_isPlayerColliding = true;
			m_collisionStartTime = Time.time;
		}
	}
	
	public override void CollisionExit(Actor actor, Actor.ContactInfo contactInfo)
	{
		base.CollisionExit(actor, contactInfo);
		
		Player player = actor.GetComponent<Player>();
		if (player) {
			m_isPlayerColliding = false;
		}
	}
	
	protected virtual void OnEnable()
	{
		m_isPlayerColliding = false;
		m_collisionStartTime = 0f;
		m_lastBoostTime = 0f;
		PlayerManager.PlayerRemoved += OnPlayerRemoved;
	}
	
	protected virtual void OnDisable()
	{
		m_isPlayerColliding = false;
		m_collisionStartTime = 0f;
		m_lastBoostTime = 0f;
		PlayerManager.PlayerRemoved -= OnPlayerRemoved;
	}
	
	void OnPlayerRemoved(Player currentPlayer)
	{
		m_isPlayerColliding = false;
	}
	
	public void FixedUpdate()
	{
		if (m_isPlayerColliding && Player.Instance) {
			float time = Time.time;
			// With the defaults, contact starting at t=2.0 boosts at the first fixed step from
			// 2.05, then again from 2.55 while contact lasts.
			if (time >= m_collisionStartTime + contactTimeBeforeBoost &&
				time >= m_lastBoostTime + timeBetweenBoosts) {
				
				Player.Instance.Ignite(ignitionLevel);
				m_lastBoostTime = time;
				
				if (Boosted != null) {
					Boosted();
				}
			}
		}
	}
}
