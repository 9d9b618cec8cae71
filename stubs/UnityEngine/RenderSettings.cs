// Stand-in for the engine's scene render settings (ambient light, fog, sky). Nothing is drawn;
// they only hold their values.
namespace UnityEngine {
	public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

	public static class RenderSettings {
		public static Color ambientLight;
		public static bool fog;
		public static Color fogColor;
		public static FogMode fogMode = FogMode.ExponentialSquared;
		public static float fogDensity;
		public static float fogStartDistance;
		public static float fogEndDistance;
		public static Material skybox;
	}
}
