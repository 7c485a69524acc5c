// Stand-in for UnityEngine.Time (the Unity engine is not rebuilt): game time advances by the host's
// EngineHost.Step calls; realtimeSinceStartup is the wall clock since start (or the stepped unscaled
// time when EngineHost.RealtimeFromSteps is set).
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		static readonly Stopwatch s_clock = Stopwatch.StartNew();
		static float s_timeScale = 1f;

		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float fixedTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		internal static float s_levelLoadTime;

		public static float timeScale
		{
			get { return s_timeScale; }
			set { s_timeScale = value < 0f ? 0f : value; }
		}

		public static float timeSinceLevelLoad
		{
			get { return time - s_levelLoadTime; }
		}

		public static float realtimeSinceStartup
		{
			get { return EngineHost.RealtimeFromSteps ? unscaledTime : (float)s_clock.Elapsed.TotalSeconds; }
		}

		internal static void Reset()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = fixedTime = 0f;
			frameCount = 0;
			s_timeScale = 1f;
			s_levelLoadTime = 0f;
			s_clock.Restart();
		}
	}
}
