// Stand-in for the engine's Time: a fixed 1/30 s of real time a frame; deltaTime and time follow timeScale.
namespace UnityEngine {
	public static class Time {
		const double Step = 1.0 / 30.0;
		static double scaledNow, unscaledNow;
		static float delta;

		public static float timeScale = 1f;

		public static float deltaTime { get { return delta; } }

		public static float time { get { return (float)scaledNow; } }

		internal static float unscaledTime { get { return (float)unscaledNow; } }

		internal static double exactTime { get { return scaledNow; } }

		internal static void Advance() {
			unscaledNow += Step;
			delta = (float)(Step * timeScale);
			scaledNow += Step * timeScale;
		}

		internal static void Reset() {
			scaledNow = unscaledNow = 0;
			delta = 0f;
			timeScale = 1f;
		}
	}
}
