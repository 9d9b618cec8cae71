/*
 * Drives the main menu scene. Start subscribes to button, login and Android back-button events,
 * applies the saved sound, music, handedness and game-mode settings, and opens the stats panel
 * when a finished game left a showStats flag. OnBtnClick routes button ids to panel swaps, setting
 * changes, scene loads or game-service calls. When openAchievements fails, the request is
 * remembered in navigateToAfterLogin and replayed by OnLoginChange after a login. Native alerts
 * report replies through one shared event, so handlers subscribe just before an alert is shown and
 * unsubscribe after its reply, and OnDestroy removes the static subscriptions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuGameController : MonoBehaviour
{
    private enum GameServiceFunction
    {
        None,
        HighScores,
        Achievements
    }
    /// <summary>
    /// Pending game-service screen to open once login completes; it is set when opening
    /// achievements fails and reset to None after any login.
    /// </summary>
    GameServiceFunction navigateToAfterLogin = GameServiceFunction.None;

    // UI
    public Transform startMenu, mainMenu, gameStatsMenu, creditsMenu, titleTaglineMain, titleTaglineCredits;
    
    public MainButtonSwitchAlpha buttonMusic, buttonSound;
    public Transform buttonPlay;
    public Transform fadePlane;
    public TextMesh handednessButton;
	
    /// <summary>
    /// Overwritten in Start with the ColorFade duration on fadePlane, so LoadLevel waits exactly as
    /// long as the fade runs.
    /// </summary>
    public float fadeDuration;

    public GongShake shakeGong;
	
	public MainButton achievementTextButton;
	public GameObject achievementUnderline;
	public Material achievementInactiveMaterial;
	public GameObject achievementComingSoon;

    // Objects
	PlayerStateManager playerStateManager;
	GameServiceManager gameServiceManager;
    public MenuHighscoreScreen highscoreScreen;
    public MenuHelpScreen helpScreen;

	void Start () 
    {
        // Button events
        MainButton.onActivate += new MainButton.ButtonActivationDelegate(OnBtnClick);
        // Both button types share one handler, so an id from either type lands in the same switch.
        DifficultyButton.onActivate += new DifficultyButton.ButtonActivationDelegate(OnBtnClick);

        // Get fadePlane.duration
        fadeDuration = fadePlane.GetComponent<ColorFade>().fadeDuration;
		MusicManager.PlayMusic("music_menu_loop");

		playerStateManager = PlayerStateManager.Get();
		gameServiceManager = GameServiceManager.Get();

		// Audio managers are switched from the saved settings before the buttons are updated, so
		// sound state and button visuals start in agreement.
		SoundManager.Get().Switch(playerStateManager.settingsSound);
		MusicManager.Get().Switch(playerStateManager.settingsMusic);

        UpdateAudioButtons();
        UpdateHandedness();
        // The play button's default facing stands for Normal mode; any other mode starts it turned
        // 180 degrees, matching the half-turn each mode switch applies.
        if(playerStateManager.gameMode != PlayerState.GameMode.Normal) {
            buttonPlay.transform.Rotate(Vector3.up,180);
        }


        // If a new game is just done, check for new records and show the stats immediately
        if(DataTransfer.GetBool("showStats"))
        {
			// A finished game means later starts are no longer a first play; clearing showStats
			// keeps a later return to the menu from reopening the stats.
			playerStateManager.firstPlay = false;
            DataTransfer.UnsetBool("showStats");
            // Enabling gameStatsMenu runs StatController.OnEnable, which records and animates the
            // results.
            mainMenu.gameObject.SetActive(false);
            gameStatsMenu.gameObject.SetActive(true);
        }
		
		GameServiceManager.onLoginChange += OnLoginChange;
		AndroidButtonEvent.onBackButtonPressed += ExitGame;
	}
	
	void ExitGame()
	{
		// Subscribed per alert and removed in ExitGameConfirm, so each back press adds one handler
		// for one reply.
		EtceteraAndroidManager.alertButtonClickedEvent += ExitGameConfirm;
		
		EtceteraAndroid.showAlert(
			Localizer.Get("EXIT_GAME_CONFIRMATION_TITLE"),
			Localizer.Get("EXIT_GAME_CONFIRMATION_TEXT"),
			Localizer.Get("EXIT_GAME_CONFIRMATION_CONFIRM"),
			Localizer.Get("EXIT_GAME_CONFIRMATION_ABORT")
		);
	}
	
	void ExitGameConfirm(string buttonText)
	{
		// The reply carries the pressed button's label, so the choice is found by comparing with
		// the localized confirm text; any other label just closes the dialog.
		if(buttonText == Localizer.Get("EXIT_GAME_CONFIRMATION_CONFIRM"))
		{
			Application.Quit();
		}
			
		// Unsubscribing after any answer keeps this handler from reacting to later alerts shown by
		// other menu actions.
		EtceteraAndroidManager.alertButtonClickedEvent -= ExitGameConfirm;
	}

	void OnLoginChange(bool loggedIn)
	{
		// Logouts leave the pending request untouched; only a login consumes it, so the remembered
		// screen opens at most once.
		if(loggedIn)
		{
			// Open requested link
			switch(navigateToAfterLogin)
			{
				case GameServiceFunction.HighScores:
					gameServiceManager.openHighscores();
					break;
					
				case GameServiceFunction.Achievements:
					gameServiceManager.openAchievements();
					break;
			}
			
			navigateToAfterLogin = GameServiceFunction.None;
		}
	}

    void UpdateAudioButtons()
    {
        UpdateMusicButton();
        UpdateSoundButton();
    }

    void UpdateMusicButton()
    {
        // The music and sound buttons are optional in the scene, so missing references are
        // skipped.
        if (buttonMusic != null)
        {
            buttonMusic.SetState(playerStateManager.settingsMusic);
        }
    }

    void UpdateSoundButton()
    {
        if (buttonSound != null)
        {
            buttonSound.SetState(playerStateManager.settingsSound);
        }
    }

    void UpdateHandedness()
    {
        // The localization key is built from the setting, e.g. right-handed gives
        // MENU_MAIN_HANDEDNESS_RIGHT.
        string hand = playerStateManager.rightHanded ? "RIGHT" : "LEFT";
        string handednessString = "MENU_MAIN_HANDEDNESS_" + hand;
        handednessButton.text = Localizer.Get(handednessString);
    }

	void OnDestroy()
	{
        // Static events outlive this object, so the handlers added in Start are removed here;
        // removal with a new delegate works because delegates compare by target and method.
        MainButton.onActivate -= new MainButton.ButtonActivationDelegate(OnBtnClick);
        DifficultyButton.onActivate -= new DifficultyButton.ButtonActivationDelegate(OnBtnClick);
		GameServiceManager.onLoginChange -= OnLoginChange;
		AndroidButtonEvent.onBackButtonPressed -= ExitGame;
	}

    // Handle button clicks
    void OnBtnClick(string buttonId)
    {
        switch (buttonId)
        {
            // Game start
            case "start":
                // The fade plane is activated first so its fade runs during the LoadLevel delay.
                fadePlane.gameObject.SetActive(true);

                switch (playerStateManager.gameMode)
                {
                    case PlayerState.GameMode.Normal:
                        // Only Normal mode hands the tutorial flag to the game scene; Zen loads
                        // without it.
                        DataTransfer.Set("showTutorial", playerStateManager.firstPlay);
                        StartCoroutine(LoadLevel(fadeDuration, "GameScene"));

						// Trigger shake gong
						if( shakeGong )
						{
							shakeGong.Shake();
						}
                        break;

                    case PlayerState.GameMode.Zen:
                        StartCoroutine(LoadLevel(fadeDuration, "ZenScene"));
                        break;

                    default:
                        break;
                }
                break;
			
			
            // Credits
            case "credits":
                // Panel swaps happen only when all five transforms are assigned, so a partly wired
                // scene leaves the menu unchanged.
                if (creditsMenu && mainMenu && startMenu && titleTaglineMain && titleTaglineCredits)
                {
                    mainMenu.gameObject.SetActive(false);
                    startMenu.gameObject.SetActive(false);
                    titleTaglineMain.gameObject.SetActive(false);
                    creditsMenu.gameObject.SetActive(true);
                    titleTaglineCredits.gameObject.SetActive(true);
                }
                break;

            case "closeCredits":
                if (creditsMenu && mainMenu && startMenu && titleTaglineMain && titleTaglineCredits)
                {
                    creditsMenu.gameObject.SetActive(false);
                    titleTaglineCredits.gameObject.SetActive(false);
                    mainMenu.gameObject.SetActive(true);
                    startMenu.gameObject.SetActive(true);
                    titleTaglineMain.gameObject.SetActive(true);
                }
                break;
			
			
			// Game stats
			case "skipGameStatsAnim":
				
				// Skip stat screen animation when clicked
				if( mainMenu && gameStatsMenu )
				{
					// Skipping jumps the stat animation to its end state, and StatController then
					// switches the close button back to closeGameStats.
					gameStatsMenu.GetComponent<StatController>().SkipAnimation();
				}
				
				break;
			
			
			// Close game stats
            case "closeGameStats":
                if (mainMenu && gameStatsMenu)
                {
                    gameStatsMenu.gameObject.SetActive(false);
                    mainMenu.gameObject.SetActive(true);
                }
                break;

            // Music
            case "toggleMusic":
                playerStateManager.settingsMusic = !playerStateManager.settingsMusic;
                MusicManager.Get().Switch(playerStateManager.settingsMusic);
                // Turning music back on also restarts the menu loop explicitly.
                if(playerStateManager.settingsMusic) {
                    MusicManager.PlayMusic("music_menu_loop");
                }

                UpdateMusicButton();
                break;

            // Sounds
            case "toggleSound":
                playerStateManager.settingsSound = !playerStateManager.settingsSound;
                SoundManager.Get().Switch(playerStateManager.settingsSound);

                UpdateSoundButton();
                break;

            case "modeNext":
            case "modePrev":
                // Both directions do the same half-turn and flip between the two modes, since only
                // Normal and Zen are cycled.
                buttonPlay.transform.Rotate(Vector3.up,180);
                if(playerStateManager.gameMode == PlayerState.GameMode.Normal) {
                    playerStateManager.gameMode = PlayerState.GameMode.Zen;
                }else {
                    playerStateManager.gameMode = PlayerState.GameMode.Normal;
                }
                break;

            // Handedness
            case "toggleHandedness":
                playerStateManager.rightHanded = !playerStateManager.rightHanded;
                UpdateHandedness();
                break;

            // More games
            case "moregames":
                // The store link opens on Android only; other platforms ignore this button.
                if (Application.platform == RuntimePlatform.Android)
                {
                    Application.OpenURL("market://search?q=pub:Galdavo+Studios&referrer=utm_source%3Dtouchofdeath%26utm_medium%3Dmoregames_button%26utm_campaign%3Dmoregames");
                }
                break;

			// Achievement popup
            case "achievements":
				// When openAchievements returns false, the request is stored so a later successful
				// login opens the achievements screen.
				if(!gameServiceManager.openAchievements())
				{
					navigateToAfterLogin = GameServiceFunction.Achievements;
					
					if(Application.platform == RuntimePlatform.Android)
					{
						// The reply handler is bound before the alert is shown so the reply is
						// caught; it unbinds itself after one reply.
						BindAlertListeners();
						EtceteraAndroid.showAlert(
							Localizer.Get("ACHIEVEMENTS_G+_LOGIN_NEEDED_TITLE"),
							Localizer.Get("ACHIEVEMENTS_G+_LOGIN_NEEDED_TEXT"),
							Localizer.Get("ACHIEVEMENTS_G+_LOGIN_NEEDED_LOGIN"),
							Localizer.Get("ACHIEVEMENTS_G+_LOGIN_NEEDED_ABORT")
						);
					}
				}
                break;

            // Highscore popup
            case "highscore":
                mainMenu.gameObject.SetActive(false);
                startMenu.gameObject.SetActive(false);
                highscoreScreen.gameObject.SetActive(true);
                break;

			case "closeHighscore":
                mainMenu.gameObject.SetActive(true);
                startMenu.gameObject.SetActive(true);
                highscoreScreen.gameObject.SetActive(false);
                break;

			// Google Play Games
            case "googlePlus":
				
				// When logged in, a logout alert appears only on Android with Google Play Game
				// Services selected, otherwise nothing happens; when logged out, login starts
				// directly.
				if(gameServiceManager.loggedIn)
				{					
					// Show Google logout alert
					if(Application.platform == RuntimePlatform.Android && SettingsManager.Get().CurrentGameService == SettingsManager.GameService.GooglePlayGameServices)
					{
						BindAlertListeners();
						EtceteraAndroid.showAlert(
							Localizer.Get("G+_LOGOUT_TITLE"),
							Localizer.Get("G+_LOGOUT_TEXT"),
							Localizer.Get("G+_LOGOUT_CONFIRM"),
							Localizer.Get("G+_LOGOUT_ABORT")
						);
					}
				}
				else
				{
					// Log in with GPlay Services
					gameServiceManager.Login();
				}
                break;

			case "gamecenter":
				break;

            // Help
            case "help":
                mainMenu.gameObject.SetActive(false);
                startMenu.gameObject.SetActive(false);
                helpScreen.gameObject.SetActive(true);
                break;

            case "closeHelp":
                mainMenu.gameObject.SetActive(true);
                startMenu.gameObject.SetActive(true);
                helpScreen.gameObject.SetActive(false);
                break;

            default:
                break;
        }
    }

    IEnumerator LoadLevel(float delay, string level)
    {
        // Music stops at once while the fade runs, and the scene loads after delay seconds, e.g. a
        // 1 s fade means a 1 s wait.
        MusicManager.StopMusic();

        yield return new WaitForSeconds(delay);

        Application.LoadLevel(level);
    }

	void BindAlertListeners()
	{
		EtceteraAndroidManager.alertButtonClickedEvent += OnGoogleLoginAlertButton;
	}
	
	void RemoveAlertListeners()
	{
		EtceteraAndroidManager.alertButtonClickedEvent -= OnGoogleLoginAlertButton;
	}
	
    /// <summary>
    /// Handles replies to both the logout alert and the login-needed alerts by matching the reply
    /// against localized labels, so each action needs its own distinct text.
    /// </summary>
    void OnGoogleLoginAlertButton(string text)
	{
		// Log out when chose log out locally
		if(text == Localizer.Get("G+_LOGOUT_CONFIRM"))
		{
			gameServiceManager.Logout();
		}
		
		// Log in when chose log in on services
		if(	text == Localizer.Get("LEADERBOARDS_G+_LOGIN_NEEDED_LOGIN") ||
			text == Localizer.Get("ACHIEVEMENTS_G+_LOGIN_NEEDED_LOGIN"))
		{
			gameServiceManager.Login();
		}
		
		// Unbinding after any reply, abort included, keeps one subscription per shown alert.
		RemoveAlertListeners();
    }
}
