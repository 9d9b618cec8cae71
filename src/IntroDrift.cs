/*
 * Waits startDelay seconds, then each frame moves the object along local X while pinning Y and Z
 * to their start values, and deactivates it after duration seconds.
 */
using UnityEngine;
using System.Collections;

public class IntroDrift : MonoBehaviour {
	public float startDelay;
	
	public float driftXPerMilisec = 2f;
	public float duration = 5f;
	private Vector3 originalPos;
	
	
	private void Start() {
		originalPos = transform.localPosition;		
		StartCoroutine(StartDrift());
	}
	
	private IEnumerator StartDrift() {
		yield return new WaitForSeconds(startDelay);
		
		float time = 0;
		
		
		while( time < duration ) {
			yield return null;
			
			time += Time.deltaTime;
			
			// The step scales with the frame's time, so the drift is the same at any frame rate.
			float newX = transform.localPosition.x + Time.deltaTime * Time.timeScale * driftXPerMilisec / 1000;
			transform.localPosition = new Vector3(newX, originalPos.y, originalPos.z);
		}
		
		gameObject.SetActive(false);
	}
}
