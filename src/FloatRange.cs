/*
 * A serializable min and max pair that interpolates, picks random values, clamps, tests inclusive
 * membership and normalizes values by wrapping Mathf and Random.
 */
using UnityEngine;

[System.Serializable]
//! This class represents a minimum and maximum range of float values.
public class FloatRange
{
	public float min;
	public float max;

	public FloatRange()
	{
		min = 0.0f;
		max = 0.0f;
	}

	public FloatRange(float min, float max)
	{
		this.min = min;
		this.max = max;
	}

	// Linearly interpolates t between min and max based on the normalized 
	// t parameter(0-1).
	public float GetValue(float t)
	{
		return Mathf.Lerp(min, max, t);
	}

	// Returns a random value between min and max.
	public float GetRandomValue()
	{
		return Random.Range(min, max);
	}

	// Clamps the value to this range.
	public float Clamp(float value)
	{
		return Mathf.Clamp(value, min, max);
	}

	// Determines if the value is contained in this range. Both the min
	// and max value are considered to be in the range.
	public bool IsInRange(float value)
	{
		return value >= min && value <= max;
	}

	// Normalizes the value.
	public float GetNormalisedValue(float value)
	{
		// Maps min to 0 and max to 1 and clamps the rest: with min 10 and max 20, 15 gives 0.5 and
		// 25 gives 1.
		return Mathf.InverseLerp(min, max, value);
	}
}
