using UnityEngine;
using System.Collections;

public class GongShake : MonoBehaviour {

	private Vector3 startPosition;
	float startSize;

	float intensity = 0.02f;
	float decay = 0.00025f;
	// Use this for initialization
	void Start () {
		startPosition = transform.position;
	}

	IEnumerator DoShake() {
		transform.localScale = transform.localScale * 0.97f;
		while(intensity > 0.0f) {

			transform.position = startPosition + (Random.insideUnitSphere * intensity );
			intensity -= decay;
			yield return new WaitForSeconds(intensity * intensity/200);
		}
		
		transform.position = startPosition;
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
