// The jobs of MenuScene, each played on a script through the start (host/) and checked on what it
// printed: the screens of `show`, sounds, alerts, addresses and the log.
using System;
using System.IO;
using Xunit;
using static HostRun;

/// <summary>
/// Each test runs the host through the local Play with the English locale unless it passes another.
/// The output interleaves the "&gt; command" echoes, the screens of show, and tagged lines such as
/// [sound], [alert] and [url].
/// </summary>
public class MenuTests {

	/// <summary>
	/// HostRun.Play copies this into DOTNET_CULTURE, LANG and LC_ALL for the host process.
	/// </summary>
	const string English = "en_US.UTF-8";

	[Fact]
	public void CreditsOpenAndClose() {
		string output = Play("tap credits\nwait 0.1\nshow\ntap closeCredits\nwait 0.1\nshow\n");
		string[] screens = Screens(output);
		// The trailing space in checks such as "touchable start " keeps them from matching longer
		// object names that begin with the same word.
		Assert.Contains("text creditsLine3 \"Thank you for playing!\"", screens[0]);
		Assert.Contains("text taglineCredits ", screens[0]);
		Assert.DoesNotContain("touchable start ", screens[0]);
		Assert.DoesNotContain("creditsLine", screens[1]);
		Assert.Contains("touchable credits ", screens[1]);
		Assert.Contains("touchable start ", screens[1]);
		Assert.Contains("text taglineMain ", screens[1]);
	}

	[Fact]
	public void HelpPagesForwardAndBackAndClosesFromTheFirstAndTheLastPage() {
		// The script gives seven screens. The first four walk pages 1, 2, 3 and 2. The double left
		// then goes to page 1 and closes, help reopens at page 1, and the triple right goes to 2,
		// then 3, then closes.
		string output = Play("tap help\nwait 0.1\nshow\ntap right\nwait 0.1\nshow\ntap right\nwait 0.1\nshow\n"
			+ "tap left\nwait 0.1\nshow\ntap left\ntap left\nwait 0.1\nshow\n"
			+ "tap help\nwait 0.1\nshow\ntap right\ntap right\ntap right\nwait 0.1\nshow\n");
		string[] screens = Screens(output);
		int[] pages = { 1, 2, 3, 2 };
		for (int i = 0; i < pages.Length; i++) {
			Assert.Contains("text helpPage" + pages[i] + "(Clone) \"" + Page(pages[i]), screens[i]);
			// Splitting on "text helpPage" gives exactly two parts only when one page text is on
			// the screen.
			Assert.Equal(2, screens[i].Split("text helpPage").Length); // one page at a time
		}
		Assert.Contains("touchable help ", screens[4]); // left on the first page closed it
		Assert.DoesNotContain("helpPage", screens[4]);
		Assert.Contains("text helpPage1(Clone) \"" + Page(1), screens[5]); // opened again at the first page
		Assert.Contains("touchable help ", screens[6]); // right on the last page closed it
		Assert.DoesNotContain("helpPage", screens[6]);
	}

	[Fact]
	public void StatsAfterAGameAreRecordedMarkedAnimatedSkippedThenClosed() {
		// seed 1: one item finished, one enemy killed, then the back key twice ends the game
		string output = Play("seed 1\ntap start\nwait 14.6333\ntouch began 391 560\ntouch ended 391 560\nwait 20\n"
			+ "back\nwait 0.2\nback\nwait 4\nshow\ntap closeGameStats\nwait 2\nshow\ntap closeGameStats\nwait 0.5\n"
			+ "tap highscore\nwait 0.1\nshow\n");
		string[] screens = Screens(output);
		Assert.Contains("text killDisplay \"1\"", screens[0]);
		Assert.Contains("text killNewRecord \"New record!\"", screens[0]);
		Assert.Contains("[sound] game_wave_rating", After(output, "wait 4")); // the stats animate
		// After a skipped animation nothing more may sound during the two-second wait.
		Assert.DoesNotContain("[sound]", After(output, "wait 2")); // the first tap skipped the rest
		Assert.Contains("text killDisplay \"1\"", screens[1]);
		Assert.DoesNotContain("killDisplay", screens[2]); // the second tap closed them
		// This matches any first entry whose digits begin with 10.
		Assert.Contains("text highscoreList \"10", screens[2]); // the game's points are in the table
	}

