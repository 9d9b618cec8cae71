// The jobs of GameScene and ZenScene, each played from the menu's start button on a script. A seed
// makes a run repeatable, so the touches below go where `show` printed the items for that seed.
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;
using static HostRun;

public class GameTests {

	// seed 1: the intro, the tutorial's hint, then the first item, an anchor with one touchlet
	static readonly string Opening = "seed 1\ntap start\nwait 14.6333\n" + Tap(391, 560);
	// seed 3: the first item is a movelet, the next one comes 1.9 seconds after it
	static readonly string Seed3Opening = "seed 3\ntap start\nwait 11.5333\n" + Swipe(1032, 122, 846, 89) + "wait 1.9\n";

	[Fact]
	public void AGameStartsWithTheIntroAnEnemyAndTheMainMusic() {
		string output = Play("seed 1\ntap start\nwait 2\nshow\nwait 6\n");
		string intro = Screens(output)[0];
		foreach (string line in new[] { "MasterLine1", "MasterLine2", "PupilLine1", "PupilLine2" }) {
			string text = Text(intro, line);
			Assert.True(text.Length > 0 && !text.Contains('#') && !text.Contains("INTRO_"), line + ": " + text);
		}
		Assert.DoesNotContain("[warning] MasterPupilManager", output); // both intro images were found
		Assert.Contains("[sound] music_main_loop", output);
		Assert.Contains("[sound] game_player_newenemy", After(output, "wait 6")); // the camera turns to the new enemy
	}

	[Fact]
	public void TappingEveryTouchletScoresRaisesTheMultiplierAndDamagesTheEnemyAndATapBesideMisses() {
		string output = Play("seed 4\ntap start\nwait 14.6333\n" + Tap(754, 168, 887, 74) + "wait 4.8667\n" + Tap(463, 294)
			+ Tap(463, 444, 686, 504, 545, 585) + "wait 2.7333\n" + Swipe(446, 413, 500, 222) + "wait 3.4667\n" + Tap(797, 332)
			+ "wait 3.4333\n" + Tap(704, 412) + "show\nwait 1.5\nshow\n");
		Assert.Equal("[sound] game_touchlet_hit", After(output, "touch began 754 168").Trim()); // one of two: no damage yet
		Assert.Contains("[sound] game_enemy_damage_f", After(output, "touch began 887 74"));
		Assert.Equal("[sound] game_touchlet_miss", After(output, "touch began 463 294").Trim());
		string[] screens = Screens(output);
		Assert.True(int.Parse(Text(screens[0], "ItemScore(Clone)")) > 0); // the fifth success's score
		Assert.Equal("x2", Text(screens[0], "MultiplierChangedText"));
		Assert.Contains("[sound] game_player_combo_up", After(output, "wait 1.5"));
		Assert.Equal("x", Text(screens[1], "MultiplierX"));
		Assert.Equal("2", Text(screens[1], "MultiplierValue"));
		Assert.True(int.Parse(Text(screens[1], "Points")) > 0);
	}

	[Fact]
	public void AMoveletScoresAlongItsLineAndFailsWhenTheFingerLeavesItOrLifts() {
		string output = Play(Seed3Opening + Swipe(931, 277, 1064, 140, 1139, 361) + "show\nwait 1.8667\n"
			+ Swipe(942, 110, 742, 110) + "wait 2.9\n" + Tap(481, 443) + "wait 1\n");
		Assert.Contains("[sound] game_touchlet_slide", After(output, "touch began 931 277"));
		Assert.Contains("[sound] game_enemy_damage_m", After(output, "touch moved 1139 361"));
		Assert.True(int.Parse(Text(Screens(output)[0], "ItemScore(Clone)")) > 0);
		string left = After(output, "touch moved 742 110");
		Assert.Contains("too far away!", left);
		Assert.Contains("[sound] game_touchlet_death", left);
		string lifted = After(output, "touch ended 481 443");
		Assert.Contains("other touch phaseEnded", lifted);
		Assert.Contains("[sound] game_touchlet_death", lifted);
	}

