/*
 * A place on a mount or follower where one Attachment sits. Attach seats a pooled copy of the
 * attachment prefab here, replacing any occupant; Detach despawns the occupant.
 */
using UnityEngine;

public class AttachmentSeat : MonoBehaviour
{
	/// <summary>
	/// The attachment category this seat takes; empty takes any.
	/// </summary>
	public string category;

	private Attachment m_occupant;

	public Attachment Occupant { get { return m_occupant; } }

	public bool Accepts(Attachment attachment)
	{
		return string.IsNullOrEmpty(category) || category == attachment.category;
	}

	public void Attach(Attachment prefab)
	{
		Detach();
		m_occupant = Pool.Spawn(prefab, transform.position, transform.rotation);
		m_occupant.transform.parent = transform;
	}

	public void Detach()
	{
		if (m_occupant)
		{
			Pool.Despawn(m_occupant.gameObject);
			m_occupant = null;
		}
	}
}
