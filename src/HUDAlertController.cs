/*
 * Plays a timed alert each time it is enabled. Beat durations become seconds, then it scales in
 * and fades colour from A to B. Once ScaleInOut reports the scale-in finished, it holds for the
 * stay time, scales out and fades back. When scaling out ends it deactivates its GameObject, so
 * each SetActive(true) replays the whole sequence.
 */
using UnityEngine;
using System.Collections;

public class HUDAlertController : MonoBehaviour
{
    private ScaleInOut scaleComponent;
    private ColorTransition colorComponent;
    public float beatTime = 1;
    public float scaleDurationInBeats = 0.25f;
    public float colorDurationInBeats = 0.2f;
    public float stayDurationInBeats = 1.0f;

    private void Awake()
    {
        scaleComponent = GetComponent<ScaleInOut>();
        colorComponent = GetComponent<ColorTransition>();
        // Subscribed once in Awake, so the handlers stay attached across disable and enable
        // cycles.
        scaleComponent.onScaledIn += OnScaledIn;
        scaleComponent.onScaledOut += OnScaledOut;
    }

    private void OnEnable()
    {
        // Out phases take half the in time; with beatTime 0.5 and 0.25 beats, in is 0.125 s and
        // out 0.0625 s.
        scaleComponent.durationIn = scaleDurationInBeats * beatTime;
        scaleComponent.durationOut = scaleDurationInBeats / 2 * beatTime;

        colorComponent.durationFromAToB = colorDurationInBeats * beatTime;
        colorComponent.durationFromBToA = colorDurationInBeats / 2 * beatTime;

        scaleComponent.StartScaleIn();
        colorComponent.TransitFromAToB();
    }

    private void OnScaledIn()
    {
        StartCoroutine(Stay());
    }

    private IEnumerator Stay()
    {
        float time = 0.0f;
        while (time < stayDurationInBeats * beatTime)
        {
            yield return null;
            time += Time.deltaTime;
        }
        scaleComponent.StartScaleOut();
        colorComponent.TransitFromBToA();
    }

    private void OnScaledOut()
    {
        gameObject.SetActive(false);
    }
}
