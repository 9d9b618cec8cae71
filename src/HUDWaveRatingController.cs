/*
 * Shows the end-of-wave banner. It fills in the wave number and rating text, paints a slider in,
 * and fades the text in partway through. It then holds, paints the slider out, fades the text out,
 * and raises onDone when the paint-out finishes. Every delay is a count of beats multiplied by the
 * beatTime passed in.
 */
using UnityEngine;
using System.Collections;

public class HUDWaveRatingController : MonoBehaviour
{
    public event System.Action onDone;

    public SlideWithUvStatic slider;
    public ColorTransition ratingObject;
    public ColorTransition waveCounter;
    public float paintInDurationInBeats = 1f;
    public float fadeTextAfterInBeats = 0.5f;
    public float stayMovelessInBeats = 1f;
    public float removeTextAfterMovelessInBeats = 0.5f;
    public float paintOutDurationInBeats = 1f;

    public float textFadeTimeMultiplier = 0.25f;

    private PointManager _pointManager;

    private bool sliding;


    /// <summary>
    /// Fetched on first use and cached.
    /// </summary>
    private PointManager pointManager
    {
        get
        {
            if (_pointManager == null)
            {
                _pointManager = PointManager.Get();
            }
            return _pointManager;
        }
    }
    

    public void ShowWaveResults(int waveNumber, float beatTime)
    {
        // set text fade times from the beat time
        waveCounter.durationFromAToB = beatTime * textFadeTimeMultiplier;
        waveCounter.durationFromBToA = waveCounter.durationFromAToB;
        ratingObject.durationFromAToB = beatTime * textFadeTimeMultiplier;
        ratingObject.durationFromBToA = ratingObject.durationFromAToB;

        TextMesh waveCounterMesh = waveCounter.GetComponent<TextMesh>();
        if (waveCounterMesh != null)
        {
            // The replacement is set before Get so the localized counter picks up this wave
            // number.
            Localizer.SetReplacement("waveNumber", waveNumber.ToString());
            waveCounterMesh.text = Localizer.Get("GAME_WAVE_COUNTER", true);
        }

        TextMesh ratingNameMesh = ratingObject.GetComponent<TextMesh>();
        if (ratingNameMesh != null)
        {
            ratingNameMesh.text = pointManager.GetLocalizedNameForCurrentWaveRating();
        }

        gameObject.SetActive(true);
        slider.ReInit();
        StartCoroutine(DoTimedEvents(beatTime));
    }

    /// <summary>
    /// Each paint handler removes itself, so the slider's next onPaintDone reaches only the handler
    /// added for that paint.
    /// </summary>
    private void SlidingDone()
    {
        sliding = false;
        slider.onPaintDone -= SlidingDone;
    }

    private void TriggerDone()
    {
        slider.onPaintDone -= TriggerDone;
        if (onDone != null)
        {
            onDone();
        }
    }

    private IEnumerator DoTimedEvents(float beatTime)
    {
        sliding = true;
        slider.onPaintDone += SlidingDone;
        slider.PaintIn(paintInDurationInBeats * beatTime);
		SoundManager.PlaySfx("game_wave_rating");

        yield return new WaitForSeconds(fadeTextAfterInBeats * beatTime);
        ratingObject.TransitFromAToB();
        waveCounter.TransitFromAToB();
        // Waits for SlidingDone rather than a fixed time, so the hold starts when the paint-in
        // actually ends.
        while (sliding)
        {
            yield return null;
        }
        // With beatTime 0.5 and the default values, paint-out starts about 1 s in, the text fades
        // out 0.25 s later and onDone comes near 1.5 s.
        yield return new WaitForSeconds(stayMovelessInBeats * beatTime);
        slider.onPaintDone += TriggerDone;
        slider.PaintOut(paintOutDurationInBeats * beatTime);
		SoundManager.PlaySfx("game_wave_rating");

        yield return new WaitForSeconds(removeTextAfterMovelessInBeats * beatTime);
        ratingObject.TransitFromBToA();
        waveCounter.TransitFromBToA();

    }
}
