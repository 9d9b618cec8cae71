// The game services' jobs and the rules that need a running game, played from the start: the
// game-services buttons on scripts (host/), the rest in-process through the start's own scene
// builders, where a player taps the items at the screen points of the live objects.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static HostRun;

public class ServicesTests : IDisposable {
	readonly StringWriter console = new StringWriter();
	readonly TextWriter oldConsole = Console.Out;
	readonly string oldData = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");

	public ServicesTests() {
		EngineHost.Reset();
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", HostRun.NewDataFolder());
		GameServices.Logout(); // the phone's service outlives the scenes of one process
		DataTransfer.UnsetBool("showStats");
		typeof(SoundManager).GetField("shuttingDown", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false); // set as a SoundManager is destroyed
		Console.SetOut(console);
	}

	public void Dispose() {
		EngineHost.Reset();
		GameServices.Logout();
		Console.SetOut(oldConsole);
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", oldData);
	}

	// the sign-in and achievements buttons, on the start's scripts

	[Fact]
	public void TheSignInButtonSignsInOffersToSignOutAndStaysOffWhenTheDeviceIsOffline() {
		string online = Play("tap googlePlus\ntap googlePlus\nalert Sign out\ntap googlePlus\n");
		Assert.Contains("GameServiceManager: Login successful", After(online, "tap googlePlus", 1));
		Assert.Contains("[alert] Sign out: Do you want to sign out of the game service? [Sign out] [Cancel]", After(online, "tap googlePlus", 2));
		Assert.Contains("Try logging out", After(online, "alert Sign out", 1));
		Assert.Contains("Login successful", After(online, "tap googlePlus", 3)); // signed out: it signs in again
		string offline = Play("tap googlePlus\ntap googlePlus\n", new Dictionary<string, string> { { "GAME_SERVICES_OFFLINE", "1" } });
		Assert.Contains("Login failed..:the device is offline", After(offline, "tap googlePlus", 1));
		Assert.Contains("Try logging in", After(offline, "tap googlePlus", 2)); // still off: no sign-out dialog
		Assert.DoesNotContain("[alert]", offline);
		Assert.DoesNotContain("Login successful", offline);
	}

	[Fact]
	public void TheAchievementsButtonSignedOutAsksToSignInThenOpensThemAndSignedInOpensThemAtOnce() {
		string output = Play("tap achievements\nalert Sign in\ntap achievements\n");
		Assert.Contains("[alert] Sign in needed: Sign in to the game service to see your achievements. [Sign in] [Not now]", After(output, "tap achievements", 1));
		Assert.DoesNotContain("[game services]", After(output, "tap achievements", 1));
		string signIn = After(output, "alert Sign in", 1);
		Assert.Contains("Login successful", signIn);
		Assert.Contains("[game services] show achievements", signIn);
		string again = After(output, "tap achievements", 2);
		Assert.Contains("[game services] show achievements", again);
		Assert.DoesNotContain("[alert]", again);
	}

	// achievements, scores, zen mode and waves, in-process

	[Fact]
	public void SignedInThePlayAndStatsAchievementsAndTheScoresReachTheService() {
		Start();
		Renderer icon = GameObject.Find("googlePlusIcon").GetComponent<Renderer>();
		Assert.Equal(0.3f, icon.material.color.a, 3);
		Tap("googlePlus");
		Assert.Equal(1f, icon.material.color.a, 3); // the button shows signed in
		Tap("start");
		Wait(80); // the first item waits; a minute passes with none finished
		Assert.Single(Lines(), "[game services] unlock gpgs.pacifist at 100%");
		var player = new Player();
		Until(player, () => Text("Timer")?.StartsWith("20:") == true, 30 * 60 * 25);
		string[] played = Lines();
		foreach (string id in new[] { "5mins", "10mins", "20mins", "pointslow", "pointsmed", "pointshigh", "50targets", "100targets", "500targets" }) {
			Assert.Contains("[game services] unlock gpgs." + id + " at 100%", played);
		}
		EndGame();
		string[] stats = Lines().Skip(played.Length).ToArray();
		int kills = Number("killDisplay"), points = Number("scoreDisplay"), streak = Number("streakDisplay");
		Assert.True(kills > 0 && streak >= 500);
		Assert.Equal(new[] { "unlock gpgs.firstgame at 100%", "increment gpgs.10games by 1", "increment gpgs.100games by 1",
			"increment gpgs.50lives by " + kills, "increment gpgs.500lives by " + kills, "increment gpgs.5000lives by " + kills,
			"score " + kills + " to gpgs.kills", "score " + points + " to gpgs.points", "score " + streak + " to gpgs.streak" },
			stats.Where(l => l.StartsWith("[game services] ")).Select(l => l.Substring(16)));
		// a game whose items are finished earns no pacifist
		Tap("start");
		Until(new Player(), () => Text("Timer") == "1:20", 30 * 120);
		Assert.Single(Lines(), "[game services] unlock gpgs.pacifist at 100%");
	}

