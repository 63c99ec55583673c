/*
 * Serializable integer range whose max is inclusive.
 */
using UnityEngine;

[System.Serializable]
public class IntRange
{
	// Initialisation
	public IntRange()
	{
		min = 0;
		max = 0;
	}

	public IntRange(int min, int max)
	{
		this.min = min;
		this.max = max;
	}


	// Range
	public int min;
	public int max;

// Methods
	public int GetRandomValue()
	{
		// Adding one makes max reachable, so min 1 and max 3 pick 1, 2 or 3.
		return Random.Range (min, max + 1);  // Unity random range does not include max value.
	}

	public int Clamp(int value)
	{
		return Mathf.Clamp(value, min, max);
	}

	/// <summary>
	/// Clamps the value between 0 and 1 using Min and Max.
	/// </summary>
	public float GetNormalisedValue(int value)
	{
		// Linear position of value between min and max: with min 10 and max 20, value 15 gives 0.5
		// and value 25 gives 1.
		return Mathf.InverseLerp(min, max, value);
	}
}
