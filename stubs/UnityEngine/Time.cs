// Stand-in for the Unity engine's Time (UnityEngine), written for this project: frame time that EngineLoop
// advances each frame (scaled by timeScale) and a simulated real-time clock, so runs are deterministic.
namespace UnityEngine
{
	public static class Time
	{
		static float m_timeScale = 1f;

		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }

		public static float timeScale
		{
			get { return m_timeScale; }
			set
			{
				if (value < 0f) { Debug.LogError("Time.timeScale is out of range. The value cannot be negative."); return; }
				m_timeScale = value;
			}
		}

		internal static void Advance(float unscaled)
		{
			unscaledDeltaTime = unscaled;
			realtimeSinceStartup += unscaled;
			deltaTime = unscaled * m_timeScale;
			time += deltaTime;
			frameCount++;
		}

		internal static void Reset()
		{
			time = 0f;
			deltaTime = 0f;
			unscaledDeltaTime = 0f;
			realtimeSinceStartup = 0f;
			frameCount = 0;
			m_timeScale = 1f;
		}
	}
}
