// Stand-in for Unity's UnityEngine.Time: frame time advanced by the engine driver.
namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1f;

		/// <summary>Scaled seconds since the start.</summary>
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		/// <summary>Unscaled seconds of the frames run so far.</summary>
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
	}
}
