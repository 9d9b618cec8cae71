/*
 * Shows the results of the game just played whenever the stats panel is enabled. OnEnable reads
 * kills and time from DataTransfer and points and best combo from PointManager, stores them as
 * personal bests, shows a new-record marker where a Set call returns 1, advances achievements,
 * submits leaderboard scores and fills the texts. DoAnimation then fades elements in step by step
 * with effects for each new record, and EndAnimation snaps everything to its final state. The
 * close button's id is skipGameStatsAnim while animating and closeGameStats afterwards, so the
 * first click skips and the next one closes.
 */
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;
using System.Collections;


public class StatController : MonoBehaviour 
{
	// Content
	public TextMesh subtitle;
	public TextMesh killDisplay;
	public TextMesh scoreDisplay;
	public TextMesh streakDisplay;
	public TextMesh timeDisplay;
	
	// Animation
	public SlideWithUvStatic slider;
	
	public MainButton buttonCloseStats;
	
	public TextMesh killKey;
	public TextMesh scoreKey;
	public TextMesh streakKey;
	public TextMesh timeKey;
	
	public GameObject killNewRecord;
	public GameObject scoreNewRecord;
	public GameObject streakNewRecord;
	public GameObject timeNewRecord;
	
	public ParticleSystem killNewRecordFX;
	public ParticleSystem scoreNewRecordFX;
	public ParticleSystem streakNewRecordFX;
	public ParticleSystem timeNewRecordFX;

    PlayerStateManager playerStateManager;

    // Functions
	void OnEnable()
	{
		slider.ReInit();

		// The manager is cached on first enable and reused when the panel is shown again.
		if( playerStateManager == null )
		{
			playerStateManager = PlayerStateManager.Get();
		}

        AchievementManager achievementManager = AchievementManager.Get();
        LeaderboardManager leaderboardManager = LeaderboardManager.Get();

		
		int enemiesKilled = DataTransfer.GetInt("enemiesKilled");
		float levelTime = DataTransfer.GetFloat("levelTime");
		
		PointManager pointManager = PointManager.Get();
		int points = pointManager.GetPoints();
		
		int highestComboChain = pointManager.GetHighComboChain();

		// Update playerStateManager and show stats
		killNewRecord.SetActive( playerStateManager.SetMaxEnemies(enemiesKilled) == 1 );
        scoreNewRecord.SetActive( playerStateManager.SetMaxScore(points) == 1 );
        streakNewRecord.SetActive( playerStateManager.SetMaxStreak(highestComboChain) == 1 );
        // Time is cut to whole seconds for the record, e.g. 95.9 s is stored as 95.
        timeNewRecord.SetActive( playerStateManager.SetMaxTime( (int)levelTime ) == 1 );

        achievementManager.Unlock("firstgame");

        // Each finished game counts once toward both game-count achievements, while the lives
        // achievements advance by the kill count.
        achievementManager.Increment("10games", 1);
        achievementManager.Increment("100games", 1);

        achievementManager.Increment("50lives", enemiesKilled);
        achievementManager.Increment("500lives", enemiesKilled);
        achievementManager.Increment("5000lives", enemiesKilled);


        leaderboardManager.SubmitScore("kills", enemiesKilled);
        leaderboardManager.SubmitScore("points", points);
        leaderboardManager.SubmitScore("streak", highestComboChain);
		
        killDisplay.text = enemiesKilled.ToString("N0");
        // Exactly one kill uses the singular label; zero and higher counts use the plural.
        if(enemiesKilled == 1)
        {
            killKey.text = Localizer.Get("MENU_STATS_LIVES_SINGULAR");
        }
        else
        {
            killKey.text = Localizer.Get("MENU_STATS_LIVES");
        }
		
        scoreDisplay.text = points.ToString("N0");
        streakDisplay.text = highestComboChain.ToString("N0");
		// Minutes and zero-padded seconds, e.g. 125.7 s gives 2:05.
		string display_time = Mathf.FloorToInt(levelTime / 60).ToString() + ":" + Mathf.FloorToInt(levelTime % 60).ToString("00");
        timeDisplay.text = display_time;
		
		
		// Play animation
		StartAnimation();
	}

	public void StartAnimation()
	{
		// Let the close button skip the animation while it runs
		buttonCloseStats.buttonId = "skipGameStatsAnim";
		
		// Stopping any running sequence first keeps a re-enable from running two animations at
		// once.
		StopAllCoroutines();
		StartCoroutine(DoAnimation());
	}
	
