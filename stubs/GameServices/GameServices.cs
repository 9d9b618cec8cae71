// Stand-in for the phone's game-services service (Google Play Games on Android, Game Center on
// iOS): sign-in, achievements and leaderboards. The device is offline while the environment
// variable GAME_SERVICES_OFFLINE is set; signed in, each call prints what it received.
using System;

public static class GameServices
{
	public static event Action<string> loginSucceededEvent;
	public static event Action<string> loginFailedEvent;

	static bool signedIn;

	public static void Login()
	{
		if (Environment.GetEnvironmentVariable("GAME_SERVICES_OFFLINE") != null) {
			signedIn = false;
			if (loginFailedEvent != null)
				loginFailedEvent("the device is offline");
			return;
		}
		signedIn = true;
		if (loginSucceededEvent != null)
			loginSucceededEvent(Environment.UserName);
	}

	public static void Logout()
	{
		signedIn = false;
	}

	static bool Send(string what)
	{
		if (signedIn)
			Console.WriteLine("[game services] " + what);
		return signedIn;
	}

	public static bool SubmitScore(string leaderboardId, long score)
	{
		return Send("score " + score + " to " + leaderboardId);
	}

	public static bool UnlockAchievement(string achievementId, float percentComplete)
	{
		return Send("unlock " + achievementId + " at " + percentComplete + "%");
	}

	public static bool IncrementAchievement(string achievementId, int increment)
	{
		return Send("increment " + achievementId + " by " + increment);
	}

	public static bool RevealAchievement(string achievementId)
	{
		return Send("reveal " + achievementId);
	}

	public static bool ShowAchievements()
	{
		return Send("show achievements");
	}

	public static bool ShowLeaderboards()
	{
		return Send("show leaderboards");
	}
}
