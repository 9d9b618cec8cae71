// The start: does the engine's part for the game, as a scene file would. It registers a builder
// for each scene, loads the menu, runs the frame loop and plays the device from a script of
// commands (see README.md).
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Starts the game on an Android screen of 1280 by 720 pixels and steps two frames so the menu is
/// loaded and started. It then reads one command per line, from the file named by the first
/// argument or else from standard input, until the input ends or the game quits. Run turns each
/// command into touches, key presses, focus changes or alert presses on EngineHost, and steps
/// frames so the game sees them. A bad number, an unknown touch phase or a touch with too few
/// fields is printed as an error, and the script goes on.
/// </summary>
public static class Program {

	const int FramesPerSecond = 30;

	public static int Main(string[] args) {
		Application.platform = RuntimePlatform.Android;
		Screen.width = 1280;
		Screen.height = 720;
		RegisterScenes();
		// LoadLevel only marks the level as pending; nothing is built until a frame ends, which is
		// why two frames follow.
		Application.LoadLevel(Levels.MENU);
		EngineHost.Frame(); // loads the menu
		EngineHost.Frame(); // the menu's first frame: its Start calls

		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		string line;
		// Stops at the end of the input, or as soon as the game has quit through the quit command
		// or the game's own call to Application.Quit.
		while (!EngineHost.HasQuit && (line = input.ReadLine()) != null) {
			line = line.Trim();
			if (line.Length > 0 && line[0] != '#') {
				Console.WriteLine("> " + line);
				// Only parse and argument errors are caught here; any other exception ends the
				// program.
				try {
					Run(line);
				} catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException || e is IndexOutOfRangeException) {
					Console.WriteLine("could not run " + line + ": " + e.Message);
				}
			}
		}
		// Quitting outside a frame happens at once, so OnApplicationQuit still reaches the scripts
		// when a script ends without quit.
		if (!EngineHost.HasQuit) {
			Application.Quit();
		}
		return 0;
	}

	/// A builder for each scene of Levels; each builds the managers first, unless a scene did before.
	public static void RegisterScenes() {
		EngineHost.RegisterScene(Levels.MENU, () => { Managers.BuildOnce(); MenuScene.Build(); });
		// GAME and ZEN share one builder and differ only in the flag given to GameScene.Build.
		EngineHost.RegisterScene(Levels.GAME, () => { Managers.BuildOnce(); GameScene.Build(false); });
		EngineHost.RegisterScene(Levels.ZEN, () => { Managers.BuildOnce(); GameScene.Build(true); });
	}

	static void Run(string line) {
		// Splits only at the first space, so a tap target's name may contain spaces: "touch began
		// 640 360" gives "touch" and "began 640 360".
		string[] parts = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		string argument = parts.Length > 1 ? parts[1].Trim() : "";
		switch (parts[0]) {
			case "wait":
				// Seconds become frames: "wait 0.5" gives 15 frames, and "wait 0.01" rounds 0.3
				// down to no frame at all.
				Frames(Mathf.RoundToInt(Number(argument) * FramesPerSecond));
				break;
			case "tap":
				Tap(argument);
				break;
			case "touch":
				string[] touch = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				// Needs a phase, x and y in screen pixels; fewer fields throw
				// IndexOutOfRangeException, which Main reports.
				EngineHost.Touch(Phase(touch[0]), new Vector2(Number(touch[1]), Number(touch[2])));
				EngineHost.Frame();
				break;
			case "back":
				EngineHost.PressKey(KeyCode.Escape);
				EngineHost.Frame();
				break;
			case "alert":
				// Runs the alert's handlers at once, with no frame stepped.
				if (!EtceteraAndroid.PressAlertButton(argument)) {
					Console.WriteLine("no open alert with the button " + argument);
				}
				break;
			case "pause":
				EngineHost.Focus(false);
				break;
			case "resume":
				EngineHost.Focus(true);
				break;
			case "seed":
				UnityEngine.Random.seed = int.Parse(argument, CultureInfo.InvariantCulture);
				break;
			case "show":
				Show();
				break;
			case "quit":
				Application.Quit();
				break;
			default:
				Console.WriteLine("unknown command: " + line);
				break;
		}
	}

	static void Frames(int count) {
		for (int i = 0; i < count && !EngineHost.HasQuit; i++) {
			EngineHost.Frame();
		}
	}

	static float Number(string text) {
		// Uses the invariant culture, so "0.5" parses the same whatever the machine's culture is.
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	static TouchPhase Phase(string name) {
		switch (name) {
			case "began": return TouchPhase.Began;
			case "moved": return TouchPhase.Moved;
			case "stationary": return TouchPhase.Stationary;
			case "ended": return TouchPhase.Ended;
		}
		throw new ArgumentException("touch phase: " + name);
	}

	/// The camera that the InputManager casts touches from: taps and the screen points of show.
	static Camera TouchCamera() {
		InputManager inputManager = InputManager.Get();
		// Falls back to Camera.main when there is no InputManager or it has no cast camera.
		return inputManager && inputManager.castFromCam ? inputManager.castFromCam : Camera.main;
	}

	static Vector2 ScreenPoint(Vector3 world) {
		return TouchCamera().WorldToScreenPoint(world);
	}

	static void Tap(string name) {
		GameObject target = GameObject.Find(name);
		if (!target) {
			Console.WriteLine("nothing active named " + name);
			return;
		}
		// A tap is Began and then Ended at the object's screen point, each in a frame of its own.
		Vector2 point = ScreenPoint(target.transform.position);
		EngineHost.Touch(TouchPhase.Began, point);
		EngineHost.Frame();
		EngineHost.Touch(TouchPhase.Ended, point);
		EngineHost.Frame();
	}

	static string Point(Vector2 point) {
		// Rounds to whole pixels: (640.4, 359.6) prints as "(640, 360)".
		return string.Format(CultureInfo.InvariantCulture, "({0:0}, {1:0})", point.x, point.y);
	}

	static void Show() {
		Console.WriteLine("== screen ==");
		foreach (GameObject go in GameObject.all.ToArray()) {
			// Skips destroyed objects and any that are not active in the hierarchy.
			if (!go || !go.activeInHierarchy) {
				continue;
			}
			Vector2 point = ScreenPoint(go.transform.position);
			TextMesh text = go.GetComponent<TextMesh>();
			if (text) {
				Console.WriteLine("text " + go.name + " \"" + text.text + "\" at " + Point(point));
			}
			ITouchAware touchable = go.GetComponent<ITouchAware>();
			if (touchable && touchable.enabled) {
				Console.WriteLine("touchable " + go.name + " at " + Point(point));
			}
			LineRenderer lineRenderer = go.GetComponent<LineRenderer>();
			if (lineRenderer && lineRenderer.enabled) {
				foreach (Vector3 position in lineRenderer.positions) {
					// Local points are scaled, rotated and then moved by the object's position: a
					// point (1,0,0) with world scale 2 on an object at (0,1,0) gives (2,1,0).
					Vector3 world = lineRenderer.useWorldSpace ? position
						: go.transform.position + go.transform.rotation * Vector3.Scale(position, go.transform.WorldScale);
					Console.WriteLine("line " + go.name + " point at " + Point(ScreenPoint(world)));
				}
			}
		}
		Console.WriteLine("== end ==");
	}
}