	public void SkipAnimation()
	{
		// Stopping the coroutine before EndAnimation keeps later steps from replaying fades over
		// the final state.
		StopAllCoroutines();
		EndAnimation();
	}
	
	IEnumerator DoAnimation()
	{	
		// Timeline: subtitle at 0.5 s, slider at 1.0 s, stat rows at 1.5, 1.75, 2.0 and 2.25 s,
		// then record markers from 2.5 s.
		yield return new WaitForSeconds(0.5f);
		subtitle.GetComponent<ColorTransition>().TransitFromAToB();
		
		
		yield return new WaitForSeconds(0.5f);
		slider.PaintIn(1.0f);
		SoundManager.PlaySfx("game_wave_rating");
		
		
		yield return new WaitForSeconds(0.5f);
		killKey.GetComponent<ColorTransition>().TransitFromAToB();
		killDisplay.GetComponent<ColorTransition>().TransitFromAToB();

		yield return new WaitForSeconds(0.25f);
		scoreKey.GetComponent<ColorTransition>().TransitFromAToB();
		scoreDisplay.GetComponent<ColorTransition>().TransitFromAToB();
		
		yield return new WaitForSeconds(0.25f);
		streakKey.GetComponent<ColorTransition>().TransitFromAToB();
		streakDisplay.GetComponent<ColorTransition>().TransitFromAToB();
		
		yield return new WaitForSeconds(0.25f);
		timeKey.GetComponent<ColorTransition>().TransitFromAToB();
		timeDisplay.GetComponent<ColorTransition>().TransitFromAToB();
		
		
		yield return new WaitForSeconds(0.25f);
		// Record steps rely on activeSelf set in OnEnable, so only new records are animated, each
		// followed by a 0.25 s pause except the time record.
		if(killNewRecord.activeSelf)
		{
			killNewRecord.GetComponent<ColorTransition>().TransitFromAToB();
			
			killNewRecordFX.Play();
			SoundManager.PlaySfx("game_touchlet_hit");
			yield return new WaitForSeconds(0.25f);
		}
		
		if(scoreNewRecord.activeSelf)
		{
			scoreNewRecord.GetComponent<ColorTransition>().TransitFromAToB();
			
			scoreNewRecordFX.Play();
			SoundManager.PlaySfx("game_touchlet_hit");
			yield return new WaitForSeconds(0.25f);
		}

		if(streakNewRecord.activeSelf)
		{
			streakNewRecord.GetComponent<ColorTransition>().TransitFromAToB();
			
			streakNewRecordFX.Play();
			SoundManager.PlaySfx("game_touchlet_hit");
			yield return new WaitForSeconds(0.25f);
		}
		
		if(timeNewRecord.activeSelf)
		{
			timeNewRecord.GetComponent<ColorTransition>().TransitFromAToB();
			
			timeNewRecordFX.Play();
			SoundManager.PlaySfx("game_touchlet_hit");
		}
		
		yield return new WaitForSeconds(0.5f);
		// Ending with EndAnimation makes a played-out and a skipped animation finish in the same
		// state.
		EndAnimation();
	}
	
	void EndAnimation()
	{
		slider.SetIn();
		
		subtitle.GetComponent<ColorTransition>().SetToB();
		killKey.GetComponent<ColorTransition>().SetToB();
		killDisplay.GetComponent<ColorTransition>().SetToB();
		scoreKey.GetComponent<ColorTransition>().SetToB();
		scoreDisplay.GetComponent<ColorTransition>().SetToB();
		streakKey.GetComponent<ColorTransition>().SetToB();
		streakDisplay.GetComponent<ColorTransition>().SetToB();
		timeKey.GetComponent<ColorTransition>().SetToB();
		timeDisplay.GetComponent<ColorTransition>().SetToB();
		if(killNewRecord.activeSelf) {
			killNewRecord.GetComponent<ColorTransition>().SetToB();
		}
		if(scoreNewRecord.activeSelf) {
			scoreNewRecord.GetComponent<ColorTransition>().SetToB();
		}
		if(streakNewRecord.activeSelf) {
			streakNewRecord.GetComponent<ColorTransition>().SetToB();
		}
		if(timeNewRecord.activeSelf) {
			timeNewRecord.GetComponent<ColorTransition>().SetToB();
		}
		
		
		buttonCloseStats.buttonId = "closeGameStats";
	}
}
