/*
 * Slides the object in to its placed position, holds it there, slides it out again, then
 * deactivates it. Start first shifts it off by startOffsetX, and each slide plays a woosh whose
 * direction follows the sign of that slide's offset.
 */
using UnityEngine;
using System.Collections;

public class IntroMovers : MonoBehaviour {
	public float startDelay;
	private Easing easing;
	public float startDuration = 2f;
	public float startOffsetX = 30f;
	public float stayDuration = 2f;
	public float leaveDuration = 2f;
	public float leaveOffsetX = 30f;
	private Vector3 originalPos;
	private float startX;
	
	
	private void Start() {
		easing = Easing.Get();
		originalPos = transform.localPosition;
		// startX plus startOffsetX equals the placed X, and both eased passes rely on that.
		startX = originalPos.x - startOffsetX;
		transform.localPosition = new Vector3(startX, originalPos.y, originalPos.z);
		
		StartCoroutine(DoMove());
	}
	
	private IEnumerator DoMove() {
		yield return new WaitForSeconds(startDelay);
		
		float time = 0;
		
		if( startOffsetX > 0 ) {
			SoundManager.PlaySfx("intro_woosh_left_to_right");
		}
		else {
			SoundManager.PlaySfx("intro_woosh_right_to_left");
		}
		
		float newX;
		
		while( time <= startDuration ) {
			yield return null;
			
			time += Time.deltaTime;
			
			// The loop runs until time exceeds startDuration, so the last frame may hand the
			// easing a time slightly beyond it.
			newX = easing.Ease(Easing.Type.OUT_EXPO, time, startX, startOffsetX, startDuration);
			
			transform.localPosition = new Vector3(newX, originalPos.y, originalPos.z);			
		}
		
		yield return new WaitForSeconds(stayDuration);
		
		time = 0;
		
		if( leaveOffsetX > 0 ) {
			SoundManager.PlaySfx("intro_woosh_left_to_right");
		}
		else {
			SoundManager.PlaySfx("intro_woosh_right_to_left");
		}
		
		while( time <= leaveDuration ) {
			yield return null;
			
			time += Time.deltaTime;
			
			// The leave pass starts from the placed X and passes leaveOffsetX and leaveDuration to
			// the easing.
			newX = easing.Ease(Easing.Type.OUT_SIN, time, startX + startOffsetX, leaveOffsetX, leaveDuration);
			
			transform.localPosition = new Vector3(newX, originalPos.y, originalPos.z);			
		}
		
		gameObject.SetActive(false);
	}
}
