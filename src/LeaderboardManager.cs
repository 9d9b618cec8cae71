/*
 * Resolves a leaderboard name to the id used by the current game service and submits scores
 * through GameServiceManager. Get runs Init, which fetches SettingsManager only if it is still
 * missing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LeaderboardManager : SbAbstractManager {

	private SettingsManager settingsManager;

    public List<Leaderboard> leaderboards;

	public static LeaderboardManager Get() {
		LeaderboardManager instance = SbManagerProvider.Get<LeaderboardManager>();

		instance.Init();
		return instance;
	}

	void Init() {
		if (!settingsManager)
			settingsManager = SettingsManager.Get();
	}

	/// <summary>
	/// Returns the first entry whose name and game service both match, or null when none does.
	/// </summary>
	public Leaderboard GetLeaderboard(string name) {
		SettingsManager.GameService gs = settingsManager.CurrentGameService;
        Leaderboard leaderboard = leaderboards.Find(
            delegate (Leaderboard lb) {
                return lb.name == name && lb.gameService == gs;
            }
        );
		return leaderboard;
	}

	public bool SubmitScore(string leaderBoardName, long score) {
		Leaderboard leaderboard = GetLeaderboard(leaderBoardName);
		// An unknown name, or one with no entry for the current service, is only logged and
		// reported as false.
		if (leaderboard == null) {
			Debug.LogWarning("Leaderboard with name " + leaderBoardName + " not found");
			return false;
		}
		
		return GameServiceManager.Get().submitScore(leaderboard.gameServiceId, score);
	}

	[Serializable]
	public class Leaderboard {
		public string name;
		public string gameServiceId;
		public SettingsManager.GameService gameService;
	}

	public enum ScoreType {
		Float, Integer
	}
}
