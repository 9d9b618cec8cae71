/*
 * Scales the object in a sine wave around the scale it had when activated, and restores that scale
 * on deactivation.
 */
using UnityEngine;
using System.Collections;

public class PulsateSin : MonoBehaviour
{
	public float pulseFrequency = 4;
	public float pulseMagnitude = 0.1f;
	private Vector3 startScale;
	private bool pulsing;

    public float pulseOffset = 0;

    public bool activateOnEnable;

    public void Activate()
    {
        if (!pulsing)
        {
            startScale = transform.localScale;
        }
        pulsing = true;
        StopAllCoroutines();
        StartCoroutine( Pulsate());
    }

    public void Deactivate()
    {
        StopAllCoroutines();
        pulsing = false;
        transform.localScale = startScale;
    }

    void OnEnable()
    {
        if( activateOnEnable)
        {
            Activate();
        }
    }

	private IEnumerator Pulsate()
	{
		float time = 0.0f;
		while(true)
		{
			// With the defaults (frequency 4, magnitude 0.1, offset 0) the factor swings between
			// 0.9 and 1.1 roughly every 1.57 seconds; offset shifts the whole wave.
			float pulsation = 1 + (pulseOffset + Mathf.Sin( pulseFrequency * time)) * pulseMagnitude;
			transform.localScale = startScale * pulsation;
			yield return null;
			time += Time.deltaTime;
		}
	}
}
