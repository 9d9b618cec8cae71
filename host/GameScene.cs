// The start's part: builds GameScene as its scene file would (ZenScene is the same with isZenMode
// set): the cameras, the HUD, then the GameController, so each listener's Start runs before the
// controller's; the prefabs it spawns sit under an inactive holder (see shared/HOST.md).
using UnityEngine;

public static class GameScene {

	/// <summary>
	/// Red is used in several places: the active multiplier step material, the red fade of the
	/// multiplier-change and wave-rating texts, and the highlight color of every button that Button
	/// builds here.
	/// </summary>
	static readonly Color Red = new Color32(208, 52, 70, 255);

	/// <summary>
	/// The build order is cameras, HUD, the controller object with its input managers, enemy
	/// positions, the inactive prefab holder, and finally the controller's fields. zenMode goes
	/// only to controller.isZenMode, so both modes get the same objects and values.
	/// </summary>
	public static void Build(bool zenMode) {
		// cameras: the main one turns from enemy to enemy, the HUD one sees the HUD and the items; it
		// stays unturned at the origin
		GameObject main = Obj("Main Camera", null, new Vector3(0, 1.6f, 0));
		main.tag = "MainCamera";
		// Field of view only affects the main camera, which stays perspective. Only the HUD camera
		// is switched to orthographic.
		Camera mainCamera = main.AddComponent<Camera>();
		mainCamera.fieldOfView = 60;
		main.AddComponent<CameraShake>();
		Camera hud = Obj("Hud Camera", null, Vector3.zero).AddComponent<Camera>();
		hud.orthographic = true;
		// An orthographic size of 5 gives the HUD camera a view 10 units high, y from -5 to 5. The
		// 8.9 half-width in the HUD comment is that height times a 16:9 aspect (17.8 / 2).
		hud.orthographicSize = 5;
		// WrongHit is the farthest HUD object, at z 20 behind the HUD (z 1 to 4) and the items (z
		// 5). Its 40 by 24 scale is larger than the roughly 17.8 by 10 view, so it spans the whole
		// screen behind everything else.
		GameObject wrongHitObject = Obj("WrongHit", hud.transform, new Vector3(0, 0, 20));
		wrongHitObject.transform.localScale = new Vector3(40, 24, 1);
		WrongHit wrongHit = wrongHitObject.AddComponent<WrongHit>();

		// HUD (hud camera space: x within 8.9, y within 5, items at z 5, the HUD in front of them)
		Transform hudRoot = Obj("HUD", null, Vector3.zero).transform;
		HUDUpdater updater = hudRoot.gameObject.AddComponent<HUDUpdater>();
		// Heart and HeartBroken share one spot. The broken heart is turned off right away, so only
		// one of the two shows at the start.
		updater.heartBeat = Mesh("Heart", hudRoot, new Vector3(-8.2f, 4.3f, 3), Vector3.one).gameObject; // beats around scale 1
		updater.heartBeatBroken = Mesh("HeartBroken", hudRoot, new Vector3(-8.2f, 4.3f, 3), Vector3.one).gameObject;
		updater.heartBeatBroken.SetActive(false);
		// The starting texts match the starting values: "3" for controller.lives = 3, "0" kills
		// and points, and "0:00" on the timer.
		updater.heartCount = Text("HeartCount", hudRoot, new Vector3(-7.5f, 4.3f, 3), null, "3");
		updater.enemyHealthMesh = Text("KillCount", hudRoot, new Vector3(-4.5f, 4.3f, 3), null, "0");
		// Effect always places the system at the local origin, so the kill effect is moved onto
		// the kill count afterwards. With null it gets no KillParticle.
		updater.enemyDamageFX = Effect("KillEffect", hudRoot, null);
		updater.enemyDamageFX.transform.localPosition = new Vector3(-4.5f, 4.3f, 3);
		updater.pointsCount = Text("Points", hudRoot, new Vector3(0, 4.3f, 3), null, "0");
		updater.timerMesh = Text("Timer", hudRoot, new Vector3(3.5f, 4.3f, 3), null, "0:00");
		// The multiplier children use positions relative to this area at x 6.2, so moving the area
		// moves the whole group.
		Transform multiplierArea = Obj("Multiplier", hudRoot, new Vector3(6.2f, 4.3f, 3)).transform;
		HUDMultiplierUpdater multiplier = multiplierArea.gameObject.AddComponent<HUDMultiplierUpdater>();
		multiplier.multiplierX = Text("MultiplierX", multiplierArea, new Vector3(-0.4f, 0, 0), null, "");
		multiplier.multiplier = Text("MultiplierValue", multiplierArea, Vector3.zero, null, "");
		Material stepOn = Material("StepActive", Red), stepOff = Material("StepInactive", Color.gray);
		// The five steps sit 0.5 apart at local x -1, -0.5, 0, 0.5 and 1 (i = 0 gives -1, i = 4
		// gives 1), 0.6 below the value, at scale 0.3. They share the two materials, and
		// multiplierCountUps holds them in left-to-right order.
		for (int i = 0; i < 5; i++) {
			HUDSequenceItem step = Mesh("Step" + (i + 1), multiplierArea, new Vector3(-1 + i * 0.5f, -0.6f, 0), Vector3.one * 0.3f).gameObject.AddComponent<HUDSequenceItem>();
			step.activeMaterial = stepOn;
			step.inactiveMaterial = stepOff;
			multiplier.multiplierCountUps.Add(step);
		}
		multiplier.comboUpSfx = Effect("ComboUp", multiplierArea, null);
		multiplier.comboDownSfx = Effect("ComboDown", multiplierArea, null);
		// This pop-up sits 1 unit above the HUD center. It scales in and out over 0.2 s each, its
		// text fades between transparent red and red, and its target is the multiplier value text.
		GameObject changedObject = Obj("MultiplierChanged", hudRoot, new Vector3(0, 1, 3));
		ScaleIn(changedObject, 0.2f, 0.2f);
		HUDMultiplierChanged changed = changedObject.AddComponent<HUDMultiplierChanged>();
		changed.multiplierMesh = Fade(Text("MultiplierChangedText", changedObject.transform, Vector3.zero, null, ""), Red).GetComponent<TextMesh>();
		changed.target = multiplier.multiplier.gameObject;
		changed.movementEasing = Easing.Type.IN_QUAD;
		changed.driftEasing = Easing.Type.OUT_SIN;
		// At z 2.5 the wave rating sits in front of the top-row texts at z 3. Its slider is 14 by
		// 3 and its texts are a further 0.1 nearer. The whole group starts inactive.
		GameObject waveObject = Obj("WaveRating", hudRoot, new Vector3(0, 0, 2.5f));
		HUDWaveRatingController waveRating = waveObject.AddComponent<HUDWaveRatingController>();
		waveRating.slider = Mesh("WaveSlider", waveObject.transform, Vector3.zero, new Vector3(14, 3, 1)).gameObject.AddComponent<SlideWithUvStatic>();
		waveRating.waveCounter = Fade(Text("WaveNumber", waveObject.transform, new Vector3(0, 0.6f, -0.1f), null, ""), Color.white);
		waveRating.ratingObject = Fade(Text("WaveRatingName", waveObject.transform, new Vector3(0, -0.6f, -0.1f), null, ""), Red);
		waveObject.SetActive(false);
		// The pause button at x 8.2 fits inside the 8.9 half-width, level with the top row at y
		// 4.3 but at z 2, in front of it.
		MainButton pause = Button("pause", hudRoot, new Vector3(8.2f, 4.3f, 2), new Vector3(0.8f, 0.8f, 1), "GAME_PAUSE");
		// The quit menu at z 1 is in front of every other HUD object. Its 20 by 12 background is
		// at local z 0.5, behind its own title and buttons. Resume and quit are not stored
		// anywhere; only their ids "resume" and "quit" and their keys set them apart.
		GameObject quitMenu = Obj("QuitMenu", hudRoot, new Vector3(0, 0, 1));
		Mesh("QuitMenuBackground", quitMenu.transform, new Vector3(0, 0, 0.5f), new Vector3(20, 12, 1));
		Text("QuitMenuTitle", quitMenu.transform, new Vector3(0, 2, 0), "GAME_PAUSED", "");
		Button("resume", quitMenu.transform, new Vector3(0, 0.4f, 0), new Vector3(4, 1, 1), "GAME_RESUME");
		Button("quit", quitMenu.transform, new Vector3(0, -1.2f, 0), new Vector3(4, 1, 1), "GAME_QUIT");
		quitMenu.SetActive(false);
		// The highscore texts sit 0.6 below the points and kill counts they belong to.
		TextMesh scoreHighscore = Text("ScoreHighscore", hudRoot, new Vector3(0, 3.7f, 3), null, "");
		TextMesh killHighscore = Text("KillHighscore", hudRoot, new Vector3(-4.5f, 3.7f, 3), null, "");
		// The blood screen at z 4 lies behind the HUD texts at z 3 and in front of the items at z
		// 5. It covers the whole view and starts inactive.
		GameObject bloodScreen = Mesh("BloodScreen", hudRoot, new Vector3(0, 0, 4), new Vector3(20, 12, 1)).gameObject;
		bloodScreen.SetActive(false);
		GameObject hudCenter = Obj("HUDCenter", hudRoot, Vector3.zero);

		// the GameController; the input managers on the HUD camera, which casts the touches
		GameObject controllerObject = Obj("GameController", null, Vector3.zero);
		// The controller, touchlet selector and AndroidButtonEvent share one object. Both input
		// managers go on the HUD camera's object and use that camera.
		GameSceneController controller = controllerObject.AddComponent<GameSceneController>();
		TouchletSelector selector = controllerObject.AddComponent<TouchletSelector>();
		controllerObject.AddComponent<AndroidButtonEvent>();
		hud.gameObject.AddComponent<InputManager>().castFromCam = hud;
		hud.gameObject.AddComponent<FingerInputManager>().cameraToUse = hud;

		// enemy positions around the main camera: the camera turns by 90 degrees to the next one
		for (int i = 0; i < 4; i++) {
			// The angles are 0, 90, 180 and 270 degrees. For example, i = 1 gives (8, 0, 0) with y
			// rotation 270, so its forward is (-1, 0, 0), pointing back at the camera. Every
			// position faces the origin this way, and enemyPositions keeps them in order of i.
			float angle = i * 90 * Mathf.Deg2Rad;
			GameObject position = Obj("EnemyPosition" + i, null, new Vector3(Mathf.Sin(angle) * 8, 0, Mathf.Cos(angle) * 8));
			position.transform.localRotation = Quaternion.Euler(0, i * 90 + 180, 0);
			controller.enemyPositions.Add(position);
		}

		// prefabs
		Transform prefabs = Obj("Prefabs", null, Vector3.zero).transform;
		// The holder is turned off before anything is added under it. Objects under an inactive
		// parent stay inactive in the hierarchy, so the prefabs' Awake and Start do not run while
		// they remain here.
		prefabs.gameObject.SetActive(false);
		wrongHit.indicator = Effect("MissEffect", prefabs, null);
		// Each level has its own fog color and a 40 by 40 ground 1 unit below the origin. The same
		// object goes into both levels and levelsRetina, so index i names the same level in both
		// lists.
		Color[] fogs = { new Color(0.5f, 0.6f, 0.5f), new Color(0.6f, 0.5f, 0.4f), new Color(0.4f, 0.5f, 0.6f) };
		for (int i = 0; i < fogs.Length; i++) {
			GameObject level = Obj("Level " + (i + 1), prefabs, Vector3.zero);
			SetRenderSettings settings = level.AddComponent<SetRenderSettings>();
			settings.fog = true;
			settings.fogColor = fogs[i];
			Mesh("Ground", level.transform, new Vector3(0, -1, 0), new Vector3(40, 0.1f, 40));
			controller.levels.Add(level);
			controller.levelsRetina.Add(level);
		}
		// There are three enemy prefabs, two male and one female, and their index is their order
		// here.
		controller.enemies.Add(Enemy("EnemyMale", prefabs, GenderManager.Gender.Male));
		controller.enemies.Add(Enemy("EnemyFemale", prefabs, GenderManager.Gender.Female));
		controller.enemies.Add(Enemy("EnemyMale2", prefabs, GenderManager.Gender.Male));
		// Passing false adds a KillParticle with deactivateOnly false.
		controller.enemyHurtEffect = Effect("EnemyHurt", prefabs, false);

		IntroController intro = Obj("Intro", prefabs, new Vector3(0, 0, 2)).AddComponent<IntroController>();
		Transform master = Slider("Master", intro.transform, new Vector3(-4.5f, 0.5f, 0), 0, 12);
		Transform pupil = Slider("Pupil", intro.transform, new Vector3(4.5f, -0.5f, 0), 0.4f, -12);
		intro.masterImage = Mesh("MasterImage", master, Vector3.zero, new Vector3(3, 4, 1));
		intro.masterTextLine1 = Text("MasterLine1", master, new Vector3(2, 1, -0.1f), null, "");
		intro.masterTextLine2 = Text("MasterLine2", master, new Vector3(2, 0.4f, -0.1f), null, "");
		intro.pupilImage = Mesh("PupilImage", pupil, Vector3.zero, new Vector3(3, 4, 1));
		intro.pupilTextLine1 = Text("PupilLine1", pupil, new Vector3(-2, -0.4f, -0.1f), null, "");
		intro.pupilTextLine2 = Text("PupilLine2", pupil, new Vector3(-2, -1, -0.1f), null, "");

		TutorialController tutorial = Obj("Tutorial", prefabs, new Vector3(0, 0, 3)).AddComponent<TutorialController>();
		// The HUD hint starts inactive, and hintDuration is 4.
		tutorial.hudHint = Text("HudHint", tutorial.transform, new Vector3(0, 2.5f, 0), "TUTORIAL_HUD_HINT", "").gameObject;
		tutorial.hudHint.SetActive(false);
		tutorial.hintDuration = 4;

		// The six colors are mapped by index to PointManager.Rating 0 to 5. Managers.BuildOnce
		// also creates six rating settings, one per rating.
		TextMesh itemScoreText = Text("ItemScore", prefabs, Vector3.zero, null, "");
		HUDItemScore itemScore = itemScoreText.gameObject.AddComponent<HUDItemScore>();
		Color[] ratingColors = { Color.gray, Color.white, new Color(0.6f, 0.9f, 0.6f), new Color32(50, 208, 86, 255), new Color(1, 0.9f, 0.2f), new Color(1, 0.6f, 0) };
		for (int i = 0; i < ratingColors.Length; i++) {
			itemScore.ratingMap.Add(new HUDItemScore.RatingMap { rating = (PointManager.Rating)i, color = ratingColors[i] });
		}
		// The item score text fades to white and gets an alert. The HUDAlertController that Alert
		// returns is not kept, because the controller receives the HUDItemScore.
		Alert(Fade(itemScoreText, Color.white).gameObject);
		// The danger symbol gets only HUDDangerBlink, with no fade or scale. The saved symbol is
		// an alert that fades in green.
		HUDDangerBlink danger = Text("DangerSymbol", prefabs, Vector3.zero, "GAME_DANGER", "").gameObject.AddComponent<HUDDangerBlink>();
		HUDAlertController saved = Alert(Fade(Text("SavedSymbol", prefabs, Vector3.zero, "GAME_SAVED", ""), new Color32(50, 208, 86, 255)).gameObject);

		// One set of three effects is shared by all four touchlets. Passing true gives each effect
		// a KillParticle with deactivateOnly true.
		GameObject hitEffect = Effect("TouchletHitEffect", prefabs, true).gameObject;
		GameObject dieEffect = Effect("TouchletDieEffect", prefabs, true).gameObject;
		GameObject activateEffect = Effect("TouchletActivateEffect", prefabs, true).gameObject;
		TouchletAnchor anchor = Obj("TouchletAnchor", prefabs, Vector3.zero).AddComponent<TouchletAnchor>();
		// The anchor starts somewhere in x -5 to 5, y -2.6 to 1.6. maxNumberOfTouchlets 4 matches
		// the four spots below: left, right, above and below the anchor, each 1.6 away.
		anchor.startPosMin = new Vector2(-5, -2.6f);
		anchor.startPosMax = new Vector2(5, 1.6f);
		anchor.startRotationAngle = 30;
		anchor.maxNumberOfTouchlets = 4;
		Vector3[] spots = { new Vector3(-1.6f, 0, 0), new Vector3(1.6f, 0, 0), new Vector3(0, 1.6f, 0), new Vector3(0, -1.6f, 0) };
		foreach (Vector3 spot in spots) {
			Touchlet touchlet = Mesh("Touchlet", anchor.transform, spot, Vector3.one).gameObject.AddComponent<Touchlet>();
			touchlet.hitEffect = hitEffect;
			touchlet.dieEffect = dieEffect;
			touchlet.activateEffect = activateEffect;
			anchor.touchlets.Add(touchlet.gameObject);
		}

		Movelet movelet = Obj("Movelet", prefabs, Vector3.zero).AddComponent<Movelet>();
		// Mover and Line are objects directly under the holder, not under the movelet. Only their
		// TrailRenderer (0.4 s trail) and LineRenderer are passed on as prefabs.
		movelet.moverObjectPrefab = Obj("Mover", prefabs, Vector3.zero).AddComponent<TrailRenderer>();
		movelet.moverObjectPrefab.time = 0.4f;
		movelet.startPointObjectPrefab = Mesh("StartPoint", prefabs, Vector3.zero, Vector3.one * 0.8f).gameObject;
		movelet.lineRendererPrefab = Obj("Line", prefabs, Vector3.zero).AddComponent<LineRenderer>();
		movelet.lineRendererPrefab.sharedMaterial = Material("Line", Color.white);
		movelet.lineSize = new Movelet.LineSize { min = 2, max = 3.5f };
		// The first segment's rotation lies within -60 to 60. The two consecutive ranges cover
		// turns of 60 to 120 degrees to either side.
		movelet.startRotations.Add(new Movelet.NextMoveRotation { minRotation = -60, maxRotation = 60 });
		movelet.consecutiveRotations.Add(new Movelet.NextMoveRotation { minRotation = 60, maxRotation = 120 });
		movelet.consecutiveRotations.Add(new Movelet.NextMoveRotation { minRotation = -120, maxRotation = -60 });
		// The time-to-live list holds four values, 5 through 8 beats.
		movelet.timeToLiveInBeatsPerSegment.AddRange(new[] { 5, 6, 7, 8 });
		movelet.effects.activate = Effect("MoveletActivate", prefabs, null);
		movelet.effects.destroy = Effect("MoveletDestroy", prefabs, null);
		movelet.effects.breakOut = Effect("MoveletBreakOut", prefabs, null);
		movelet.effects.success = Effect("MoveletSuccess", prefabs, null);
		movelet.effects.activationStartPoint = Effect("MoveletStartPoint", prefabs, null);

		// the controller's fields
		controller.isZenMode = zenMode;
		controller.introTime = 3;
		controller.touchletSelector = selector;
		// The anchor and the movelet each go into both the selector's lists and the controller's
		// lists.
		selector.touchletAnchors.Add(anchor);
		selector.movelets.Add(movelet);
		controller.anchors.Add(anchor);
		controller.movelets.Add(movelet);
		controller.wrongCollider = wrongHit;
		controller.normalIntroPrefab = intro;
		controller.zenIntroPrefab = intro;
		controller.tutorialControllerPrefab = tutorial;
		controller.quitMenu = quitMenu;
		controller.pauseGameButton = pause;
		controller.padding = new GameSceneController.Padding { top = 1.8f, bottom = 0.6f, left = 1, right = 1 };
		controller.minDistanceBetweenMovelets = 2;
		controller.bloodScreen = bloodScreen;
		controller.dangerSymbolPrefab = danger;
		controller.savedSymbolPrefab = saved;
		controller.waveRating = waveRating;
		controller.hudCenter = hudCenter;
		controller.itemScorePrefab = itemScore;
		controller.scoreHighscore = scoreHighscore;
		controller.killHighscore = killHighscore;
		controller.hud = hud;
		// Three lives matches the "3" on the heart count.
		controller.enemiesPerWave = 5;
		controller.lives = 3;
		controller.baseBeat = new GameSceneController.BaseBeat { time = 0.6f, timeMinimum = 0.4f, decreasePerBDT = 1, decreaseAfterEnemies = 1, removeEnemiesAfterWave = 1 };
	}

