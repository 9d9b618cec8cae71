/*
 * Fills the intro scene with the master and pupil images and colours from MasterPupilManager, plus
 * four randomly chosen localized text lines. The titles share one random variant between pupil and
 * master, each with an M or F suffix from that one's gender. They are registered as Localizer
 * replacements before the lines fetched after them.
 */
using UnityEngine;

public class IntroController : MonoBehaviour
{
    public MeshRenderer masterImage;
    public MeshRenderer pupilImage;

    public TextMesh masterTextLine1;
    public TextMesh masterTextLine2;
    public TextMesh pupilTextLine1;
    public TextMesh pupilTextLine2;

    public int numOfTitleVariants = 6;
    public int numOfMasterTextLine1Variants = 6;
    public int numOfMasterTextLine2Variants = 8;
    public int numOfPupilTextLine1Variants = 7;
    public int numOfPupilTextLine2Variants = 9;

    private void Start()
    {
        MasterPupilManager manager = MasterPupilManager.Get();
        masterImage.material = manager.GetMasterMaterial();
        masterImage.material.color = manager.GetMasterColor();
        pupilImage.material = manager.GetPupilMaterial();
        pupilImage.material.color = manager.GetPupilColor();
        string text;
        string title;

        int titleVariant = GetRandomTextIndex(numOfTitleVariants);
        string pupilGender = GenderManager.Get().GetPlayerGender() == GenderManager.Gender.Male ? "M" : "F";
        // Keys are built by appending numbers and letters, so variant 3 for a female pupil reads
        // INTRO_PUPIL_TITLE_VAR3F.
        title = Localizer.Get("INTRO_PUPIL_TITLE_VAR" + titleVariant + pupilGender, true);
        Localizer.SetReplacement("pupil-text", title);

        text = Localizer.Get("INTRO_MASTER_GAME_LINE1_VAR" + GetRandomTextIndex(numOfMasterTextLine1Variants), true);
        masterTextLine1.text = text;

        Localizer.SetReplacement("pupil-title", title);
        text = Localizer.Get("INTRO_MASTER_GAME_LINE2_VAR" + GetRandomTextIndex(numOfMasterTextLine2Variants), true);
        masterTextLine2.text = text;

        // The mentor gender picks the suffix for the master title, paired with the same
        // titleVariant.
        string masterGender = GenderManager.Get().GetMentorGender() == GenderManager.Gender.Male ? "M" : "F";
        title = Localizer.Get("INTRO_MASTER_TITLE_VAR" + titleVariant + masterGender, true);
        Localizer.SetReplacement("master-title", title);

        text = Localizer.Get("INTRO_PUPIL_GAME_LINE1_VAR" + GetRandomTextIndex(numOfPupilTextLine1Variants), true);
        pupilTextLine1.text = text;

        Localizer.SetReplacement("master-title", title);
        text = Localizer.Get("INTRO_PUPIL_GAME_LINE2_VAR" + GetRandomTextIndex(numOfPupilTextLine2Variants), true);
        pupilTextLine2.text = text;
    }

    private int GetRandomTextIndex(int maxLines)
    {
        // Integer Random.Range excludes its maximum, so maxLines 6 yields 1 to 6.
        return Random.Range(1, maxLines + 1);
    }
}
