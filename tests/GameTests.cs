// The jobs of GameScene and ZenScene, each played from the menu's start button on a script. A seed
// makes a run repeatable, so the touches below go where `show` printed the items for that seed.
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;
using static HostRun;

/// <summary>
/// Each test runs the host in a process of its own through the local Play, which also fails the
/// test on any "[error]" line. The checks then read the output three ways: After for what one
/// command printed, Screens for the screens that show printed, and Text for one TextMesh's text,
/// which is null when that object is not on the screen.
/// </summary>
public class GameTests {

	// seed 1: the intro, the tutorial's hint, then the first item, an anchor with one touchlet
	static readonly string Opening = "seed 1\ntap start\nwait 14.6333\n" + Tap(391, 560);
	// seed 170: the first item is a movelet, the next one comes 2.9667 seconds after it
	static readonly string Seed170Opening = "seed 170\ntap start\nwait 11.5333\n" + Swipe(561, 249, 411, 129, 534, 50) + "wait 2.9667\n";

	[Fact]
	public void AGameStartsWithTheIntroAnEnemyAndTheMainMusic() {
		// The show after wait 2 catches the intro while its lines are up; the wait 6 after it
		// gives the span that the last assertion reads.
		string output = Play("seed 1\ntap start\nwait 2\nshow\nwait 6\n");
		string intro = Screens(output)[0];
		foreach (string line in new[] { "MasterLine1", "MasterLine2", "PupilLine1", "PupilLine2" }) {
			string text = Text(intro, line);
			// A null text, meaning the line is not shown, throws on Length, so the test fails
			// there and this message is never built.
			Assert.True(text.Length > 0 && !text.Contains('#') && !text.Contains("INTRO_"), line + ": " + text);
		}
		Assert.DoesNotContain("[warning] MasterPupilManager", output); // both intro images were found
		Assert.Contains("[sound] music_main_loop", output);
		// wait 6 is the script's last command, so After reads from its echo to the end of the
		// output.
		Assert.Contains("[sound] game_player_newenemy", After(output, "wait 6")); // the camera turns to the new enemy
	}

	[Fact]
	public void TappingEveryTouchletScoresRaisesTheMultiplierAndDamagesTheEnemyAndATapBesideMisses() {
		// Tap with several points taps each in turn, so Tap(459, 473, 547, 260) is two separate
		// taps. The same holds for Tap(714, 391, 942, 424, 845, 294), which is three taps, not a
		// drag.
		string output = Play("seed 80\ntap start\nwait 14.5333\n" + Tap(459, 473, 547, 260) + "wait 1.8667\n" + Tap(550, 150)
			+ Swipe(430, 54, 595, 145) + "wait 4.8333\n" + Tap(393, 317) + "wait 5.1333\n" + Tap(714, 391, 942, 424, 845, 294)
			+ "wait 4.1\n" + Tap(525, 391, 630, 515) + "show\nwait 1.5\nshow\n");
		// Equal after Trim requires the hit sound to be the only line printed between this touch
		// and the next echoed command, so any extra sound, such as a damage one, fails it.
		Assert.Equal("[sound] game_touchlet_hit", After(output, "touch began 459 473").Trim()); // one of two: no damage yet
		Assert.Contains("[sound] game_enemy_damage_f", After(output, "touch began 547 260"));
		// This touch comes right after a wait and touches no touchlet, so the miss sound alone is
		// expected.
		Assert.Equal("[sound] game_touchlet_miss", After(output, "touch began 550 150").Trim());
		string[] screens = Screens(output);
		// Text escapes the name for the regex, so the parentheses in "ItemScore(Clone)" match
		// literally; int.Parse throws if the score is not shown.
		Assert.True(int.Parse(Text(screens[0], "ItemScore(Clone)")) > 0); // the fifth success's score
		Assert.Equal("x2", Text(screens[0], "MultiplierChangedText"));
		Assert.Contains("[sound] game_player_combo_up", After(output, "wait 1.5"));
		// screens[1] is taken 1.5 seconds later, when the HUD shows the multiplier as the two
		// separate texts "x" and "2".
		Assert.Equal("x", Text(screens[1], "MultiplierX"));
		Assert.Equal("2", Text(screens[1], "MultiplierValue"));
		Assert.True(int.Parse(Text(screens[1], "Points")) > 0);
	}

