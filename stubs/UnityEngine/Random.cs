// Stand-in for the Unity engine: seedable xorshift128 random generator (same seed, same sequence).
using System;

namespace UnityEngine
{
	public static class Random
	{
		static uint s0, s1, s2, s3;

		static Random()
		{
			seed = Environment.TickCount;
		}

		// Reads back the generator's state, as the engine does: the seed last set until a number is drawn.
		public static int seed
		{
			get => (int)s0;
			set
			{
				s0 = (uint)value;
				s1 = s0 * 1812433253u + 1u;
				s2 = s1 * 1812433253u + 1u;
				s3 = s2 * 1812433253u + 1u;
			}
		}

		static uint Next()
		{
			uint t = s0 ^ (s0 << 11);
			s0 = s1;
			s1 = s2;
			s2 = s3;
			s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
			return s3;
		}

		// 0..1, both ends included.
		public static float value => (Next() & 0x7FFFFFu) / 8388607f;

		// min..max, both ends included.
		public static float Range(float min, float max) => min + (max - min) * value;

		// min..max-1; min when the range is empty.
		public static int Range(int min, int max)
		{
			if (min < max)
				return min + (int)(Next() % (uint)(max - min));
			if (min > max)
				return min - (int)(Next() % (uint)(min - max));
			return min;
		}
	}
}
