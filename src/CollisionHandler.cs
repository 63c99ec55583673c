/*
 * Decides what an actor's contact with this object's collider does. CollisionTest may refuse a
 * contact (the actor passes through); a refused contact stops collisions between the actor and
 * this object until the actor leaves the trigger made from the collider's shape, which reaches
 * this handler through a CollisionHandlerTrigger. Subclasses react to enter, stay and exit.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollisionHandler : MonoBehaviour
{
	public string category;

	private List<Actor> m_ignoredActors = new List<Actor>();
	private GameObject m_trigger;

	/// <summary>
	/// Whether Awake builds the pass-through trigger; handlers that build their collider later
	/// call CreateTrigger themselves.
	/// </summary>
	protected virtual bool CreateTriggerOnAwake
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// False lets the actor pass through this contact.
	/// </summary>
	public virtual bool CollisionTest(Actor actor, Actor.ContactInfo contactInfo)
	{
		return true;
	}

	public virtual void CollisionEnter(Actor actor, Actor.ContactInfo contactInfo)
	{
	}

	public virtual void CollisionStay(Actor actor, Actor.ContactInfo contactInfo)
	{
	}

	public virtual void CollisionExit(Actor actor, Actor.ContactInfo contactInfo)
	{
	}

	public virtual void CollisionIgnore(Actor actor, Actor.ContactInfo contactInfo)
	{
		actor.IgnoreCollision(contactInfo.collider, true);
		if (!m_ignoredActors.Contains(actor))
		{
			m_ignoredActors.Add(actor);
		}
	}

	public virtual void TriggerEnter(Actor actor)
	{
	}

	/// <summary>
	/// An actor that passed through collides with this object again once it has left it.
	/// </summary>
	public virtual void TriggerExit(Actor actor)
	{
		if (m_ignoredActors.Remove(actor))
		{
			foreach (Collider2D collider in GetComponents<Collider2D>())
			{
				actor.IgnoreCollision(collider, false);
			}
		}
	}

	/// <summary>
	/// Builds (or rebuilds) a trigger child with the shape of this object's collider.
	/// </summary>
	protected void CreateTrigger()
	{
		if (m_trigger)
		{
			Destroy(m_trigger);
		}
		m_trigger = new GameObject(name + "_Trigger");
		m_trigger.layer = gameObject.layer;
		m_trigger.transform.parent = transform;
		m_trigger.transform.localPosition = Vector3.zero;
		m_trigger.transform.localRotation = Quaternion.identity;
		m_trigger.transform.localScale = Vector3.one;
		Collider2D source = GetComponent<Collider2D>();
		Collider2D trigger = null;
		if (source is EdgeCollider2D)
		{
			EdgeCollider2D edge = m_trigger.AddComponent<EdgeCollider2D>();
			edge.points = ((EdgeCollider2D)source).points;
			trigger = edge;
		}
		else if (source is BoxCollider2D)
		{
			BoxCollider2D box = m_trigger.AddComponent<BoxCollider2D>();
			box.size = ((BoxCollider2D)source).size;
			box.offset = source.offset;
			trigger = box;
		}
		else if (source is CircleCollider2D)
		{
			CircleCollider2D circle = m_trigger.AddComponent<CircleCollider2D>();
			circle.radius = ((CircleCollider2D)source).radius;
			circle.offset = source.offset;
			trigger = circle;
		}
		if (trigger)
		{
			trigger.isTrigger = true;
		}
		m_trigger.AddComponent<CollisionHandlerTrigger>().handler = this;
	}

	protected virtual void Awake()
	{
		if (CreateTriggerOnAwake)
		{
			CreateTrigger();
		}
	}
}