	/// <summary>
	/// These are the first words of each English page, indexed by page minus one; a page outside 1
	/// to 3 throws.
	/// </summary>
	static string Page(int page) {
		return new[] { "Touch each glowing", "When a mark moves", "Hit without missing" }[page - 1];
	}

	[Fact]
	public void HighscoresShowEachTableAndTheChosenTabCannotBeTappedAgain() {
		string folder = SavedState(state => {
			// The entries are stored unsorted (800 before 950), so the screens below show that
			// each table lists the highest value first, each entry followed by a newline.
			state.highscores.enemies.Add(HighScoreEntry.Create("AAA", 12));
			state.highscores.enemies.Add(HighScoreEntry.Create("AAA", 7));
			state.highscores.time.Add(HighScoreEntry.Create("AAA", 95));
			state.highscores.streak.Add(HighScoreEntry.Create("AAA", 30));
			state.highscores.score.Add(HighScoreEntry.Create("AAA", 800));
			state.highscores.score.Add(HighScoreEntry.Create("AAA", 950));
		});
		// The score tab is chosen on opening, so the first tap on it must do nothing. Later
		// showHighscoreKills is tapped again while chosen, which After checks through its nth
		// argument.
		string output = Play("tap highscore\nwait 0.1\nshow\ntap showHighscoreScore\ntap showHighscoreKills\nshow\n"
			+ "tap showHighscoreKills\ntap showHighscoreTime\nshow\ntap showHighscoreStreak\nshow\n"
			+ "tap closeHighscore\nwait 0.1\nshow\n", folder);
		string[] screens = Screens(output);
		Assert.Contains("text highscoreHeader \"Highest scores\"", screens[0]);
		Assert.Contains("text highscoreList \"950\n800\n\"", screens[0]);
		Assert.Contains("text showHighscoreKillsLabel \"Lives\"", screens[0]);
		Assert.DoesNotContain("touchable highscore ", screens[0]);
		Assert.Equal("", After(output, "tap showHighscoreScore")); // the chosen tab is disabled: no sound, no change
		Assert.Contains("[sound] menu_tap_accept", After(output, "tap showHighscoreKills"));
		Assert.Contains("text highscoreHeader \"Most lives taken\"", screens[1]);
		Assert.Contains("text highscoreList \"12\n7\n\"", screens[1]);
		// nth 2 reads the second echo of this tap, made while Kills is already the chosen tab.
		Assert.Equal("", After(output, "tap showHighscoreKills", 2));
		Assert.Contains("text highscoreHeader \"Longest fights in seconds\"", screens[2]);
		Assert.Contains("text highscoreList \"95\n\"", screens[2]);
		Assert.Contains("text highscoreHeader \"Longest streaks\"", screens[3]);
		Assert.Contains("text highscoreList \"30\n\"", screens[3]);
		Assert.DoesNotContain("highscoreHeader", screens[4]);
		Assert.Contains("touchable highscore ", screens[4]);
	}

	[Fact]
	public void SettingsSwitchMusicSoundHandednessAndTheGameMode() {
		string output = Play("show\ntap toggleMusic\nwait 1\ntap toggleMusic\ntap toggleSound\ntap help\ntap closeHelp\n"
			+ "tap toggleSound\ntap credits\ntap closeCredits\ntap toggleHandedness\ntap modeNext\nshow\ntap modePrev\nshow\n");
		string[] screens = Screens(output);
		Assert.Contains("[sound] music_menu_loop", output.Split("> show")[0]); // before the first command
		Assert.Equal("[sound] menu_tap_accept", After(output, "tap toggleMusic").Trim()); // off: the music stopped
		Assert.Contains("[sound] music_menu_loop", After(output, "tap toggleMusic", 2)); // on: it starts again
		// The second toggleSound, after closeHelp, turns effects back on, which the credits check
		// next proves.
		Assert.DoesNotContain("[sound]", After(output, "tap help") + After(output, "tap closeHelp")); // sound off: no effects
		Assert.Contains("[sound] menu_tap_accept", After(output, "tap credits"));
		Assert.Contains("text toggleHandednessLabel \"Right-handed\"", screens[0]);
		Assert.Contains("text toggleHandednessLabel \"Left-handed\"", screens[1]);
		// the play button turns: its zen side comes to the front, and back again
		Assert.Contains("text playFront \"Play\" at (279, 418)", screens[0]);
		// The coordinates after "at" are part of the matched text, so this checks where each face
		// of the play button sits, not only its words.
		Assert.Contains("text playFront \"Play\" at (353, 418)", screens[1]);
		Assert.Contains("text playBack \"Zen\" at (279, 418)", screens[1]);
		Assert.Contains("text playFront \"Play\" at (279, 418)", screens[2]);
	}