	/// <summary>
	/// The parent is set before the local position, so the position is relative to the parent. With
	/// null the object stays at the root, and rotation and scale are left at their defaults.
	/// </summary>
	static GameObject Obj(string name, Transform parent, Vector3 localPosition) {
		var go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = localPosition;
		return go;
	}

	/// <summary>
	/// Each call creates a new material, so two objects share one only when the same returned
	/// material is passed to both.
	/// </summary>
	static Material Material(string name, Color color) {
		var material = new Material();
		material.name = name;
		material.color = color;
		return material;
	}

	/// <summary>
	/// Each mesh gets its own white material named after the object, and the given scale.
	/// </summary>
	static MeshRenderer Mesh(string name, Transform parent, Vector3 localPosition, Vector3 scale) {
		GameObject go = Obj(name, parent, localPosition);
		go.transform.localScale = scale;
		MeshRenderer renderer = go.AddComponent<MeshRenderer>();
		renderer.sharedMaterial = Material(name, Color.white);
		return renderer;
	}

	/// A text (a TextMesh with its renderer), translated from key when one is given.
	static TextMesh Text(string name, Transform parent, Vector3 localPosition, string key, string text) {
		// Text builds on Mesh, so every text also has a MeshRenderer with its own white material
		// and scale one. The given text is set first, and a LocalizedTextMesh is added only when
		// key is not null.
		TextMesh mesh = Mesh(name, parent, localPosition, Vector3.one).gameObject.AddComponent<TextMesh>();
		mesh.text = text;
		if (key != null) {
			mesh.gameObject.AddComponent<LocalizedTextMesh>().localizationKey = key;
		}
		return mesh;
	}

