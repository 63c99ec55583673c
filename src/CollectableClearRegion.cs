/*
 * A box in which CollectableManager lays no collectables; it registers itself while enabled.
 */
using UnityEngine;

public class CollectableClearRegion : MonoBehaviour
{
	public Vector3 size = new Vector3(20f, 20f, 1f);

	public Bounds WorldBounds
	{
		get
		{
			return new Bounds(transform.position, Vector3.Scale(size, transform.lossyScale));
		}
	}

	private void OnEnable()
	{
		if (CollectableManager.Instance)
		{
			CollectableManager.Instance.AddClearRegion(this);
		}
	}

	private void OnDisable()
	{
		if (CollectableManager.Instance)
		{
			CollectableManager.Instance.RemoveClearRegion(this);
		}
	}
}
