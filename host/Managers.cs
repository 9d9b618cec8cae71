// The start's part: the "GaldavoManagers" object with a child per manager, holding the values
// that the managers' prefabs would hold in a scene (see shared/HOST.md).
using System.Collections.Generic;
using UnityEngine;

public static class Managers {

	/// <summary>
	/// Each sound name becomes one SoundCombo holding a single 0.5 s clip of the same name.
	/// </summary>
	static readonly string[] Sounds = {
		"menu_tap_accept", "menu_gong", "menu_tap_cancel",
		"game_touchlet_hit", "game_touchlet_slide", "game_touchlet_death", "game_touchlet_miss", "game_touchlet_activate",
		"game_enemy_damage_m", "game_enemy_damage_f", "game_player_pain_m", "game_player_pain_f",
		"game_player_death_m", "game_player_death_f", "game_enemy_heart_explode", "game_player_vulnerable_defended",
		"game_player_newenemy", "game_player_combo_up", "game_player_combo_down", "game_player_heartbeat",
		"game_wave_rating", "intro_woosh_left_to_right", "intro_woosh_right_to_left"
	};

	/// <summary>
	/// Each music name becomes one track with a 60 s clip, volume 1, and 1 s fades in and out.
	/// </summary>
	static readonly string[] Music = { "music_menu_loop", "music_main_loop", "music_zen_loop" };

	static readonly string[] Achievements = {
		"pacifist", "5mins", "10mins", "20mins", "pointslow", "pointsmed", "pointshigh",
		"50targets", "100targets", "500targets", "firstgame", "10games", "100games", "50lives", "500lives", "5000lives"
	};

	/// <summary>
	/// Ids missing from this table get maxIncrementIfAny 0, because TryGetValue sets max to 0 when
	/// the key is not found.
	/// </summary>
	static readonly Dictionary<string, int> Increments = new Dictionary<string, int> {
		{ "10games", 10 }, { "100games", 100 }, { "50lives", 50 }, { "500lives", 500 }, { "5000lives", 5000 }
	};

	static readonly SettingsManager.GameService[] Services = {
		SettingsManager.GameService.GooglePlayGameServices, SettingsManager.GameService.GameCenter
	};

