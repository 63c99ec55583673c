/*
 * Seeded blocks of random numbers, so a run can be generated again the same way. InitialSeed is
 * the seed a run starts from (kept by the restart screen to replay the run). BeginSeed switches
 * the shared generator to a block's own seed; EndSeed gives the seed that continues the block's
 * sequence next time and puts the shared generator back on its own sequence.
 */
using System.Collections.Generic;
using UnityEngine;

public static class RandomUtils
{
	public static int InitialSeed;

	private static Stack<int> s_outerSeeds = new Stack<int>();

	/// <param name="owner">The object whose generation the block seeds.</param>
	public static void BeginSeed(int seed, GameObject owner)
	{
		s_outerSeeds.Push(Random.Range(int.MinValue, int.MaxValue));
		Random.InitState(seed);
	}

	public static int EndSeed()
	{
		int nextSeed = Random.Range(int.MinValue, int.MaxValue);
		if (s_outerSeeds.Count > 0)
			Random.InitState(s_outerSeeds.Pop());
		return nextSeed;
	}
}
