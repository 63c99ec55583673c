/*
 * Burns each actor that stays in contact with this collider for contactTimeBeforeBurn seconds.
 * Each actor is tracked once in a list on enter and dropped on exit. FixedUpdate burns due actors
 * once and removes them, and also drops entries whose actor has been destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Collider2D))]
public class BurnTrigger : CollisionHandler
{
	public float contactTimeBeforeBurn = 0.05f;
	
	class CollidingActor {
		public float collisionStartTime;
		public Actor actor;
		public bool hasBurned;
	}
	
	List<CollidingActor> m_collidingActors = new List<CollidingActor>();
	
	public override void CollisionEnter(Actor actor, Actor.ContactInfo contactInfo)
	{
		base.CollisionEnter(actor, contactInfo);
		
		// An actor already being tracked keeps its original start time.
		if (m_collidingActors.Find(a => a.actor == actor) == null) {
			CollidingActor collidingActor = new CollidingActor();
			collidingActor.collisionStartTime = Time.time;
			collidingActor.actor = actor;
			collidingActor.hasBurned = false;
			
			m_collidingActors.Add(collidingActor);
		}
	}
	
	public override void CollisionExit(Actor actor, Actor.ContactInfo contactInfo)
	{
		base.CollisionExit(actor, contactInfo);
		
		m_collidingActors.RemoveAll(a => a.actor == actor);
	}
	
	public void FixedUpdate()
	{
		float time = Time.time;
		
		// The index only advances when nothing is removed, because RemoveAt shifts the later
		// entries down into slot i.
		for (int i = 0; i < m_collidingActors.Count; ) {
			bool shouldRemove = false;
			if (!m_collidingActors[i].actor) {
				shouldRemove = true;
			}
			
			if (!m_collidingActors[i].hasBurned &&
			    time >= m_collidingActors[i].collisionStartTime + contactTimeBeforeBurn) {
				if (m_collidingActors[i].actor) {
					m_collidingActors[i].actor.Burn();
				}
				m_collidingActors[i].hasBurned = true;
				shouldRemove = true;
			}
			
			if (shouldRemove) {
				m_collidingActors.RemoveAt(i);
			} else {
				++i;
			}
		}
	}
}
