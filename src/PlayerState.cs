/*
 * Plain data classes hold the player's mode, language, settings, achievements, stats and high
 * scores, with field initializers giving a new player's defaults. Localizer reads and writes
 * selectedLanguageIsoCode on the instance it gets from PlayerStateManager.
 */
using System.Collections.Generic;
using System;

public class PlayerState
{
	public enum GameMode {
		Normal,
		Zen
	}
	
	public GameMode mode;
	public int currentMasterColorIndex = -1;
	public bool firstPlay = true;
	/// <summary>
	/// Null means no language has been chosen yet, and Localizer then picks one from the device
	/// language.
	/// </summary>
	public string selectedLanguageIsoCode;
	public PlayerStateSettings settings = new PlayerStateSettings();
	public bool rightHanded = true;
	public Dictionary<string, AchievementManager.SavedAchievements> savedAchievements = new Dictionary<string, AchievementManager.SavedAchievements>();
	public PlayerStateGameStats stats = new PlayerStateGameStats();
	public HighScores highscores = new HighScores();
	public bool isGameCenterActive = false;
}


public class PlayerStateSettings
{
	public bool sound = true;
	public bool music = true;
}

public class PlayerStateGameStats
{
	public int gamesPlayed;
	public int enemiesKilled;
	public int maxScore;
	public int maxStreak;
	public int maxEnemies;
	public int maxTime;
}


public class HighScores
{
    public List<HighScoreEntry> score = new List<HighScoreEntry>();
    public List<HighScoreEntry> streak = new List<HighScoreEntry>();
    public List<HighScoreEntry> enemies = new List<HighScoreEntry>();
    public List<HighScoreEntry> time = new List<HighScoreEntry>();
}

public class HighScoreEntry
{
	public string id;
	public string name;
	public int value;
	public DateTime dateTime;

	/// <summary>
	/// Each entry gets a fresh GUID as its id, so entries with the same name and value stay
	/// distinct, and is stamped with local time.
	/// </summary>
	public static HighScoreEntry Create(string name, int value)
	{
		return new HighScoreEntry
		{
			id = Guid.NewGuid().ToString(),
			name = name,
			value = value,
			dateTime = DateTime.Now,
		};
	}

	public override string ToString()
	{
		return id + " - " + name + " - " + value;
	}
}
