// The start's part: the objects of "MenuScene" as the scene file would hold them (see shared/HOST.md):
// the camera, input, the menu controller and its screens, buttons, texts and effects, with the
// field values a scene sets in the inspector. All that happens in the menu is done by src/.
using UnityEngine;

public static class MenuScene {

	static readonly Color ButtonColor = new Color(0.3f, 0.1f, 0.1f);
	static readonly Color IconColor = new Color(0.9f, 0.85f, 0.7f);
	static readonly Color TextColor = new Color(0.95f, 0.9f, 0.8f);
	/// <summary>
	/// Faded is TextColor with alpha 0, so the fading texts change only their alpha.
	/// </summary>
	static readonly Color Faded = new Color(0.95f, 0.9f, 0.8f, 0f);

	/// The buttons sit on the z = 0 plane, in front of the camera; its view is 17.8 by 10 units.
	public static void Build() {
		// The camera sits 10 units in front of the z = 0 plane. An orthographic size of 5 gives
		// the view its 10-unit height.
		GameObject cameraObject = Node("Main Camera", null, 0f, 0f, -10f);
		cameraObject.tag = "MainCamera";
		Camera camera = cameraObject.AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = 5f;

		// the gong behind the play button shakes when a game starts; the play button turns to show
		// the game mode: its front says normal, its back zen
		GameObject gong = Node("gong", null, -4.5f, 0.8f, 1f, 3.4f, 3.4f);
		Paint(gong, new Color(0.8f, 0.6f, 0.2f));
		GongShake gongShake = gong.AddComponent<GongShake>();

		GameObject startMenu = Node("startMenu", null, 0f, 0f);
		MainButton play = Button<MainButton>("start", startMenu, -4.5f, 0.8f, 2.6f, 2.6f, null, MainButton.SoundEffect.GONG);
		// The front label is at z -0.1, before the button's plane, and the back label is at z 0.1,
		// behind it.
		Text("playFront", play.transform, -0.2f, 0f, "MENU_MAIN_PLAY", -0.1f);
		Text("playBack", play.transform, 0.2f, 0f, "MENU_MAIN_PLAY_ZEN", 0.1f);
		// The mode arrows sit 2.9 units to either side of the play button. Their labels are plain
		// text with no key.
		MainButton modePrev = Button<MainButton>("modePrev", startMenu, -7.4f, 0.8f, 1f, 1f, null, MainButton.SoundEffect.DEFAULT);
		MainButton modeNext = Button<MainButton>("modeNext", startMenu, -1.6f, 0.8f, 1f, 1f, null, MainButton.SoundEffect.DEFAULT);
		Text("modePrevLabel", modePrev.transform, 0f, 0f, null).text = "<";
		Text("modeNextLabel", modeNext.transform, 0f, 0f, null).text = ">";

		// Both taglines share one spot, and the credits tagline starts inactive.
		TextMesh taglineMain = Text("taglineMain", null, 0f, 4.2f, "MENU_TAGLINE_MAIN");
		TextMesh taglineCredits = Text("taglineCredits", null, 0f, 4.2f, "MENU_TAGLINE_CREDITS");
		taglineCredits.gameObject.SetActive(false);

		// the main menu: two rows of buttons at the bottom
		GameObject mainMenu = Node("mainMenu", null, 0f, 0f);
		Button<MainButton>("highscore", mainMenu, -6f, -2.6f, 2.6f, 1f, "MENU_MAIN_HIGHSCORE", MainButton.SoundEffect.DEFAULT);
		MainButton achievements = Button<MainButton>("achievements", mainMenu, -3f, -2.6f, 2.6f, 1f, "MENU_MAIN_ACHIEVEMENTS", MainButton.SoundEffect.DEFAULT);
		// The 2.2-wide underline sits at y -3.15, just below the bottom edge (-3.1) of the 1-high
		// achievements button. The coming-soon text sits above the button and starts inactive.
		GameObject achievementUnderline = Node("achievementUnderline", mainMenu, -3f, -3.15f, 0f, 2.2f, 0.05f);
		Paint(achievementUnderline, TextColor);
		TextMesh achievementComingSoon = Text("achievementComingSoon", mainMenu.transform, -3f, -2.05f, "MENU_MAIN_ACHIEVEMENTS_SOON");
		achievementComingSoon.gameObject.SetActive(false);
		Button<MainButton>("help", mainMenu, 0f, -2.6f, 2.6f, 1f, "MENU_MAIN_HELP", MainButton.SoundEffect.DEFAULT);
		Button<MainButton>("credits", mainMenu, 3f, -2.6f, 2.6f, 1f, "MENU_MAIN_CREDITS", MainButton.SoundEffect.DEFAULT);
		Button<MainButton>("moregames", mainMenu, 6f, -2.6f, 2.6f, 1f, "MENU_MAIN_MOREGAMES", MainButton.SoundEffect.DEFAULT);
		// The bottom row at y -4, from Switch, uses the same x values (-6, -3, 0, 3, 6) as the row
		// at y -2.6.
		MainButtonSwitchAlpha music = Switch<MainButtonSwitchAlpha>("toggleMusic", mainMenu, -6f, "MENU_MAIN_MUSIC");
		MainButtonSwitchAlpha sound = Switch<MainButtonSwitchAlpha>("toggleSound", mainMenu, -3f, "MENU_MAIN_SOUND");
		// The handedness button gets no label key. Its label text is handed to the controller
		// instead.
		MainButton handedness = Button<MainButton>("toggleHandedness", mainMenu, 0f, -4f, 2.6f, 1f, null, MainButton.SoundEffect.DEFAULT);
		TextMesh handednessLabel = Text("toggleHandednessLabel", handedness.transform, 0f, 0f, null);
		Switch<GPlusButton>("googlePlus", mainMenu, 3f, "MENU_MAIN_SIGN_IN");
		Switch<GameCenterButton>("gamecenter", mainMenu, 6f, "MENU_MAIN_ONLINE");

		// Every screen except the start and main menus is built inactive.
		GameObject credits = Node("creditsMenu", null, 0f, 0f, 0f, 1f, 1f, false);
		Text("creditsLine1", credits.transform, 0f, 2f, "MENU_CREDITS_LINE1");
		Text("creditsLine2", credits.transform, 0f, 1f, "MENU_CREDITS_LINE2");
		Text("creditsLine3", credits.transform, 0f, 0f, "MENU_CREDITS_LINE3");
		Button<MainButton>("closeCredits", credits, 0f, -3.6f, 2.6f, 1f, "MENU_BACK", MainButton.SoundEffect.BACK);

		GameObject highscores = Node("highscoreScreen", null, 0f, 0f, 0f, 1f, 1f, false);
		MenuHighscoreScreen highscoreScreen = highscores.AddComponent<MenuHighscoreScreen>();
		highscoreScreen.currentHighscoreHeader = Text("highscoreHeader", highscores.transform, 0f, 3.2f, null);
		highscoreScreen.currentHighscoreText = Text("highscoreList", highscores.transform, 0f, 1.2f, null);
		highscoreScreen.btnKills = Button<MainButton>("showHighscoreKills", highscores, -6f, -1.8f, 2.6f, 1f, "MENU_HIGHSCORE_TAB_KILLS", MainButton.SoundEffect.DEFAULT);
		highscoreScreen.btnTime = Button<MainButton>("showHighscoreTime", highscores, -2f, -1.8f, 2.6f, 1f, "MENU_HIGHSCORE_TAB_TIME", MainButton.SoundEffect.DEFAULT);
		highscoreScreen.btnStreak = Button<MainButton>("showHighscoreStreak", highscores, 2f, -1.8f, 2.6f, 1f, "MENU_HIGHSCORE_TAB_STREAK", MainButton.SoundEffect.DEFAULT);
		highscoreScreen.btnScore = Button<MainButton>("showHighscoreScore", highscores, 6f, -1.8f, 2.6f, 1f, "MENU_HIGHSCORE_TAB_SCORE", MainButton.SoundEffect.DEFAULT);
		Button<MainButton>("closeHighscore", highscores, 0f, -3.8f, 2.6f, 1f, "MENU_BACK", MainButton.SoundEffect.BACK);

		// the help pages are prefabs that the help screen instantiates under its page holder
		GameObject prefabs = Node("prefabs", null, 0f, 0f, 0f, 1f, 1f, false);
		GameObject help = Node("helpScreen", null, 0f, 0f, 0f, 1f, 1f, false);
		MenuHelpScreen helpScreen = help.AddComponent<MenuHelpScreen>();
		helpScreen.tutParent = Node("helpPages", help, 0f, 1f).transform;
		helpScreen.tutorialPages = new GameObject[3];
		for (int i = 0; i < helpScreen.tutorialPages.Length; i++) {
			helpScreen.tutorialPages[i] = Text("helpPage" + (i + 1), prefabs.transform, 0f, 0f, "MENU_HELP_PAGE" + (i + 1)).gameObject;
		}
		// Going to the previous page uses the BACK sound, and going to the next uses DEFAULT.
		helpScreen.btnPrev = Button<MainButton>("left", help, -6f, -3.6f, 1.6f, 1f, null, MainButton.SoundEffect.BACK);
		helpScreen.btnNext = Button<MainButton>("right", help, 6f, -3.6f, 1.6f, 1f, null, MainButton.SoundEffect.DEFAULT);
		Text("leftLabel", helpScreen.btnPrev.transform, 0f, 0f, null).text = "<";
		Text("rightLabel", helpScreen.btnNext.transform, 0f, 0f, null).text = ">";
		Button<MainButton>("closeHelp", help, 0f, -3.6f, 2.6f, 1f, "MENU_BACK", MainButton.SoundEffect.BACK);

		// the stats of the last game, on the right; the start menu stays on the left beside them
		GameObject stats = Node("statsScreen", null, 0f, 0f, 0f, 1f, 1f, false);
		StatController statController = stats.AddComponent<StatController>();
		// The stats use three columns across the 8-by-4 slider centered at x 4.5: keys at x 2,
		// values at x 5, and new-record marks at x 7.4. Each row is 0.8 apart, from y 2.2 down to
		// -0.2.
		statController.subtitle = Fading(Text("statsTitle", stats.transform, 4.5f, 3.2f, "MENU_STATS_TITLE"));
		GameObject slider = Node("statsSlider", stats, 4.5f, 1f, 0.5f, 8f, 4f);
		Paint(slider, new Color(0.2f, 0.05f, 0.05f));
		statController.slider = slider.AddComponent<SlideWithUvStatic>();
		// the controller names the kills itself, singular or plural, as it shows the stats
		statController.killKey = Fading(Text("killKey", stats.transform, 2f, 2.2f, null));
		statController.scoreKey = Fading(Text("scoreKey", stats.transform, 2f, 1.4f, "MENU_STATS_SCORE"));
		statController.streakKey = Fading(Text("streakKey", stats.transform, 2f, 0.6f, "MENU_STATS_STREAK"));
		statController.timeKey = Fading(Text("timeKey", stats.transform, 2f, -0.2f, "MENU_STATS_TIME"));
		statController.killDisplay = Fading(Text("killDisplay", stats.transform, 5f, 2.2f, null));
		statController.scoreDisplay = Fading(Text("scoreDisplay", stats.transform, 5f, 1.4f, null));
		statController.streakDisplay = Fading(Text("streakDisplay", stats.transform, 5f, 0.6f, null));
		statController.timeDisplay = Fading(Text("timeDisplay", stats.transform, 5f, -0.2f, null));
		statController.killNewRecord = Fading(Text("killNewRecord", stats.transform, 7.4f, 2.2f, "MENU_STATS_NEW_RECORD")).gameObject;
		statController.scoreNewRecord = Fading(Text("scoreNewRecord", stats.transform, 7.4f, 1.4f, "MENU_STATS_NEW_RECORD")).gameObject;
		statController.streakNewRecord = Fading(Text("streakNewRecord", stats.transform, 7.4f, 0.6f, "MENU_STATS_NEW_RECORD")).gameObject;
		statController.timeNewRecord = Fading(Text("timeNewRecord", stats.transform, 7.4f, -0.2f, "MENU_STATS_NEW_RECORD")).gameObject;
		// The record effects sit at z -0.5, in front of the texts at -0.1.
		statController.killNewRecordFX = Node("killNewRecordFX", stats, 7.4f, 2.2f, -0.5f).AddComponent<ParticleSystem>();
		statController.scoreNewRecordFX = Node("scoreNewRecordFX", stats, 7.4f, 1.4f, -0.5f).AddComponent<ParticleSystem>();
		statController.streakNewRecordFX = Node("streakNewRecordFX", stats, 7.4f, 0.6f, -0.5f).AddComponent<ParticleSystem>();
		statController.timeNewRecordFX = Node("timeNewRecordFX", stats, 7.4f, -0.2f, -0.5f).AddComponent<ParticleSystem>();
		statController.buttonCloseStats = Button<MainButton>("closeGameStats", stats, 4.5f, -1.4f, 2.6f, 0.9f, "MENU_STATS_CONTINUE", MainButton.SoundEffect.BACK);

		// the plane that fades the screen out before the game loads, over everything
		GameObject fade = Node("fadePlane", null, 0f, 0f, -5f, 18f, 10f, false);
		Paint(fade, Faded);
		ColorFade colorFade = fade.AddComponent<ColorFade>();
		colorFade.easingType = Easing.Type.IN_QUAD;
		colorFade.fadeDuration = 0.5f;
		colorFade.startColor = new Color(0f, 0f, 0f, 0f);
		colorFade.targetColor = Color.black;

		// last, so that every button has started before the controller sets their states
		GameObject controllerObject = Node("MenuController", null, 0f, 0f);
		// The input manager casts from the orthographic camera built above.
		InputManager input = controllerObject.AddComponent<InputManager>();
		input.castFromCam = camera;
		controllerObject.AddComponent<AndroidButtonEvent>();
		MenuGameController controller = controllerObject.AddComponent<MenuGameController>();
		controller.startMenu = startMenu.transform;
		controller.mainMenu = mainMenu.transform;
		controller.gameStatsMenu = stats.transform;
		controller.creditsMenu = credits.transform;
		controller.titleTaglineMain = taglineMain.transform;
		controller.titleTaglineCredits = taglineCredits.transform;
		controller.buttonMusic = music;
		controller.buttonSound = sound;
		controller.buttonPlay = play.transform;
		controller.fadePlane = fade.transform;
		controller.handednessButton = handednessLabel;
		// The controller's fade duration is copied from the ColorFade, so both stay at 0.5.
		controller.fadeDuration = colorFade.fadeDuration;
		controller.shakeGong = gongShake;
		controller.achievementTextButton = achievements;
		controller.achievementUnderline = achievementUnderline;
		// The inactive achievement material is a new material of its own, not shared with any
		// button.
		controller.achievementInactiveMaterial = new Material { name = "achievement_inactive", color = Color.gray };
		controller.achievementComingSoon = achievementComingSoon.gameObject;
		controller.highscoreScreen = highscoreScreen;
		controller.helpScreen = helpScreen;
	}

