/*
 * Forwards achievement calls to GameServiceManager after mapping an internal id to the id used by
 * the game service that SettingsManager reports as current. Get and Start both run Init, which can
 * be repeated: it fetches missing managers and decides once whether achievements are active on
 * this platform. Every public action returns false while inactive or when no mapping exists.
 * Incremental progress on Game Center is kept in PlayerStateManager and reported as a percentage.
 */
using UnityEngine;

public class AchievementManager : SbAbstractManager {

	private SettingsManager settingsManager;
	private GameServiceManager gameServiceManager;
	private PlayerStateManager playerStateManager;

    [System.Serializable]
    public class Achievement
    {
        public string internalId;
        public string gameServiceId;
        public SettingsManager.GameService gameService;
        public int maxIncrementIfAny;
    }
    /// <summary>
    /// An internal id may appear once per game service; the entry matching the current service is
    /// the one used.
    /// </summary>
    public Achievement[] achievements;

    [System.Serializable]
    public class ActiveByPlatform {
		public RuntimePlatform platform;
		public bool active = true;
	}
	public ActiveByPlatform[] activeOn;

	private bool initialized;
	private bool isActive;

	void Start() {
		Init();
	}

	public static AchievementManager Get() {
		AchievementManager instance = SbManagerProvider.Get<AchievementManager>();

		instance.Init();
		return instance;
	}

	void Init() {
		if (!settingsManager)
			settingsManager = SettingsManager.Get();
		if (!gameServiceManager)
			gameServiceManager = GameServiceManager.Get();
		if(!playerStateManager)
			playerStateManager = PlayerStateManager.Get();

		// The first activeOn entry for the running platform decides; with no matching entry
		// isActive keeps its default of false.
		if (!this.initialized) {
				foreach (ActiveByPlatform apl in activeOn) {
					if (apl.platform == Application.platform) {
						isActive = apl.active;
						break;
					}
				}

			this.initialized = true;
		}
	}

	Achievement GetAchievement(string id) {
		SettingsManager.GameService gs = settingsManager.CurrentGameService;
		foreach (Achievement achievement in achievements) {
			if (achievement.internalId == id && achievement.gameService == gs) {
				return achievement;
			}
		}

		return null;
	}

	public bool Unlock(string id) {
		if (!IsActive())
			return false;

		Achievement achievement = GetAchievement(id);
		if (achievement == null)
			return false;

		return gameServiceManager.UnlockAchievement(achievement.gameServiceId);
	}

	public bool Increment(string id, int increment) {
		if (!IsActive())
			return false;

		Achievement achievement = GetAchievement(id);
		if (achievement == null)
			return false;

		SettingsManager.GameService gs = settingsManager.CurrentGameService;
		if (gs == SettingsManager.GameService.GooglePlayGameServices) {
			return gameServiceManager.IncrementAchievement(achievement.gameServiceId, increment);
		}
		else if (gs == SettingsManager.GameService.GameCenter) {
			if (achievement.maxIncrementIfAny == 0) {
				Debug.LogWarning("maxIncrementIfAny is 0, but it seems that this is an incremental achievement");
				return false;
			}

			SavedAchievements saved = Get(id);
			saved.increment += increment;

			// Example: maxIncrementIfAny 20 and a stored total of 5 plus an increment of 3 give 8,
			// so 40 is reported; totals past the max stay at 100.
			float percentComplete = Mathf.Min(100, 100.0f * saved.increment/achievement.maxIncrementIfAny);
			return gameServiceManager.UnlockAchievement(achievement.gameServiceId, percentComplete);
		}

		return false;
	}

	public bool Reveal(string id) {
		if (!IsActive())
			return false;

		Achievement achievement = GetAchievement(id);
		if (achievement == null)
			return false;

		return gameServiceManager.RevealAchievement(achievement.gameServiceId);
	}

	public class SavedAchievements {
		public string id;
        public int increment;
	}

	/// <summary>
	/// Returns the stored progress record for id, creating and storing one with increment 0 on
	/// first use so later increments add to it.
	/// </summary>
	SavedAchievements Get(string id) {
		if(playerStateManager.savedAchievements.ContainsKey(id)) {
			return playerStateManager.savedAchievements[id];
		}
		
		SavedAchievements saved = new SavedAchievements();
		saved.id = id;
		
		playerStateManager.savedAchievements[id] = saved;
		return saved;
	}

	public bool IsActive() {
		return isActive;
	}
}
