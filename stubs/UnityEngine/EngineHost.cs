// The engine stand-in's frame loop and scene loading; the start's and the tests' handle on the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public static class EngineHost {
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static bool inFrame, quitPending, quit;
		internal static int frameCount;
		internal static bool building;
		internal static string pendingLevel;

		public static bool HasQuit { get { return quit; } }

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		public static void Touch(TouchPhase phase, Vector2 screenPosition) { Input.SetTouch(phase, screenPosition); }

		public static void PressKey(KeyCode key) { Input.PressKey(key); }

		// One frame: time, pending Starts, Updates, coroutines, due destroys, a pending level load or quit.
		public static void Frame() {
			frameCount++;
			inFrame = true;
			Time.Advance();
			Input.BeginFrame();
			try {
				MonoBehaviour[] behaviours = MonoBehaviour.all.ToArray();
				foreach (MonoBehaviour mb in behaviours)
					if (mb.isOn && !mb.started) {
						mb.started = true;
						mb.Message("Start", null);
					}
				// Only Start and Update are sent by the frame; FixedUpdate and LateUpdate, which
				// Unity also sends, never run here.
				foreach (MonoBehaviour mb in behaviours)
					if (mb.isOn && mb.started)
						mb.Message("Update", null);
				Coroutine.ResumeAll();
				Object.DestroyDue();
				if (pendingLevel != null) {
					string level = pendingLevel;
					pendingLevel = null;
					LoadNow(level);
				}
			} finally {
				inFrame = false;
				Input.EndFrame();
			}
			if (quitPending)
				QuitNow();
		}

		static void LoadNow(string level) {
			if (!scenes.TryGetValue(level, out Action build)) {
				Debug.LogError("Level '" + level + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject go in GameObject.all.ToArray())
				if (go && go.transform.parent == null && !go.keep)
					Object.DestroyNow(go);
			building = true;
			try {
				build();
			} finally {
				building = false;
			}
			foreach (GameObject go in GameObject.all.ToArray())
				if (go.activeInHierarchy)
					go.Wake();
		}

		public static void Focus(bool hasFocus) {
			// Only OnApplicationPause is sent here, with the opposite of hasFocus; Unity also
			// sends OnApplicationFocus.
			foreach (MonoBehaviour mb in MonoBehaviour.all.ToArray())
				if (mb.awoken && mb.gameObject.activeInHierarchy)
					mb.Message("OnApplicationPause", !hasFocus);
		}

		// Application.Quit: at the end of the frame when called during one, else at once.
		internal static void Quit() {
			if (inFrame)
				quitPending = true;
			else
				QuitNow();
		}

		static void QuitNow() {
			quitPending = false;
			pendingLevel = null;
			foreach (MonoBehaviour mb in MonoBehaviour.all.ToArray())
				if (mb.awoken && !mb.destroyed)
					mb.Message("OnApplicationQuit", null);
			DestroyAll();
			quit = true;
		}

		static void DestroyAll() {
			foreach (GameObject go in GameObject.all.ToArray())
				if (go && go.transform.parent == null)
					Object.DestroyNow(go);
			Object.ForgetDueDestroys();
			Coroutine.StopAll();
		}

		// For tests: a fresh engine.
		public static void Reset() {
			DestroyAll();
			scenes.Clear();
			pendingLevel = null;
			quitPending = quit = inFrame = building = false;
			frameCount = 0;
			Input.Reset();
			Time.Reset();
			Screen.width = 1280;
			Screen.height = 720;
			Application.platform = RuntimePlatform.Android;
		}
	}
}
