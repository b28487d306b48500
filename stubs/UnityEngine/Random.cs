// Stand-in for UnityEngine's Random: System.Random behind the engine's calls. Range(int, int) excludes max,
// Range(float, float) includes both ends. InitState fixes the sequence (host- and test-facing).
namespace UnityEngine
{
	public static class Random
	{
		static System.Random _rng = new System.Random();

		// Host/test-facing: restart the sequence from a seed.
		public static void InitState(int seed) { _rng = new System.Random(seed); }

		public static float value { get { return (float)_rng.NextDouble(); } }

		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			return _rng.Next(min, max);
		}

		public static float Range(float min, float max)
		{
			// Scales [0, 1] so that max itself can come out.
			double t = _rng.Next(0, 0x1000001) / (double)0x1000000;
			return (float)(min + (max - min) * t);
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (v.sqrMagnitude <= 1f) return v;
				}
			}
		}
	}
}
