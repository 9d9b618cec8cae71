/*
 * Shows one highscore list at a time, picked by four category buttons. ShowHighscore writes the
 * localized header and the list of values, then moves the highlight from the previous category's
 * button to the new one. The highlighted button is disabled so the shown category can't be picked
 * again. Awake shows the score list first, and button events are handled only while the object is
 * enabled.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class MenuHighscoreScreen : MonoBehaviour
{
    public enum HighScoreType
    {
        MaxKills,
        MaxTime,
        MaxStreak,
        MaxScore,
    }

    /// <summary>
    /// Category currently shown; starting at MaxScore makes the score list the default.
    /// </summary>
    HighScoreType lastType = HighScoreType.MaxScore;

    public TextMesh currentHighscoreHeader, currentHighscoreText;

    public MainButton btnKills, btnTime, btnStreak, btnScore;

    private PlayerStateManager psManager;


    #region Unity Functions

    void Awake()
    {
		// The manager is fetched before the first ShowHighscore, which reads its entries.
		psManager = SbManagerProvider.Get<PlayerStateManager>();
        ShowHighscore(lastType);
    }

    void OnEnable()
    {
        MainButton.onActivate += OnBtnClick;
    }

    void OnDisable()
    {
        MainButton.onActivate -= OnBtnClick;
    }
    #endregion


    #region Private Functions

    void OnBtnClick(string buttonId)
    {
		switch(buttonId)
		{
			case "showHighscoreKills":
				ShowHighscore(HighScoreType.MaxKills);
				break;
				
			case "showHighscoreTime":
				ShowHighscore(HighScoreType.MaxTime);
				break;
				
			case "showHighscoreStreak":
				ShowHighscore(HighScoreType.MaxStreak);
				break;
				
			case "showHighscoreScore":
				ShowHighscore(HighScoreType.MaxScore);
				break;
		}
    }

    void ShowHighscore(HighScoreType type)
    {
        currentHighscoreHeader.text = GetHeaderForType(type);
        currentHighscoreText.text = GetTextForType(type);

        // Only a change of category un-highlights the old button, while the current one is
        // highlighted on every call, so the first call in Awake highlights the score button.
        if (lastType != type)
        {
            HighlightButton(lastType, false);
            lastType = type;
        }
        HighlightButton(lastType, true);
    }

    string GetHeaderForType(HighScoreType type)
    {
        switch (type)
        {
            case HighScoreType.MaxKills:
                return Localizer.Get("HIGHSCORE_HEADER_KILLS");

            case HighScoreType.MaxTime:
                return Localizer.Get("HIGHSCORE_HEADER_TIME");

            case HighScoreType.MaxStreak:
                return Localizer.Get("HIGHSCORE_HEADER_STREAK");

            case HighScoreType.MaxScore:
                return Localizer.Get("HIGHSCORE_HEADER_SCORE");

            default:
                return string.Empty;
        }
    }

    string GetTextForType(HighScoreType type)
    {
        StringBuilder sb = new StringBuilder();
        List<HighScoreEntry> entries = GetHighscoreEntriesForType(type);

        // A null list, as for an unknown type, gives empty text.
        if (entries == null)
        {
            return string.Empty;
        }

        for (int i = 0; i < entries.Count; i++)
        {
            // Each entry becomes one line of its value with culture group separators, e.g. 12345
            // shows as 12,345 where commas are used.
            sb.Append(entries[i].value.ToString("N0"));
            sb.Append("\n");
        }

        return sb.ToString();
    }

    // Get highscore entries from playerstatemanager
    List<HighScoreEntry> GetHighscoreEntriesForType(HighScoreType type)
    {
        switch (type)
        {
            case HighScoreType.MaxKills:
                return psManager.GetEnemyHighscore();

            case HighScoreType.MaxTime:
                return psManager.GetTimeHighscore();

            case HighScoreType.MaxStreak:
                return psManager.GetStreakHighscore();

            case HighScoreType.MaxScore:
                return psManager.GetScoreHighscore();

            default:
                return null;
        }
    }

    void HighlightButton(HighScoreType type, bool doHighlight)
    {
        MainButton btn = GetButtonForType(type);

        // Highlighting disables the button and un-highlighting enables it again.
        btn.SetEnabled(!doHighlight);

        if (doHighlight)
        {
            btn.Highlight();
        }
        else
        {
            btn.UnHighlight();
        }
    }

    MainButton GetButtonForType(HighScoreType type)
    {
        switch (type)
        {
            case HighScoreType.MaxKills:
                return btnKills;

            case HighScoreType.MaxTime:
                return btnTime;

            case HighScoreType.MaxStreak:
                return btnStreak;

            // Unknown types fall back to the score button, so HighlightButton always gets a
            // button.
            case HighScoreType.MaxScore:
            default:
                return btnScore;
        }
    }
    #endregion
}
