/*
 * Pushes flyers upward while they stay in this 3D trigger. The push fades with horizontal distance
 * from the centre and with height above the centre, both measured against the collider's bounds as
 * read in Start.
 */
using UnityEngine;

public class Updraft : MonoBehaviour
{
	public float speed = 10.0f;

	private float m_height = 1.0f;
	private float m_halfWidth = 1.0f;

	void Start()
	{
		m_height = GetComponent<Collider>().bounds.size.y;
		m_halfWidth = GetComponent<Collider>().bounds.size.x / 2.0f;
	}

	void OnTriggerStay(Collider collider)
	{
		Actor_Flyer flyer = collider.GetComponent<Actor_Flyer>();

		if (flyer)
		{
			Vector3 delta = collider.transform.position - transform.position;
			// The product of the two falloffs is capped at 1, which matters for points below
			// centre. For example, halfWidth 2, height 10 and delta (1, 0) give 0.5 × 1 = 0.5, so
			// a speed of 10 becomes 5.
			float multiplier = Mathf.Min(1.0f, (1.0f - Mathf.Abs(delta.x) / m_halfWidth) * (1.0f - delta.y / m_height));

			flyer.SetUpdraftSpeed(speed * multiplier);
		}
	}
}
