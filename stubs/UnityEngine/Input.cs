// Stand-in for the engine's Input: the device's touch screen (finger 0) and keys, set by the start for
// one frame at a time; the mouse is emulated from finger 0 as on a phone.
using System.Collections.Generic;

namespace UnityEngine {
	public struct Touch {
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input {
		static Touch[] current = new Touch[0];
		static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static Touch? nextTouch;
		static HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();
		static Vector3 mouse;

		public static Touch[] touches { get { return (Touch[])current.Clone(); } }

		public static int touchCount { get { return current.Length; } }

		public static Vector3 mousePosition { get { return mouse; } }

		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

		public static bool GetMouseButton(int button) {
			return button == 0 && current.Length > 0 && current[0].phase != TouchPhase.Ended && current[0].phase != TouchPhase.Canceled;
		}

		public static bool GetMouseButtonDown(int button) {
			return button == 0 && current.Length > 0 && current[0].phase == TouchPhase.Began;
		}

		public static bool GetMouseButtonUp(int button) {
			return button == 0 && current.Length > 0 && (current[0].phase == TouchPhase.Ended || current[0].phase == TouchPhase.Canceled);
		}

		/// <summary>
		/// Only one touch, finger 0, is kept for the next frame, and a later call before BeginFrame
		/// replaces it; the engine instead reports every finger on the screen.
		/// </summary>
		internal static void SetTouch(TouchPhase phase, Vector2 position) {
			nextTouch = new Touch { fingerId = 0, position = position, phase = phase };
		}

		internal static void PressKey(KeyCode key) { nextKeys.Add(key); }

		internal static void BeginFrame() {
			current = nextTouch.HasValue ? new[] { nextTouch.Value } : new Touch[0];
			if (nextTouch.HasValue)
				mouse = new Vector3(nextTouch.Value.position.x, nextTouch.Value.position.y, 0f);
			nextTouch = null;
			keysDown = nextKeys;
			nextKeys = new HashSet<KeyCode>();
		}

		internal static void EndFrame() {
			current = new Touch[0];
			keysDown.Clear();
		}

		internal static void Reset() {
			EndFrame();
			nextTouch = null;
			nextKeys.Clear();
			mouse = new Vector3(0f, 0f, 0f);
		}
	}
}