	[Fact]
	public void OnGameCenterAnIncrementalAchievementIsUnlockedWithItsPercentageAndOneWithoutAMaximumIsRefused() {
		Start(RuntimePlatform.IPhonePlayer);
		GameObject.Find("AchievementManager").GetComponent<AchievementManager>().achievements
			.First(a => a.gameServiceId == "gc.100games").maxIncrementIfAny = 0; // as a prefab missing the value
		Tap("googlePlus");
		for (int game = 0; game < 2; game++) {
			Tap("start");
			Wait(12);
			EndGame();
		}
		string[] lines = Lines();
		Assert.Equal(new[] { "[game services] unlock gc.10games at 10%", "[game services] unlock gc.10games at 20%" }, lines.Where(l => l.Contains("gc.10games")));
		Assert.DoesNotContain(lines, l => l.Contains("gc.100games"));
		Assert.Contains("[game services] unlock gc.firstgame at 100%", lines); // a one-time one is complete
		Assert.Equal(2, lines.Count(l => l == "[warning] maxIncrementIfAny is 0, but it seems that this is an incremental achievement"));
	}

	[Fact]
	public void AZenGameKeepsTheMastersColourAndShowsTheZenImagesAndANormalGameAdvancesItAgain() {
		Start();
		var intros = new List<(string master, string pupil, Color colour, int index)>();
		foreach (string mode in new[] { null, "modeNext", "modePrev" }) {
			if (mode != null) {
				Tap(mode);
			}
			Tap("start");
			Wait(2);
			Material master = GameObject.Find("MasterImage").GetComponent<Renderer>().material;
			intros.Add((master.name, GameObject.Find("PupilImage").GetComponent<Renderer>().material.name, master.color, PlayerStateManager.Get().currentMasterColorIndex));
			Wait(10);
			EndGame();
		}
		Assert.Matches("^intro_master_(male|female)(\\(Clone\\))?$", intros[0].master);
		Assert.Matches("^intro_master_(male|female)_zen(\\(Clone\\))?$", intros[1].master);
		Assert.Matches("^intro_pupil_(male|female)_zen(\\(Clone\\))?$", intros[1].pupil);
		Assert.Matches("^intro_pupil_(male|female)(\\(Clone\\))?$", intros[2].pupil);
		Assert.Equal((intros[0].colour, intros[0].index), (intros[1].colour, intros[1].index));
		Assert.Equal((intros[0].index + 4) % 9, intros[2].index);
		Assert.NotEqual(intros[0].colour, intros[2].colour);
	}

	[Fact]
	public void TheSecondWavesRatingCountsOnlyItsItemsWhichScoreWithWaveNumberTwo() {
		Start();
		UnityEngine.Random.seed = 1;
		Tap("start");
		var player = new Player { late = true }; // the first wave's touchlets scored low
		Until(player, () => Text("WaveNumber") == "Wave 1", 30 * 600);
		string firstRating = Text("WaveRatingName");
		player.late = false;
		Until(player, () => !GameObject.Find("ItemScore(Clone)"), 30 * 20); // the first wave's last score has gone
		player.parts = 0;
		Until(player, () => player.parts > 0, 30 * 20);
		int multiplier = Text("MultiplierValue") == "" ? 1 : int.Parse(Text("MultiplierValue"));
		Until(player, () => GameObject.Find("ItemScore(Clone)"), 30 * 20);
		// at once: the most points, 10 a part, times (1 + wave number) / 2, times the multiplier
		Assert.Equal(10 * (1 + 2) / 2 * player.parts * multiplier, Number("ItemScore(Clone)"));
		Until(player, () => Text("WaveNumber") == "Wave 2", 30 * 600);
		Assert.NotEqual("Perfect", firstRating);
		Assert.Equal("Perfect", Text("WaveRatingName"));
	}

	[Fact]
	public void AMoveletIsTracedWhereItIsShownUnderAHudCameraAwayFromTheOrigin() {
		Start();
		UnityEngine.Random.seed = 2; // the first item is a movelet
		Tap("start");
		for (int i = 0; i < 90 && !GameObject.Find("Hud Camera"); i++) {
			EngineHost.Frame();
		}
		GameObject.Find("Hud Camera").transform.position = new Vector3(3, 2, 0);
		var player = new Player();
		Until(player, () => player.parts > 0, 30 * 30);
		Assert.Equal(1, player.movelets);
		Until(player, () => GameObject.Find("ItemScore(Clone)"), 30 * 5); // it scored
	}

