// Stand-in for the engine's Resources: text files (TextAsset) and placeholder materials (.mat) from the
// Resources folder beside the build; anything else is null.
using System;
using System.IO;

namespace UnityEngine {
	public class TextAsset : Object {
		public string text { get; internal set; }
	}

	public static class Resources {
		public static Object Load(string path) {
			string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string dir = Path.GetDirectoryName(full), file = Path.GetFileName(full);
			if (!Directory.Exists(dir))
				return null;
			foreach (string found in Directory.GetFiles(dir, file + ".*")) {
				if (Path.GetFileNameWithoutExtension(found) != file)
					continue;
				if (Path.GetExtension(found) == ".mat")
					return new Material { name = file };
				return new TextAsset { name = file, text = File.ReadAllText(found) };
			}
			return null;
		}
	}
}