	[Fact]
	public void AMoveletScoresAlongItsLineAndFailsWhenTheFingerLeavesItOrLifts() {
		// Swipe with two points gives began at the first, moved to the second and ended at the
		// second. So "touch moved 837 179" below is the move along the line, and "touch moved 494
		// 631" is a move away from it.
		string output = Play(Seed170Opening + Swipe(716, 297, 837, 179) + "show\nwait 1.3\n" + Swipe(534, 435, 494, 631)
			+ "wait 4.1\n" + Tap(482, 430) + "wait 4.2333\n" + Tap(896, 457) + "wait 2.2333\n" + Tap(727, 405) + "wait 1\n");
		Assert.Contains("[sound] game_touchlet_slide", After(output, "touch began 716 297"));
		Assert.Contains("[sound] game_enemy_damage_m", After(output, "touch moved 837 179"));
		Assert.True(int.Parse(Text(Screens(output)[0], "ItemScore(Clone)")) > 0);
		// This reads only what the move printed, before its own "touch ended" echo.
		string left = After(output, "touch moved 494 631");
		Assert.Contains("too far away!", left);
		Assert.Contains("[sound] game_touchlet_death", left);
		// Tap(727, 405) puts the finger down and lifts it on the next frame; the lift is what the
		// output after "touch ended" must answer.
		string lifted = After(output, "touch ended 727 405");
		Assert.Contains("other touch phaseEnded", lifted);
		Assert.Contains("[sound] game_touchlet_death", lifted);
	}

	[Fact]
	public void AFailureMakesThePlayerVulnerableASuccessSavesHimAndASecondFailureCostsALife() {
		// This is the same seed-170 item that the movelet test swipes, here only tapped at its
		// start and lifted, so it fails. The swipe that follows is expected to count as a success
		// while the player is vulnerable.
		string output = Play(Seed170Opening + Tap(716, 297) + "wait 0.1\nshow\nwait 1.9333\n"
			+ Swipe(534, 435, 566, 280) + "wait 0.1\nshow\nwait 11.7\nshow\n");
		string[] screens = Screens(output);
		Assert.Contains("[sound] game_player_pain_", After(output, "touch ended 716 297"));
		Assert.Equal("Danger!", Text(screens[0], "DangerSymbol(Clone)"));
		Assert.Contains("[sound] game_player_vulnerable_defended", After(output, "touch moved 566 280"));
		Assert.Equal("Saved!", Text(screens[1], "SavedSymbol(Clone)"));
		// Text returns null when the object is not on the screen, so the danger symbol must be
		// gone once the player is saved.
		Assert.Null(Text(screens[1], "DangerSymbol(Clone)"));
		Assert.Equal("3", Text(screens[1], "HeartCount"));
		Assert.Equal("2", Text(screens[2], "HeartCount")); // two items let pass
	}

	[Fact]
	public void EnemiesDieOneAfterAnotherAndAWaveShowsItsRatingBeforePlayGoesOn() {
		string output = Play(Opening + "wait 2.9333\n" + Swipe(1111, 508, 1171, 308, 928, 335) + "wait 4.1667\n"
			+ Tap(605, 288, 761, 241) + "wait 2.8667\n" + Tap(966, 393, 850, 508) + "wait 2.1667\n" + Swipe(706, 303, 816, 185, 607, 96)
			+ "wait 1\n" + Swipe(257, 90, 402, 79, 310, 278) + "wait 3.6333\n" + Tap(877, 343) + "wait 1\n"
			+ Swipe(371, 519, 504, 327, 275, 261) + "wait 0.9333\n" + Swipe(856, 54, 665, 145) + "wait 1.2\nshow\nwait 6\n");
		// Count escapes the text, so the brackets in "[sound]" match literally. Five explosions
		// agree with the KillCount of 5 checked below.
		Assert.Equal(5, Count(output, "[sound] game_enemy_heart_explode"));
		Assert.Equal(6, Count(output, "[sound] game_player_newenemy")); // the first and one after each death
		// "touch began 391 560" is the Opening's single tap, the first touch of the run.
		Assert.Contains("[sound] game_player_death_", After(output, "touch began 391 560"));
		string screen = Screens(output)[0];
		Assert.Equal("5", Text(screen, "KillCount"));
		Assert.Equal("Wave 1", Text(screen, "WaveNumber"));
		Assert.Contains(Text(screen, "WaveRatingName"), new[] { "Poor", "Okay", "Good", "Great", "Excellent", "Perfect" });
		// The rating sound must follow the last move of the final swipe, before that swipe's end
		// is echoed.
		Assert.Contains("[sound] game_wave_rating", After(output, "touch moved 665 145"));
		// A touchlet activating in the six seconds after the rating shows that play went on.
		Assert.Contains("[sound] game_touchlet_activate", After(output, "wait 6"));
	}

	[Fact]
	public void TheLastLifeLostEndsTheGameAndTheMenuShowsItsStatsThenTheMainMenu() {
		// screens[0] is taken in play after wait 20, screens[1] on the stats after wait 30, and
		// screens[2] after closeGameStats.
		string output = Play(Opening + "wait 20\nshow\nwait 30\nshow\ntap closeGameStats\nwait 1\nshow\n");
		string[] screens = Screens(output);
		Assert.Equal("1", Text(screens[0], "KillCount"));
		Assert.Contains("[sound] music_menu_loop", output);
		Assert.Equal(Text(screens[0], "KillCount"), Text(screens[1], "killDisplay"));
		Assert.Equal(Text(screens[0], "Points"), Text(screens[1], "scoreDisplay"));
		Assert.Equal("1", Text(screens[1], "streakDisplay"));
		// Seconds turns "m:ss" into seconds. The stats time must exceed the HUD timer that was
		// read 30 seconds earlier.
		Assert.True(Seconds(Text(screens[1], "timeDisplay")) > Seconds(Text(screens[0], "Timer")));
		Assert.Contains("touchable highscore", screens[2]); // closed: back on the main menu
	}