	static string Play(string script, IDictionary<string, string> environment = null) {
		string output = HostRun.Play(script, null, "en_US.UTF-8", environment);
		Assert.DoesNotContain("[error]", output);
		return output;
	}

	string[] Lines() {
		string log = console.ToString();
		Assert.DoesNotContain("[error]", log);
		return log.Split('\n');
	}

	/// The start, as host/Program.cs does it: the scene builders, then the menu.
	static void Start(RuntimePlatform platform = RuntimePlatform.Android) {
		Application.platform = platform;
		Program.RegisterScenes();
		Application.LoadLevel(Levels.MENU);
		Wait(0.1f);
	}

	static void Wait(float seconds) {
		for (int i = 0; i < seconds * 30; i++) {
			EngineHost.Frame();
		}
	}

	/// Touches the active object name at its screen point, as the start's `tap` does.
	static void Tap(string name) {
		GameObject target = GameObject.Find(name);
		Assert.True(target, "nothing active named " + name);
		Vector2 point = InputManager.Get().castFromCam.WorldToScreenPoint(target.transform.position);
		EngineHost.Touch(TouchPhase.Began, point);
		EngineHost.Frame();
		EngineHost.Touch(TouchPhase.Ended, point);
		EngineHost.Frame();
	}

	/// Pause, then quit: the game ends as by a death and the menu shows its stats.
	static void EndGame() {
		Tap("pause");
		Tap("quit");
		Wait(5);
	}

	static void Until(Player player, Func<bool> done, int frames) {
		for (int i = 0; i < frames && !done(); i++) {
			player.Step();
		}
		Assert.True(done(), "not reached in " + frames / 30 + " s");
	}

	static int Number(string name) {
		return int.Parse(Text(name), System.Globalization.NumberStyles.Number);
	}

	static string Text(string name) {
		GameObject go = GameObject.Find(name);
		return go ? go.GetComponent<TextMesh>().text : null;
	}

	/// A player of the game's items: each frame it touches what the HUD camera shows, a hitable
	/// touchlet at once (or, late, when most of its time is gone) and a movelet from its start point
	/// along its lines.
	class Player {
		public bool late;
		public int parts, movelets;
		readonly Queue<(TouchPhase phase, Vector3 at)> touches = new Queue<(TouchPhase, Vector3)>();
		readonly Dictionary<Touchlet, int> seen = new Dictionary<Touchlet, int>(), due = new Dictionary<Touchlet, int>();
		int frame;

		public void Step() {
			frame++;
			GameObject hudObject = GameObject.Find("Hud Camera");
			if (hudObject && touches.Count == 0) {
				Plan(hudObject);
			}
			if (hudObject && touches.Count > 0) {
				var touch = touches.Dequeue();
				EngineHost.Touch(touch.phase, hudObject.GetComponent<Camera>().WorldToScreenPoint(touch.at));
			}
			EngineHost.Frame();
		}

		void Plan(GameObject hud) {
			foreach (Movelet movelet in hud.GetComponentsInChildren<Movelet>()) {
				if (movelet.state == Movelet.State.Hitable) {
					LineRenderer[] lines = hud.GetComponentsInChildren<LineRenderer>();
					Vector3 hudPlace = hud.transform.position; // the movelet's points are in the HUD camera's space
					Vector2 point = movelet.GetStartPoint();
					touches.Enqueue((TouchPhase.Began, hudPlace + (Vector3)point));
					for (int i = 0; i < 8 && point != (Vector2)movelet.GetEndPoint(); i++) {
						LineRenderer line = lines.First(l => Vector2.Distance(l.positions[0], point) < 0.01f);
						point = line.positions[1];
						touches.Enqueue((TouchPhase.Moved, hudPlace + (Vector3)point));
						parts++;
					}
					touches.Enqueue((TouchPhase.Ended, hudPlace + (Vector3)point));
					movelets++;
					return;
				}
			}
			foreach (Touchlet touchlet in hud.GetComponentsInChildren<Touchlet>()) {
				if (touchlet.currentState != Touchlet.State.Hitable) {
					seen.Remove(touchlet);
					due.Remove(touchlet);
					continue;
				}
				if (!seen.ContainsKey(touchlet)) {
					seen[touchlet] = frame;
				}
				if (!touchlet.renderer.enabled && !due.ContainsKey(touchlet)) {
					due[touchlet] = seen[touchlet] + (int)(1.7f * (frame - seen[touchlet])); // it blinks for the second half of its time
				}
				int at;
				// a game's first item waits for the first touch and never blinks
				if (!late || due.TryGetValue(touchlet, out at) && frame >= at || frame - seen[touchlet] > 300) {
					seen.Remove(touchlet);
					due.Remove(touchlet);
					touches.Enqueue((TouchPhase.Began, touchlet.transform.position));
					parts++;
					return;
				}
			}
		}
	}
}