	[Fact]
	public void AFailureMakesThePlayerVulnerableASuccessSavesHimAndASecondFailureCostsALife() {
		string output = Play(Seed3Opening + Tap(931, 277) + "wait 0.1\nshow\nwait 2.8333\n"
			+ Swipe(942, 110, 1077, 168, 1033, 348) + "wait 0.1\nshow\nwait 19.7667\nshow\n");
		string[] screens = Screens(output);
		Assert.Contains("[sound] game_player_pain_", After(output, "touch ended 931 277"));
		Assert.Equal("Danger!", Text(screens[0], "DangerSymbol(Clone)"));
		Assert.Contains("[sound] game_player_vulnerable_defended", After(output, "touch moved 1033 348"));
		Assert.Equal("Saved!", Text(screens[1], "SavedSymbol(Clone)"));
		Assert.Null(Text(screens[1], "DangerSymbol(Clone)"));
		Assert.Equal("3", Text(screens[1], "HeartCount"));
		Assert.Equal("2", Text(screens[2], "HeartCount")); // two anchors let pass
	}

	[Fact]
	public void EnemiesDieOneAfterAnotherAndAWaveShowsItsRatingBeforePlayGoesOn() {
		string output = Play(Opening + "wait 2.9333\n" + Swipe(865, 274, 888, 118, 711, 168) + "wait 4.2333\n"
			+ Tap(729, 319, 601, 419, 629, 191) + "wait 2.8\n" + Tap(490, 263, 370, 373) + "wait 2.8667\n" + Tap(571, 271, 667, 403)
			+ "wait 2.1\n" + Swipe(1108, 202, 1043, 46) + "wait 1.0333\n" + Swipe(770, 242, 822, 79) + "wait 2.7667\n"
			+ Tap(735, 275, 941, 377) + "wait 2\n" + Swipe(820, 455, 941, 315, 1135, 421) + "wait 0.9333\n"
			+ Swipe(230, 196, 322, 74) + "wait 1.2\nshow\nwait 6\n");
		Assert.Equal(5, Count(output, "[sound] game_enemy_heart_explode"));
		Assert.Equal(6, Count(output, "[sound] game_player_newenemy")); // the first and one after each death
		Assert.Contains("[sound] game_player_death_", After(output, "touch began 391 560"));
		string screen = Screens(output)[0];
		Assert.Equal("5", Text(screen, "KillCount"));
		Assert.Equal("Wave 1", Text(screen, "WaveNumber"));
		Assert.Contains(Text(screen, "WaveRatingName"), new[] { "Poor", "Okay", "Good", "Great", "Excellent", "Perfect" });
		Assert.Contains("[sound] game_wave_rating", After(output, "touch moved 322 74"));
		Assert.Contains("[sound] game_touchlet_activate", After(output, "wait 6"));
	}

	[Fact]
	public void TheLastLifeLostEndsTheGameAndTheMenuShowsItsStatsThenTheMainMenu() {
		string output = Play(Opening + "wait 20\nshow\nwait 30\nshow\ntap closeGameStats\nwait 1\nshow\n");
		string[] screens = Screens(output);
		Assert.Equal("1", Text(screens[0], "KillCount"));
		Assert.Contains("[sound] music_menu_loop", output);
		Assert.Equal(Text(screens[0], "KillCount"), Text(screens[1], "killDisplay"));
		Assert.Equal(Text(screens[0], "Points"), Text(screens[1], "scoreDisplay"));
		Assert.Equal("1", Text(screens[1], "streakDisplay"));
		Assert.True(Seconds(Text(screens[1], "timeDisplay")) > Seconds(Text(screens[0], "Timer")));
		Assert.Contains("touchable highscore", screens[2]); // closed: back on the main menu
	}

	[Fact]
	public void PauseStopsTheGameResumeGoesOnQuitEndsItAndLosingTheFocusPausesToo() {
		string output = Play(Opening + "wait 2\ntap pause\nwait 0.1\nshow\nwait 2\nshow\ntap resume\nwait 2\nshow\n"
			+ "pause\nwait 0.1\nshow\ntap quit\nwait 5\nshow\n");
		string[] screens = Screens(output);
		Assert.Contains("touchable resume", screens[0]);
		Assert.Equal(Text(screens[0], "Timer"), Text(screens[1], "Timer"));
		Assert.DoesNotContain("touchable resume", screens[2]);
		Assert.True(Seconds(Text(screens[2], "Timer")) >= Seconds(Text(screens[1], "Timer")) + 2);
		Assert.Contains("touchable quit", screens[3]);
		Assert.Contains("[sound] game_player_death_", After(output, "tap quit"));
		Assert.NotNull(Text(screens[4], "killDisplay"));
	}

