using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Enemies can use this component to identify themselves as a destroyables
/// by an automatic way, e.g. a Threat or an obstacle.
/// </summary>
public class ThreatDestroyable : MonoBehaviour
{
	// Destroyable instances.
	private static List<ThreatDestroyable> s_freeInstances = new List<ThreatDestroyable>();
	private static List<ThreatDestroyable> s_boundInstances = new List<ThreatDestroyable>();
	
	public static List<ThreatDestroyable> FreeInstances { get { return s_freeInstances; } }
	public static List<ThreatDestroyable> BoundInstances { get { return s_boundInstances; } }
	
	// --------------------------------------------------------------
	// Publics
	// --------------------------------------------------------------

	public bool allowTornadoLift = true;
	public bool allowTornadoShake;
	public bool allowLavaBurn;

	/// The alternative target transform would instead be the one transformed when
	/// being interacted by the Threat.
	public Transform target;

	// Position of this destroyable.
	public Vector3 TargetPos { get { return transform.position; } }

	// --------------------------------------------------------------
	// Methods
	// --------------------------------------------------------------

	public Actor Actor { get { return m_actor; } }

	/// <summary>
	/// Moves the destroyable from the free list to the bound list and stops its AI and actor;
	/// repeated calls do nothing.
	/// </summary>
	public void ContainByThreat(bool disablePhysics)
	{
		if(m_isContainedByThreat)
			return;

		if(m_ai)
			m_ai.enabled = false;

		if(m_actor)
		{
			m_actor.enabled = false;
			if(m_actor.model)
				m_actor.model.SetBool("flail", true);
		}
		// Physics only stops when asked, so the caller decides if the body keeps simulating.
		if(disablePhysics && m_rigidBody)
			m_rigidBody.simulated = false;

		s_freeInstances.Remove(this);
		s_boundInstances.Add(this);
		m_isContainedByThreat = true;
	}

	/// Despawns this destroyable.
	public void Despawn()
	{
		// With a target, only the target is hidden; a player without a target is never pooled.
		if(target)
			target.gameObject.SetActive(false);
		else if(!GetComponent<Player>())
			Pool.Despawn(gameObject);
	}

	// --------------------------------------------------------------
	// Unity
	// --------------------------------------------------------------

	private void Awake()
	{
		m_ai = GetComponent<AI>();
		m_actor = GetComponent<Actor>();
		m_rigidBody = GetComponent<Rigidbody2D>();
		
		if(target)
		{
			// Captured once so each OnEnable can put the target back where it started.
			m_initialPosition = target.localPosition;
			m_initialRotation = target.localRotation;
		}
	}

	private void OnEnable()
	{
		if(m_ai)
			m_ai.enabled = true;
		if(m_actor)
			m_actor.enabled = true;
		if(m_rigidBody)
			m_rigidBody.simulated = true;

		// Every enable registers as free; OnDisable removes it from whichever list it is in.
		s_freeInstances.Add(this);
		m_isContainedByThreat = false;

		if(target)
		{
			target.localPosition = m_initialPosition;
			target.localRotation = m_initialRotation;

			target.gameObject.SetActive(true);
		}
	}

	private void OnDisable()
	{
		// The flag picks the list, so it must stay in step with ContainByThreat's list moves.
		if(m_isContainedByThreat)
			s_boundInstances.Remove(this);
		else
			s_freeInstances.Remove(this);
	}

	private AI m_ai; // The AI Component.
	private Actor m_actor; // The Actor Component.
	private Rigidbody2D m_rigidBody; // The Rigidbody2D Component.
	private Vector3 m_initialPosition; // Initial local position of the target.
	private Quaternion m_initialRotation; // Initial local rotation of the target.
	private bool m_isContainedByThreat = false;
}
