// The rules the jobs rest on that need no scene, through the scripts' own classes on the engine
// stand-in: highscore tables, points, the save file, translations, balanced values and easing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test gets an empty engine, its own data folder for the save file and no loaded
/// translations, so managers fetched with Get start fresh and nothing one test writes is read by
/// the next.
/// </summary>
public class RulesTests : IDisposable {
	/// <summary>
	/// A fresh folder per instance; xUnit builds a new instance for every test, and Dispose deletes
	/// the folder with everything in it.
	/// </summary>
	readonly string dataFolder = HostRun.NewDataFolder();

	public RulesTests() {
		EngineHost.Reset();
		// The save test finds SaveGame.dat under this folder, so the save path follows this
		// variable.
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataFolder);
		// Both maps are static, so they are cleared here; the first Localizer.Get then loads a
		// language again instead of reusing maps set by an earlier test.
		Localizer.languageMap = Localizer.defaultLanguageMap = null;
	}

	public void Dispose() {
		// Reset comes before the delete, since destroying the manager writes the save into this
		// folder.
		EngineHost.Reset();
		Localizer.languageMap = Localizer.defaultLanguageMap = null;
		Directory.Delete(dataFolder, true);
	}

	[Fact]
	public void AHighscoreTableRanksValuesAndAFullOneRejectsWhatDoesNotBeatItsMinimum() {
		// The table holds five entries, highest first, and SetMaxScore returns the 1-based rank
		// the value took, or 0 when it is not entered; trace: 30 then 50 puts 50 first, 40 goes
		// between them at 2, the second 40 at 3, and 10 fills place 5.
		PlayerStateManager player = PlayerStateManager.Get();
		Assert.Equal(1, player.SetMaxScore(30));
		Assert.Equal(1, player.SetMaxScore(50));
		Assert.Equal(2, player.SetMaxScore(40));
		Assert.Equal(3, player.SetMaxScore(40)); // a tie goes behind the older entry
		Assert.Equal(5, player.SetMaxScore(10)); // a table not yet full takes anything
		Assert.Equal(0, player.SetMaxScore(10)); // full: its minimum itself is rejected
		Assert.Equal(4, player.SetMaxScore(35)); // and the lowest entry drops out
		// The final order shows 35 took rank 4 behind 50, 40 and 40, and that 10 is gone.
		Assert.Equal(new[] { 50, 40, 40, 35, 30 }, player.GetScoreHighscore().Select(e => e.value));
		Assert.Equal(50, player.maxScore); // the record only grows
		Assert.Empty(player.GetEnemyHighscore()); // each table is its own
	}

	[Fact]
	public void RenamingNamesOnlyTheEntriesJustAddedThatNoRejectionDropped() {
		// Entries added by the SetMax methods wait for SetNameForLastHighscores to name them;
		// these five streaks fill the streak table.
		PlayerStateManager player = PlayerStateManager.Get();
		for (int i = 1; i <= 5; i++) {
			player.SetMaxStreak(i * 10);
		}
		Assert.Equal(0, player.SetMaxStreak(5)); // rejected: the pending streak entry (50) is forgotten
		player.SetMaxEnemies(7);
		player.SetMaxTime(60);
		player.SetNameForLastHighscores("BOB");
		// Single shows each of these tables got exactly one entry, the one just added.
		Assert.Equal("BOB", player.GetEnemyHighscore().Single().name);
		Assert.Equal("BOB", player.GetTimeHighscore().Single().name);
		// None of the streak entries is renamed; they keep the default AAA name.
		Assert.All(player.GetStreakHighscore(), e => Assert.Equal("AAA", e.name));
		player.SetNameForLastHighscores("EVE"); // nothing is pending any more
		Assert.Equal("BOB", player.GetEnemyHighscore().Single().name);
	}

	[Fact]
	public void ThePlayerStateIsSavedEncryptedAndReadBackByTheNextScene() {
		PlayerStateManager player = PlayerStateManager.Get();
		player.SetMaxScore(123);
		player.SetNameForLastHighscores("ZED");
		player.settingsMusic = false;
		player.gameMode = PlayerState.GameMode.Zen;
		player.IncrementGamesPlayed();
		EngineHost.Reset(); // the manager saves as it is destroyed

		// The save is one base64 text; the check looks for the name in the raw text and in both
		// the UTF-16 and the UTF-8 reading of the decoded bytes, so a name kept as plain text in
		// any of them fails.
		string text = File.ReadAllText(Path.Combine(dataFolder, "SaveGame.dat"));
		byte[] bytes = Convert.FromBase64String(text);
		Assert.DoesNotContain("ZED", Encoding.Unicode.GetString(bytes) + Encoding.UTF8.GetString(bytes) + text);

		// Get after Reset builds a new manager, which has to read the state back from the file.
		player = PlayerStateManager.Get();
		HighScoreEntry entry = player.GetScoreHighscore().Single();
		Assert.Equal(("ZED", 123), (entry.name, entry.value));
		// settingsSound was never changed, so true shows its default survives next to the changed
		// music flag.
		Assert.Equal((false, true), (player.settingsMusic, player.settingsSound));
		Assert.Equal(PlayerState.GameMode.Zen, player.gameMode);
		// maxScore follows the highscore set before the save; gamesPlayed is the one increment.
		Assert.Equal((1, 123), (player.gamesPlayed, player.maxScore));
	}

	/// <summary>
	/// Writes through the real encryption with a truncated JSON text in place of the serialized
	/// state; the test then reads SaveGame.Instance(), so this name has to lead to the same
	/// SaveGame.dat.
	/// </summary>
	class BrokenSave : SaveGame {
		public BrokenSave() { name = "SaveGame"; }
		protected override void Serialize() { decrypted = "{\"firstPlay\": fal"; }
	}

	[Fact]
	public void AMalformedOrUnencryptedSaveGivesAFreshState() {
		string file = Path.Combine(dataFolder, "SaveGame.dat");
		// Valid JSON that was never encrypted: its false values must be ignored, so the defaults
		// of true come back.
		File.WriteAllText(file, "{\"firstPlay\": false, \"rightHanded\": false}");
		PlayerState state = SaveGame.Instance().Get();
		Assert.True(state.firstPlay && state.rightHanded);
		// A text that is not base64 at all.
		File.WriteAllText(file, "not a save!");
		Assert.True(SaveGame.Instance().Get().firstPlay);
		foreach (string text in new[] { "", "AAAA" }) { // empty, and base64 that is no cipher of the save
			File.WriteAllText(file, text);
			Assert.True(SaveGame.Instance().Get().firstPlay);
		}
		new BrokenSave().Set(new PlayerState()); // encrypted, but not JSON inside
		state = SaveGame.Instance().Get();
		Assert.True(state.firstPlay);
		// A fresh state also means empty highscore tables and -1 for currentMasterColorIndex, not
		// values left over from the broken text.
		Assert.Empty(state.highscores.score);
		Assert.Equal(-1, state.currentMasterColorIndex);
	}

	/// <summary>
	/// Gives the points manager six rating thresholds, one per Rating in enum order: index 0 (Poor)
	/// needs nothing, Okay 0.3, Good 0.5 and Great 0.7; ResetLevel then ResetWave starts wave 1.
	/// </summary>
	static PointManager Points() {
		PointManager points = PointManager.Get();
		float[] needed = { 0f, 0.3f, 0.5f, 0.7f, 0.85f, 0.95f };
		points.ratingSettings = needed.Select((n, i) => new PointManagerRatingSettings { rating = (PointManager.Rating)i, relativePointsNeeded = n }).ToArray();
		points.ResetLevel();
		points.ResetWave();
		return points;
	}

	[Fact]
	public void PointsFollowTheHitTimeTheWaveAndTheKills() {
		// Touchlet hits gather between StartRegisterTouchletPoints and the anchor call, which adds
		// them up once.
		PointManager points = Points();
		points.StartRegisterTouchletPoints();
		points.RegisterTouchletHit(1f, 0.04f); // within the first 5 % of its life: the most, 10
		points.RegisterTouchletHit(1f, 0.43f); // 40 % into the rest: ceil(lerp(10, 2, 0.4)) = 7
		Assert.Equal(17, points.GetAndAddPointsForRegisteredTouchletAnchor());
		Assert.Equal(0, points.GetAndAddPointsForRegisteredTouchletAnchor()); // the hits are used up
		points.ResetWave(); // wave 2 gives (p + 2p) / 2
		Assert.Equal(45, points.GetAndAddPointsForMovelet(1f, 0.05f, 3)); // 15 for each of 3 segments
		points.pointSettings.SetEnemiesKilled(25); // two steps of 10 kills: 6..30 a part
		Assert.Equal(45, points.GetAndAddPointsForMovelet(1f, 0f, 1));
		// 17 from the touchlet hits, 45 from three segments in wave 2 and 45 from one segment with
		// the kill bonus add up to 107.
		Assert.Equal(107, points.GetPoints());

		var seen = new List<(int, int, PointManager.Rating)>();
		Action<int, int, PointManager.Rating> onChange = (total, reached, rating) => seen.Add((total, reached, rating));
		PointManager.onPointsChange += onChange;
		try {
			points.ResetLevel(); // no waves, no points, kills forgotten
			Assert.Equal((0, 0, PointManager.Rating.Poor), seen.Single());
			points.ResetWave();
			// 10, the plain most for one segment, shows the wave factor and the kill bonus are
			// both gone.
			Assert.Equal(10, points.GetAndAddPointsForMovelet(1f, 0f, 1));
			Assert.Equal(10, points.GetPoints());
		} finally {
			PointManager.onPointsChange -= onChange;
		}
	}

	[Fact]
	public void RatingsPlaceReachedPointsBetweenTheLeastAndTheMostPossible() {
		// onPointsChange passes the level total, the points just reached and their rating,
		// (reached - least) / (most - least) for the same action, compared with the thresholds
		// from Points.
		PointManager points = Points();
		var seen = new List<(int, int, PointManager.Rating)>();
		Action<int, int, PointManager.Rating> onChange = (total, reached, rating) => seen.Add((total, reached, rating));
		PointManager.onPointsChange += onChange;
		try {
			points.GetAndAddPointsForMovelet(1f, 0.595f, 1); // 6 of 2..10: exactly the 0.5 Good needs
			Assert.Equal((6, 6, PointManager.Rating.Good), seen.Last());
			Assert.Equal(PointManager.Rating.Good, points.GetCurrentWaveRating());
			points.StartRegisterTouchletPoints();
			points.RegisterTouchletHit(1f, 0f);
			points.RegisterTouchletHit(1f, 0.43f);
			points.GetAndAddPointsForRegisteredTouchletAnchor(); // 17 of 4..20: 0.81
			// Two hits give a least of 4 and a most of 20, so 17 rates (17 - 4) / 16 = 0.81, above
			// Great's 0.7 and below the next threshold of 0.85.
			Assert.Equal((23, 17, PointManager.Rating.Great), seen.Last());
			Assert.Equal(PointManager.Rating.Great, points.GetCurrentWaveRating()); // the wave so far, 23 of 6..30: 0.71
			points.ResetWave(); // wave 2 raises the least and the most as it raises the points
			points.GetAndAddPointsForMovelet(1f, 0.595f, 1); // 6 is 9 in wave 2, of 3..15: 0.5
			Assert.Equal((32, 9, PointManager.Rating.Good), seen.Last());
			points.GetAndAddPointsForMovelet(1f, 1f, 1); // the least, 2, is 3 in wave 2: 0
			Assert.Equal((35, 3, PointManager.Rating.Poor), seen.Last());
			Assert.Equal(PointManager.Rating.Poor, points.GetCurrentWaveRating()); // 12 of 6..30: 0.25
			Assert.Equal(PointManager.Rating.Okay, points.GetLevelRating()); // the waves' mean: 0.48
		} finally {
			PointManager.onPointsChange -= onChange;
		}
	}

	[Fact]
	public void EveryFifthStepOfAChainRaisesTheMultiplierByTwoUpToItsCap() {
		// onMultiplierChanged passes the multiplier and the steps made toward its next raise.
		PointManager points = Points();
		var seen = new List<(int, int)>();
		Action<int, int> onChange = (multiplier, progress) => seen.Add((multiplier, progress));
		PointManager.onMultiplierChanged += onChange;
		try {
			for (int i = 1; i <= 4; i++) {
				points.AddMultiplierStep();
			}
			Assert.Equal((1, 4), seen.Last());
			points.AddMultiplierStep();
			Assert.Equal((2, 0), seen.Last());
			points.StartRegisterTouchletPoints();
			points.RegisterTouchletHit(1f, 0f);
			Assert.Equal(20, points.GetAndAddPointsForRegisteredTouchletAnchor()); // the most, doubled
			// Steps 6 to 62 make 62 in all: 12 full groups of five and 2 toward the next.
			for (int i = 6; i <= 62; i++) {
				points.AddMultiplierStep();
			}
			Assert.Equal((20, 2), seen.Last()); // 2 * 12 is capped
			points.ResetMultiplier();
			Assert.Equal((1, 0), seen.Last());
			Assert.Equal(62, points.GetHighComboChain()); // the best chain outlives a reset
			points.ResetLevel();
			Assert.Equal(0, points.GetHighComboChain());
		} finally {
			PointManager.onMultiplierChanged -= onChange;
		}
	}

	/// <summary>
	/// Translation files are read from the test output folder, under Resources/Translations, one
	/// JSON object of key to text per ISO code.
	/// </summary>
	static string TranslationFile(string isoCode) {
		return Path.Combine(AppContext.BaseDirectory, "Resources", "Translations", isoCode + ".json");
	}

	static Dictionary<string, string> Translations(string isoCode) {
		return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(TranslationFile(isoCode)));
	}

	[Fact]
	public void TheSavedLanguageLoadsFirstAndAnUnknownOneFallsBackToTheDevicesOrEnglish() {
		Dictionary<string, string> de = Translations("de"), en = Translations("en");
		// Picks a key whose German text is non-empty and differs from the English one, so each
		// assertion shows which language answered.
		string key = de.Keys.First(k => de[k] != "" && en.ContainsKey(k) && en[k] != de[k]);
		PlayerStateManager.Get().selectedLanguageIsoCode = "de";
		Assert.Equal(de[key], Localizer.Get(key)); // the first lookup loads the saved language
		Assert.Equal("de", Localizer.currentIsoCode);

		// zz has no translation file; the fallback depends on the device language that
		// LanguageToIsoMapping reports, so the expected code is computed, not fixed.
		Localizer.ChangeLanguage("zz");
		string device = LanguageToIsoMapping.GetCurrentIsoCode();
		string expected = File.Exists(TranslationFile(device)) ? device : "en";
		Assert.Equal(expected, Localizer.currentIsoCode);
		Assert.Equal(expected, PlayerStateManager.Get().selectedLanguageIsoCode); // the one in use is saved
		Assert.Equal(Translations(expected)[key], Localizer.Get(key));
	}

	[Fact]
	public void ALookupFallsBackFromTheLanguageToEnglishToTheKey() {
		// Maps set directly skip loading: A is in both maps, B is empty in the language map, C is
		// only in English and D is nowhere.
		Localizer.languageMap = new Dictionary<string, string> { { "A", "a-de" }, { "B", "" } };
		Localizer.defaultLanguageMap = new Dictionary<string, string> { { "A", "a-en" }, { "B", "b-en" }, { "C", "c-en" } };
		Assert.Equal("a-de", Localizer.Get("A"));
		Assert.Equal("b-en", Localizer.Get("B")); // empty counts as missing
		Assert.Equal("c-en", Localizer.Get("C"));
		Assert.Equal("D", Localizer.Get("D"));
		// With false as the second argument, a key found nowhere gives null instead of itself.
		Assert.Null(Localizer.Get("D", false));
	}

	[Fact]
	public void ReplacementsFillThePlaceholdersOfTheNextTextOnly() {
		Localizer.languageMap = new Dictionary<string, string> { { "WIN", "#who# won #n# points, #who#!" } };
		Localizer.defaultLanguageMap = new Dictionary<string, string>();
		// A placeholder is the name between two # signs, and every occurrence of it is filled.
		Localizer.SetReplacement("who", "Kim");
		Localizer.SetReplacement("n", "12");
		Assert.Null(Localizer.Get("NONE", false)); // no text: the values stay pending
		Assert.Equal("Kim won 12 points, Kim!", Localizer.Get("WIN"));
		// The same text comes back unfilled the second time, since the values are spent after one
		// use.
		Assert.Equal("#who# won #n# points, #who#!", Localizer.Get("WIN"));
		Localizer.SetReplacement("x", "1");
		Assert.Equal("key 1", Localizer.Get("key #x#")); // a key given back is filled too
	}

	/// <summary>
	/// Weights for the values 1 to 4; Four is always 0 here, so Draws must never count a 4.
	/// </summary>
	static AbstractPossibilityBalanceManager.PossibilityValues Values(int one, int two, int three) {
		return new AbstractPossibilityBalanceManager.PossibilityValues { One = one, Two = two, Three = three, Four = 0 };
	}

	/// <summary>
	/// GetNextValue returns 1 to 4; counts[0] holds how often 1 came.
	/// </summary>
	static int[] Draws(AbstractPossibilityBalanceManager manager, int times) {
		int[] counts = new int[4];
		for (int i = 0; i < times; i++) {
			counts[manager.GetNextValue() - 1]++;
		}
		return counts;
	}

	[Fact]
	public void BalancedValuesGainWeightOneAtATimeAsEnemiesDie() {
		// A fixed seed makes the draw counts the same on every run.
		UnityEngine.Random.seed = 7;
		TouchItemAmountManager amounts = TouchItemAmountManager.Get();
		amounts.startValues = Values(1, 0, 0);
		amounts.maxValues = Values(1, 2, 3);
		amounts.incrementValues = Values(1, 1, 2);
		amounts.enemiesPerIncrement = 2;
		amounts.StartLevel();
		Assert.Equal(new[] { 600, 0, 0, 0 }, Draws(amounts, 600));
		amounts.OnEnemyDeath(); // only every second death counts
		Assert.Equal(new[] { 1, 0, 0 }, amounts.currentPossibilitiesForDebug.Take(3));
		// Two deaths per increment: deaths 2 and 4 raise Two by 1 each to its max of 2, death 6
		// raises Three by 2, death 8 raises Three again but its max caps it at 3, and death 10
		// changes nothing; one value grows per step, in order.
		int[][] steps = { new[] { 1, 1, 0 }, new[] { 1, 2, 0 }, new[] { 1, 2, 2 }, new[] { 1, 2, 3 }, new[] { 1, 2, 3 } };
		foreach (int[] weights in steps) {
			amounts.OnEnemyDeath();
			Assert.Equal(weights, amounts.currentPossibilitiesForDebug.Take(3));
			amounts.OnEnemyDeath();
		}
		// Expected are 1000, 2000 and 3000 of 6000; the ranges leave room for chance.
		int[] counts = Draws(amounts, 6000); // 1 : 2 : 3
		Assert.InRange(counts[0], 800, 1200);
		Assert.InRange(counts[1], 1700, 2300);
		Assert.InRange(counts[2], 2600, 3400);
		Assert.Equal(0, counts[3]);
		amounts.StartLevel(); // a new level starts over
		Assert.Equal(new[] { 600, 0, 0, 0 }, Draws(amounts, 600));
	}

	[Fact]
	public void EveryEasingRunsFromTheStartToTheEndWithItsOwnCurve() {
		// Ease takes the time, the start, the change and the duration, while EaseWithEnd takes the
		// end itself, so start 3 with change 8 and end 11 both finish at 11 at time 2.
		Easing easing = Easing.Get();
		Assert.Same(easing, Easing.Get());
		foreach (Easing.Type type in Enum.GetValues(typeof(Easing.Type))) {
			// Time 0 gives the start for every type.
			Assert.Equal(3f, easing.Ease(type, 0f, 3f, 8f, 2f), 1);
			Assert.Equal(11f, easing.EaseWithEnd(type, 2f, 3f, 11f, 2f), 1);
		}
		// At time 1 of 2: LINEAR is 3 + 8 × 0.5 = 7, IN_QUAD 3 + 8 × 0.25 = 5 and OUT_QUAD 3 + 8 ×
		// 0.75 = 9.
		var halfWay = new Dictionary<Easing.Type, float> {
			{ Easing.Type.LINEAR, 7f }, { Easing.Type.IN_QUAD, 5f }, { Easing.Type.OUT_QUAD, 9f },
			{ Easing.Type.INOUT_QUAD, 7f }, { Easing.Type.IN_EXPO, 3.25f }, { Easing.Type.OUT_EXPO, 10.75f },
			{ Easing.Type.IN_SIN, 5.3431f }, { Easing.Type.OUT_SIN, 8.6569f }, { Easing.Type.INOUT_SIN, 7f }
		};
		foreach (var pair in halfWay) {
			Assert.Equal(pair.Value, easing.Ease(pair.Key, 1f, 3f, 8f, 2f), 3);
		}
		Assert.Equal(4f, easing.Ease(Easing.Type.INOUT_QUAD, 0.5f, 3f, 8f, 2f), 3); // slow start: 1/8 at a quarter
		// The second vector is a change, not an end: IN_QUAD at half time adds a quarter of (4, 8,
		// -4), that is (1, 2, -1), to (1, 2, 3), giving (2, 4, 2).
		Assert.Equal(new Vector3(2f, 4f, 2f), easing.VectorTween(Easing.Type.IN_QUAD, 1f, new Vector3(1f, 2f, 3f), new Vector3(4f, 8f, -4f), 2f));
		Assert.Equal(3f, easing.Ease((Easing.Type)99, 1f, 3f, 8f, 2f)); // unknown: stays at the start
	}

	[Fact]
	public void ATweenMovesItsObjectToTheTargetUnlessStopped() {
		// Tweens advance with EngineHost.Frame; for these 0.5 second tweens, 6 frames leave the
		// move part done and 36 frames in all are past its end.
		Easing easing = Easing.Get();
		var moved = new GameObject("moved");
		var stopped = new GameObject("stopped");
		var ends = new List<(string, bool)>();
		easing.StartLinear(moved, new Vector3(3f, 0f, 0f), 0.5f, "", (id, aborted) => ends.Add((id, aborted)));
		easing.StartLinear(stopped, new Vector3(0f, 6f, 0f), 0.5f, "stop", (id, aborted) => ends.Add((id, aborted)));
		for (int i = 0; i < 6; i++) {
			EngineHost.Frame();
		}
		Assert.InRange(moved.transform.position.x, 0.5f, 2.5f);
		// The stopped tween's callback fires now, with aborted true, so it comes first; the other
		// reports only when it finishes.
		easing.StopTween("stop");
		for (int i = 0; i < 30; i++) {
			EngineHost.Frame();
		}
		Assert.Equal(new Vector3(3f, 0f, 0f), moved.transform.position);
		Assert.InRange(stopped.transform.position.y, 0.5f, 5.5f); // left where it was stopped
		Assert.Equal(("stop", true), ends[0]);
		Assert.StartsWith("_internal_", ends[1].Item1); // a tween without an id gets one
		Assert.False(ends[1].Item2);
		Assert.Equal(2, ends.Count);
	}
}