	[Fact]
	public void TheBackKeyFirstShowsTheToastAndASecondPressWithinThreeSecondsEndsTheGame() {
		string output = Play(Opening + "wait 1\nback\nwait 4\nback\nwait 1\nback\nwait 5\nshow\n");
		string[] presses = output.Split("> back\n");
		Assert.Contains("[toast] Press back again", presses[1]);
		Assert.Contains("[toast] Press back again", presses[2]); // four seconds later: a first press again
		Assert.DoesNotContain("[toast]", presses[3]);
		Assert.Contains("[sound] game_player_death_", presses[3]);
		Assert.NotNull(Text(Screens(output)[0], "killDisplay"));
	}

	[Fact]
	public void OnlyAPlayersFirstGameShowsTheTutorialHint() {
		string folder = HostRun.NewDataFolder();
		string first = Play("seed 1\ntap start\nwait 9\nshow\nback\nwait 1\nback\nwait 5\n", folder);
		Assert.False(string.IsNullOrEmpty(Text(Screens(first)[0], "HudHint")));
		string second = Play("seed 1\ntap start\nwait 9\nshow\n", folder);
		Assert.Null(Text(Screens(second)[0], "HudHint"));
		Assert.Contains("[sound] game_touchlet_activate", second); // the first item came without the hint
	}

	[Fact]
	public void ZenScenePlaysTheZenMusicWithTheFirstLevel() {
		// a tap on an object that does not exist says so: only the first level was placed
		string output = Play("seed 2\ntap modeNext\nwait 1\ntap start\nwait 2\ntap Level 1(Clone)\ntap Level 2(Clone)\ntap Level 3(Clone)\n");
		Assert.Contains("[sound] music_zen_loop", output);
		Assert.DoesNotContain("[sound] music_main_loop", output);
		Assert.DoesNotContain("nothing active named Level 1(Clone)", output);
		Assert.Contains("nothing active named Level 2(Clone)", output);
		Assert.Contains("nothing active named Level 3(Clone)", output);
	}

	[Fact]
	public void TheHudTimerRunsFromTheFirstFinishedItem() {
		string output = Play("seed 1\ntap start\nwait 25\nshow\n" + Tap(391, 560) + "wait 3\nshow\n");
		string[] screens = Screens(output);
		Assert.Equal("0:00", Text(screens[0], "Timer"));
		Assert.Equal("0:03", Text(screens[1], "Timer"));
	}

	static string Play(string script, string dataFolder = null) {
		string output = HostRun.Play(script, dataFolder, "en_US.UTF-8");
		Assert.DoesNotContain("[error]", output);
		return output;
	}

	/// Taps each point: touch began on one frame, ended on the next.
	static string Tap(params int[] points) {
		var script = new StringBuilder();
		for (int i = 0; i < points.Length; i += 2) {
			script.Append("touch began " + points[i] + " " + points[i + 1] + "\ntouch ended " + points[i] + " " + points[i + 1] + "\n");
		}
		return script.ToString();
	}

	/// Touches the first point, moves through the others and lifts the finger at the last.
	static string Swipe(params int[] points) {
		var script = new StringBuilder("touch began " + points[0] + " " + points[1] + "\n");
		for (int i = 2; i < points.Length; i += 2) {
			script.Append("touch moved " + points[i] + " " + points[i + 1] + "\n");
		}
		return script.Append("touch ended " + points[points.Length - 2] + " " + points[points.Length - 1] + "\n").ToString();
	}

	static int Count(string text, string part) {
		return Regex.Matches(text, Regex.Escape(part)).Count;
	}

	static int Seconds(string time) {
		string[] parts = time.Split(':');
		return int.Parse(parts[0]) * 60 + int.Parse(parts[1]);
	}
}