	/// A particle effect: with deactivateOnly null it stays, true hides it when done, false destroys it.
	static ParticleSystem Effect(string name, Transform parent, bool? deactivateOnly) {
		// Every effect is created at the local origin of its parent, with a duration of 1.
		ParticleSystem system = Obj(name, parent, Vector3.zero).AddComponent<ParticleSystem>();
		system.duration = 1;
		if (deactivateOnly.HasValue) {
			system.gameObject.AddComponent<KillParticle>().deactivateOnly = deactivateOnly.Value;
		}
		return system;
	}

	/// <summary>
	/// The background mesh carries the MainButton and is the only highlighted item. Its label sits
	/// 0.1 in front of it and is translated from key.
	/// </summary>
	static MainButton Button(string id, Transform parent, Vector3 localPosition, Vector3 scale, string key) {
		MeshRenderer background = Mesh(id, parent, localPosition, scale);
		Text(id + "Label", background.transform, new Vector3(0, 0, -0.1f), key, "");
		MainButton button = background.gameObject.AddComponent<MainButton>();
		button.buttonId = id;
		button.itemsToHighlight = new[] { background };
		button.highlightColor = Red;
		return button;
	}

	static void ScaleIn(GameObject go, float durationIn, float durationOut) {
		// ScaleInOut scales to one while in, easing out-quad on the way in and in-quad on the way
		// out, over the given durations.
		ScaleInOut scale = go.AddComponent<ScaleInOut>();
		scale.scaleWhileIn = Vector3.one;
		scale.durationIn = durationIn;
		scale.durationOut = durationOut;
		scale.easingIn = Easing.Type.OUT_QUAD;
		scale.easingOut = Easing.Type.IN_QUAD;
	}

