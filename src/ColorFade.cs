/*
 * On each enable, sets the renderer's colour to startColor and, after an optional delay, eases it
 * towards targetColor over fadeDuration. The coroutine is restarted each time, so re-enabling
 * replays the fade from the start.
 */
using UnityEngine;
using System.Collections;

public class ColorFade : MonoBehaviour {
	
	public Easing.Type easingType;
	public float fadeStartDelay;		// start fade after this delay
	public float fadeDuration = 0.25f;
	public Color startColor = Color.white;
	public Color targetColor = Color.black;

	private void OnEnable() {
		if (renderer != null && renderer.material != null && renderer.material.HasProperty("_Color")) {
			renderer.material.color = startColor;
			StopAllCoroutines();
			StartCoroutine(Fade());
		} else {
			Debug.LogWarning("Something in the chain renderer.material.color is missing (null) ...");
		}
	}
	
	private void OnDestroy() {
		StopAllCoroutines();
	}
	
	/// <summary>
	/// The helper is fetched per run, and one extra frame passes after the delay before colour
	/// changes start.
	/// </summary>
	private IEnumerator Fade() {
		
		Easing easing = Easing.Get();
		
		yield return new WaitForSeconds(fadeStartDelay);
		
		float fadeTime = fadeDuration;
		
		yield return null;
		
		while (fadeTime > 0f) {
			// The first argument is the elapsed time, e.g. with a duration of 0.25 and 0.1 s left
			// it is 0.15, eased into a 0 to 1 factor.
			float currentFactor = easing.Ease(easingType, fadeDuration-fadeTime, 0f, 1f, fadeDuration);
			renderer.material.color = Color.Lerp(startColor, targetColor, currentFactor);
			fadeTime -= Time.deltaTime;
			yield return null;
		}
		
		// The loop stops before the eased factor reaches 1, so the target is set exactly here.
		renderer.material.color = targetColor;
		
	}
}
