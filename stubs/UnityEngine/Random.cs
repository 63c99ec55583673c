/*
 * Stand-in for UnityEngine.Random (the engine is not here): a seeded xorshift128 generator shared by the game.
 * Range(int, int) excludes max, Range(float, float) and value include both ends.
 */
using System;

namespace UnityEngine
{
	public static class Random
	{
		static int s_seed;
		static uint s_x, s_y, s_z, s_w;

		static Random()
		{
			InitState(Environment.TickCount);
		}

		/// <summary>The seed last given to the generator; setting it restarts the sequence.</summary>
		public static int seed
		{
			get { return s_seed; }
			set { InitState(value); }
		}

		public static void InitState(int seed)
		{
			unchecked
			{
				s_seed = seed;
				s_x = (uint)seed;
				s_y = s_x * 1812433253u + 1u;
				s_z = s_y * 1812433253u + 1u;
				s_w = s_z * 1812433253u + 1u;
			}
		}

		static uint Next()
		{
			unchecked
			{
				uint t = s_x ^ (s_x << 11);
				s_x = s_y; s_y = s_z; s_z = s_w;
				s_w = s_w ^ (s_w >> 19) ^ t ^ (t >> 8);
				return s_w;
			}
		}

		public static float value { get { return (Next() & 0x7FFFFFu) / 8388607f; } }

		public static float Range(float min, float max) { return min + (max - min) * value; }

		public static int Range(int min, int max)
		{
			if (min == max) return min;
			if (min < max) return min + (int)(Next() % (uint)(max - min));
			return min - (int)(Next() % (uint)(min - max));
		}

		[Obsolete("Use Random.Range instead")]
		public static float RandomRange(float min, float max) { return Range(min, max); }
	}
}
