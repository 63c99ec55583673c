/*
 * A serializable min and max pair of Vector3 values, per component: interpolates and picks random
 * values, as FloatRange does for floats.
 */
using UnityEngine;

[System.Serializable]
public class Vector3Range
{
	public Vector3 min;
	public Vector3 max;

	public Vector3Range()
	{
		min = Vector3.zero;
		max = Vector3.zero;
	}

	public Vector3Range(Vector3 min, Vector3 max)
	{
		this.min = min;
		this.max = max;
	}

	public Vector3Range(float minX, float minY, float minZ, float maxX, float maxY, float maxZ)
	{
		min = new Vector3(minX, minY, minZ);
		max = new Vector3(maxX, maxY, maxZ);
	}

	// Linearly interpolates each component between min and max by the normalized t (0-1).
	public Vector3 GetValue(float t)
	{
		return Vector3.Lerp(min, max, t);
	}

	// Returns a value with each component picked at random between min and max.
	public Vector3 GetRandomValue()
	{
		return new Vector3(Random.Range(min.x, max.x), Random.Range(min.y, max.y), Random.Range(min.z, max.z));
	}

	// Writes a random value into the given vector.
	public void GetRandomValue(ref Vector3 value)
	{
		value = GetRandomValue();
	}
}
