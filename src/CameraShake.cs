/*
 * Shakes an orthographic camera by randomly jittering its position and size around the values
 * captured at Start, with the jitter shrinking until the camera returns exactly to them.
 */
using UnityEngine;
using System.Collections;

public class CameraShake : MonoBehaviour {
	
	private Vector3 startPosition;
	private float startSize;
	
	void Start () {
	  startPosition = transform.position;
		startSize = camera.orthographicSize;
	}
	
	IEnumerator DoShake(float intensity, float decay) {
		while(intensity > 0) {
			transform.position = startPosition + Random.insideUnitSphere * intensity;
			camera.orthographicSize = startSize + (Random.value * 2.0f - 1.0f) * intensity;
			intensity -= decay;
			// The pause shrinks with the square of the remaining intensity, e.g. intensity 10 and
			// decay 2 leave 8 after the first step and wait 64/200 = 0.32 s.
			yield return new WaitForSeconds(intensity * intensity / 200.0f);
		}
		// Restoring the captured values guarantees no leftover offset once intensity reaches zero
		// or below.
		transform.position = startPosition;
		camera.orthographicSize = startSize;
	}
	
	public void Shake(float intensity, float decay, bool vibrate = true) {
		// A new shake replaces a running one; the camera resumes from where the old one stopped
		// and ends at the Start values.
		StopAllCoroutines();
		StartCoroutine(DoShake(intensity, decay));
	}
	
}