	/// Builds the managers unless a scene built them before (they are kept across scenes).
	public static void BuildOnce() {
		// GameObject.Find searches active objects by name. The early return means later calls add
		// nothing while the first root is still active.
		if (GameObject.Find("GaldavoManagers")) {
			return;
		}
		var root = new GameObject("GaldavoManagers");
		// Each manager goes on its own child of the root, named after its type by Add.
		root.AddComponent<SbManagerProvider>();

		var sound = Add<SoundManager>(root);
		var sounds = new List<SoundManager.SoundCombo>();
		foreach (string name in Sounds) {
			sounds.Add(new SoundManager.SoundCombo { name = name, randomizedClips = new List<AudioClip> { new AudioClip(name, 0.5f) } });
		}
		sound.soundClips = sounds.ToArray();

		var music = Add<MusicManager>(root);
		var tracks = new List<MusicManager.MusicCombo>();
		foreach (string name in Music) {
			tracks.Add(new MusicManager.MusicCombo {
				name = name, randomizedClips = new List<AudioClip> { new AudioClip(name, 60f) }, volume = 1,
				fadeInTime = 1f, fadeOutTime = 1f
			});
		}
		music.musicClips = tracks.ToArray();

		var points = Add<PointManager>(root);
		points.pointSettings = new PointManagerBaseSettings();
		// The thresholds rise from 0 to 0.95, and index i is cast to Rating i. This gives six
		// ratings, matching the six colors in GameScene's item score map.
		float[] needed = { 0f, 0.3f, 0.5f, 0.7f, 0.85f, 0.95f };
		points.ratingSettings = new PointManagerRatingSettings[needed.Length];
		for (int i = 0; i < needed.Length; i++) {
			points.ratingSettings[i] = new PointManagerRatingSettings { rating = (PointManager.Rating)i, relativePointsNeeded = needed[i] };
		}

		var achievements = Add<AchievementManager>(root);
		var achievementList = new List<AchievementManager.Achievement>();
		foreach (SettingsManager.GameService service in Services) {
			// There are 16 achievement ids per service, so 32 entries in total. For example,
			// "5mins" becomes "gc.5mins" for Game Center and "gpgs.5mins" for Google Play.
			string prefix = service == SettingsManager.GameService.GameCenter ? "gc." : "gpgs.";
			foreach (string id in Achievements) {
				int max;
				Increments.TryGetValue(id, out max);
				achievementList.Add(new AchievementManager.Achievement { internalId = id, gameServiceId = prefix + id, gameService = service, maxIncrementIfAny = max });
			}
		}
		achievements.achievements = achievementList.ToArray();
		// The list marks Android and iPhone as active.
		achievements.activeOn = new[] {
			new AchievementManager.ActiveByPlatform { platform = RuntimePlatform.Android, active = true },
			new AchievementManager.ActiveByPlatform { platform = RuntimePlatform.IPhonePlayer, active = true }
		};

		var leaderboards = Add<LeaderboardManager>(root);
		leaderboards.leaderboards = new List<LeaderboardManager.Leaderboard>();
		foreach (SettingsManager.GameService service in Services) {
			string prefix = service == SettingsManager.GameService.GameCenter ? "gc." : "gpgs.";
			// Three boards for each of two services gives six leaderboards, such as "gpgs.kills".
			foreach (string name in new[] { "kills", "points", "streak" }) {
				leaderboards.leaderboards.Add(new LeaderboardManager.Leaderboard { name = name, gameServiceId = prefix + name, gameService = service });
			}
		}

		var masterPupil = Add<MasterPupilManager>(root);
		masterPupil.colorWheel = new Color[9];
		for (int i = 0; i < masterPupil.colorWheel.Length; i++) {
			// Red rises and green falls in eighths, and blue cycles 0, 0.5, 1. For example, i = 0
			// gives (0, 1, 0), i = 4 gives (0.5, 0.5, 0.5), and i = 8 gives (1, 0, 1).
			masterPupil.colorWheel[i] = new Color(i / 8f, 1f - i / 8f, (i % 3) / 2f);
		}
		masterPupil.introImages = new List<MasterPupilMaterial>();
		// Two types, two genders and two modes give eight materials, named for example
		// "intro_pupil_female_zen".
		foreach (MasterPupilType type in new[] { MasterPupilType.Master, MasterPupilType.Pupil }) {
			foreach (GenderManager.Gender gender in new[] { GenderManager.Gender.Male, GenderManager.Gender.Female }) {
				foreach (bool zen in new[] { false, true }) {
					var image = new Material();
					image.name = "intro_" + type.ToString().ToLower() + "_" + gender.ToString().ToLower() + (zen ? "_zen" : "");
					masterPupil.introImages.Add(new MasterPupilMaterial { image = image, type = type, gender = gender, forZenMode = zen });
				}
			}
		}

		// one to four parts per item, one to six hits per enemy, more of the larger ones as enemies die
		var itemAmounts = Add<TouchItemAmountManager>(root);
		// For item amounts, five and six stay at 0 in the start, max and increment values alike.
		itemAmounts.startValues = Possibilities(4, 2, 1, 0, 0, 0);
		itemAmounts.maxValues = Possibilities(4, 4, 4, 4, 0, 0);
		itemAmounts.incrementValues = Possibilities(1, 1, 1, 1, 0, 0);
		var hitpoints = Add<EnemyHitpointManager>(root);
		hitpoints.startValues = Possibilities(4, 2, 1, 0, 0, 0);
		hitpoints.maxValues = Possibilities(4, 4, 4, 3, 2, 1);
		hitpoints.incrementValues = Possibilities(1, 1, 1, 1, 1, 1);
	}

	/// <summary>
	/// Add creates one child per manager type, named after the type.
	/// </summary>
	static T Add<T>(GameObject root) where T : Component {
		var child = new GameObject(typeof(T).Name);
		child.transform.parent = root.transform;
		return child.AddComponent<T>();
	}

	/// <summary>
	/// The six arguments map in order to One through Six.
	/// </summary>
	static AbstractPossibilityBalanceManager.PossibilityValues Possibilities(int one, int two, int three, int four, int five, int six) {
		return new AbstractPossibilityBalanceManager.PossibilityValues {
			One = one, Two = two, Three = three, Four = four, Five = five, Six = six
		};
	}
}
