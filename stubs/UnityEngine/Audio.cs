// Stand-in for the engine's sound: an AudioClip is a blank placeholder with a name and a length;
// an AudioSource "plays" it by printing "[sound] <clip name>" to the console, the stand-in for the
// speaker, and counts as playing until the clip's length of real time has passed, unless it loops.
using System;

namespace UnityEngine {
	public class AudioClip : Object {
		float clipLength;

		public AudioClip(string name, float length) {
			this.name = name;
			clipLength = length;
		}

		/// <summary>Length in seconds.</summary>
		public float length { get { return clipLength; } }
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop;
		public float pitch = 1f;
		[SerializeField] float volumeLevel = 1f;
		bool playing;
		float startTime;

		/// <summary>Kept within 0..1.</summary>
		public float volume {
			get { return volumeLevel; }
			set { volumeLevel = Mathf.Clamp01(value); }
		}

		public bool isPlaying {
			get { return playing && clip != null && (loop || Time.unscaledTime - startTime < clip.length); }
		}

		public void Play() {
			if (clip == null)
				return;
			Console.WriteLine("[sound] " + clip.name);
			playing = true;
			startTime = Time.unscaledTime;
		}

		public void Stop() { playing = false; }
	}
}
