/*
 * Animates the object's scale between scaleWhileOut and scaleWhileIn with the configured easing
 * and duration, and raises onScaledIn or onScaledOut when a run completes. Each start cancels the
 * running animation and snaps to the opposite end first, so two runs never overlap.
 */
using System;
using UnityEngine;
using System.Collections;

public class ScaleInOut : MonoBehaviour
{
    public enum Start
    {
        Out,
        In
    }

    public bool scaleInOnEnable;

    public Start startScaled;

    public Easing.Type easingIn;
    public Easing.Type easingOut;

    private Vector3 startScale;

    public Vector3 scaleWhileOut = Vector3.zero;

    public Vector3 scaleWhileIn = Vector3.zero;

    public float durationIn = 1f;
    public float durationOut = 1f;

    public event Action onScaledIn;

    public event Action onScaledOut;

    public void OnEnable()
    {
        if(scaleInOnEnable)
        {
            StartScaleIn();
        }
    }

    public void OnDisable()
    {
        // Disabling mid-run therefore leaves the scale part-way and raises no event.
        StopAllCoroutines();
    }

    public void StartScaleIn()
    {
        StopAllCoroutines();
        transform.localScale = scaleWhileOut;
        StartCoroutine(DoScale(true));
    }

    public void StartScaleOut()
    {
        StopAllCoroutines();
        transform.localScale = scaleWhileIn;
        StartCoroutine(DoScale(false));
    }

    IEnumerator DoScale(bool scaleIn)
    {
        yield return null;

        Easing easing = Easing.Get();

        float time = 0.0f;

        Vector3 startVector = scaleIn ? scaleWhileOut : scaleWhileIn;
        // E.g. with out (0,0,0) and in (1,1,1), scaling out starts at (1,1,1) with change
        // (-1,-1,-1).
        Vector3 changeVector = scaleIn ? scaleWhileIn - scaleWhileOut : scaleWhileOut - scaleWhileIn;

        float duration = scaleIn ? durationIn : durationOut;

        Easing.Type easingType = scaleIn ? easingIn : easingOut;

        while(time < duration)
        {
            transform.localScale = easing.VectorTween( easingType, time, startVector, changeVector, duration);
            yield return null;
            time += Time.deltaTime;
        }

        // Snaps to the exact end value, since the last tween step happens before time reaches
        // duration; a duration of 0 skips the loop and lands here after the one-frame wait.
        transform.localScale = scaleIn ? scaleWhileIn : scaleWhileOut;


        if(scaleIn && onScaledIn != null)
        {
            onScaledIn();
        }

        if(!scaleIn && onScaledOut != null)
        {
            onScaledOut();
        }
    }
}
