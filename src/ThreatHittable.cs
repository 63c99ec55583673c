/*
 * Each fixed step, until it is hit, this checks whether the threat contains the offset point in
 * world space. When it does, every Hazard in this object's children gets OnHit(true) once.
 * OnEnable re-arms it.
 */
using UnityEngine;

public class ThreatHittable : MonoBehaviour
{
	public Vector3 offset = new Vector3(0.0f, 0.0f);

	bool isHit = false;

	public void FixedUpdate()
	{
		if (!isHit)
		{
			// offset is local, so it moves and rotates with this object.
			Vector3 pos = transform.TransformPoint(offset);
			if (Threat.Instance && Threat.Instance.Contains(pos))
			{
				Hazard[] hazards = gameObject.GetComponentsInChildren<Hazard>();
				foreach (Hazard hazard in hazards)
				{
					hazard.OnHit(true);
				}
				isHit = true;
			}
		}
	}

	void OnEnable()
	{
		isHit = false;
	}
}