	/// <summary>
	/// A null parent leaves the node at the root. Width and height become the x and y scale, and z
	/// scale is always 1. SetActive runs last, after the transform is set.
	/// </summary>
	static GameObject Node(string name, GameObject parent, float x, float y, float z = 0f, float width = 1f, float height = 1f, bool active = true) {
		var node = new GameObject(name);
		if (parent) {
			node.transform.parent = parent.transform;
		}
		node.transform.localPosition = new Vector3(x, y, z);
		node.transform.localRotation = Quaternion.identity;
		node.transform.localScale = new Vector3(width, height, 1f);
		node.SetActive(active);
		return node;
	}

	static MeshRenderer Paint(GameObject node, Color color) {
		MeshRenderer renderer = node.AddComponent<MeshRenderer>();
		// Each node gets its own material, named after the node.
		renderer.sharedMaterial = new Material { name = node.name, color = color };
		return renderer;
	}

	/// A text with its renderer; a key gives it a LocalizedTextMesh, which fills it in at start.
	static TextMesh Text(string name, Transform parent, float x, float y, string key, float z = -0.1f) {
		// The default z of -0.1 puts text just in front of buttons on the z = 0 plane. The text's
		// own scale is 1, so under a button it takes on that button's width and height.
		GameObject node = Node(name, parent ? parent.gameObject : null, x, y, z);
		Paint(node, TextColor);
		TextMesh text = node.AddComponent<TextMesh>();
		if (key != null) {
			node.AddComponent<LocalizedTextMesh>().localizationKey = key;
		}
		return text;
	}