	/// Fades the text in from transparent to color and back.
	static ColorTransition Fade(TextMesh text, Color color) {
		// Only alpha differs between the two colors. For example, Red (208, 52, 70) goes from
		// alpha 0 at colorA to full at colorB.
		ColorTransition transition = text.gameObject.AddComponent<ColorTransition>();
		transition.colorA = new Color(color.r, color.g, color.b, 0);
		transition.colorB = color;
		return transition;
	}

	/// A HUD alert: scales and fades in, stays for a beat, then out.
	static HUDAlertController Alert(GameObject go) {
		// An alert scales in over 0.25 s and out over 0.125 s. The ScaleInOut is added before the
		// HUDAlertController on the same object.
		ScaleIn(go, 0.25f, 0.125f);
		return go.AddComponent<HUDAlertController>();
	}

	/// The intro's master or pupil part: slides in from the side, stays, slides on out.
	static Transform Slider(string name, Transform parent, Vector3 localPosition, float delay, float offset) {
		// The same offset is used for entering and leaving. One pass takes 0.5 + 2 + 0.5 = 3 s,
		// which equals controller.introTime, plus the delay: master ends at 3 s, pupil at 3.4 s.
		IntroMovers mover = Obj(name, parent, localPosition).AddComponent<IntroMovers>();
		mover.startDelay = delay;
		mover.startOffsetX = offset;
		mover.leaveOffsetX = offset;
		mover.startDuration = 0.5f;
		mover.stayDuration = 2;
		mover.leaveDuration = 0.5f;
		return mover.transform;
	}

	static GameObject Enemy(string name, Transform parent, GenderManager.Gender gender) {
		GameObject enemy = Obj(name, parent, Vector3.zero);
		enemy.AddComponent<Gender>().gender = gender;
		enemy.AddComponent<EnemyMove>();
		// headCount 2 matches the two head meshes below, which share one spot.
		enemy.AddComponent<EnemyHeadManager>().headCount = 2;
		Transform mesh = Mesh("EnemyMesh", enemy.transform, Vector3.zero, new Vector3(1, 2, 0.5f)).transform;
		// HeartDamage is under the mesh, which is scaled 1 by 2 by 0.5. Its local (0, 0.3, -0.6)
		// therefore lands at (0, 0.6, -0.3), just in front of the body's half-depth of 0.25.
		Transform heart = Obj("HeartDamage", mesh, new Vector3(0, 0.3f, -0.6f)).transform;
		Effect("BloodLarge", heart, null);
		Mesh("head1", enemy.transform, new Vector3(0, 1.3f, 0), Vector3.one * 0.6f);
		Mesh("head2", enemy.transform, new Vector3(0, 1.3f, 0), Vector3.one * 0.6f);
		return enemy;
	}
}
