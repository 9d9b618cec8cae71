// Stand-in for the engine's Screen: the device's screen size in pixels, set by the start.
namespace UnityEngine {
	public static class Screen {
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
	}
}
