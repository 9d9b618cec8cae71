// The touch components that a scene author attaches and that no built scene places: swipes, presses,
// the touch handler with its receivers, the scroll controller, and the buttons. Each is put on a
// GameObject as a scene would hold it and driven by touches on the engine stand-in's frames. The
// camera is orthographic (size 5) on a 1280 x 720 screen, so one world unit is 72 pixels.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using static HostRun;

public class TouchComponentTests : IDisposable {
	/// <summary>
	/// Ids that reached DifficultyButton.onActivate or MainButton.onActivate, in order, so a test
	/// can assert exactly which buttons activated.
	/// </summary>
	readonly List<string> activated = new List<string>();
	readonly TextWriter console = Console.Out;
	readonly StringWriter output = new StringWriter();

	/// <summary>
	/// Each test starts from a reset engine with its console captured, so Dispose can scan the
	/// captured output for logged errors.
	/// </summary>
	public TouchComponentTests() {
		EngineHost.Reset();
		Console.SetOut(output);
		// The activation events are static, so the handlers are added here and removed in Dispose;
		// a handler left subscribed would record another test's buttons.
		DifficultyButton.onActivate += Activated;
		MainButton.onActivate += Activated;
	}

	public void Dispose() {
		EngineHost.Reset();
		DifficultyButton.onActivate -= Activated;
		MainButton.onActivate -= Activated;
		Console.SetOut(console);
		Assert.DoesNotContain("[error]", output.ToString()); // an exception in a message is logged, not thrown
	}

	void Activated(string buttonId) { activated.Add(buttonId); }

	/// <summary>
	/// It sits on a child of the recognizer, so a swipe is logged only if it reaches the swipe
	/// area's children.
	/// </summary>
	class SwipeLog : MonoBehaviour {
		public List<SwipeRecognizer.SwipeResult> swipes = new List<SwipeRecognizer.SwipeResult>();
		void OnSwipe(SwipeRecognizer.SwipeResult result) { swipes.Add(result); }
	}

	/// <summary>
	/// It sits on the pad itself, beside the PressComponent, and collects every PressResult sent to
	/// that object.
	/// </summary>
	class PressLog : MonoBehaviour {
		public List<PressComponent.PressResult> presses = new List<PressComponent.PressResult>();
		void OnPress(PressComponent.PressResult result) { presses.Add(result); }
	}

	// A receiver that registers itself at its priority and, if told, eats the touches within its radius.
	class LogReciever : TouchReciever {
		public TouchHandler.PRIORITY priority;
		public bool eatsInRadius;
		public List<string> log;
		public Vector2 lastViewport;

		/// <summary>
		/// Registration happens in Start, so each test runs a frame before its first touch.
		/// </summary>
		void Start() { RegisterSelf(priority); }

		/// <summary>
		/// It returns true only for a receiver told to eat whose touch lies within its press
		/// radius; the handler test shows that true keeps the touch from lower priorities.
		/// </summary>
		public override bool OnTouch(Vector2 screenPosition, Vector2 viewportPosition, TouchPhase phase, int fingerId) {
			base.OnTouch(screenPosition, viewportPosition, phase, fingerId);
			log.Add(name);
			lastViewport = viewportPosition;
			return eatsInRadius && IsTouchInRadius();
		}
	}

	/// <summary>
	/// It stands as the scene controller on the GameController object; the scroll test expects one
	/// OnScrollIndexChange per selected index.
	/// </summary>
	class PagesScene : SceneController {
		public int indexChanges;
		void OnScrollIndexChange() { indexChanges++; }
	}

