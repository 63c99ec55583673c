/*
 * An object a SplineObjectSpawner places along a spline: how often it comes up in the spawner's
 * bag, the gap before it, whether it turns to the spline, and a Despawned event raised when the
 * pool takes it back.
 */
using System;
using UnityEngine;

public class SplineObject : MonoBehaviour
{
	public int occurances = 1;
	public FloatRange separation = new FloatRange(5f, 10f);
	public bool matchSplineRotation = true;

	public Action<SplineObject> Despawned;

	private void OnDespawn()
	{
		if (Despawned != null)
		{
			Despawned(this);
		}
	}
}
