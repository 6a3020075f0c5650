// Stand-in for the Unity engine (UnityEngine): Random (one seeded global generator). Only the members the project's code calls.
namespace UnityEngine
{
	public static class Random
	{
		static int s_Seed = System.Environment.TickCount;
		static System.Random s_Random = new System.Random(s_Seed);

		public static int seed
		{
			get { return s_Seed; }
			set { s_Seed = value; s_Random = new System.Random(value); }
		}

		// Both ends inclusive.
		public static float Range(float min, float max) { return min + (float)s_Random.NextDouble() * (max - min); }

		// max exclusive; with max < min the range is (max, min].
		public static int Range(int min, int max)
		{
			if (max == min) return min;
			if (max < min) return s_Random.Next(max + 1, min + 1);
			return s_Random.Next(min, max);
		}
	}
}
