/*
 * Shakes the object around the position captured in Start, shrinking it by 3% during the shake.
 * Shake disables a PulsateSin on the same object, stops any running shake and starts a new one
 * that restores position and scale at the end.
 */
using UnityEngine;
using System.Collections;

public class GongShake : MonoBehaviour {

	private Vector3 startPosition;
	Vector3 startSize;

	float intensity = 0.02f;
	float decay = 0.00025f;
	// Use this for initialization
	void Start () {
		startPosition = transform.position;
		startSize = transform.localScale;
	}

	IEnumerator DoShake() {
		transform.localScale = transform.localScale * 0.97f;
		float intensity = this.intensity;
		while(intensity > 0.0f) {

			transform.position = startPosition + (Random.insideUnitSphere * intensity );
			intensity -= decay;
			// Intensity drops 0.00025 per step from 0.02, giving about 80 steps. The waits are
			// microseconds long, so each step lasts about one frame.
			yield return new WaitForSeconds(intensity * intensity/200);
		}
		
		transform.position = startPosition;
		transform.localScale = startSize;
	}

	public void Shake() {
		PulsateSin pulsate = GetComponent<PulsateSin>();
		if(pulsate) {
			pulsate.Deactivate();
		}
		StopAllCoroutines();
		StartCoroutine(DoShake());
	}
}
