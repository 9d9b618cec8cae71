/*
 * Runs one play session: it spawns enemies from a pool and drives a repeating beat coroutine. On
 * each beat it promotes the pending movelet or touchlet anchor to active and spawns the next one
 * the player must complete. A successful item counts a move, and once the moves reach the enemy's
 * hitpoint count the enemy dies, a new one spawns and the camera turns to it before a new sequence
 * is queued. A failed item first makes the player vulnerable, and a second failure while
 * vulnerable costs a life; with no lives left a death sequence plays and the menu scene loads.
 * Beats get shorter as enemies die through BaseBeat, and other objects follow the game through the
 * static events and the Instance set in Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GameSceneController : MonoBehaviour
{

	/// <summary>
	/// Static events let HUD and other listeners react without holding this controller; they are
	/// raised from Start, the property setters, DeductPlayerLive, AbortGame, ItemEnd,
	/// TriggerNewSequence and the heartbeat coroutine.
	/// </summary>
	public static event System.Action<int> onLivesChanged;
	public static event System.Action<int> onNewSequence;
	public static event System.Action<int> onEnemiesKilledChanged;
	public static event System.Action onMoveSuccess;
	/// <summary>
	/// Carries the running beat index and the current beat length in seconds; CheckAnchor
	/// subscribes to it to pace spawning and activation.
	/// </summary>
	public static event System.Action<int, float> onBeat;
	public static event System.Action<bool> onVulnerableStateChanged;
	
	//the different levels containing the touchlets
	public float introTime = 1f;
	public List<GameObject> levels = new List<GameObject>();
	public List<GameObject> levelsRetina = new List<GameObject>();
	private static GameSceneController instance;
	//in beats
	public int pauseBetweenAnchorsInBeats = 1;
    private TouchItemAmountManager touchItemAmountManager;
    private EnemyHitpointManager enemyHitpointManager;
    private PointManager pointManager;
    private MasterPupilManager masterPupilManager;

	public TouchletSelector touchletSelector;
	
	public WrongHit wrongCollider;

	public IntroController normalIntroPrefab;
    public IntroController zenIntroPrefab;
    public TutorialController tutorialControllerPrefab;

    public GameObject quitMenu;
    public MainButton pauseGameButton;

	//list of all touchlet anchors to later instantate
	public List<TouchletAnchor> anchors = new List<TouchletAnchor>();
	//list of movelets to later instantiate
	public List<Movelet> movelets = new List<Movelet>();

	public Padding padding = new Padding();

	/// <summary>
	/// GetNextMoveletStartPoint rejects any start point closer than this to the current movelet's
	/// start or end point.
	/// </summary>
	public float minDistanceBetweenMovelets = 0f;
	
	/// <summary>
	/// Stays true until the first item ends; it is passed to Unblock and Play, and CheckForPacifist
	/// reads it after 60 seconds.
	/// </summary>
	private bool firstItem = true;
	
	//list of enemies
	public List<GameObject> enemies = new List<GameObject>();
	
	public GameObject bloodScreen;

    public HUDDangerBlink dangerSymbolPrefab;
    public HUDAlertController savedSymbolPrefab;
    private HUDDangerBlink dangerSymbol;
    private HUDAlertController savedSymbol;
    public HUDWaveRatingController waveRating;

    public GameObject hudCenter;
    public HUDItemScore itemScorePrefab;
    private HUDItemScore itemScore;

    public TextMesh scoreHighscore;
    public TextMesh killHighscore;

    private Easing easing;

    //shake reference
    private CameraShake shake;

    public Camera hud;

    public GameObject currentEnemy;
	public ParticleSystem enemyHurtEffect;
	
	//settings
	public int enemiesPerWave = 10;
	private int _enemiesKilled = 0;
	public int lives = 3;

    /// <summary>
    /// Successful items against the current enemy; ItemEnd resets it to 0 once the enemy dies.
    /// </summary>
    private int movesDone = 0;
    private int beatCounter = 0;

    /// <summary>
    /// SpawnEnemy increments before indexing, so the first enemy uses index 1; with three positions
    /// the order runs 1, 2, 0, 1, and with one position it stays 0.
    /// </summary>
    private int enemyPositionIndex = 0;
	public List<GameObject> enemyPositions = new List<GameObject>();
	
	public BaseBeat baseBeat = new BaseBeat();
	
	//whether the game should be played in zen mode
	public bool isZenMode;

    public static GameSceneController Instance
    {
        get
        {
            return instance;
        }
    }

    public int enemiesKilled
    {
	    get
	    {
	        return _enemiesKilled;
	    }

        private set
        {
            _enemiesKilled = value;
            if (onEnemiesKilledChanged != null)
                onEnemiesKilledChanged(_enemiesKilled);
        }
    }

    /// <summary>
    /// Set by SpawnEnemy from enemyHitpointManager; it is the number of successful items needed to
    /// kill the current enemy.
    /// </summary>
    private int moveAmountPerEnemy;

	private string playerGenderChar;

    /// <summary>
    /// Becomes true only in HandlePlayerDeath when no lives remain; it stops ActivateNext calls and
    /// all spawning.
    /// </summary>
    private bool dying = false;

    /// <summary>
    /// Set by a first failure, cleared by a success or by a second failure, which also costs a
    /// life.
    /// </summary>
    private bool _isVulnerable = false;

    private bool isVulnerable
    {
	    get
	    {
	        return _isVulnerable;
	    }

        set
        {
            _isVulnerable = value;
            if (onVulnerableStateChanged != null)
                onVulnerableStateChanged(value);
        }
    }

	//local object managers
	private GenderManager genderManager;
	private PlayerStateManager playerStateManager;

	private EnemyPool enemyPool;

	/// <summary>
	/// Pending spawn requests; each beat dequeues at most one and turns it into the next movelet or
	/// anchor. Only anchors receive the value through Seed.
	/// </summary>
	private Queue<int> enqueuedSeeds = new Queue<int>();

    /// <summary>
    /// Time.time of the last back press that showed the toast; a second press within 3 seconds
    /// aborts the game.
    /// </summary>
    private float abortGamePressedTime;

    /// <summary>
    /// Where the active item sits, set in ActivateNext; OnPointsChange shows the score popup there.
    /// </summary>
    private Vector3 currentItemPosition;
    private Movelet currentMovelet;
    /// <summary>
    /// "next" items are spawned a beat ahead and inactive; ActivateNext moves them into the
    /// "current" slots.
    /// </summary>
    private Movelet nextMovelet;
    private TouchletAnchor currentTouchletAnchor;
    private TouchletAnchor nextTouchletAnchor;
    private bool activateNextAnchor;


    public List<GameObject> LevelsToUse
	{
		get
		{
			// Widths above 1600 pixels pick the retina set, e.g. 2048 gives levelsRetina while
			// 1280 gives levels.
			if (Screen.width > 1600)
				return levelsRetina;
			return levels;
		}
	}

    /// <summary>
    /// Waits one beat, then raises onBeat; the beat length is read again each loop, so a shorter
    /// beat after a kill applies from the next wait. WaitForSeconds follows Time.timeScale, so
    /// pausing also stops the beats.
    /// </summary>
    IEnumerator StartHeartBeat()
    {
        while (true)
        {
            yield return new WaitForSeconds(baseBeat.GetCurrentBeatTime());
            if (onBeat != null)
                onBeat(beatCounter++, baseBeat.GetCurrentBeatTime());
        }
    }

    /// <summary>
    /// Parents a HUD element to the centre anchor with a zeroed local transform and hides it until
    /// its own code shows it.
    /// </summary>
    private void SetGameObjectToHUDCenter(GameObject go)
    {
        go.transform.parent = hudCenter.transform;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localPosition = Vector3.zero;

        go.SetActive(false);
    }

    /// <summary>
    /// Sets the static Instance in Awake so that other objects can reach it from their Start.
    /// </summary>
    void Awake()
    {
	    instance = this;
    }

    /// <summary>
    /// Only pausing is handled here; play resumes through the resume button.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            PauseGame();
        }
    }

    /// <summary>
    /// The order matters: touchlet lists and pools are reset before anything spawns, managers are
    /// reset before the level loads, and CheckAnchor is subscribed before the heartbeat coroutine
    /// starts raising onBeat.
    /// </summary>
    void Start()
    {
	    enemyPool = new EnemyPool(enemies);

	    #region init and spawn touchlets
	    anchors = touchletSelector.GetTouchletAnchors();
	    movelets = touchletSelector.GetMovelets();
	    Movelet.ResetPool();
	    TouchletAnchor.ResetPool();
	    #endregion
	    wrongCollider.Deactivate();
	    #region gender 
	    genderManager = GenderManager.Get();
	    genderManager.ResetPlayerGender();
	    // The "m" or "f" suffix is appended to player sound effect names.
	    playerGenderChar = genderManager.GetPlayerGender() == GenderManager.Gender.Male ? "m" : "f";
	    #endregion
	    #region HUD Displays
	    #region item score
	    itemScore = Instantiate(itemScorePrefab) as HUDItemScore;
        SetGameObjectToHUDCenter(itemScore.gameObject);
        #endregion
        dangerSymbol = Instantiate(dangerSymbolPrefab) as HUDDangerBlink;
        SetGameObjectToHUDCenter(dangerSymbol.gameObject);
        savedSymbol = Instantiate(savedSymbolPrefab) as HUDAlertController;
        SetGameObjectToHUDCenter(savedSymbol.gameObject);
	    #endregion
	    pointManager = PointManager.Get();
        pointManager.ResetLevel();
        pointManager.ResetWave();
        PointManager.onPointsChange += OnPointsChange;
	    playerStateManager = PlayerStateManager.Get();
	    // "N0" formats with group separators and no decimals, e.g. 12345 becomes "12,345" under an
	    // English culture.
	    scoreHighscore.text = playerStateManager.maxScore.ToString("N0");
        killHighscore.text = playerStateManager.maxEnemies.ToString("N0");
	    touchItemAmountManager = TouchItemAmountManager.Get();
	    touchItemAmountManager.StartLevel();
	    enemyHitpointManager = EnemyHitpointManager.Get();
        enemyHitpointManager.StartLevel();
        masterPupilManager = MasterPupilManager.Get();
        masterPupilManager.SetZenMode(isZenMode);
        masterPupilManager.AdvanceToNextColor();
        #region setup level
        if (isZenMode)
        {
            // Zen mode always uses the first entry of levels, whatever the screen width.
            Instantiate(levels[0]);
            MusicManager.PlayMusic("music_zen_loop");
        }
        else
        {
            // The integer Random.Range excludes its upper bound, so every index from 0 to Count -
            // 1 can be chosen.
            Instantiate(LevelsToUse[UnityEngine.Random.Range(0, LevelsToUse.Count)]);
            MusicManager.PlayMusic("music_main_loop");
        }
	    shake = Camera.main.GetComponent<CameraShake>();
        easing = Easing.Get();
        hud = GameObject.Find("Hud Camera").GetComponent<Camera>(); 
	    #endregion

        // This runs before any enemy has spawned, so listeners get the field's initial value of 0
        // here.
        if (onNewSequence != null)
            onNewSequence(moveAmountPerEnemy);
	    
	    // The events are static and outlive this object, which is why OnDestroy removes every
	    // handler added here.
	    onBeat += CheckAnchor;
	    ShowIntro();
	    onLivesChanged(lives);

        StartCoroutine(StartHeartBeat());

        AndroidButtonEvent.onBackButtonPressed += AbortGameByBackButton;
        MainButton.onActivate += OnBtnClick;
    }

    void OnDestroy()
    {
	    onBeat -= CheckAnchor;
        PointManager.onPointsChange -= OnPointsChange;
        AndroidButtonEvent.onBackButtonPressed -= AbortGameByBackButton;
        MainButton.onActivate -= OnBtnClick;
    }

    /// <summary>
    /// Button ids other than these three are ignored. "quit" restores the time scale first, because
    /// the death sequence it starts waits on scaled time and Time.deltaTime.
    /// </summary>
    void OnBtnClick(string buttonId)
    {
        switch (buttonId)
        {
            case "pause":
                PauseGame();
                break;
            case "resume":
                ResumeGame();
                break;
            case "quit":
                ResumeGame();
                AbortGame();
                break;
        }
    }

    void PauseGame()
    {
        DisablePauseButton();
        // A time scale of 0 freezes WaitForSeconds and every deltaTime-driven animation here,
        // including the heartbeat.
        Time.timeScale = 0f;
        quitMenu.SetActive(true);
    }

    void ResumeGame()
    {
        EnablePauseButton();
        Time.timeScale = 1f;
        quitMenu.SetActive(false);
    }

    void OnPointsChange(int points, int change, PointManager.Rating rating)
    {
	    itemScore.ShowScore(change, currentItemPosition, rating);
    }
	
	/// <summary>
	/// Reparents the intro under the "HUD" object while keeping its prefab local position, then
	/// waits for it in StartAfterIntro.
	/// </summary>
	void ShowIntro()
	{
		wrongCollider.Deactivate();
	    IntroController controller = Instantiate(normalIntroPrefab) as IntroController;
	    var introTrans = controller.gameObject.transform;
        var oldPos = introTrans.localPosition;
        introTrans.parent = GameObject.Find("HUD").transform;
        introTrans.localPosition = oldPos;
        introTrans.localRotation = Quaternion.identity;
        
	    StartCoroutine(StartAfterIntro(introTrans.gameObject));
    }
	
	/// <summary>
	/// After introTime it spawns the first enemy and turns the camera to it with firstStart set;
	/// the intro object lives 5 more seconds before it is destroyed.
	/// </summary>
	IEnumerator StartAfterIntro(GameObject intro)
	{
		yield return new WaitForSeconds(introTime);

        Destroy(intro, 5f);

        SpawnEnemy();
        wrongCollider.Deactivate(); 
        StartCoroutine(TurnCamAndRestart(0, true));
	}

    void ShakeNow(float intensity, float decay)
    {
        if (shake != null)
            shake.Shake(intensity, decay, true);
    }

    /// <summary>
    /// Does nothing unless the player is vulnerable; otherwise it fades out the blood overlay and
    /// shows the "saved" symbol timed to the current beat.
    /// </summary>
    void ResetPlayerVulnerability()
    {
        if (isVulnerable)
        {
            isVulnerable = false;
            dangerSymbol.StopBlink();
            // Started by name so that ShowVulnerable can stop it with StopCoroutine(string), which
            // only works on coroutines started by name.
            StartCoroutine("HideVulnerable");
            savedSymbol.beatTime = baseBeat.GetCurrentBeatTime();
            savedSymbol.gameObject.SetActive(true);
        }
    }

	/// <summary>
	/// Damage takes two steps: the first failure only makes the player vulnerable, and a failure
	/// while vulnerable deducts a life. Both reset the score multiplier.
	/// </summary>
	void DoPlayerDamage()
	{
		pointManager.ResetMultiplier(false);
		
		//if no anchor is active, spawn something to prevent complete halt
		if (nextMovelet == null && nextTouchletAnchor == null) {
			// Without a pending item, nothing would be spawned or activated again, so one request
			// is queued for the next beat.
			Enqueue(0);
		}

		if (isVulnerable)
		{
			DeductPlayerLive();
			isVulnerable = false;
            dangerSymbol.StopBlink();
			StartCoroutine("ShowDamageAnimation");
			// dying guards against starting the death sequence a second time.
			if (lives <= 0 && !dying) {
				StartCoroutine(HandlePlayerDeath(0));
			} else {
				var gender = currentEnemy.GetComponent<Gender>().gender == GenderManager.Gender.Male ? "m" : "f";

				SoundManager.PlaySfx("game_enemy_damage_" + gender);
			}
		}
		else
		{
			isVulnerable = true;
		    dangerSymbol.Blink(baseBeat.GetCurrentBeatTime());
			StartCoroutine("ShowVulnerable");
			SoundManager.PlaySfx("game_player_pain_" + playerGenderChar);
		}
	}
	
	/// <summary>
	/// Fades the overlay from 0.9 alpha to transparent over half a beat (0.5 s at a 1 s beat), then
	/// hides it.
	/// </summary>
	IEnumerator HideVulnerable()
	{
		float time = 0f;
        float duration = (baseBeat.GetCurrentBeatTime()) / 2;

		//play a cool sound when the player has defended his defense
		SoundManager.PlaySfx("game_player_vulnerable_defended");
		Color startColor = new Color(0.29f, 0.01f, 0.04f, .9f);
		Color endColor = new Color(0.29f, 0.01f, 0.04f, 0f);
		
		bloodScreen.renderer.material.color = startColor;
		
		while (time <= duration) {
			time += Time.deltaTime;
			
			bloodScreen.renderer.material.color = Color.Lerp(startColor, endColor, time / duration);
			
			yield return null;
		}

        bloodScreen.SetActive(false);
	}
	
	/// <summary>
	/// Stops a running fade-out, then fades the overlay in over the first half of the beat and
	/// holds it for the rest. Only after the full beat does it allow the next item, plus the pause
	/// beats.
	/// </summary>
	IEnumerator ShowVulnerable()
	{
        StopCoroutine("HideVulnerable");
		float time = 0f;
		float duration = baseBeat.GetCurrentBeatTime();

		ShakeNow(.45f, .025f);
		Color startColor = new Color(0.29f, 0.01f, 0.04f, 0f);
		Color endColor = new Color(0.29f, 0.01f, 0.04f, .9f);
		
		bloodScreen.SetActive(true);
		bloodScreen.renderer.material.color = startColor;

		while (time <= duration) {
			time += Time.deltaTime;
			if (time < duration / 2f)
				bloodScreen.renderer.material.color = Color.Lerp(startColor, endColor, 2f * time / duration);
			
			yield return null;
		}
		activateNextAnchor = true;  
		beatsToPause = pauseBetweenAnchorsInBeats;                                    
	}
	
	/// <summary>
	/// Brightens the overlay over a quarter beat. If lives remain it fades to transparent over the
	/// other three quarters and allows the next item. With no lives left it stays red for
	/// HandlePlayerDeath.
	/// </summary>
	IEnumerator ShowDamageAnimation()
	{
		float time = 0f;
        float duration = baseBeat.GetCurrentBeatTime() / 4;
		
		ShakeNow(.6f, .02f);
		Color startColor = new Color(0.29f, 0.01f, 0.04f, .9f);
		Color endColor = new Color(0.58f, 0.02f, 0.08f, 1f);
		Color finalColor = new Color(0.58f, 0.02f, 0.08f, 0f);
		
		bloodScreen.renderer.material.color = startColor;
		
		while (time <= duration) {
			time += Time.deltaTime;
			
			bloodScreen.renderer.material.color = Color.Lerp(startColor, endColor, time / duration);
			
			yield return null;
		}
		if (lives > 0)
		{
            duration = baseBeat.GetCurrentBeatTime() * 3 / 4;
			time = 0f;
			while (time <= duration) {
				time += Time.deltaTime;
				
				bloodScreen.renderer.material.color = Color.Lerp(endColor, finalColor, time / duration);
				
				yield return null;
			}

		    bloodScreen.SetActive(false);
            activateNextAnchor = true;
            beatsToPause = pauseBetweenAnchorsInBeats;
		}
	}
	
	void DeductPlayerLive()
	{
		lives--;
		if (onLivesChanged != null)
			onLivesChanged(lives);
	}

	/// <summary>
	/// Tilts the camera down and reddens the screen, hides the current enemy, then either loads the
	/// menu (no lives) or turns back up, spawns an enemy and queues an item. The dying check makes
	/// repeated calls do nothing once it is set.
	/// </summary>
	IEnumerator HandlePlayerDeath(int seed)
	{
		if (!dying)
		{
            DisablePauseButton();
			//needed for turning in any position without having to fulfill special cases/triggers for each possibility
			Vector3 startRot = Camera.main.transform.localRotation.eulerAngles;
			// The pitch change is -90 degrees when no lives remain and -70 otherwise.
			Vector3 change = (Vector3.right * (lives <= 0 ? -90 : -70));
			float time = 0;
			float duration = .5f;

			if (lives <= 0)
			{
				dying = true;
				// Current and next items are torn down so that nothing can end and call ItemEnd
				// during the death sequence.
				RemoveCurrentAnchors();
			}

			ShakeNow(.8f, .01f); 
			SoundManager.PlaySfx("game_player_death_" + playerGenderChar);
			Color startColor = new Color(1f, 1f, 1f, 1f);
			Color endColor = new Color(0.58f, 0.02f, 0.08f, 1f);
			
			bloodScreen.SetActive(true);
			bloodScreen.renderer.material.color = startColor;
			
			while (time <= duration)
			{
				Camera.main.transform.localRotation = Quaternion.Euler(easing.VectorTween(Easing.Type.OUT_QUAD, time, startRot, change, duration));
				
				time += Time.deltaTime;
				
				if (time < duration / 2f)
					bloodScreen.renderer.material.color = Color.Lerp(startColor, endColor, 2f * time / duration);
				
				yield return null;
			}
			//have to kill the current enemy
			if (currentEnemy != null)
			{
				currentEnemy.SetActive(false);
			}
			//spawn new one and turn to it
			if (lives > 0)
			{
				yield return new WaitForSeconds(1f);
				
				time = 0;
				duration = 1f;
				while (time <= duration)
				{
					// Reverses the downward tilt over one second, starting from the tilted
					// rotation.
					Camera.main.transform.localRotation = Quaternion.Euler(easing.VectorTween(Easing.Type.IN_QUAD, time, startRot + change, -change, duration));
					
					time += Time.deltaTime;
					yield return null;
				}
				
				ShakeNow(1f, .03f);

				time = 0;
				duration = .25f;
				while (time <= duration)
				{
					bloodScreen.renderer.material.color = Color.Lerp(endColor, startColor, time / duration);
					
					time += Time.deltaTime;
					yield return null;
				}

		        bloodScreen.SetActive(false);
				
				time = 0;
				duration = 1f;
				// The final turn is 90 degrees of yaw from the original rotation, matching the
				// turn TurnCamAndRestart makes toward a new enemy.
				change = Vector3.up * 90f;
				SpawnEnemy();
				while (time <= duration)
				{
					Camera.main.transform.localRotation = Quaternion.Euler(easing.VectorTween(Easing.Type.IN_QUAD, time, startRot, change, duration));
					
					time += Time.deltaTime;
					yield return null;
				}
				
				Enqueue(seed);
			}
			else
			{
				ShakeNow(2f, .02f);
				yield return new WaitForSeconds(2f);
				// The kill count and a stats flag are passed to the menu scene through
				// DataTransfer before it loads.
				DataTransfer.Set("enemiesKilled", enemiesKilled);
				DataTransfer.Set("showStats", true);
				QuitToMenu();
			}
		}
	}

    /// <summary>
    /// Needs two presses within 3 seconds. A press at 10.0 s shows the toast, one at 12.5 s then
    /// aborts, and one at 14.0 s instead restarts the window. The stored time starts at 0, so a
    /// first press before Time.time reaches 3 aborts at once.
    /// </summary>
    void AbortGameByBackButton()
    {
	    if (lives <= 0)
		    return;
	    if (Time.time - abortGamePressedTime < 3)
	    {
		    AbortGame();
	    }
	    else
	    {
		    abortGamePressedTime = Time.time;
            EtceteraAndroid.showToast(Localizer.Get("ABORT_GAME_PRESS_BACK_AGAIN", true), true);
	    }
    }

    /// <summary>
    /// Setting lives to 0 and starting the death sequence makes a quit end the run like a real
    /// death; it returns early when no lives are left.
    /// </summary>
    void AbortGame()
    {
	    if (lives <= 0)
		    return;
	    lives = 0;
        onLivesChanged(lives);
	    StartCoroutine(HandlePlayerDeath(0));
    }

    void EnablePauseButton()
    {
        pauseGameButton.SetEnabled(true);
    }

    void DisablePauseButton()
    {
        pauseGameButton.SetEnabled(false);
    }

	/// <summary>
	/// Plays the blood effect at the enemy's BloodLarge child and the gendered hurt sound. Without
	/// an effect assigned it logs a warning and plays no sound either.
	/// </summary>
	void HandleDamage()
	{
		if (!enemyHurtEffect)
		{
			Debug.LogWarning("No enemy Hurt Effect set!");
			return;
		}

	    Instantiate(enemyHurtEffect, currentEnemy.transform.FindChild("EnemyMesh/HeartDamage/BloodLarge").position, Quaternion.identity);

		var gender = currentEnemy.GetComponent<Gender>().gender == GenderManager.Gender.Male ? "m" : "f";

		SoundManager.PlaySfx("game_enemy_damage_" + gender);
	}
	
	/// <summary>
	/// KillCurrentEnemy increments the count before the check, so with enemiesPerWave 10 the 10th
	/// and 20th kills show the wave rating, and EndWaveDisplay turns the camera later. Other kills
	/// turn it at once.
	/// </summary>
	void HandleDeath(int seed)
	{
		KillCurrentEnemy();
		SpawnEnemy();
		RemoveCurrentAnchors();
		if (enemiesKilled > 0 && enemiesKilled % enemiesPerWave == 0)
		{
            ShowWaveDisplay();
		}
		else
		{
            StartCoroutine(TurnCamAndRestart(seed));
		}
	}
	
	/// <summary>
	/// Waits half a beat, then yaws the camera 90 degrees over 1.5 beats, e.g. a 0.8 s beat gives a
	/// 0.4 s wait and a 1.2 s turn split into two 0.6 s halves. The pitch goes out by changeX and
	/// back, and changeX is 0 here. The beat length is captured once, so a change mid-turn does not
	/// stretch it.
	/// </summary>
	IEnumerator TurnCamAndRestart(int seed = 0, bool firstStart = false)
	{
		float currentBeatTime = baseBeat.GetCurrentBeatTime();
		yield return new WaitForSeconds(currentBeatTime / 2);
		
		//play animation to force player to react to a new incoming enemy
		//turn him around - in sound with the new enemies sound
		SoundManager.PlaySfx("game_player_newenemy");

		float time = 0f;
		float duration = currentBeatTime * 1.5f;
		
		//needed for turning in any position without having to fulfill special cases/triggers for each possibility
		Vector3 startRot = Camera.main.transform.localRotation.eulerAngles;
		int changeY = 90;
		int changeX = 0;
		float firstDuration = duration * 0.5f;
		float lastDuration = duration - firstDuration;
		
		while (time <= firstDuration) {
			Vector3 newRot = new Vector3(startRot.x + easing.Ease(Easing.Type.OUT_SIN, time, 0f, changeX, firstDuration),
			                             startRot.y + easing.Ease(Easing.Type.OUT_SIN, time, 0f, changeY, duration),
			                             startRot.z);
			Camera.main.transform.localRotation = Quaternion.Euler(newRot);
			
			time += Time.deltaTime;
			yield return null;
		}
		while (time <= firstDuration + lastDuration) {
			Vector3 newRot = new Vector3(startRot.x + easing.Ease(Easing.Type.IN_SIN, time - firstDuration, changeX, -changeX, lastDuration),
			                             startRot.y + easing.Ease(Easing.Type.OUT_SIN, time, 0f, changeY, duration),
			                             startRot.z);
			Camera.main.transform.localRotation = Quaternion.Euler(newRot);
			
			time += Time.deltaTime;
			yield return null;
		}
		// Snaps to the exact target, because the last eased frame stops at whatever time the frame
		// step reached.
		Camera.main.transform.localRotation = Quaternion.Euler(startRot + Vector3.up * changeY);
        // A pending tutorial takes precedence; it calls TriggerFirstSequence itself once it is
        // done.
        if (DataTransfer.GetBool("showTutorial"))
        {
            StartCoroutine(ShowTutorial());
        }
        else if (firstStart)
        {
            TriggerFirstSequence();
        }
        else
        {
            TriggerNewSequence();
        }
	}

    /// <summary>
    /// Parents the tutorial under the HUD camera; its onDone starts StartAfterTutorial, which
    /// clears the flag so the tutorial is not shown again.
    /// </summary>
    private IEnumerator ShowTutorial()
    {
        yield return new WaitForSeconds(0.3f);
        
        var tutmanager = Instantiate(tutorialControllerPrefab) as TutorialController;
        tutmanager.onDone += delegate { StartCoroutine(StartAfterTutorial()); };
        tutmanager.transform.parent = hud.transform;
        tutmanager.ShowHudHint();
    }

    IEnumerator StartAfterTutorial()
    {
        yield return new WaitForSeconds(0.5f);
        DataTransfer.UnsetBool("showTutorial");
        TriggerFirstSequence();
    }

    /// <summary>
    /// The wave number is integer division, e.g. 20 kills / 10 per wave = 2. EndWaveDisplay
    /// unsubscribes itself so that handlers do not pile up over waves.
    /// </summary>
    private void ShowWaveDisplay()
    {
        waveRating.onDone += EndWaveDisplay;
        waveRating.ShowWaveResults(enemiesKilled / enemiesPerWave, baseBeat.time);
    }

    private void EndWaveDisplay()
    {
        waveRating.onDone -= EndWaveDisplay;
        pointManager.ResetWave();
        StartCoroutine(TurnCamAndRestart());
    }

    void QuitToMenu()
	{
		Application.LoadLevel("MenuScene");
	}
	
	
	/// <summary>
	/// Runs once per session after the intro or tutorial: it enables pausing, starts the pacifist
	/// timer, turns on the wrong-hit collider and queues the first item.
	/// </summary>
	void TriggerFirstSequence()
	{
	    EnablePauseButton();
	    StartCoroutine(CheckForPacifist());
        wrongCollider.Activate();
		TriggerNewSequence(0);
	}

    IEnumerator CheckForPacifist()
    {
	    // The wait uses scaled time, so time spent paused does not count toward the 60 seconds.
	    yield return new WaitForSeconds(60);
	    if (firstItem)
	    {
		    Debug.Log("Pacifist Achievement triggered");
            AchievementManager.Get().Unlock("pacifist");
	    }
    }

	/// <summary>
	/// Queues one request and sets the flag. On the next beat ActivateNext finds nothing to promote
	/// and the request spawns an item. On the beat after, that item is activated.
	/// </summary>
	void TriggerNewSequence(int seed = 0)
	{
        if (onNewSequence != null)
            onNewSequence(moveAmountPerEnemy);
        Enqueue(0);
	    activateNextAnchor = true;
	}
	
	void Enqueue(int seed)
	{
		enqueuedSeeds.Enqueue(seed);
	}

	private int beatsToPause = 0;

	/// <summary>
	/// Each beat does one of these: it burns a pause beat, or it first promotes the pending item
	/// and then spawns a new pending item from the queue. Promotion before spawning keeps a freshly
	/// spawned item inactive for at least one beat.
	/// </summary>
	void CheckAnchor(int currentBeat, float beatTime)
	{
		if (beatsToPause > 0)
		{
			beatsToPause--;
			return;
		}
		if (activateNextAnchor && !dying)
		{
			ActivateNext();
		}
		if (enqueuedSeeds.Count > 0)
		{
			// Random.value lies in [0, 1], so movelets and anchors are picked about equally often.
			if (UnityEngine.Random.value > .5f)
				SpawnMovelet(enqueuedSeeds.Dequeue());
			else
				SpawnTouchletAnchor(enqueuedSeeds.Dequeue());
		}
	}

    /// <summary>
    /// When nothing is pending, activateNextAnchor stays true and this is retried on the next beat.
    /// </summary>
    void ActivateNext()
    {
        if (nextMovelet != null || nextTouchletAnchor != null)
        {
		    if (nextMovelet != null)
		    {
                currentMovelet = nextMovelet;
                currentItemPosition = currentMovelet.GetEndPoint();
			    nextMovelet = null;
			    currentMovelet.Unblock(firstItem);
		    }
		    else if (nextTouchletAnchor != null)
		    {
                currentTouchletAnchor = nextTouchletAnchor;
		        currentItemPosition = currentTouchletAnchor.gameObject.transform.localPosition;
			    nextTouchletAnchor = null;
			    currentTouchletAnchor.Play(firstItem);
		    }
		    activateNextAnchor = false;
		    // Queues a follow-up only if more items are needed after this one. With 3 moves per
		    // enemy, activation at movesDone 0 and 1 queues one more each time, and at 2 it does
		    // not, for 3 items in total.
		    if (movesDone < moveAmountPerEnemy - 1)
			    Enqueue(0);
		    SoundManager.PlaySfx("game_touchlet_activate");
        }
    }

	/// <summary>
	/// Cached HUD-space rectangle; default(Rect) means it has not been computed yet.
	/// </summary>
	private Rect _moveletRect;

    /// <summary>
    /// Maps the HUD camera's viewport corners at the near plane into camera-local space and shrinks
    /// them by padding. The Rect's y is the top edge with a positive height. For example, corners
    /// (-2,-1) and (2,1) with 0.1 padding give Rect(-1.9, 0.9, 3.8, 1.8).
    /// </summary>
    Rect GetMoveletRect()
    {
	    if (_moveletRect == default(Rect))
	    {
	        Vector3 min = hud.transform.InverseTransformPoint(hud.ViewportToWorldPoint(new Vector3(0, 0, hud.nearClipPlane)));
	        Vector3 max = hud.transform.InverseTransformPoint(hud.ViewportToWorldPoint(new Vector3(1, 1, hud.nearClipPlane)));

	        min += new Vector3(padding.left, padding.bottom, 0);
	        max -= new Vector3(padding.right, padding.top, 0);

	        Rect moveletRect = new Rect(min.x, max.y, max.x - min.x, max.y - min.y);
	        _moveletRect = moveletRect;
	    }

        return _moveletRect;
    }
	
	/// <summary>
	/// If Init fails, the movelet is removed at once and the method calls itself with a new random
	/// prefab and start point until one succeeds.
	/// </summary>
	void SpawnMovelet(int seed)
	{
		if (dying)
			return;
		
		Vector3 startPoint = GetNextMoveletStartPoint();

		Movelet randomPrefab = movelets[UnityEngine.Random.Range(0, movelets.Count)];
		
		nextMovelet = Movelet.FromPrefab(randomPrefab);
		nextMovelet.transform.parent = hud.transform;
		nextMovelet.transform.localPosition = Vector3.zero;
		// The item count comes from touchItemAmountManager, so every attempt consumes a value from
		// it.
		if (!nextMovelet.Init(startPoint, GetMoveletRect(), touchItemAmountManager.GetNextValue(), baseBeat.GetCurrentBeatTime()))
		{
			Debug.LogWarning("couldn't init movelet!");
			nextMovelet.DeInit(true);
			SpawnMovelet(0);
			return;
		}
		nextMovelet.onEnd += ItemEnd;
	}
	
	void SpawnTouchletAnchor(int seed)
	{
		if (dying)
			return;
		
		nextTouchletAnchor = TouchletAnchor.FromPrefab(anchors[UnityEngine.Random.Range(0, anchors.Count)]);
		nextTouchletAnchor.transform.parent = hud.transform;
		nextTouchletAnchor.onEnd += ItemEnd;
		// The queued seed is applied before Init, and Init uses the current beat length and the
		// player's handedness.
		nextTouchletAnchor.Seed(seed);
		nextTouchletAnchor.Init(baseBeat.GetCurrentBeatTime(), playerStateManager.rightHanded);
	}
	
	/// <summary>
	/// The first ended item, whether a success or a failure, starts the HUD timer and ends the
	/// pacifist window.
	/// </summary>
	void ItemEnd(bool success)
	{
		if (firstItem)
		{
			GameObject.Find("HUD").GetComponent<HUDUpdater>().timerRunning = true;
			firstItem = false;
		}
		if (!success)
		{
			DoPlayerDamage();
		}
		else
		{
			ResetPlayerVulnerability();
            pointManager.AddMultiplierStep();
			movesDone++;
            if (onMoveSuccess != null)
                onMoveSuccess();

			// HandleDeath runs before movesDone is reset. baseBeat.EnemyKilled runs afterward, so
			// the turn that HandleDeath starts still captures the old beat length.
			if (movesDone >= moveAmountPerEnemy)
			{
				HandleDeath(0);
				movesDone = 0;
			    baseBeat.EnemyKilled();
			}
			else
			{
				HandleDamage();
				// Not yet dead: show a hit, then allow the next item after the pause beats.
				beatsToPause = pauseBetweenAnchorsInBeats;
				activateNextAnchor = true;
			}
		}
	}
	
	/// <summary>
	/// Samples random points in the movelet rectangle, downward from its top y, until one is far
	/// enough from both ends of the current movelet. z is fixed at 5, and Vector2.Distance ignores
	/// it.
	/// </summary>
	Vector3 GetNextMoveletStartPoint()
	{
		Rect moveletRect = GetMoveletRect();

		while (true)
		{
			Vector3 result = new Vector3(UnityEngine.Random.Range(moveletRect.x, moveletRect.x + moveletRect.width), UnityEngine.Random.Range(moveletRect.y, moveletRect.y - moveletRect.height), 5f);
			if (currentMovelet == null)
				return result;
			float endDist = Vector2.Distance(result, currentMovelet.GetEndPoint());
			float startDist = Vector2.Distance(result, currentMovelet.GetStartPoint());
			if (endDist > minDistanceBetweenMovelets && startDist > minDistanceBetweenMovelets)
				return result;
		}
	}
	
	/// <summary>
	/// Movelets take a bool for immediate removal, while anchors take a delay: 0, or 0.5 seconds
	/// otherwise.
	/// </summary>
	void RemoveCurrentAnchors(bool immediately = false)
	{
		if (currentMovelet != null)
		{
			currentMovelet.DeInit(immediately);
		}
		
		if (currentTouchletAnchor != null)
			currentTouchletAnchor.DeInit(immediately ? 0 : 0.5f);
		if (nextMovelet != null)
		{
			nextMovelet.DeInit(immediately);
		}
		
		if (nextTouchletAnchor != null)
			nextTouchletAnchor.DeInit(immediately ? 0 : 0.5f);
	}
	
	
	/// <summary>
	/// Cycles spawn positions, takes an inactive enemy from the pool and hides its heart-damage
	/// child. It draws the enemy's hitpoints and tints the enemy with a colour chosen for that
	/// hitpoint count.
	/// </summary>
	void SpawnEnemy()
	{
		enemyPositionIndex++;
        if (enemyPositionIndex > enemyPositions.Count - 1)
        {
            enemyPositionIndex = 0;
        }
        var enemyPosObj = enemyPositions[enemyPositionIndex];

	    GameObject enemy = enemyPool.GetPooledEnemy(enemyPosObj.transform.position, enemyPosObj.transform.localRotation);

        Transform heart = enemy.transform.FindChild("EnemyMesh/HeartDamage");
        if (heart)
            heart.gameObject.SetActive(false);

	    currentEnemy = enemy;
        moveAmountPerEnemy = enemyHitpointManager.GetNextValue();
        enemy.GetComponentInChildren<MeshRenderer>().material.SetColor("_Color", MasterPupilManager.Get().GetEnemyColorVariation(moveAmountPerEnemy));
		
	}
	
	void KillCurrentEnemy()
	{
		float intensity = 0.7f;
		// The shake decay scales inversely with beat length: a 0.55 s beat gives 0.06, and a 1.1 s
		// beat gives 0.03.
		float decay = .06f * (.55f / baseBeat.GetCurrentBeatTime());

		ShakeNow(intensity, decay);
		
		var gender = currentEnemy.GetComponent<Gender>().gender == GenderManager.Gender.Male ? "m" : "f";

		SoundManager.PlaySfx("game_player_death_" + gender);
		SoundManager.PlaySfx("game_enemy_heart_explode");

		if (currentEnemy != null)
		{
            Transform heart = currentEnemy.transform.FindChild("EnemyMesh/HeartDamage");
            if (heart)
                heart.gameObject.SetActive(true);

			StartCoroutine(EnemyFall(currentEnemy));
		}
		
		// The enemiesKilled setter raises onEnemiesKilledChanged, and both managers then advance
		// their difficulty.
		enemiesKilled++;
		touchItemAmountManager.OnEnemyDeath();
		enemyHitpointManager.OnEnemyDeath();
	}

    /// <summary>
    /// Over the first 1.5 s the enemy pitches forward 90 degrees and drops 4 units, then it waits
    /// out the rest of the 3 s. Deactivating it returns it to the pool, and its movement is
    /// re-enabled for the next time it is used.
    /// </summary>
    IEnumerator EnemyFall(GameObject enemy)
    {
	    var moveComp = enemy.GetComponentInChildren<EnemyMove>();
	    moveComp.enabled = false;
	    Vector3 startRotation = enemy.transform.localRotation.eulerAngles;
	    Vector3 startPosition = enemy.transform.localPosition;
        Vector3 change = Vector3.right * 90f;
	    
        float time = 0f;
        float duration = 3f;

        while (time <= duration)
        {
            if (time <= duration / 2)
            {
                enemy.transform.localRotation = Quaternion.Euler(easing.VectorTween(Easing.Type.OUT_SIN, time, startRotation, change, duration / 2));
                enemy.transform.localPosition = easing.VectorTween(Easing.Type.OUT_QUAD, time, startPosition, Vector3.down * 4f, duration / 2);
            }

            time += Time.deltaTime;
            yield return null;
        }

        enemy.SetActive(false);
	    moveComp.enabled = true;
    }

    #region subclasses

    /// <summary>
    /// Holds the beat length, which shrinks with each kill counted through EnemyKilled.
    /// </summary>
    [System.Serializable]
    public class BaseBeat
	{
		private int enemiesKilled = 0;
		private int removedEnemiesForTiming = 0;

		public float time = 1f;
		
		public float timeMinimum = .2f;
		//in percentage
		public float decreasePerBDT = .01f;
		//every x sequences
		public int decreaseAfterEnemies = 1;
		//after a wave has ended
		public int removeEnemiesAfterWave = 1;


		public void EnemyKilled()
		{
			enemiesKilled++;
		}
		
		/// <summary>
		/// Removes removeEnemiesAfterWave from the timing count, clamped so that
		/// removedEnemiesForTiming never exceeds enemiesKilled.
		/// </summary>
		public void WaveEnded()
		{
			removedEnemiesForTiming += removeEnemiesAfterWave;
			if (removedEnemiesForTiming > enemiesKilled)
			{
				Debug.LogError("removedSequences are higher than sequences done. Wrong configuration!");
				removedEnemiesForTiming = enemiesKilled;
			}
		}
		
		/// <summary>
		/// Equals timeMinimum + time * d / (kills + d), with d = decreasePerBDT. With the defaults
		/// (1, 0.2, 0.01) this gives 1.2 s at 0 kills and about 0.21 s after 1 kill.
		/// </summary>
		public float GetCurrentBeatTime()
		{
			return timeMinimum + time / (((enemiesKilled + decreasePerBDT) / decreasePerBDT));
		}
	}

	[System.Serializable]
	public class Padding
	{
		public float top = 0;
		public float bottom = 0;
		public float left = 0;
		public float right = 0;
	}

	/// <summary>
	/// Creates one inactive instance per enemy prefab up front and reuses them instead of
	/// instantiating per spawn.
	/// </summary>
	public class EnemyPool {
		private List<GameObject> pool = new List<GameObject>(); //The pool of available game objects.

		public EnemyPool(List<GameObject> enemies)
		{
			foreach (GameObject enemy in enemies){
				GameObject temp = Instantiate(enemy) as GameObject; //For each prefab in Prefabs, instantiate it.
				temp.SetActive(false); //Deactivate the game object.
				pool.Add(temp); //Add it to the pool.
			}
		}

		public GameObject GetPooledEnemy(Vector3 position, Quaternion rotation) { //GetPooledObject takes two parameters: the position and rotation to spawn it at.
			// Starts at a random index and walks forward, wrapping around, to the first inactive
			// instance; there must be at least one. The instances have no parent, so local
			// position and rotation equal world ones.
			int pointer = UnityEngine.Random.Range(0, pool.Count);
			while (pool[pointer].activeSelf)
			{
				pointer++;
				if (pointer >= pool.Count)
					pointer = 0;
			}
			pool[pointer].transform.localPosition = position; //Set the game object's position
			pool[pointer].transform.localRotation = rotation; //Set it's rotation
			pool[pointer].SetActive(true); //And activate it in the game world.
			return pool[pointer]; //Return it for use.
		}
	}
	#endregion
}
