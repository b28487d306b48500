// Stand-in for UnityEngine's Time: simulated, deterministic game time. Only the frame loop of EngineHost
// advances it (no wall clock); timeScale scales time/deltaTime, the unscaled and realtime values run on.
namespace UnityEngine
{
	public static class Time
	{
		internal static double timeD, unscaledD;
		static float _timeScale = 1f;

		public static float time { get { return (float)timeD; } }
		public static float fixedTime { get { return (float)timeD; } }
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float unscaledTime { get { return (float)unscaledD; } }
		public static float realtimeSinceStartup { get { return (float)unscaledD; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; internal set; }

		public static float timeScale
		{
			get { return _timeScale; }
			set { _timeScale = value < 0f ? 0f : value; }
		}

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			unscaledD += dt;
			deltaTime = dt * _timeScale;
			timeD += deltaTime;
		}

		internal static void Reset()
		{
			timeD = unscaledD = 0;
			deltaTime = unscaledDeltaTime = 0f;
			frameCount = 0;
			_timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
