// Engine stand-in: simulated time; the engine advances it one frame (1/30 s) at a time.
namespace UnityEngine
{
	public static class Time
	{
		static float unscaled;
		internal static float levelLoadTime;
		public static float timeScale { get; set; } = 1f;
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		/// <summary>
		/// Sum of simulated frames, not wall-clock time as in Unity; it stays fixed within a frame.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaled; } }
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime { get; internal set; }
		public static int frameCount { get; private set; }

		internal static void Advance(float frame)
		{
			frameCount++;
			unscaledDeltaTime = frame;
			unscaled += frame;
			deltaTime = frame * timeScale;
			time += deltaTime;
		}
		internal static void ResetClock()
		{
			unscaled = time = fixedTime = deltaTime = unscaledDeltaTime = levelLoadTime = 0f;
			timeScale = 1f;
		}
	}
}
