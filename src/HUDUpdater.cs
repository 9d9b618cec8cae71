/*
 * Drives the main game HUD from static PointManager and GameSceneController events. It counts
 * points up, shows lives and the enemy kill count, and pulses a heart on each beat while the
 * player is vulnerable. It also runs a level timer that unlocks time achievements and stores the
 * elapsed time through DataTransfer when destroyed.
 */
using UnityEngine;
using System.Collections;

public class HUDUpdater : MonoBehaviour
{
    public GameObject heartBeat;
    public GameObject heartBeatBroken;
    public TextMesh heartCount;
    public TextMesh pointsCount;
	public TextMesh enemyHealthMesh;
	public ParticleSystem enemyDamageFX;
    public TextMesh timerMesh;

	public bool timerRunning;
    private float timer;

    private bool heartbeatActive;
    /// <summary>
    /// One flag per time achievement, in the order 5, 10 and 20 minutes, so each unlock is sent
    /// once.
    /// </summary>
    private bool[] timeAchievementSent = new bool[] {false, false, false};

    public Color heartBeatColor = new Color32(208, 52, 70, 255);

    PlayerStateManager playerStateManager;

	// Input for the points counter
	class PointCountObject {
		public int startPoints;
		public int endPoints;

		public PointCountObject(int startPoints, int endPoints){
			this.startPoints = startPoints;
			this.endPoints = endPoints;
		}
	}

    private void Start()
    {
		// Shows a zero kill count before the first event arrives.
		OnEnemyDeath(0);
        PointManager.onPointsChange += OnPointsChanged;
        GameSceneController.onLivesChanged += OnLivesChanged;
        GameSceneController.onBeat += OnBeat;
        GameSceneController.onVulnerableStateChanged += OnVulnerableStateChanged;
        GameSceneController.onEnemiesKilledChanged += OnEnemyDeath;
    }

    private void OnDestroy()
    {
        GameSceneController.onLivesChanged -= OnLivesChanged;
        PointManager.onPointsChange -= OnPointsChanged;
        GameSceneController.onBeat -= OnBeat;
        GameSceneController.onVulnerableStateChanged -= OnVulnerableStateChanged;
        GameSceneController.onEnemiesKilledChanged -= OnEnemyDeath;

        DataTransfer.Set("levelTime", timer);
    }

    private void Update()
    {
        if (timerRunning)
        {
            timer += Time.deltaTime;
            // At timer 125.7 this gives min 2 and sec "05", shown as "2:05".
            int min = Mathf.FloorToInt(timer / 60);
			string sec = Mathf.FloorToInt(timer % 60).ToString("00");
            timerMesh.text = min+":"+sec;

            if (min >= 5 && !timeAchievementSent[0])
            {
                AchievementManager.Get().Unlock("5mins");
                timeAchievementSent[0] = true;
            }
            if (min >= 10 && !timeAchievementSent[1])
            {
                AchievementManager.Get().Unlock("10mins");
                timeAchievementSent[1] = true;
            }
            if (min >= 20 && !timeAchievementSent[2])
            {
                AchievementManager.Get().Unlock("20mins");
                timeAchievementSent[2] = true;
            }
        }
    }

    private void OnPointsChanged(int newPoints, int change, PointManager.Rating rating)
    {
        // Starting and stopping by name lets a new change cancel the running count before starting
        // another.
        StopCoroutine("CountPointsUp");
		// Counts from the previous total; newPoints 1500 with change 500 counts 1000 to 1500 over
		// one second.
		StartCoroutine("CountPointsUp", new PointCountObject (newPoints - change, newPoints));
    }

	private IEnumerator CountPointsUp (PointCountObject pco)
	{
		int startPoints = pco.startPoints;
		int endPoints = pco.endPoints;
		float duration = 1f;
		float time = 0;
		while (time < duration)  {
			yield return null;
			time += Time.deltaTime;
			// Lerp clamps its fraction, so the last frame cannot overshoot endPoints.
			int newPoints = Mathf.FloorToInt(Mathf.Lerp(startPoints, endPoints, (time / duration)));
			pointsCount.text = newPoints.ToString("N0");
		}
		pointsCount.text = endPoints.ToString("N0");
	}

    private void OnLivesChanged(int newLives)
    {
        heartCount.text = newLives.ToString();
        if (newLives == 0)
        {
            // The broken heart takes the current pulse scale so the swap does not jump in size.
            heartBeatBroken.transform.localScale = heartBeat.transform.localScale;
            heartBeat.SetActive(false);
            heartBeatBroken.SetActive(true);
        }
    }

	private void OnEnemyDeath (int amount){
		enemyHealthMesh.text = amount.ToString("N0");
		if(enemyDamageFX != null){
			enemyDamageFX.gameObject.SetActive(true);
			enemyDamageFX.Play();
		}
	}

    public void OnVulnerableStateChanged(bool isVulnerable)
    {
        heartbeatActive = isVulnerable;
    }

    private void OnBeat(int beatCount, float beatDuration)
    {
        if (!heartbeatActive)
        {
            return;
        }
        // Restarting cuts off any unfinished pulse so beats never overlap.
        StopCoroutine("BeatHeart");
        StartCoroutine("BeatHeart", beatDuration);
        SoundManager.PlaySfx("game_player_heartbeat");
    }

    private IEnumerator BeatHeart(float beatDuration)
    {
        // The sine argument runs from pi/2 to 4.5 pi over one beat; with beatDuration 0.5 that is
        // 8 pi per second.
        float xPerSecond = Mathf.PI * 4 / beatDuration;
        float time = 0f;
        float scale = 1f;
        float pi = Mathf.PI;
        Vector3 startScale = Vector3.one;
        Color startColor = heartBeat.renderer.material.color;
        while (time < beatDuration)
        {
            float sinParam = time * xPerSecond + pi/2;
            // Between 2 pi and 4 pi the scale rests at 1, leaving a pulse at the start of the beat
            // and a second rise at its end.
            if (sinParam > pi*2 && sinParam < pi*4)
            {
                scale = 1f;
            } else
            {
                float sinResult = Mathf.Sin(sinParam);
                if (sinResult < 0)
                {
                    // Contractions are half as deep as expansions, so the scale stays between
                    // 0.875 and 1.25.
                    sinResult *= 0.125f;
                } else
                {
                    sinResult *= 0.25f;
                }
                scale = 1 + sinResult;
            }
            heartBeat.transform.localScale = startScale * scale;
            // Gives full heartBeatColor at scale 1.25; below 1 the fraction is negative and
            // Color.Lerp clamps it to the start colour.
            float colorLerpValue = (scale - 1) / (0.25f);
            heartBeat.renderer.material.color = Color.Lerp(startColor, heartBeatColor, colorLerpValue);
            yield return null;
            time += Time.deltaTime;
        }
        heartBeat.renderer.material.color = startColor;
        heartBeat.transform.localScale = startScale;
    }
}
