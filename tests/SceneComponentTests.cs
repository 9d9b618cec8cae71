// The scene components that no built scene places, each attached to an object as a scene author
// would and run on the engine stand-in with the platform, screen, settings or frames made for it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static HostRun;
using Random = UnityEngine.Random;
using Service = SettingsManager.GameService;
using Market = SettingsManager.Market;

/// <summary>
/// Each test starts from an empty engine and captures the console, where the components write lines
/// marked [error], [warning] and [sound] that the tests search.
/// </summary>
public class SceneComponentTests : IDisposable {
	/// <summary>
	/// Collects everything written to Console during a test; Lines and the sound checks read from
	/// it.
	/// </summary>
	readonly StringWriter console = new StringWriter();
	readonly TextWriter oldConsole = Console.Out;

	public SceneComponentTests() {
		EngineHost.Reset();
		// the sound manager of an earlier test in this process was destroyed as at a quit
		typeof(SoundManager).GetField("shuttingDown", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		Console.SetOut(console);
	}

	public void Dispose() {
		EngineHost.Reset();
		// Put back so later tests in the process write to the real console.
		Console.SetOut(oldConsole);
	}

	// A controller handed to a SceneControllerLoader, as a scene author would.
	class TitleController : SceneController {
		public int updates;
		void Update() { updates++; }
	}

	[Fact]
	public void ATransitionSequenceRunsEveryTransitionSideBySideBothWays() {
		// Both faders go from white to black and back, each at its own duration, and
		// onTransitionDone reports the end, A or B, that was reached.
		ColorTransition quick = Fader("quick", 0.2f), slow = Fader("slow", 0.6f);
		var ended = new List<string>();
		quick.onTransitionDone += item => ended.Add("quick " + item);
		slow.onTransitionDone += item => ended.Add("slow " + item);
		var sequence = new GameObject("sequence").AddComponent<AbstractTransitionSequence>();
		sequence.transitions = new AbstractTransition[] { quick, slow };

		// Both transitions start together, so the slow one is still mid-way when the quick one is
		// done.
		sequence.TransitFromAToB();
		Frames(12); // 0.4 s: the quick one has ended, the slow one is under way
		Assert.Equal(Color.black, quick.renderer.material.color);
		Assert.InRange(slow.renderer.material.color.r, 0.1f, 0.9f);
		Frames(12);
		Assert.Equal(Color.black, slow.renderer.material.color);
		sequence.TransitFromBToA();
		Frames(24);
		Assert.Equal((Color.white, Color.white), (quick.renderer.material.color, slow.renderer.material.color));
		// Each fader reports reaching B and then A, the quick one first each way.
		Assert.Equal(new[] { "quick B", "slow B", "quick A", "slow A" }, ended);
	}

	[Fact]
	public void ASceneControllerLoaderAddsAFreshControllerOfTheAssignedTypeAndFailsWithoutOne() {
		TitleController assigned = null;
		GameObject loader = null, bare = null;
		Load(() => {
			var prefabs = new GameObject("prefabs");
			// An inactive parent keeps the assigned controller from ever updating, like a prefab,
			// so its count stays 0.
			prefabs.SetActive(false);
			assigned = Child(prefabs.transform, "controller").gameObject.AddComponent<TitleController>();
			loader = new GameObject("loader");
			loader.AddComponent<SceneControllerLoader>().sceneController = assigned;
			bare = new GameObject("bare");
			bare.AddComponent<SceneControllerLoader>();
		});
		Frames(3);
		TitleController added = loader.GetComponent<TitleController>();
		// The loader adds a new component of the same type to its own object instead of using the
		// assigned instance.
		Assert.True(added != null && added != assigned);
		Assert.Equal((2, 0), (added.updates, assigned.updates)); // it runs from the frame after the loader's Start
		Assert.Null(bare.GetComponent<SceneController>());
		// The bare loader adds nothing and logs this error.
		Assert.Contains("Scene Controller is not set!", Lines("[error]"));
	}

	[Fact]
	public void AMaterialSelectorShowsTheDoubleSizeMaterialFrom1600PixelsWideAndRemovesItself() {
		// The selector loads materials from Resources by path, so empty .mat files are written
		// where Resources resolve in the test output and are removed afterwards.
		string folder = Path.Combine(AppContext.BaseDirectory, "Resources", "scene-component-tests");
		Directory.CreateDirectory(folder);
		File.WriteAllText(Path.Combine(folder, "glow.mat"), "");
		File.WriteAllText(Path.Combine(folder, "glow_X2.mat"), "");
		try {
			// 1599 and 1600 bracket the width at which the _X2 material is picked; shared is tried
			// both ways, and sharedMaterial must name the pick either way.
			foreach (var (width, shared, expected) in new[] { (1280, true, "glow"), (1599, false, "glow"), (1600, true, "glow_X2"), (2048, false, "glow_X2") }) {
				Screen.width = width;
				var go = new GameObject("glow");
				go.SetActive(false);
				Renderer shown = go.AddComponent<MeshRenderer>();
				// Disabled so the test can see the selector enable the renderer once the material
				// is set.
				shown.enabled = false;
				var selector = go.AddComponent<MaterialSelectorX2>();
				selector.materialPath = "scene-component-tests";
				selector.materialName = "glow";
				selector.shared = shared;
				go.SetActive(true); // Awake reads the fields
				EngineHost.Frame();
				Assert.Equal((expected, true), (shown.sharedMaterial.name, shown.enabled));
				Assert.Null(go.GetComponent<MaterialSelectorX2>());
			}
		} finally {
			Directory.Delete(folder, true);
		}
	}

	[Fact]
	public void MaterialControlShowsTheMaterialThatTheBonesRoundedScalePicks() {
		var enemy = new GameObject("enemy");
		// MaterialControl finds the bone at Armature/root/texturecontrol and the renderer on the
		// child named EnemyMesh.
		Transform bone = Child(Child(Child(enemy.transform, "Armature"), "root"), "texturecontrol");
		var mesh = Child(enemy.transform, "EnemyMesh").gameObject.AddComponent<SkinnedMeshRenderer>();
		Material[] list = { new Material { name = "calm" }, new Material { name = "angry" }, new Material { name = "hurt" } };
		mesh.sharedMaterial = list[0];
		enemy.AddComponent<MaterialControl>().materialList = list;
		EngineHost.Frame();
		var shown = new List<string>();
		// The bone's x scale is rounded and picks a material counted from 1: 2.4 rounds to 2 and
		// shows angry, 2.6 rounds to 3 and shows hurt, and 1 shows calm.
		foreach (float scale in new[] { 2.4f, 2.6f, 5f, 1f }) {
			bone.localScale = new Vector3(scale, 1, 1);
			EngineHost.Frame();
			shown.Add(mesh.sharedMaterial.name);
		}
		Assert.Equal(new[] { "angry", "hurt", "hurt", "calm" }, shown); // 5 asks for a fifth material: kept
		Assert.Contains("TextureControl Bone changed to Texture4 which does not exist", Lines("[warning]"));
	}

	[Fact]
	public void PlatformDependentActionsApplyOnTheirPlatformOrOnEveryOtherAndALaterOneOverrides() {
		RuntimePlatform android = RuntimePlatform.Android, iphone = RuntimePlatform.IPhonePlayer;
		// Builds one entry of the actions list: its platform, its action and whether it applies on
		// every other platform instead.
		PlatformDependent.ApplyAction Act(RuntimePlatform on, PlatformDependent.Action action, bool allExcept = false) {
			return new PlatformDependent.ApplyAction { onPlatform = on, applyAction = action, applyToAllExceptAbove = allExcept };
		}
		// Runs a fresh object with these actions on the given platform and reports what one frame
		// left of it.
		string Outcome(RuntimePlatform platform, params PlatformDependent.ApplyAction[] actions) {
			Application.platform = platform;
			var go = new GameObject("moregames");
			go.AddComponent<PlatformDependent>().actions = actions;
			return Result(go);
		}
		var hideOnAndroid = Act(android, PlatformDependent.Action.Deactivate);
		Assert.Equal(("hidden", "shown"), (Outcome(android, hideOnAndroid), Outcome(iphone, hideOnAndroid)));
		var removeOffAndroid = Act(android, PlatformDependent.Action.Remove, true);
		Assert.Equal(("shown", "removed"), (Outcome(android, removeOffAndroid), Outcome(iphone, removeOffAndroid)));
		// The first entry, inverted on iPhone, hides the object on Android, and the later Android
		// entry then activates it, so the later one wins.
		Assert.Equal("shown", Outcome(android, Act(iphone, PlatformDependent.Action.Deactivate, true), Act(android, PlatformDependent.Action.Activate)));
	}

	[Fact]
	public void SettingsDependentActionsNeedEveryFilterToMatchAndInvertedOnesApplyWhereAnyDiffers() {
		RuntimePlatform android = RuntimePlatform.Android, iphone = RuntimePlatform.IPhonePlayer;
		// Like the platform case, but the game service and market come from the shared
		// SettingsManager, set before each object is made.
		string Outcome(RuntimePlatform platform, Service service, Market market, params SettingsDependent.ApplyAction[] actions) {
			Application.platform = platform;
			SettingsManager settings = SettingsManager.Get();
			settings.currentGameService = service;
			settings.currentMarket = market;
			var go = new GameObject("leaderboards");
			go.AddComponent<SettingsDependent>().actions = actions;
			return Result(go);
		}
		var hideForPlayServicesOnAndroid = new SettingsDependent.ApplyAction {
			usePlatform = true, onPlatform = android, useGameService = true, onService = Service.GooglePlayGameServices,
			applyAction = SettingsDependent.Action.Deactivate
		};
		// Both the platform filter and the service filter match, so the action applies.
		Assert.Equal("hidden", Outcome(android, Service.GooglePlayGameServices, Market.GooglePlay, hideForPlayServicesOnAndroid));
		// The platform matches but the service does not, so nothing happens.
		Assert.Equal("shown", Outcome(android, Service.AmazonGameCircle, Market.AmazonApps, hideForPlayServicesOnAndroid));
		var removeUnlessAmazonAndroid = new SettingsDependent.ApplyAction {
			usePlatform = true, onPlatform = android, useMarket = true, onMarket = Market.AmazonApps,
			applyToAllExceptAbove = true, applyAction = SettingsDependent.Action.Remove
		};
		Assert.Equal("shown", Outcome(android, Service.AmazonGameCircle, Market.AmazonApps, removeUnlessAmazonAndroid));
		Assert.Equal("removed", Outcome(android, Service.GooglePlayGameServices, Market.GooglePlay, removeUnlessAmazonAndroid));
		// Inverted: on iPhone the platform filter differs, so removal applies although the market
		// matches.
		Assert.Equal("removed", Outcome(iphone, Service.GameCenter, Market.AmazonApps, removeUnlessAmazonAndroid));
		// no filter: applies everywhere, inverted nowhere; a later match overrides an earlier one
		var hideEverywhere = new SettingsDependent.ApplyAction { applyAction = SettingsDependent.Action.Deactivate };
		var showNowhere = new SettingsDependent.ApplyAction { applyToAllExceptAbove = true, applyAction = SettingsDependent.Action.Activate };
		var showForGameCenter = new SettingsDependent.ApplyAction { useGameService = true, onService = Service.GameCenter, applyAction = SettingsDependent.Action.Activate };
		Assert.Equal("hidden", Outcome(iphone, Service.GameCenter, Market.AppleAppStore, hideEverywhere, showNowhere));
		Assert.Equal("shown", Outcome(iphone, Service.GameCenter, Market.AppleAppStore, hideEverywhere, showForGameCenter));
	}

	[Fact]
	public void APlaneScaledToTheScreenFillsCoversOrFitsTheCamerasView() {
		MainCamera(); // size 5: the view is 10 high
		// For a 1280 by 720 screen the view is 10 × 1280 / 720, about 17.78, wide.
		float w = 10f * 1280 / 720;
		Vector3 Scaled(Vector3 scale, bool keepAspect, bool envelop) {
			var go = new GameObject("background");
			go.transform.localScale = scale;
			var plane = go.AddComponent<ScalePlaneToScreen>();
			plane.keepAspect = keepAspect;
			plane.envelopScreen = envelop;
			EngineHost.Frame();
			return go.transform.localScale;
		}
		Vector3 square = new Vector3(4, 4, 1), strip = new Vector3(4, 1, 1);
		// Without keepAspect the plane takes the view's width and height exactly; z stays 1.
		Near(new Vector3(w, 10, 1), Scaled(square, false, true));
		Near(new Vector3(w, w, 1), Scaled(square, true, true)); // a square covers the width
		Near(new Vector3(10, 10, 1), Scaled(square, true, false)); // or fits the height
		Near(new Vector3(40, 10, 1), Scaled(strip, true, true)); // a wide strip covers the height
		Near(new Vector3(w, w / 4, 1), Scaled(strip, true, false)); // or fits the width
		Screen.width = 720;
		Screen.height = 1280;
		// On a 720 by 1280 screen the view width shrinks to 10 × 720 / 1280 = 5.625.
		Near(new Vector3(5.625f, 10, 1), Scaled(square, false, true));
	}

	[Fact]
	public void ScaleBasedOnScreenAspectPicksTheFactorForTheScreensShape() {
		Transform hud = new GameObject("Hud Camera").AddComponent<Camera>().transform; // no main camera: its own is used
		// Each size maps to the factor set for its shape: 5:4 to 2, 4:3 to 3, 3:2 to 4, 16:10 to 5
		// and 16:9 to 6; portrait 720 by 1280 also gets 2, and 2560 by 1080 keeps its scale.
		foreach (var (width, height, factor) in new[] { (720, 1280, 2f), (1000, 800, 2f), (1024, 768, 3f), (960, 640, 4f), (1280, 800, 5f), (1920, 1080, 6f), (2560, 1080, 1f) }) {
			Screen.width = width;
			Screen.height = height;
			// A new item each round, under Hud Camera/HUD, so each scaler starts from the same
			// scale.
			Transform item = Child(Child(hud, "HUD"), "multiplier");
			item.localScale = new Vector3(1, 2, 1);
			var scaler = item.gameObject.AddComponent<ScaleBasedOnScreenAspect>();
			scaler.scaleFor05To04 = 2;
			scaler.scaleFor04To03 = 3;
			scaler.scaleFor03To02 = 4;
			scaler.scaleFor16To10 = 5;
			scaler.scaleFor16To09 = 6;
			EngineHost.Frame();
			// The factor multiplies every axis of the original scale, so y ends at twice the
			// others.
			Near(new Vector3(factor, 2 * factor, factor), item.localScale);
		}
	}

	[Fact]
	public void CameraViewPositionedPutsAnObjectJustOutsideTheLeftOrRightEdgeOfItsCamera() {
		Camera hud = new GameObject("Hud Camera").AddComponent<Camera>();
		hud.orthographic = true;
		// Half the width of an orthographic view 10 high on a 1280 by 720 screen, about 8.89.
		float edge = 10f * 1280 / 720 / 2;
		// Returns the local position the component set on activation; the object is parented
		// first, so the result is in its parent's space.
		Vector3 Placed(Transform parent, CameraViewPositioned.Position side, string cameraName) {
			var go = new GameObject("enemy");
			go.transform.parent = parent;
			go.transform.localPosition = new Vector3(1, 2, 3);
			go.SetActive(false);
			var positioned = go.AddComponent<CameraViewPositioned>();
			positioned.position = side;
			positioned.referenceCameraName = cameraName;
			positioned.offsetX = 2;
			go.SetActive(true); // Awake reads the fields
			return go.transform.localPosition;
		}
		// Left puts the object offsetX beyond the left edge; y and z keep their local values.
		Near(new Vector3(-edge - 2, 2, 3), Placed(null, CameraViewPositioned.Position.left, "Hud Camera"));
		Transform enemies = Child(hud.transform, "enemies");
		enemies.localPosition = new Vector3(4, 0, 0); // the edge is in the world, the place in its parent
		// No camera has this name, yet the expected place still uses the edge of the Hud Camera
		// the object sits under.
		Near(new Vector3(edge + 2 - 4, 2, 3), Placed(enemies, CameraViewPositioned.Position.right, "Missing Camera"));
		// Neither a named camera nor one above it: the position stays and a warning is logged.
		Near(new Vector3(1, 2, 3), Placed(new GameObject("loose").transform, CameraViewPositioned.Position.right, ""));
		Assert.Contains("Could not position GameObject enemy to camera", Lines("[warning]"));
	}

	[Fact]
	public void ATitleSwaysSidewaysAndTurnsWithTheSameSine() {
		var title = new GameObject("title");
		title.transform.position = new Vector3(1, 2, 3);
		var mover = title.AddComponent<TitleMover>();
		mover.frequency = 2;
		mover.amplitude = 0.5f;
		var sways = new List<float>();
		for (int i = 0; i < 100; i++) {
			EngineHost.Frame();
			// The expected sway is recomputed from the same Time.time the frame used.
			float sway = Mathf.Sin(Time.time * 2) * 0.5f;
			Near(new Vector3(1 + sway, 2, 3), title.transform.position);
			// The yaw turns 30 degrees away from 180 per unit of sway, converted to radians for
			// Mathf; the rotated right vector must point that way around y.
			float yaw = (180 - sway * 30) * (float)Math.PI / 180;
			Near(new Vector3(Mathf.Cos(yaw), 0, -Mathf.Sin(yaw)), title.transform.rotation * Vector3.right);
			sways.Add(sway);
		}
		Assert.InRange(sways.Max(), 0.49f, 0.5f); // a whole swing, both ways
		Assert.InRange(sways.Min(), -0.5f, -0.49f);
	}

	[Fact]
	public void AnIntroImageWaitsThenDriftsAtAnEvenPaceAndDisappears() {
		var image = new GameObject("MasterImage");
		image.transform.localPosition = new Vector3(1, 2, 3);
		var drift = image.AddComponent<IntroDrift>();
		drift.startDelay = 0.5f;
		drift.driftXPerMilisec = 30;
		drift.duration = 1;
		// 16 frames are still inside the start delay, so the image has not moved.
		Frames(16);
		Assert.Equal(new Vector3(1, 2, 3), image.transform.localPosition);
		var steps = new List<float>();
		// Records each frame's step in x until the image deactivates, with 60 frames as a bound.
		for (float x = 1; image.activeSelf && steps.Count < 60; x = image.transform.localPosition.x) {
			EngineHost.Frame();
			steps.Add(image.transform.localPosition.x - x);
			Assert.Equal((2f, 3f), (image.transform.localPosition.y, image.transform.localPosition.z));
		}
		Assert.False(image.activeSelf);
		// Frames without movement are dropped, so only moving frames are counted.
		steps.RemoveAll(s => s == 0);
		Assert.InRange(steps.Count, 30, 31); // a second of frames
		Assert.All(steps, step => Assert.InRange(step, 0.0009f, 0.0011f)); // 30 per millisecond times each frame's time
	}

	[Fact]
	public void APulsatingObjectSwellsAndShrinksAroundItsScaleUntilDeactivated() {
		var heart = new GameObject("heart");
		heart.transform.localScale = new Vector3(2, 2, 2);
		PulsateSin pulse = heart.AddComponent<PulsateSin>(); // frequency 4, magnitude 0.1
		heart.AddComponent<PulsateSinActivation>();
		List<float> sizes = Sizes(heart.transform, 48); // a bit more than one beat
		// Around scale 2 the swing reaches 0.2 each way.
		Assert.InRange(sizes.Max(), 2.19f, 2.2f);
		Assert.InRange(sizes.Min(), 1.8f, 1.81f);
		pulse.Deactivate();
		// One frame after Deactivate the scale is back at its base.
		EngineHost.Frame();
		Near(new Vector3(2, 2, 2), heart.transform.localScale);
		// one that starts as it is enabled, with its wave shifted up by the offset
		var glow = new GameObject("glow");
		glow.SetActive(false);
		PulsateSin shifted = glow.AddComponent<PulsateSin>();
		shifted.activateOnEnable = true;
		shifted.pulseOffset = 1;
		glow.SetActive(true);
		sizes = Sizes(glow.transform, 48);
		// With offset 1 the wave no longer dips below the base scale 1: it runs from 1 to 1.2.
		Assert.InRange(sizes.Min(), 1f, 1.01f);
		Assert.InRange(sizes.Max(), 1.19f, 1.2f);
		glow.SetActive(false); // mid-pulse: enabled again, it pulses around the same scale
		glow.SetActive(true);
		sizes = Sizes(glow.transform, 48);
		Assert.InRange(sizes.Max(), 1.19f, 1.2f);
		shifted.Deactivate();
		// Here Deactivate restores the base at once, with no frame in between.
		Near(Vector3.one, glow.transform.localScale);
	}

	[Fact]
	public void PlaySFXPlaysItsSoundAtStartAndStopsItWhenItsObjectIsDestroyed() {
		GameObject gong = null;
		// Managers.BuildOnce brings in the sound manager whose audio sources are checked below.
		Load(() => {
			Managers.BuildOnce();
			gong = new GameObject("gong");
			gong.AddComponent<PlaySFX>().soundEffect = "menu_gong";
			// A PlaySFX with no sound named plays nothing, so only one [sound] line appears.
			new GameObject("silent").AddComponent<PlaySFX>();
		});
		EngineHost.Frame();
		Assert.Equal(new[] { "[sound] menu_gong" }, console.ToString().Split('\n').Where(l => l.StartsWith("[sound]")).Select(l => l.Trim()));
		// The clip is found by name among the sound manager's audio sources.
		AudioSource source = SoundManager.Get().GetComponentsInChildren<AudioSource>().Single(s => s.clip.name == "menu_gong");
		Assert.True(source.isPlaying);
		UnityEngine.Object.Destroy(gong);
		EngineHost.Frame(); // before the clip's half second is over
		Assert.False(source.isPlaying);
	}

	[Fact]
	public void MusicStoppedWhileItFadesOutForAnotherTrackStaysStopped() {
		Load(Managers.BuildOnce);
		MusicManager.PlayMusic("music_menu_loop");
		Frames(40); // faded in
		MusicManager.PlayMusic("music_main_loop"); // it fades the menu's track out first
		Frames(5);
		// Stopping during the fade-out must also cancel the track queued after it, so
		// music_main_loop never starts.
		MusicManager.StopMusic();
		Frames(60);
		Assert.DoesNotContain("[sound] music_main_loop", console.ToString());
		Assert.False(MusicManager.Get().GetComponent<AudioSource>().isPlaying);
	}

	[Fact]
	public void EnemiesAreMirroredWhenTheRandomDrawAsTheyAreEnabledIsOverOneHalf() {
		// Draws the same 20 values the enemies will draw, then resets the seed so each enemy's
		// draw as it is enabled is the matching one.
		Random.seed = 7;
		bool[] overHalf = Enumerable.Range(0, 20).Select(i => Random.value > 0.5f).ToArray();
		Random.seed = 7;
		var enemies = new List<Transform>();
		for (int i = 0; i < 20; i++) {
			var enemy = new GameObject("enemy");
			enemy.transform.localScale = new Vector3(2, 3, 1);
			enemy.AddComponent<EnemyRandomMirror>();
			enemies.Add(enemy.transform);
		}
		// The seed gives both outcomes, so both the mirrored and the plain case are checked.
		Assert.Contains(true, overHalf);
		Assert.Contains(false, overHalf);
		for (int i = 0; i < 20; i++) {
			// Mirroring flips only the x scale.
			Near(new Vector3(overHalf[i] ? -2 : 2, 3, 1), enemies[i].localScale);
		}
	}

	[Fact]
	public void TouchletsStartScatteredWithinTheirRangeAroundTheirPlace() {
		var anchor = new GameObject("TouchletAnchor");
		// Every touchlet sits at (1, 2, 3) under the anchor until the frame in which TouchletInit
		// moves it.
		Transform Touchlet(float startDiff) {
			Transform t = Child(anchor.transform, "Touchlet");
			t.localPosition = new Vector3(1, 2, 3);
			t.gameObject.AddComponent<TouchletInit>().startDiff = startDiff;
			return t;
		}
		List<Transform> scattered = Enumerable.Range(0, 20).Select(i => Touchlet(0.5f)).ToList();
		Transform still = Touchlet(0);
		EngineHost.Frame();
		// startDiff 0.5 moves x and y at most 0.5 each way; z stays.
		Assert.All(scattered, t => {
			Assert.InRange(t.localPosition.x, 0.5f, 1.5f);
			Assert.InRange(t.localPosition.y, 1.5f, 2.5f);
			Assert.Equal(3f, t.localPosition.z);
		});
		// More than 10 distinct x values show the offsets are drawn, not fixed.
		Assert.True(scattered.Select(t => t.localPosition.x).Distinct().Count() > 10);
		Near(new Vector3(1, 2, 3), still.localPosition);
	}

	[Fact]
	public void TestSpawningPutsOneTouchletAnchorJustInFrontOfTheMainCamera() {
		Load(() => {
			Camera cam = MainCamera();
			// Rotated 90 degrees about y, the camera looks along +x.
			cam.transform.position = new Vector3(0, 1, -10);
			cam.transform.rotation = Quaternion.Euler(0, 90, 0);
			var prefabs = new GameObject("prefabs");
			prefabs.SetActive(false);
			// The prefab sits under an inactive parent so it does not run itself; TestSpawning
			// copies it.
			Transform prefab = Child(prefabs.transform, "TouchletAnchor");
			Child(prefab, "Touchlet");
			new GameObject("spawner").AddComponent<TestSpawning>().touchletAnchorPrefab = prefab.gameObject;
		});
		Frames(3);
		// Copies are named with (Clone) and are looked for among the main camera's children.
		Transform[] anchors = Camera.main.GetComponentsInChildren<Transform>().Where(t => t.name == "TouchletAnchor(Clone)").ToArray();
		Assert.Single(anchors);
		Near(new Vector3(1, 1, -10), anchors[0].position); // one unit along the camera's view
		Assert.NotNull(anchors[0].Find("Touchlet"));
	}

	[Fact]
	public void AnEnemyShakesAroundItsPlaceOnXAndYAndOneWithoutIntensityStandsStill() {
		var shaking = new GameObject("enemy");
		shaking.transform.position = new Vector3(1, 2, 3);
		shaking.AddComponent<EnemyMove>().intensity = 2;
		var still = new GameObject("calm enemy");
		still.transform.position = new Vector3(1, 2, 3);
		still.AddComponent<EnemyMove>().intensity = 0;
		var places = new List<Vector3>();
		for (int i = 0; i < 60; i++) {
			EngineHost.Frame();
			places.Add(shaking.transform.position);
			Near(new Vector3(1, 2, 3), still.transform.position);
		}
		// Shaking stays within 0.2 of the place and leaves z alone; more than 30 distinct places
		// show it keeps moving.
		Assert.All(places, p => Assert.True((p - new Vector3(1, 2, 3)).magnitude <= 0.2f && p.z == 3));
		Assert.True(places.Distinct().Count() > 30);
	}

	[Fact]
	public void TheGongShakesEachTimeItIsStruckAndSettlesBackInPlace() {
		var gong = new GameObject("gong");
		gong.transform.position = new Vector3(1, 2, 3);
		GongShake shake = gong.AddComponent<GongShake>();
		EngineHost.Frame();
		for (int strike = 0; strike < 2; strike++) {
			// Each strike displaces the gong at once and 90 frames are enough to settle; striking
			// twice shows the shake repeats and returns each time.
			shake.Shake();
			EngineHost.Frame();
			Assert.NotEqual(new Vector3(1, 2, 3), gong.transform.position);
			Frames(90);
			Near(new Vector3(1, 2, 3), gong.transform.position);
		}
	}

	[Fact]
	public void AReusedTouchletAnchorDrawsItsOwnRandomsAndShowsATouchletHiddenByItsBlink() {
		TouchletAnchor anchor = null;
		Load(() => {
			Managers.BuildOnce();
			anchor = new GameObject("TouchletAnchor").AddComponent<TouchletAnchor>();
			// One touchlet at most, matching the single touchlet in the list.
			anchor.maxNumberOfTouchlets = 1;
			var effect = new GameObject("effect");
			effect.SetActive(false);
			Transform t = Child(anchor.transform, "Touchlet");
			// The touchlet gets a renderer with its own material, and one inactive effect object
			// serves as its hit, die and activate effect.
			t.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material();
			Touchlet touchlet = t.gameObject.AddComponent<Touchlet>();
			touchlet.hitEffect = touchlet.dieEffect = touchlet.activateEffect = effect;
			anchor.touchlets.Add(t.gameObject);
		});
		TouchItemAmountManager.Get().StartLevel(); // as a game starts
		anchor.Init(0.5f, true); // never seeded
		Vector3 place = anchor.transform.localPosition;
		// The random place must fall inside these bounds.
		Assert.InRange(place.x, -3.5f, 3.5f);
		Assert.InRange(place.y, -3.7f, 1.7f);
		Renderer shown = anchor.touchlets[0].GetComponent<Renderer>();
		anchor.Play(false);
		// Runs frames until the blink first hides the touchlet, at most 150.
		for (int i = 0; i < 150 && shown.enabled; i++) {
			EngineHost.Frame();
		}
		Assert.False(shown.enabled); // blinking as the anchor goes
		anchor.DeInit();
		// Init on the reused anchor must show the touchlet again although the blink left it
		// hidden.
		anchor.Init(0.5f, true);
		Assert.True(shown.enabled);
	}

	[Fact]
	public void TheHudCountsThePointsUpToTheTotalWhileTheHeartBeats() {
		HUDUpdater hud = null;
		Load(() => {
			Managers.BuildOnce();
			hud = new GameObject("HUD").AddComponent<HUDUpdater>();
			hud.heartBeat = new GameObject("heart");
			hud.heartBeat.AddComponent<MeshRenderer>().sharedMaterial = new Material();
			hud.heartBeatBroken = new GameObject("broken heart");
			hud.heartCount = new GameObject("hearts").AddComponent<TextMesh>();
			hud.pointsCount = new GameObject("points").AddComponent<TextMesh>();
			hud.enemyHealthMesh = new GameObject("kills").AddComponent<TextMesh>();
			hud.timerMesh = new GameObject("timer").AddComponent<TextMesh>();
		});
		EngineHost.Frame(); // its Start
		PointManager points = PointManager.Get();
		points.ResetLevel();
		points.ResetWave();
		hud.OnVulnerableStateChanged(true);
		points.GetAndAddPointsForMovelet(1f, 0f, 1); // 10, counted up over a second
		Frames(5);
		// onBeat is a private static field of GameSceneController, read by reflection and called
		// directly with 0 and 0.5.
		var beat = (Action<int, float>)typeof(GameSceneController).GetField("onBeat", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		beat(0, 0.5f);
		Assert.Contains("[sound] game_player_heartbeat", console.ToString());
		Frames(40);
		// After about 45 frames the count has reached the total, formatted with N0 group
		// separators.
		Assert.Equal(points.GetPoints().ToString("N0"), hud.pointsCount.text);
	}

	// Builds objects as a loading scene does: all awake together, Start on the next frame.
	static void Load(Action build) {
		// The scene name is registered on each call; Application.LoadLevel then builds it.
		EngineHost.RegisterScene("TestScene", build);
		Application.LoadLevel("TestScene");
		EngineHost.Frame();
	}

	/// <summary>
	/// Makes an empty object under parent and returns its transform.
	/// </summary>
	static Transform Child(Transform parent, string name) {
		var go = new GameObject(name);
		go.transform.parent = parent;
		return go.transform;
	}

	/// <summary>
	/// Tagged MainCamera so Camera.main finds it; orthographic because the view-size checks rely on
	/// that.
	/// </summary>
	static Camera MainCamera() {
		var go = new GameObject("Main Camera");
		go.tag = "MainCamera";
		Camera cam = go.AddComponent<Camera>();
		cam.orthographic = true;
		return cam;
	}

	/// <summary>
	/// Each fader gets its own new Material so the two colors can be read apart, and the same
	/// duration both ways.
	/// </summary>
	static ColorTransition Fader(string name, float duration) {
		var go = new GameObject(name);
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material();
		ColorTransition transition = go.AddComponent<ColorTransition>();
		transition.durationFromAToB = transition.durationFromBToA = duration;
		return transition;
	}

	// After one frame: "removed", "hidden" or "shown".
	static string Result(GameObject go) {
		EngineHost.Frame();
		// !go uses the engine's check for a destroyed object, so a removed object reads as false.
		return !go ? "removed" : go.activeSelf ? "shown" : "hidden";
	}

	/// <summary>
	/// Also asserts on every frame that the scale is uniform across x, y and z, so sizes holds x
	/// alone.
	/// </summary>
	static List<float> Sizes(Transform t, int frames) {
		var sizes = new List<float>();
		for (int i = 0; i < frames; i++) {
			EngineHost.Frame();
			Assert.True(t.localScale.x == t.localScale.y && t.localScale.y == t.localScale.z);
			sizes.Add(t.localScale.x);
		}
		return sizes;
	}

	/// <summary>
	/// Joins the captured lines that start with prefix, so Contains can search them.
	/// </summary>
	string Lines(string prefix) {
		return string.Join("\n", console.ToString().Split('\n').Where(l => l.StartsWith(prefix)));
	}

	static void Near(Vector3 expected, Vector3 actual) {
		// Vectors count as equal when their difference is under 0.001 long; the message shows
		// both.
		Assert.True((expected - actual).magnitude < 1e-3f, $"expected ({expected.x}, {expected.y}, {expected.z}), got ({actual.x}, {actual.y}, {actual.z})");
	}
}