	[Fact]
	public void PauseStopsTheGameResumeGoesOnQuitEndsItAndLosingTheFocusPausesToo() {
		string output = Play(Opening + "wait 2\ntap pause\nwait 0.1\nshow\nwait 2\nshow\ntap resume\nwait 2\nshow\n"
			+ "pause\nwait 0.1\nshow\ntap quit\nwait 5\nshow\n");
		string[] screens = Screens(output);
		Assert.Contains("touchable resume", screens[0]);
		// Two seconds paused leave the timer text unchanged.
		Assert.Equal(Text(screens[0], "Timer"), Text(screens[1], "Timer"));
		Assert.DoesNotContain("touchable resume", screens[2]);
		// After resume and a 2-second wait, the timer must have advanced by at least those 2
		// seconds.
		Assert.True(Seconds(Text(screens[2], "Timer")) >= Seconds(Text(screens[1], "Timer")) + 2);
		// The bare "pause" command, not a tap, stands for the lost focus; it must bring up the
		// same pause screen with its quit button.
		Assert.Contains("touchable quit", screens[3]);
		Assert.Contains("[sound] game_player_death_", After(output, "tap quit"));
		Assert.NotNull(Text(screens[4], "killDisplay"));
	}

	[Fact]
	public void TheBackKeyFirstShowsTheToastAndASecondPressWithinThreeSecondsEndsTheGame() {
		string output = Play(Opening + "wait 1\nback\nwait 4\nback\nwait 1\nback\nwait 5\nshow\n");
		// presses[0] is everything before the first back. Each later part runs from one back echo
		// to the next, so it also holds the output of the wait that follows.
		string[] presses = output.Split("> back\n");
		Assert.Contains("[toast] Press back again", presses[1]);
		Assert.Contains("[toast] Press back again", presses[2]); // four seconds later: a first press again
		// The third press comes one second after the second, within the three seconds, so it ends
		// the game instead of showing the toast.
		Assert.DoesNotContain("[toast]", presses[3]);
		Assert.Contains("[sound] game_player_death_", presses[3]);
		Assert.NotNull(Text(Screens(output)[0], "killDisplay"));
	}

	[Fact]
	public void OnlyAPlayersFirstGameShowsTheTutorialHint() {
		string folder = HostRun.NewDataFolder();
		// The first run ends its game with two backs one second apart. The second run is given the
		// same data folder, so it starts from the save file the first run left.
		string first = Play("seed 1\ntap start\nwait 9\nshow\nback\nwait 1\nback\nwait 5\n", folder);
		Assert.False(string.IsNullOrEmpty(Text(Screens(first)[0], "HudHint")));
		string second = Play("seed 1\ntap start\nwait 9\nshow\n", folder);
		// Null here means no HudHint object is on the screen at all, not an empty text.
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
		// Twenty-five seconds pass before the first item is touched, yet the timer still reads
		// 0:00.
		Assert.Equal("0:00", Text(screens[0], "Timer"));
		Assert.Equal("0:03", Text(screens[1], "Timer"));
	}

	static string Play(string script, string dataFolder = null) {
		// Every run uses the en_US locale, so the English texts asserted above apply.
		string output = HostRun.Play(script, dataFolder, "en_US.UTF-8");
		Assert.DoesNotContain("[error]", output);
		return output;
	}

	/// Taps each point: touch began on one frame, ended on the next.
	static string Tap(params int[] points) {
		var script = new StringBuilder();
		// Points come as x, y pairs; an odd count throws IndexOutOfRangeException on the last x.
		for (int i = 0; i < points.Length; i += 2) {
			script.Append("touch began " + points[i] + " " + points[i + 1] + "\ntouch ended " + points[i] + " " + points[i + 1] + "\n");
		}
		return script.ToString();
	}

	/// Touches the first point, moves through the others and lifts the finger at the last.
	static string Swipe(params int[] points) {
		// The end repeats the last point. With only two numbers the loop adds no move, so the
		// result is a tap at one point.
		var script = new StringBuilder("touch began " + points[0] + " " + points[1] + "\n");
		for (int i = 2; i < points.Length; i += 2) {
			script.Append("touch moved " + points[i] + " " + points[i + 1] + "\n");
		}
		return script.Append("touch ended " + points[points.Length - 2] + " " + points[points.Length - 1] + "\n").ToString();
	}

	static int Count(string text, string part) {
		// The part is escaped, so it is matched as plain text; overlapping occurrences are not
		// counted twice.
		return Regex.Matches(text, Regex.Escape(part)).Count;
	}

	static int Seconds(string time) {
		// For example, "1:05" gives 1 * 60 + 5 = 65. A null text, meaning the timer is not shown,
		// throws here.
		string[] parts = time.Split(':');
		return int.Parse(parts[0]) * 60 + int.Parse(parts[1]);
	}
}