	/// A text that the stats animation fades in from clear.
	static TextMesh Fading(TextMesh text) {
		// The text starts at A, which is clear. Moving to B takes 0.25 s with out-quad easing. The
		// same text is returned so that calls can be chained.
		ColorTransition transition = text.gameObject.AddComponent<ColorTransition>();
		transition.colorA = Faded;
		transition.colorB = TextColor;
		transition.initialItem = AbstractTransition.AOrB.A;
		transition.easingFromAToB = Easing.Type.OUT_QUAD;
		transition.durationFromAToB = 0.25f;
		return text;
	}

	/// A button: its background is the box that touches hit and the item it highlights.
	static T Button<T>(string id, GameObject parent, float x, float y, float width, float height, string labelKey, MainButton.SoundEffect sound) where T : MainButton {
		// The node's scale sets the button's size. The painted background is the highlighted item,
		// and a label is added only when labelKey is not null.
		GameObject node = Node(id, parent, x, y, 0f, width, height);
		MeshRenderer background = Paint(node, ButtonColor);
		T button = node.AddComponent<T>();
		button.buttonId = id;
		button.itemsToHighlight = new[] { background };
		button.highlightColor = new Color(0.8f, 0.2f, 0.1f);
		button.soundEffect = sound;
		if (labelKey != null) {
			Text(id + "Label", node.transform, 0f, 0f, labelKey);
		}
		return button;
	}

	/// An on/off button of the bottom row whose icon shows the state by its alpha.
	static T Switch<T>(string id, GameObject parent, float x, string labelKey) where T : MainButtonSwitchAlpha {
		T button = Button<T>(id, parent, x, -4f, 2.6f, 1f, labelKey, MainButton.SoundEffect.DEFAULT);
		// The icon's local x of -0.38 is scaled by the 2.6-wide button to about -0.99, near its
		// left edge, with a scaled size of about 0.52 by 0.6. Alpha is 1 for on and 0.3 for off.
		GameObject icon = Node(id + "Icon", button.gameObject, -0.38f, 0f, -0.05f, 0.2f, 0.6f);
		button.alphaSwitch = Paint(icon, IconColor);
		button.alphaOn = 1f;
		button.alphaOff = 0.3f;
		return button;
	}
}
