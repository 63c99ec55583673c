/*
 * Base for NPCs that sit at a fraction xPercent along a Rope. AssignRope stores the rope and
 * fraction, subscribes OnPlayerHitRope to the rope's PlayerHitRope event, and places the NPC at
 * once. OnRopeUpdate moves it only when the rope's LastModifiedTime differs from the last applied
 * value, and OnDisable unsubscribes and drops the rope.
 */
using UnityEngine;
using System;

public class RopeNPC : MonoBehaviour
{
	/// <summary>
	/// Static event shared by all NPCs and raised by subclasses, for example when a bird enters its
	/// Fly state.
	/// </summary>
	public static Action PlayerInteracted;

	public bool IsAttachedToRope { get; protected set; }

	public bool rotateWithRope = true;
	public float npcRadius = 0.5f;

	private Rope m_rope;
	private float m_xPercent;
	private float m_lastModifiedTime;

	public void AssignRope (Rope rope, float xPercent)
	{
		m_rope = rope;
		m_xPercent = xPercent;

		IsAttachedToRope = true;
		// Resetting to 0 makes the OnRopeUpdate call below place the NPC, unless the rope's
		// LastModifiedTime is also 0.
		m_lastModifiedTime = 0;

		m_rope.PlayerHitRope += OnPlayerHitRope;

		OnRopeUpdate ();
	}

	/// <summary>
	/// Empty hook that subclasses override to react when the player hits the rope.
	/// </summary>
	public virtual void OnPlayerHitRope ()
	{
	}

	public void OnRopeUpdate ()
	{
		if (m_rope && IsAttachedToRope && m_rope.LastModifiedTime != m_lastModifiedTime)
		{
			transform.position = m_rope.CalculateAttachmentPosition (m_xPercent);

			if (rotateWithRope)
			{
				transform.rotation = m_rope.CalculateAttachmentRotation (m_xPercent, npcRadius);
			}

			m_lastModifiedTime = m_rope.LastModifiedTime;
		}
	}

    protected virtual void OnEnable()
    {

    }

	protected virtual void OnDisable ()
	{
		if (m_rope)
		{
			m_rope.PlayerHitRope -= OnPlayerHitRope;
			m_rope = null;
		}
	}

	protected virtual void OnDrawGizmos ()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere (transform.position, npcRadius);
	}
}
