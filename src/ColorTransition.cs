/*
 * Eases a renderer's colour between colorA and colorB and raises the completion event with the
 * state it ended on. OnEnable shows the initial colour, the Transit methods animate, and SetToA
 * and SetToB jump straight to a colour.
 */
using UnityEngine;
using System.Collections;

public class ColorTransition : AbstractTransition {
	
	public Color colorA = Color.white;
	public Color colorB = Color.black;
	
	protected override void OnEnable() {
		base.OnEnable();
		if (renderer != null && renderer.material != null && renderer.material.HasProperty("_Color")) {
			renderer.material.color = (initialItem == AOrB.A) ?
				colorA :
				colorB;
		} else {
			Debug.LogWarning("Something in the chain renderer.material.color is missing (null) ...");
		}
	}

	/// <summary>
	/// Setting colorA first makes an interrupted run restart from A rather than from the colour it
	/// was showing.
	/// </summary>
	public override void TransitFromAToB() {
		StopAllCoroutines();
    renderer.material.color = colorA;
		StartCoroutine(DoTransit(colorA, colorB, durationFromAToB, easingFromAToB, AOrB.B));
	}
	
	public override void TransitFromBToA() {
		StopAllCoroutines();
    renderer.material.color = colorB;
		StartCoroutine(DoTransit(colorB, colorA, durationFromBToA, easingFromBToA, AOrB.A));
	}
	
	private IEnumerator DoTransit(Color fromColor, Color toColor, float duration, Easing.Type easingType, AOrB endItem) {
		
		float time = 0f;
		
		Easing easing = Easing.Get();
		
		// Using <= lets the last frame sample time equal to duration when it lands there exactly;
		// the loop still ends on the snap below.
		while(time <= duration) {
			float currentFactor = easing.Ease(easingType, time, 0f, 1f, duration);
			renderer.material.color = Color.Lerp(fromColor, toColor, currentFactor);
			time += Time.deltaTime;
			yield return null;
		}
		
		renderer.material.color = toColor;
		
		// The event fires only after a run completes; a run cut short by another call or by
		// SetToA/SetToB never reports.
		FireOnTransitionDone(endItem);
		
	}
	
	/// <summary>
	/// Cancels any running transition without raising the completion event.
	/// </summary>
	public void SetToA() {
		StopAllCoroutines();
		renderer.material.color = colorA;
	}

	public void SetToB() {
		StopAllCoroutines();
		renderer.material.color = colorB;
	}
	
}
