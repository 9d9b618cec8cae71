/*
 * Wraps the static GameServices calls and tracks login state from their login callbacks.
 * Initialize subscribes to those callbacks only once, and Get runs it on every access; the score,
 * achievement and display methods pass straight through to GameServices and return its result.
 * onLoginChange is raised with true on a successful login and with false on Logout, but not on a
 * failed login.
 */
using UnityEngine;
using System;

public class GameServiceManager : SbAbstractManager {

	public static event Action<bool> onLoginChange;

	private bool isInitialized = false;
	/// <summary>
	/// 0 before any login result, 1 after a successful login, -1 after a failed login or a logout;
	/// only 1 counts as logged in.
	/// </summary>
	int isLoggedIn = 0;
    private SettingsManager.GameService usedGameService;

	public string clientId;
	public static GameServiceManager Get() { 
		GameServiceManager instance = SbManagerProvider.Get<GameServiceManager>();
		instance.Initialize();
		return instance;
	}

	void Awake() {
        SettingsManager.GameService usingGS = SettingsManager.Get().CurrentGameService;
    }
	
	public bool loggedIn {
		get {
			return isLoggedIn == 1;
		}
	}

	public void Initialize() {
		if (isInitialized)
			return;
		isInitialized = true;
		usedGameService = SettingsManager.Get().CurrentGameService;

        Debug.Log("GameServiceManager: Initializing");
		GameServices.loginSucceededEvent += onLoginSuccess;
		GameServices.loginFailedEvent += onLoginFailure;
		Debug.Log("GameServiceManager: Initialized");
	}

    void onLoginSuccess(string userId)
    {
		Debug.Log("GameServiceManager: Login successful: " + userId);

		isLoggedIn = 1;

		if(onLoginChange != null) {
			onLoginChange(true);
		}
    }

    void onLoginFailure(string message)
    {
        Debug.Log("GameServiceManager: Login failed..:" + message);
        isLoggedIn = -1;
    }

    public void Login()
    {
		if (loggedIn) {
			Debug.Log("GameServiceManager: Login riggered but already logged in");
			return;
		}
		Debug.Log("GameServiceManager: Try logging in");
		GameServices.Login();
	}
	
	public void Logout() {
		if (!loggedIn) {
			Debug.Log("GameServiceManager: Logout triggered but not logged in");
			return;
		}
		Debug.Log("GameServiceManager: Try logging out");
		GameServices.Logout();

		// State is set to logged out right after the request, without waiting for a callback.
		isLoggedIn = -1;

		if(onLoginChange != null) {
			onLoginChange(false);
		}
	}

	
	public bool submitScore (string leaderboardId, long score)	{
		return GameServices.SubmitScore(leaderboardId, score);
	}

	public bool openAchievements() {
		return GameServices.ShowAchievements();
	}

	public bool openHighscores() {
		return GameServices.ShowLeaderboards();
	}

	/// <summary>
	/// AchievementManager passes a percentage from 0 to 100 here for Game Center progress; other
	/// callers get the default of 100.
	/// </summary>
	public bool UnlockAchievement(string achievementId, float unusedOnAndroid = 100)
    {
		return GameServices.UnlockAchievement(achievementId, unusedOnAndroid);
	}
	
	public bool IncrementAchievement(string achievementId, int increment) {
		return GameServices.IncrementAchievement(achievementId, increment);
	}

	public bool RevealAchievement(string achievementId) {
		return GameServices.RevealAchievement(achievementId);
	}
}
