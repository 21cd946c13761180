// Stands in for the Unity engine: Time, a simulated clock (each frame is 1/60 s unscaled, 1/60 × timeScale scaled).
namespace UnityEngine {
	public static class Time {
		internal static double now, unscaledNow, fixedNow;
		internal static float delta;
		internal static bool inFixed;

		/// <summary>In FixedUpdate, the fixed step and the fixed clock, as in Unity.</summary>
		public static float deltaTime => inFixed ? fixedDeltaTime : delta;
		public static float time => (float)(inFixed ? fixedNow : now);
		public static float unscaledTime => (float)unscaledNow;
		public static float realtimeSinceStartup => (float)unscaledNow;
		public static float timeScale { get; set; } = 1;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; internal set; }

		internal static void Reset() {
			now = unscaledNow = fixedNow = 0;
			delta = 0;
			inFixed = false;
			timeScale = 1;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
		}
	}
}
