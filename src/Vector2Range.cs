/*
 * A serializable min and max pair of Vector2 values, per component: interpolates, picks random
 * values and clamps, as FloatRange does for floats.
 */
using UnityEngine;

[System.Serializable]
public class Vector2Range
{
	public Vector2 min;
	public Vector2 max;

	public Vector2Range()
	{
		min = Vector2.zero;
		max = Vector2.zero;
	}

	public Vector2Range(Vector2 min, Vector2 max)
	{
		this.min = min;
		this.max = max;
	}

	public Vector2Range(float minX, float minY, float maxX, float maxY)
	{
		min = new Vector2(minX, minY);
		max = new Vector2(maxX, maxY);
	}

	// Linearly interpolates each component between min and max by the normalized t (0-1).
	public Vector2 GetValue(float t)
	{
		return Vector2.Lerp(min, max, t);
	}

	// Returns a value with each component picked at random between min and max.
	public Vector2 GetRandomValue()
	{
		return new Vector2(Random.Range(min.x, max.x), Random.Range(min.y, max.y));
	}

	// Clamps each component of the value to this range.
	public Vector2 Clamp(Vector2 value)
	{
		return new Vector2(Mathf.Clamp(value.x, min.x, max.x), Mathf.Clamp(value.y, min.y, max.y));
	}
}