	[Fact]
	public void SettingsModeAndHandednessAreSavedEncryptedAndReadBackOnTheNextRun() {
		string folder = HostRun.NewDataFolder();
		// The bare "quit" command ends the run so that the host saves before the second run reads
		// the folder.
		Play("tap toggleMusic\ntap toggleSound\ntap toggleHandedness\ntap modeNext\nquit\n", folder);
		// The save file must not hold the field name as plain text.
		Assert.DoesNotContain("rightHanded", File.ReadAllText(Path.Combine(folder, "SaveGame.dat")));
		string output = Play("wait 0.2\nshow\ntap toggleMusic\ntap help\n", folder);
		string screen = Screens(output)[0];
		Assert.Contains("text toggleHandednessLabel \"Left-handed\"", screen);
		Assert.Contains("text playFront \"Play\" at (353, 418)", screen); // zen mode
		Assert.Equal("[sound] music_menu_loop", After(output, "tap toggleMusic").Trim()); // music was off, sound is off
		Assert.DoesNotContain("[sound]", After(output, "tap help"));
	}

	[Fact]
	public void TheBackKeyAsksBeforeQuittingAndTheGameSavesWhenItQuits() {
		// "alert Stay" and "alert Quit" answer the open alert with that button.
		string output = Play("back\nalert Stay\nshow\nback\nalert Quit\nshow\n");
		Assert.Contains("[alert] Leave the game: Do you really want to quit? [Quit] [Stay]", After(output, "back"));
		Assert.Contains("touchable start ", Screens(output)[0]); // still running
		Assert.Contains("[alert] Leave the game", After(output, "back", 2));
		// IndexOf returns -1 when the Quit answer was never echoed, and Substring then throws.
		string quit = output.Substring(output.IndexOf("> alert Quit"));
		Assert.Contains("saved savegame to ", quit);
		Assert.DoesNotContain("> show", quit); // the application ended
	}

	[Fact]
	public void MoreGamesOpensTheStoreOnAndroid() {
		Assert.Contains("[url] market://search?q=pub:", After(Play("tap moregames\n"), "tap moregames"));
	}

	[Fact]
	public void TheTextsFollowTheDeviceLanguageOrTheSavedOneWithEnglishForALanguageWithoutAFile() {
		// No saved language and a German device locale give the German texts.
		Assert.Contains("text playFront \"Spielen\"", Play("show\n", null, "de_DE.UTF-8"));
		string french = Play("show\n", null, "fr_FR.UTF-8");
		Assert.Contains("file Translations/fr does not exist", french);
		Assert.Contains("text playFront \"Play\"", french);
		// The saved language code wins over the English device locale, reaching both the menu
		// labels and the quit alert.
		string saved = Play("show\nback\n", SavedState(state => state.selectedLanguageIsoCode = "de"));
		Assert.Contains("text toggleHandednessLabel \"Rechtshänder\"", saved);
		Assert.Contains("[alert] Spiel verlassen", saved);
	}

	/// <summary>
	/// Defaulting to English sets the locale variables for every run; HostRun.Play given a null
	/// device would leave the host with the test process's own locale.
	/// </summary>
	static string Play(string script, string folder = null, string device = English) {
		return HostRun.Play(script, folder, device);
	}

	/// A data folder whose save file holds the state that fill gives, as an earlier run would leave it.
	static string SavedState(Action<PlayerState> fill) {
		string folder = HostRun.NewDataFolder();
		var state = new PlayerState();
		fill(state);
		string before = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", folder);
		// PERSISTENT_DATA_PATH is the variable HostRun.Play hands the host as its data folder. It
		// is set to the new folder only around this Set call and then restored, or removed if it
		// was unset, so the rest of the test process keeps its earlier value.
		SaveGame.Instance().Set(state);
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", before);
		return folder;
	}
}
