/*
 * Keeps the player's saved state in memory and writes it back through the SaveGame singleton. The
 * state is loaded once in Awake and saved on pause and on destroy, so the properties here only
 * change the in-memory PlayerState until one of those points. Audio toggles are broadcast through
 * a static event that carries both flags. Four highscore tables (enemies, time, score, streak) are
 * each kept to the best five entries. New entries get a placeholder name and stay listed in
 * lastHighscoreIds until SetNameForLastHighscores renames them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class PlayerStateManager : SbAbstractManager
{
    /// <summary>
    /// Arguments are always (sound, music), whichever of the two settings changed.
    /// </summary>
    public static event Action< bool, bool> onAudioSettingChange;

    /// <summary>
    /// Number of entries each highscore table keeps after cleaning.
    /// </summary>
    private static int HIGHSCORE_SIZE = 5;
    /// <summary>
    /// Name given to a new highscore entry until SetNameForLastHighscores replaces it.
    /// </summary>
    private static string DEFAULT_HIGHSCORE_PLAYERNAME = "AAA";
    /// <summary>
    /// Null until Awake runs, so nothing here may be read before then; DeleteSavegame replaces it
    /// as a whole.
    /// </summary>
    private PlayerState playerState;


    public static PlayerStateManager Get()
    {
        return SbManagerProvider.Get< PlayerStateManager>();
    }
    
    void Awake()
    {
        // Loads the save, or creates and saves a fresh PlayerState when loading fails.
        playerState = SaveGame.Instance().Get();
    }

    void OnApplicationPause()
    {
        // Passes the same object that the properties change, so every change made since Awake is
        // written.
        SaveGame.Instance().Set( playerState);
    }

    void OnDestroy()
    {
        SaveGame.Instance().Set( playerState);
    }

    public void DeleteSavegame()
    {
        SaveGame saveGame = SaveGame.Instance();
        // Overwrites the stored save with a fresh state; the reference must then be re-read, or
        // the next save would write the old state back.
        saveGame.InitializeNewGame();
        playerState = saveGame.Get();
    }

    public bool settingsSound
    {
        get
        {
            return playerState.settings.sound;
        }
        set
        {
            // Stored first so that event handlers reading settingsSound see the new value.
            playerState.settings.sound = value;

            if( onAudioSettingChange != null)
            {
                onAudioSettingChange( value, settingsMusic);
            }
        }
    }

    public bool settingsMusic
    {
        get
        {
            return playerState.settings.music;
        }
        set
        {
            playerState.settings.music = value;

            if( onAudioSettingChange != null)
            {
                onAudioSettingChange( settingsSound, value);
            }
        }
    }

    public string selectedLanguageIsoCode
    {
        get
        {
            // An empty stored code reads as null, so "" and null both mean no language chosen; the
            // setter stores the value unchanged.
            if( playerState.selectedLanguageIsoCode == string.Empty)
            {
                return null;
            }

            return playerState.selectedLanguageIsoCode;
        }
        set
        {
            playerState.selectedLanguageIsoCode = value;
        }
    }

    public PlayerState.GameMode gameMode
    {
        get
        {
            return playerState.mode;
        }
        set
        {
            playerState.mode = value;
        }
    }

    public int currentMasterColorIndex
    {
        get
        {
            return playerState.currentMasterColorIndex;
        }
        set
        {
            playerState.currentMasterColorIndex = value;
        }
    }

    public bool firstPlay
    {
        get
        {
            return playerState.firstPlay;
        }
        set
        {
            playerState.firstPlay = value;
        }
    }

    public bool rightHanded
    {
        get
        {
            return playerState.rightHanded;
        }
        set
        {
            playerState.rightHanded = value;
        }
    }

    public Dictionary< string, AchievementManager.SavedAchievements> savedAchievements
    {
        get
        {
            return playerState.savedAchievements;
        }
        set
        {
            playerState.savedAchievements = value;
        }
    }

    public bool isGameCenterActive
    {
        get
        {
            return playerState.isGameCenterActive;
        }
        set
        {
            playerState.isGameCenterActive = value;
        }
    }

    public void AddEnemiesKilled( int newKilled)
    {
        playerState.stats.enemiesKilled += newKilled;
    }

    public void IncrementGamesPlayed()
    {
        playerState.stats.gamesPlayed++;
    }

    public int gamesPlayed
    {
        get
        {
            return playerState.stats.gamesPlayed;
        }
    }

    public int enemiesKilled
    {
        get
        {
            return playerState.stats.enemiesKilled;
        }
    }

    private enum HighscoreType
    {
        ENEMIES,
        TIME,
        SCORE,
        STREAK
    };

    /// <summary>
    /// Id of the entry most recently added to each table; a rejected value for that type removes
    /// it, and SetNameForLastHighscores clears all of them.
    /// </summary>
    private Dictionary< HighscoreType, string> lastHighscoreIds = new Dictionary< HighscoreType, string>();

    /// <summary>
    /// Returns the stored list itself, so adding to it changes the saved table; the default branch
    /// is not reached for the four declared values.
    /// </summary>
    private List< HighScoreEntry> GetHighscoreList( HighscoreType type)
    {
        switch( type)
        {
        case HighscoreType.ENEMIES:
            return playerState.highscores.enemies;

        case HighscoreType.SCORE:
            return playerState.highscores.score;

        case HighscoreType.STREAK:
            return playerState.highscores.streak;

        case HighscoreType.TIME:
            return playerState.highscores.time;

        default:
            return null;
        }
    }

    private List< HighScoreEntry> OrderAndReduceHighScoreList( List< HighScoreEntry> listToOrder)
    {
        // Sorts by value, highest first, breaks ties by ascending dateTime and keeps at most five,
        // returning a new list. E.g. values 7, 9, 9, 3, 5, 8 become 9, 9, 8, 7, 5, with the
        // earlier-dated 9 first.
        return listToOrder.OrderByDescending( item => item.value).ThenBy( item => item.dateTime).Take( HIGHSCORE_SIZE).ToList();
    }    

    /// <summary>
    /// Swaps in the ordered, truncated copy, so any reference taken earlier to the old list no
    /// longer matches the saved table.
    /// </summary>
    private void CleanHighscoreList( HighscoreType type)
    {
        switch( type)
        {
        case HighscoreType.ENEMIES:
            playerState.highscores.enemies = OrderAndReduceHighScoreList( playerState.highscores.enemies);
            break;

        case HighscoreType.SCORE:
            playerState.highscores.score = OrderAndReduceHighScoreList( playerState.highscores.score);
            break;

        case HighscoreType.STREAK:
            playerState.highscores.streak = OrderAndReduceHighScoreList( playerState.highscores.streak);
            break;

        case HighscoreType.TIME:
            playerState.highscores.time = OrderAndReduceHighScoreList( playerState.highscores.time);
            break;
        }
    }

    private int AddToHighscoreIfApplicable( HighscoreType type, int value)
    {
        List< HighScoreEntry> highscores = GetHighscoreList( type);

        // Only a full table can reject a value; a shorter table accepts anything.
        if( highscores.Count >= HIGHSCORE_SIZE)
        {
            int minValue = highscores.OrderBy( item => item.value).First().value;

            // A value equal to the current minimum is rejected too, and the pending id for this
            // type is dropped so a later rename cannot touch an older entry.
            if( value <= minValue)
            {
                lastHighscoreIds.Remove( type);
                return 0;
            }
        }

        HighScoreEntry newEntry = HighScoreEntry.Create( DEFAULT_HIGHSCORE_PLAYERNAME, value);
        highscores.Add( newEntry);

        lastHighscoreIds[ type] = newEntry.id;

        CleanHighscoreList( type);
        int index = 1;
        // Re-fetched because CleanHighscoreList replaced the list; the rank is 1-based. E.g. table
        // 50, 40, 30, 20, 10 and value 35: 35 beats the minimum 10, the table becomes 50, 40, 35,
        // 30, 20, and 3 is returned.
        foreach( HighScoreEntry entry in GetHighscoreList( type))
        {
            if( entry.id.Equals( newEntry.id))
            {
                return index;
            }

            ++index;
        }

        return 0;
    }

    public int maxEnemies
    {
        get
        {
            return playerState.stats.maxEnemies;
        }

        private set
        {
            playerState.stats.maxEnemies = value;
        }
    }

    public int SetMaxEnemies( int maxEnemies)
    {
        // The all-time record only grows, but the value is offered to the table either way; the
        // result is the 1-based rank, or 0 when the value did not make the table.
        if( (maxEnemies) > this.maxEnemies)
        {
            this.maxEnemies = maxEnemies;
        }
        return AddToHighscoreIfApplicable( HighscoreType.ENEMIES, maxEnemies);
    }

    public List< HighScoreEntry> GetEnemyHighscore()
    {
        // Returns a fresh ordered copy; the entries inside it are the same objects as in the saved
        // table.
        return OrderAndReduceHighScoreList( GetHighscoreList( HighscoreType.ENEMIES));
    }

    public int maxStreak
    {
        get
        {
            return playerState.stats.maxStreak;
        }

        private set
        {
            playerState.stats.maxStreak = value;
        }
    }

    public int SetMaxStreak( int maxStreak)
    {
        if( (maxStreak) > this.maxStreak)
        {
            this.maxStreak = maxStreak;
        }
        // Same rule as SetMaxEnemies, applied to the streak table.
        return AddToHighscoreIfApplicable( HighscoreType.STREAK, maxStreak);
    }

    public List< HighScoreEntry> GetStreakHighscore()
    {
        return OrderAndReduceHighScoreList( GetHighscoreList( HighscoreType.STREAK));    
    }

    public int maxScore
    {
        get
        {
            return playerState.stats.maxScore;
        }

        private set
        {
            playerState.stats.maxScore = value;
        }
    }

    public int SetMaxScore( int maxScore)
    {
        if( (maxScore) > this.maxScore)
        {
            this.maxScore = maxScore;
        }
        return AddToHighscoreIfApplicable( HighscoreType.SCORE, maxScore);
    }

    public List< HighScoreEntry> GetScoreHighscore()
    {
        return OrderAndReduceHighScoreList( GetHighscoreList( HighscoreType.SCORE));
    }

    public int maxTime
    {
        get
        {
            return playerState.stats.maxTime;
        }

        private set
        {
            playerState.stats.maxTime = value;
        }
    }

    public int SetMaxTime( int maxTime)
    {
        if ((maxTime) > this.maxTime)
        {
            this.maxTime = maxTime;
        }
        return AddToHighscoreIfApplicable( HighscoreType.TIME, maxTime);
    }

    public List< HighScoreEntry> GetTimeHighscore()
    {
        return OrderAndReduceHighScoreList( GetHighscoreList( HighscoreType.TIME));
    }

    public void SetNameForLastHighscores( string name)
    {
        // Each pending id is looked up in its table's current list; an id that is no longer
        // present is skipped.
        foreach( KeyValuePair< HighscoreType, string > lastHighscoreId in lastHighscoreIds)
        {
            List< HighScoreEntry> entries = GetHighscoreList( lastHighscoreId.Key);
            foreach( HighScoreEntry entry in entries)
            {
                if( entry.id.Equals( lastHighscoreId.Value))
                {
                    entry.name = name;
                    break;
                }
            }
        }
        // Cleared so that a later call cannot rename the same entries again.
        lastHighscoreIds.Clear();
    }
}