	static void MakeCamera() {
		GameObject cam = new GameObject("Camera");
		// The MainCamera tag lets Camera.main find this camera.
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0f, 0f, -10f);
		Camera camera = cam.AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = 5f;
	}

	// The camera and the InputManager that hands touches to the ITouchAware components they hit.
	static void TouchScreen() {
		MakeCamera();
		new GameObject("InputManager").AddComponent<InputManager>();
	}

	// A button of 2 x 1 units at (x, y) with a coloured material.
	static T Button<T>(string name, float x, float y, Color color) where T : Component {
		GameObject go = new GameObject(name);
		go.transform.position = new Vector3(x, y, 0f);
		go.transform.localScale = new Vector3(2f, 1f, 1f);
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material { color = color };
		return go.AddComponent<T>();
	}

	// The screen point of a world point at z 0.
	static Vector2 Px(float x, float y) { return new Vector2(640f + 72f * x, 360f + 72f * y); }

	/// <summary>
	/// Each phase gets its own frame, so a Began and its Ended never arrive in the same frame.
	/// </summary>
	static void Touch(TouchPhase phase, Vector2 at) {
		EngineHost.Touch(phase, at);
		EngineHost.Frame();
	}

	static void Tap(Vector2 at) {
		Touch(TouchPhase.Began, at);
		Touch(TouchPhase.Ended, at);
	}

	/// <summary>
	/// It compares floats to within 0.001 and names both values when the assert fails.
	/// </summary>
	static void Near(float expected, float actual) { Assert.True(Math.Abs(expected - actual) < 1e-3f, expected + " expected, was " + actual); }

	static Color ColorOf(Component c) { return c.GetComponent<Renderer>().material.color; }

	[Fact]
	public void ASwipeIsBroadcastWithItsDirectionOnlyWithinTheComfortZoneAndTime() {
		SwipeRecognizer swipe = new GameObject("SwipeArea").AddComponent<SwipeRecognizer>();
		GameObject child = new GameObject("Listener");
		child.transform.parent = swipe.transform;
		List<SwipeRecognizer.SwipeResult> swipes = child.AddComponent<SwipeLog>().swipes;

		// The swipe runs right from x 400 to 800 with a 20-pixel drift; normalized, 400 / 1280 -
		// 0.5 = -0.1875 and 800 / 1280 - 0.5 = 0.125.
		Touch(TouchPhase.Began, new Vector2(400f, 360f));
		Touch(TouchPhase.Moved, new Vector2(600f, 380f));
		Touch(TouchPhase.Ended, new Vector2(800f, 380f));
		Assert.Single(swipes);
		Assert.Equal(SwipeRecognizer.SwipeDirection.Right, swipes[0].direction);
		Near(-0.1875f, swipes[0].startPos.x); // normalized: the screen's centre is 0, its edges +-0.5
		Near(0.125f, swipes[0].endPos.x);

		// Set to vertical, a drag from y 600 down to 200 with 20 pixels of sideways drift reads as
		// Down.
		swipe.swipeType = SwipeRecognizer.SwipeType.Vertical;
		Touch(TouchPhase.Began, new Vector2(640f, 600f));
		Touch(TouchPhase.Moved, new Vector2(660f, 400f));
		Touch(TouchPhase.Ended, new Vector2(660f, 200f));
		Assert.Equal(SwipeRecognizer.SwipeDirection.Down, swipes[1].direction);

		// Three gestures below are refused: one strays 140 of 720 pixels off its line, one is held
		// too long, and one moves only 20 pixels; none is added and lastSwipe stays None.
		swipe.swipeType = SwipeRecognizer.SwipeType.Horizontal;
		Touch(TouchPhase.Began, new Vector2(400f, 360f));
		Touch(TouchPhase.Moved, new Vector2(600f, 500f)); // strays 19% of the height: out of the comfort zone
		Touch(TouchPhase.Ended, new Vector2(800f, 500f));
		Touch(TouchPhase.Began, new Vector2(800f, 360f));
		Frames(15); // 0.53 s: too slow
		Touch(TouchPhase.Ended, new Vector2(400f, 360f));
		Touch(TouchPhase.Began, new Vector2(400f, 360f));
		Touch(TouchPhase.Ended, new Vector2(420f, 360f)); // too short
		Assert.Equal(2, swipes.Count);
		Assert.Equal(SwipeRecognizer.SwipeDirection.None, swipe.lastSwipe);

		// The same 400-pixel leftward drag passes when held 13 frames instead of 15, so the time
		// limit lies between the two; its 60-pixel drift stays in the comfort zone.
		Touch(TouchPhase.Began, new Vector2(800f, 360f));
		Frames(13); // 0.47 s: still a swipe
		Touch(TouchPhase.Ended, new Vector2(400f, 300f));
		Assert.Equal(SwipeRecognizer.SwipeDirection.Left, swipes[2].direction);
	}

	[Fact]
	public void APressInsideItsBoxSendsWhereItLiesFromTheObject() {
		MakeCamera();
		GameObject pad = new GameObject("Pad");
		pad.transform.position = new Vector3(2f, 1f, 0f); // on screen at (784, 432)
		PressComponent press = pad.AddComponent<PressComponent>();
		press.maximumScreen = new Vector2(0.5f, 0.4f);
		List<PressComponent.PressResult> presses = pad.AddComponent<PressLog>().presses;

		// Both Began and Moved send a result: (400, 600) lies left of and above the pad's point,
		// (1000, 100) right of and below it; the third touch adds none.
		Touch(TouchPhase.Began, new Vector2(400f, 600f));
		Touch(TouchPhase.Moved, new Vector2(1000f, 100f));
		Touch(TouchPhase.Began, new Vector2(640f, 700f)); // above the box
		Assert.Equal(2, presses.Count);
		Assert.Equal(PressComponent.HorizontalPress.Left, presses[0].horizontal);
		Assert.Equal(PressComponent.VerticalPress.Above, presses[0].vertical);
		Assert.Equal(PressComponent.HorizontalPress.Right, presses[1].horizontal);
		Assert.Equal(PressComponent.VerticalPress.Below, presses[1].vertical);
	}

	[Fact]
	public void TheTouchHandlerHandsATouchToItsReceiversByPriorityUntilOneEatsIt() {
		MakeCamera();
		// The handler sits on GameController; the Frames(1) below lets each receiver's Start
		// register it before the first touch.
		TouchHandler handler = new GameObject("GameController").AddComponent<TouchHandler>();
		var log = new List<string>();
		LogReciever Reciever(string name, TouchHandler.PRIORITY priority, float x) {
			GameObject go = new GameObject(name);
			go.transform.position = new Vector3(x, 0f, 0f);
			LogReciever r = go.AddComponent<LogReciever>();
			r.priority = priority;
			r.log = log;
			return r;
		}
		Reciever("low", TouchHandler.PRIORITY.LOW, -3f);
		LogReciever highest = Reciever("highest", TouchHandler.PRIORITY.HIGHEST, 0f);
		LogReciever eater = Reciever("normal", TouchHandler.PRIORITY.NORMAL, 3f);
		eater.eatsInRadius = true;
		eater.pressRadius = 0.05f; // of the viewport: 64 pixels
		Frames(1);

		// The point (320, 180) is a quarter of the screen on both axes, viewport (0.25, 0.25), and
		// far from every receiver, so none eats it and all three see it, from highest to lowest
		// priority.
		Touch(TouchPhase.Began, new Vector2(320f, 180f));
		Assert.Equal(new[] { "highest", "normal", "low" }, log);
		Near(0.25f, highest.lastViewport.x);
		Near(0.25f, highest.lastViewport.y);

		log.Clear();
		// Px(3.55, 0.4) is (895.6, 388.8), about 49 pixels from the eater's screen point (856,
		// 360) and inside its 64-pixel radius.
		Touch(TouchPhase.Moved, Px(3.55f, 0.4f));
		Assert.Equal(new[] { "highest", "normal" }, log); // eaten: "low" sees nothing

		log.Clear();
		handler.RegisterReciever(eater, TouchHandler.PRIORITY.HIGHEST); // moved, not listed twice
		// Now at HIGHEST, the eater comes after the receiver already at that level, and it eats
		// this touch at its own point.
		Touch(TouchPhase.Ended, Px(3f, 0f));
		Assert.Equal(new[] { "highest", "normal" }, log);
		log.Clear();
		// Three units above the origin, this touch is outside the eater's radius, so all three
		// receivers see it again.
		Touch(TouchPhase.Began, Px(0f, 3f));
		Assert.Equal(new[] { "highest", "normal", "low" }, log);

		log.Clear();
		// Unity destroys the object at the end of the frame, hence Frames(1); after that the
		// handler skips the destroyed receiver.
		UnityEngine.Object.Destroy(highest.gameObject);
		Frames(1);
		Touch(TouchPhase.Began, Px(0f, 3f));
		Assert.Equal(new[] { "normal", "low" }, log);
	}

	[Fact]
	public void ScrollingStaysWithinItsBoundsStretchesWithTheRubberBandAndSnapsToAnIndex() {
		TouchScreen();
		PagesScene scene = new GameObject("GameController").AddComponent<PagesScene>();
		// The pages hang under a parent at y 3, so the asserts read localPosition, their offset
		// within the menu.
		GoScrollBehaviour pages = new GameObject("Pages").AddComponent<GoScrollBehaviour>();
		pages.transform.parent = new GameObject("Menu").transform;
		pages.transform.parent.position = new Vector3(0f, 3f, 0f); // a menu away from the origin
		pages.boundMin = new Vector2(-4f, 0f); // three pages, 2 units apart
		pages.rubberX = true;
		GoScrollController scroll = new GameObject("ScrollArea").AddComponent<GoScrollController>();
		scroll.transform.localScale = new Vector3(16f, 9f, 1f);
		scroll.target = pages;
		scroll.fixedY = true;
		scroll.snap = true;
		// Inverted, pages moved to negative x select higher indices: -2 is index 1 and -4 is index
		// 2, one snapDistance apart.
		scroll.indexInverted = true;
		scroll.snapDistance = 2f;
		scroll.maxIndex = 2;
		var selected = new List<int>();
		scroll.onIndexSelected += index => selected.Add(index);
		Frames(1);

		// A 1.4-unit drag left moves the pages by exactly that much; the release snaps them to the
		// nearest page, -2, which selects index 1.
		Touch(TouchPhase.Began, Px(0f, 0f));
		Touch(TouchPhase.Moved, Px(-1.4f, 1f));
		Near(-1.4f, pages.transform.localPosition.x);
		Near(0f, pages.transform.localPosition.y); // fixedY
		Touch(TouchPhase.Ended, Px(-1.4f, 1f));
		Frames(10);
		Assert.Equal(new[] { 1 }, selected);
		Near(-2f, pages.transform.localPosition.x);

		// From -2 a free drag would reach 3, but the rubber band halves the move, giving -2 + 5 /
		// 2 = 0.5; the release brings the pages back to 0, index 0.
		Touch(TouchPhase.Began, Px(0f, 0f));
		Touch(TouchPhase.Moved, Px(5f, 0f)); // to 3, past the bound at 0: the rubber band gives half
		Near(0.5f, pages.transform.localPosition.x);
		Touch(TouchPhase.Ended, Px(5f, 0f));
		Frames(10);
		Assert.Equal(new[] { 1, 0 }, selected);
		Near(0f, pages.transform.localPosition.x);

		// Without the rubber band the drag is held at the bound; its release, which gets no frames
		// of its own, selects index 0 again during the next frames, the third entry.
		pages.rubberX = false;
		Touch(TouchPhase.Began, Px(0f, 0f));
		Touch(TouchPhase.Moved, Px(2f, 0f));
		Near(0f, pages.transform.localPosition.x); // held at the bound
		Touch(TouchPhase.Ended, Px(2f, 0f));

		Touch(TouchPhase.Began, Px(0f, 0f)); // a fling scrolls out until the bound, then snaps
		// Moves of 1.5 units in consecutive frames give the fling its speed; from 0 it carries
		// past -3 to the bound at -4, index 2.
		Touch(TouchPhase.Moved, Px(-1.5f, 0f));
		Touch(TouchPhase.Moved, Px(-3f, 0f));
		Touch(TouchPhase.Ended, Px(-3f, 0f));
		Frames(40);
		Assert.Equal(new[] { 1, 0, 0, 2 }, selected);
		Near(-4f, pages.transform.localPosition.x);

		// SnapToIndex goes through the same selection path, so both the list and the scene's count
		// grow by one: five selections, five index changes.
		scroll.SnapToIndex(1);
		Frames(10);
		Assert.Equal(new[] { 1, 0, 0, 2, 1 }, selected);
		Near(-2f, pages.transform.localPosition.x);
		Assert.Equal(5, scene.indexChanges);
	}

	[Fact]
	public void ADifficultyButtonHighlightsWhilePressedAndActivatesOnRelease() {
		TouchScreen();
		Color grey = new Color(0.4f, 0.4f, 0.4f), yellow = new Color(1f, 1f, 0f);
		DifficultyButton easy = Button<DifficultyButton>("Easy", -3f, 0f, grey);
		DifficultyButton hard = Button<DifficultyButton>("Hard", 3f, 0f, grey);
		easy.buttonId = "easy";
		hard.buttonId = "hard";
		easy.highlightColor = hard.highlightColor = yellow;
		Frames(1);

		Touch(TouchPhase.Began, Px(-3f, 0f));
		Assert.Equal(yellow, ColorOf(easy));
		// A Began on Hard, without Easy's end, leaves only Hard lit; the activation comes with the
		// Ended, after which Hard returns to grey.
		Touch(TouchPhase.Began, Px(3f, 0f));
		Assert.Equal(yellow, ColorOf(hard));
		Assert.Equal(grey, ColorOf(easy)); // another button's press drops it
		Touch(TouchPhase.Moved, Px(3f, 0f));
		Touch(TouchPhase.Ended, Px(3f, 0f));
		Assert.Equal(new[] { "hard" }, activated);
		Assert.Equal(grey, ColorOf(hard));

		Touch(TouchPhase.Began, Px(-3f, 0f));
		Frames(6); // the finger stops reporting: the press lapses
		Assert.Equal(grey, ColorOf(easy));
		Touch(TouchPhase.Ended, Px(-3f, 0f));
		// Once "easy" is disabled by id, a tap neither lights it nor activates it, and the list
		// still holds only "hard".
		DifficultyButton.SetSingleEnabled("easy", false);
		Tap(Px(-3f, 0f));
		Assert.Equal(grey, ColorOf(easy));
		Assert.Equal(new[] { "hard" }, activated);
	}

	[Fact]
	public void ButtonFeedbackShiftsThePressedButtonAndDimsADisabledOne() {
		TouchScreen();
		ButtonFeedback button = Button<ButtonFeedback>("Back", 0f, 0f, new Color(0.8f, 0.8f, 0.8f));
		Frames(1);

		// A press shifts the button a quarter unit right and down, and the release puts it back.
		Touch(TouchPhase.Began, Px(0f, 0f));
		Assert.Equal(new Vector3(0.25f, -0.25f, 0f), button.transform.position);
		Touch(TouchPhase.Ended, Px(0f, 0f));
		Assert.Equal(new Vector3(0f, 0f, 0f), button.transform.position);
		Touch(TouchPhase.Began, Px(0f, 0f));
		Frames(4); // the finger slid off without an end
		Assert.Equal(new Vector3(0f, 0f, 0f), button.transform.position);

		// Disabling dims the colour on the next frame, red 0.8 to 0.2, and stops the press shift;
		// enabling restores blue 0.8 and the shift.
		button.buttonEnabled = false;
		Frames(1);
		Near(0.2f, ColorOf(button).r);
		Touch(TouchPhase.Began, Px(0f, 0f));
		Assert.Equal(new Vector3(0f, 0f, 0f), button.transform.position);
		button.buttonEnabled = true;
		Frames(1);
		Near(0.8f, ColorOf(button).b);
		Touch(TouchPhase.Began, Px(0f, 0f));
		Assert.Equal(new Vector3(0.25f, -0.25f, 0f), button.transform.position);
	}

	[Fact]
	public void ATouchButtonIsHighlightedWhileTouchesKeepComing() {
		TouchScreen();
		// The lit colour has an alpha above 1 and is compared exactly.
		Color grey = new Color(0.5f, 0.5f, 0.5f, 1f), lit = new Color(0.8f, 0.8f, 0.8f, 1.3f);
		TouchButton button = Button<TouchButton>("Pause", 0f, 0f, grey);
		Frames(1);

		Touch(TouchPhase.Began, Px(0f, 0f));
		Assert.Equal(lit, ColorOf(button));
		// Moves half a unit off centre stay on the 2-unit-wide button and keep it lit; four frames
		// with no touch drop it back to grey.
		for (int i = 0; i < 5; i++)
			Touch(TouchPhase.Moved, Px(0.5f, 0f));
		Assert.Equal(lit, ColorOf(button));
		Frames(4);
		Assert.Equal(grey, ColorOf(button));

		// A Canceled phase returns the button to grey in the same frame.
		Touch(TouchPhase.Began, Px(0f, 0f));
		Touch(TouchPhase.Canceled, Px(0f, 0f));
		Assert.Equal(grey, ColorOf(button));
	}

	[Fact]
	public void ADisabledMainButtonBlurerShowsItsBlurMaterialsAndGetsItsOwnBackWhenEnabled() {
		TouchScreen();
		// The object is built inactive so every child, renderer and field is set before activation
		// runs the blurer's Awake at SetActive(true).
		GameObject go = new GameObject("Play");
		go.SetActive(false);
		go.transform.localScale = new Vector3(2f, 1f, 1f);
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material();
		MeshRenderer plate = Child(go, "Plate").AddComponent<MeshRenderer>();
		Material[] plateMaterials = { new Material(), new Material() };
		plate.materials = plateMaterials;
		TextMesh label = Child(go, "Label").AddComponent<TextMesh>(), subLabel = Child(go, "SubLabel").AddComponent<TextMesh>();
		label.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material();
		subLabel.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material();
		MainButtonBlurer button = go.AddComponent<MainButtonBlurer>();
		button.buttonId = "play";
		button.soundEffect = MainButton.SoundEffect.NONE;
		button.gameobjectToBlur = plate.gameObject;
		button.blurMaterials = new[] { new Material(), new Material() };
		button.fontsToBlur = new[] { label, subLabel };
		// A null entry means that label is hidden, not re-materialed, while the button is
		// disabled.
		button.fontBlurMaterials = new[] { new Material(), null };
		go.SetActive(true);
		// The label's own material is read after activation; the blurer must put back this very
		// instance.
		Material labelMaterial = label.renderer.material;
		Frames(1);

		// Disabling by id puts the blur materials on the plate and the label and hides SubLabel; a
		// tap then activates nothing.
		MainButton.SetSingleEnabled("play", false);
		Assert.Equal(button.blurMaterials, plate.materials);
		Assert.Same(button.fontBlurMaterials[0], label.renderer.material);
		Assert.False(subLabel.renderer.enabled); // no blur material: hidden
		Tap(Px(0f, 0f));
		Assert.Empty(activated);

		// Enabling all buttons restores the plate's and label's original materials, and a tap now
		// activates "play".
		MainButton.SetAllEnabled(true);
		Assert.Equal(plateMaterials, plate.materials);
		Assert.Same(labelMaterial, label.renderer.material);
		Assert.True(subLabel.renderer.enabled);
		Tap(Px(0f, 0f));
		Assert.Equal(new[] { "play" }, activated);
	}

	/// <summary>
	/// It creates a named child under parent, used for the blurer's plate and labels.
	/// </summary>
	static GameObject Child(GameObject parent, string name) {
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}
}
