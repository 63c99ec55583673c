/*
 * Hangs on a Rope at a fixed fraction of its width: AttachToRope stores the rope and fraction and
 * places the object at once, and Rope then calls OnRopeUpdate each LateUpdate to resample the
 * position and, if rotateWithRope is set, the rope's local slope. DetachFromRope acts only when a
 * detach effect or replacement exists, spawning them and returning this object to the pool.
 */
using UnityEngine;

public class RopeAttachment : MonoBehaviour
{
    public Transform hangingNode;
    public Animation anim;

    public GameObject detachEffect;
	public GameObject detachReplacementPrefab;

	Rope m_rope;
	float m_xPercent;

	public bool rotateWithRope = true;
	public float attachmentRadius = 0.5f;

	/// <summary>
	/// Rope only tests weights against attachments for which this is true.
	/// </summary>
	public bool CanDetach
	{
		get
		{
			return detachEffect != null || detachReplacementPrefab != null;
		}
	}

	public float AttachmentRadius
	{
		get
		{
			return attachmentRadius;
		}
	}

	public void AttachToRope(Rope rope, float xPercent)
	{
		m_rope = rope;
		m_xPercent = xPercent;

		OnRopeUpdate();
	}

	public void DetachFromRope()
	{
		if(CanDetach == true)
		{
			if(detachEffect)
			    Pool.Spawn(detachEffect, transform.position, transform.rotation);
			
			if(detachReplacementPrefab)
			    Pool.Spawn(detachReplacementPrefab, transform.position, Quaternion.identity);

            Pool.Despawn(gameObject);
		}
	}

	public void OnRopeUpdate()
	{
	    if (m_rope)
	    {
	        transform.position = m_rope.CalculateAttachmentPosition(m_xPercent);

	        if (rotateWithRope)
	        {
	            transform.rotation = m_rope.CalculateAttachmentRotation(m_xPercent, attachmentRadius);

	            // Keep the hanging part upright
	            if (hangingNode)
	            {
	                // Restores the hanging node to world identity after the parent tilts.
	                hangingNode.rotation = Quaternion.identity;
	            }
	        }
	    }
	}

    void OnEnable()
    {
    
    }

    void OnDisable()
    {
        // Cleared so a pooled instance stops following its old rope.
        m_rope = null;
    }

    /// <summary>
    /// The magenta span shows the ±attachmentRadius window Rope uses to detect a weight; the blue
    /// and cyan lines are 3-unit vertical guides.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(transform.position, 0.05f);
        Gizmos.DrawLine(transform.position, transform.position + new Vector3(0, 3));


        Gizmos.color = Color.magenta;
        Gizmos.DrawWireSphere(transform.position + new Vector3(attachmentRadius, 0), 0.05f);
        Gizmos.DrawWireSphere(transform.position + new Vector3(-attachmentRadius, 0), 0.05f);
        Gizmos.DrawLine(transform.position + new Vector3(-attachmentRadius, 0), transform.position + new Vector3(attachmentRadius, 0));

        Gizmos.color = Color.cyan;
        Gizmos.DrawLine(transform.position + new Vector3(attachmentRadius, 0), transform.position + new Vector3(attachmentRadius, 3));
        Gizmos.DrawLine(transform.position + new Vector3(-attachmentRadius, 0), transform.position + new Vector3(-attachmentRadius, 3));
    }
}
