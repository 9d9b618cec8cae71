// Stand-in for the engine's Application: level loading, quitting, the platform (set by the start),
// the data folder and OpenURL (prints the address, a stand-in for the browser).
using System;
using System.IO;

namespace UnityEngine {
	public static class Application {
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

		public static bool isPlaying { get { return true; } }

		public static string persistentDataPath {
			get {
				string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-stand-in");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void LoadLevel(string name) { EngineHost.pendingLevel = name; }

		public static void Quit() { EngineHost.Quit(); }

		public static void OpenURL(string url) { Console.WriteLine("[url] " + url); }
	}
}
