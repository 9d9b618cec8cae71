/*
 * Scores hits and turns them into ratings. Each wave started by ResetWave records the points
 * reached alongside the boosted minimum and maximum that were possible. A relative rating between
 * those bounds is then mapped to a Rating through ratingSettings. Points per hit come from timing,
 * the wave number, the combo multiplier and kill-based base settings, and the multiplier grows
 * with steps reported through AddMultiplierStep. ResetWave must run before any points are added,
 * since scoring reads currentWave.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class PointManager : SbAbstractManager {
	public enum Rating {
		Poor,
		Okay,
		Good,
		Great,
		Excellent,
		Perfect
	}

	/// <summary>
	/// The arguments are the total points, the points of the latest hit and the rating of that hit.
	/// </summary>
	public static event Action<int, int, PointManager.Rating> onPointsChange;
	/// <summary>
	/// The arguments are the multiplier and the progress towards the next increase, which is
	/// comboChain modulo sequencesPerMultiplierIncrease.
	/// </summary>
	public static event Action<int, int> onMultiplierChanged;
	
	private bool initialized = false;
	
	public PointManagerBaseSettings pointSettings;
	
	public PointManagerRatingSettings[] ratingSettings;
	
	private List<PointManagerWave> waves = new List<PointManagerWave>();
	
	private PointManagerWave currentWave;
	
	private int comboChainHigh = 0;
	
	private int _comboChain;
	private int comboChain {
		get {
			return _comboChain;
		}
		
		set {
			_comboChain = value;
			// Every assignment also raises the high mark, so the highest chain survives
			// ResetMultiplier until ResetLevel.
			comboChainHigh = Mathf.Max(comboChainHigh, value);
		}
	}
	
	private int comboMultiplier = 1;
	public int maxComboMultiplier = 20;
	public int sequencesPerMultiplierIncrease = 5;
	
	/// <summary>
	/// There is one flag per points achievement. ResetLevel does not clear them, so each
	/// achievement unlocks at most once per manager instance.
	/// </summary>
	private bool[] pointAchievementSent = new bool[3];
	private List<PointManagerTouchletValues> touchletValues = new List<PointManagerTouchletValues>();
	
	public static PointManager Get () {
		PointManager result = SbManagerProvider.Get<PointManager>();
		// Init runs on every Get but subscribes only once, because of the initialized flag.
		result.Init();
		return result;
	}
	
	private void Init () {
		if (!initialized) {
			GameSceneController.onEnemiesKilledChanged += EnemiesKilledChanged;
			initialized = true;
		}
	}
	
	void OnDestroy () {
		GameSceneController.onEnemiesKilledChanged -= EnemiesKilledChanged;
	}
	
	#region Ratings
	public void ResetWave () {
		int waveNumber = 1;
		if (currentWave != null) {
			// Wave numbers count up from 1 after each ResetLevel.
			waveNumber = currentWave.waveNumber + 1;
		}
		currentWave = new PointManagerWave(waveNumber);
		waves.Add(currentWave);
	}
	
	public void ResetLevel () {
		waves.Clear();
		currentWave = null;
		ResetMultiplier(true);
		comboChainHigh = 0;
		
		pointSettings.Reset();
		
		if (onPointsChange != null) {
			onPointsChange(0, 0, PointManager.Rating.Poor);
		}
	}
	
	public int GetPoints () {
		int result = 0;
		
		foreach (PointManagerWave wave in waves) {
			result += wave.GetPointsReached();
		}
		
		return result;
	}
	
	private void AddPoints (int reached, int min = 0, int max = 0) {
		// -1 asks for the base settings' unscaled min or max.
		if (min == -1) {
			min = pointSettings.minPoints;
		}
		if (max == -1) {
			max = pointSettings.maxPoints;
		}
		
		// Scales by (1 + wave) / 2 with integer division before the combo multiplier. For example,
		// min 20, max 100, wave 3 and combo 2 give 80 and 400, so a hit of 240 rates (240 - 80) /
		// 320 = 0.5.
		int boostedMin = (min + min * currentWave.waveNumber) / 2 * comboMultiplier;
		int boostedMax = (max + max * currentWave.waveNumber) / 2 * comboMultiplier;
		
		currentWave.AddPoints(boostedMin, boostedMax, reached);
		float relativeRating = (reached - boostedMin) * 1f / (boostedMax - boostedMin);
		int points = GetPoints();
		
		// Totals must strictly exceed 900, 9000 or 90000 to unlock these.
		if (points > 900 && ! pointAchievementSent[0]) {
			AchievementManager.Get().Unlock("pointslow");
			pointAchievementSent[0] = true;
		}
		
		if (points > 9000 && ! pointAchievementSent[1]) {
			AchievementManager.Get().Unlock("pointsmed");
			pointAchievementSent[1] = true;
		}
		
		if (points > 90000 && ! pointAchievementSent[2]) {
			AchievementManager.Get().Unlock("pointshigh");
			pointAchievementSent[2] = true;
		}
		
		if (onPointsChange != null) {
			onPointsChange(points, reached, GetDistinctRatingForRelativeRating(relativeRating));
		}
	}
	
	public void StartRegisterTouchletPoints () {
		touchletValues.Clear();
	}
	
	public void RegisterTouchletHit (float lifetime, float hittime) {
		touchletValues.Add(new PointManagerTouchletValues(lifetime, hittime));
	}
	
	public int GetAndAddPointsForRegisteredTouchletAnchor () {
		int points = 0;
		
		int amount = touchletValues.Count;
		
		foreach (PointManagerTouchletValues values in touchletValues) {
			points += GetPointsForItem(true, values.lifetime, values.hittime);
		}
		
		// Anchors with no points leave the wave unchanged, and the bounds scale with the number of
		// registered hits.
		if (points > 0) {
			AddPoints(points,
			          pointSettings.GetMinPoints() * amount,
			          pointSettings.GetMaxPoints() * amount);
		}
		
		touchletValues.Clear();
		
		return points;
	}
	
	public int GetAndAddPointsForMovelet (float lifetime, float hittime, int segments) {
		int points = GetPointsForItem(false, lifetime, hittime, segments);
		
		AddPoints(points,
		          pointSettings.GetMinPoints() * segments,
		          pointSettings.GetMaxPoints() * segments);
		
		return points;
	}
	
	/// <summary>
	/// Hits within the first relativeTimeForMaxPoints share of the lifetime earn max points. After
	/// that, points fall linearly towards min, rounded up, and Mathf.Lerp clamps later hits to min.
	/// For a movelet with lifetime 2 and hittime 1, both shift by 0.2 and f = 0.8 / 1.8, so 10 → 2
	/// lerps to 6.44, rounded up to 7. Wave 2 then gives (7 + 14) / 2 = 10, three segments give 30,
	/// and combo 1 keeps 30.
	/// </summary>
	private int GetPointsForItem (bool touchlet, float lifetime, float hittime, int multiplier = 1) {
		int points = 0;
		
		float pointsTime = touchlet ? pointSettings.relativeTimeForMaxPointsTouchlets : pointSettings.relativeTimeForMaxPointsMovelets;
		float pointsDelta = lifetime * pointsTime;
		
		hittime -= pointsDelta;
		lifetime -= pointsDelta;
		
		if (hittime <= 0) {
			points = pointSettings.GetMaxPoints();
		} else {
			float f = hittime / lifetime;
			points = Mathf.CeilToInt(Mathf.Lerp(pointSettings.GetMaxPoints(), pointSettings.GetMinPoints(), f));
		}
		
		int waveMultiplier = (points + points * currentWave.waveNumber) / 2;
		
		waveMultiplier *= multiplier;
		waveMultiplier *= comboMultiplier;
		
		return waveMultiplier;
	}
	
	public Rating GetCurrentWaveRating () {
		return GetWaveRating(currentWave);
	}
	
	public Rating GetLevelRating () {
		float total = 0;
		
		// total = sum of all relative ratings
		foreach (PointManagerWave wave in waves) {
			total += wave.GetWaveRelativeRating();
		}
		
		// average of all waves / levels relative rating
		// it would be better to add all waves ratings as absolute values 
		// and calculate the relative rating based on everything
		// but waves can't know about their max value since levels 
		// can be setup to have variable number of waves
		total /= waves.Count;
		
		// distinct rating for waves relative rating
		return GetDistinctRatingForRelativeRating(total);
	}
	
	private Rating GetWaveRating (PointManagerWave wave) {
		float relativeRating = currentWave.GetWaveRelativeRating();
		
		// distinct rating for waves relative rating
		return GetDistinctRatingForRelativeRating(relativeRating);
	}
	
	private Rating GetDistinctRatingForRelativeRating (float relativeRating) {
		// Walks the array in order and keeps the last entry whose threshold is met, so entries
		// must be sorted by relativePointsNeeded. Below every threshold the first entry is
		// returned. A NaN rating, as from a level with no waves, matches nothing and also yields
		// the first entry.
		PointManagerRatingSettings result = ratingSettings[0];
		
		foreach (PointManagerRatingSettings rating in ratingSettings) {
			if (rating.relativePointsNeeded <= relativeRating) {
				result = rating;
			}
		}
		
		return result.rating;
	}
	
	public static string GetLocalizedNameForRating (Rating rating) {
		// Great, for example, looks up the key RATING_3.
		return Localizer.Get("RATING_" + (int)rating, true);
	}
	
	public string GetLocalizedNameForCurrentWaveRating () {
		Rating rating = GetCurrentWaveRating();
		
		return GetLocalizedNameForRating(rating);
	}
	#endregion
	
	#region Multiplier
	private void MultiplierNotify () {
		if (onMultiplierChanged != null) {
			onMultiplierChanged(comboMultiplier, comboChain % sequencesPerMultiplierIncrease);
		}
	}
	
	public void ResetMultiplier (bool silent = false) {
		comboMultiplier = 1;
		comboChain = 0;
		
		MultiplierNotify();
	}
	
	public void AddMultiplierStep () {
		comboChain++;
		// The multiplier doubles for every full group of sequences, clamped to
		// 1..maxComboMultiplier. With 5 per increase, chain 4 gives 1, chain 5 gives 2, chain 12
		// gives 4, and chain 50 or more hits the cap of 20.
		comboMultiplier = Mathf.Max(1, Mathf.Min(maxComboMultiplier, 2 * (comboChain / sequencesPerMultiplierIncrease)));
		
		// Fires only when the chain lands exactly on 50, 100 or 500.
		if (comboChain == 50) {
			AchievementManager.Get().Unlock("50targets");
		} else if (comboChain == 100) {
			AchievementManager.Get().Unlock("100targets");
		} else if (comboChain == 500) {
			AchievementManager.Get().Unlock("500targets");
		}
		
		MultiplierNotify();
	}
	
	public int GetHighComboChain () {
		return comboChainHigh;
	} 
	#endregion
	
	private void EnemiesKilledChanged (int enemyAmount) {
		// The kill count feeds the base settings, which raise min and max points per hit as kills
		// accumulate.
		pointSettings.SetEnemiesKilled(enemyAmount);
	}
}
