// Stand-in for UnityEngine.Time (Unity engine): frame time, scaled by timeScale, advanced by Engine.Frame.
namespace UnityEngine
{
	public class Time
	{
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		/// <summary>Real seconds since the start: the sum of the frames' real durations.</summary>
		public static float realtimeSinceStartup { get; private set; }
		public static float timeScale { get; set; }

		static Time() { Reset(); }

		internal static void Reset()
		{
			deltaTime = time = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
			timeScale = 1f;
		}

		internal static void Advance(float realDelta)
		{
			unscaledDeltaTime = realDelta;
			unscaledTime += realDelta;
			realtimeSinceStartup += realDelta;
			deltaTime = realDelta * timeScale;
			time += deltaTime;
		}
	}
}
