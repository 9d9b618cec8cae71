/*
 * Provides easing curves and a coroutine that moves a GameObject's position along one of them over
 * time. Get finds or creates a holder object named "_easingHolder" that carries this component, so
 * callers share one instance. StartLinear starts the Tween coroutine. Each frame, Tween feeds the
 * elapsed time into VectorTween, which applies the chosen float curve to each axis separately.
 * Every curve takes elapsed time, start value, total change and duration. Running tweens share the
 * coroutineRunning map, keyed by tween id, and StopTween clears a tween's flag to end it early.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Easing : MonoBehaviour
{
    /// <summary>
    /// Selects the curve that both Ease and VectorTween apply.
    /// </summary>
    public enum Type { 
		LINEAR,
        OUT_QUAD, IN_EXPO, OUT_EXPO, IN_QUAD, 
        IN_SIN, OUT_SIN, INOUT_QUAD, INOUT_SIN };


	/// <summary>
	/// Maps a tween id to true while that tween may keep moving. Entries are set but never removed,
	/// so the map keeps one entry per id ever used.
	/// </summary>
	private Dictionary<string, bool> coroutineRunning = new Dictionary<string, bool>();

	public static Easing Get() {
		GameObject obj = GameObject.Find("_easingHolder");
		
		if(null == obj) {
			obj = new GameObject("_easingHolder");
			return obj.AddComponent<Easing>();
		} else {
			return obj.GetComponent<Easing>();
		}
	}

	void OnDestroy() {
		StopAllTweens();
	}

	/// <summary>
	/// Tween checks this flag once per frame. The object stays where it is, with no jump to the end
	/// position, and afterEnd is called with aborted true. An id that was never started just gains
	/// an entry.
	/// </summary>
	public void StopTween(string tweenId) {
		coroutineRunning[tweenId] = false;
	}

	/// <summary>
	/// Unlike StopTween, this ends the coroutines outright, so no afterEnd callback is invoked.
	/// </summary>
	public void StopAllTweens() {
		StopAllCoroutines();
	}

	public delegate void AfterEndDelegate(string tweenId, bool aborted);

	/**
	 * @brief Calls lerp as a coroutine
	 */
	public void StartLinear(GameObject go, Vector3 newPosition, float duration, string tweenId, AfterEndDelegate afterEnd) {
		// A generated id gives the coroutine a key in coroutineRunning. Ids are not checked for
		// uniqueness, so two tweens with the same id share one flag, and StopTween halts both.
		if(tweenId == string.Empty) {
			tweenId = "_internal_"+Random.Range(0,999999);
		}
		StartCoroutine(Tween(tweenId, Type.LINEAR, go, newPosition, duration, afterEnd)); 
	}
	public void StartLinear(GameObject go, Vector3 newPosition, float duration, string tweenId) { 
		// A null id becomes empty, so it also gets a generated id.
		StartLinear(go, newPosition, duration, tweenId ?? string.Empty, null); 
	} 
	public void StartLinear(GameObject go, Vector3 newPosition, float duration) { 
		StartLinear(go, newPosition, duration, string.Empty, null); 
	}

	/// <summary>
	/// Each axis uses the same time and curve, with its own start and change. An unknown type
	/// returns Vector3.zero, whereas Ease returns the start value.
	/// </summary>
	public Vector3 VectorTween(Type type, float currentTime,
			Vector3 startValue, Vector3 changeInValue, float duration) {

		switch(type) {
			case Type.LINEAR:
				return new Vector3(Linear(currentTime, startValue.x, changeInValue.x, duration),
					Linear(currentTime, startValue.y, changeInValue.y, duration), 
					Linear(currentTime, startValue.z, changeInValue.z, duration) );
			case Type.OUT_QUAD:
				return new Vector3(
					OutQuad(currentTime, startValue.x, changeInValue.x, duration),
					OutQuad(currentTime, startValue.y, changeInValue.y, duration),
					OutQuad(currentTime, startValue.z, changeInValue.z, duration) );
			case Type.IN_QUAD:
				return new Vector3(
					InQuad (currentTime, startValue.x, changeInValue.x, duration),
					InQuad (currentTime, startValue.y, changeInValue.y, duration),
					InQuad (currentTime, startValue.z, changeInValue.z, duration) );
			case Type.INOUT_QUAD:
				return new Vector3(
					InOutQuad(currentTime, startValue.x, changeInValue.x, duration),
					InOutQuad(currentTime, startValue.y, changeInValue.y, duration),
					InOutQuad(currentTime, startValue.z, changeInValue.z, duration) );
			case Type.IN_EXPO:
				return new Vector3(
					InExpo (currentTime, startValue.x, changeInValue.x, duration),
					InExpo (currentTime, startValue.y, changeInValue.y, duration),
					InExpo (currentTime, startValue.z, changeInValue.z, duration) );
			case Type.OUT_EXPO:
				return new Vector3(
					OutExpo(currentTime, startValue.x, changeInValue.x, duration),
					OutExpo(currentTime, startValue.y, changeInValue.y, duration),
					OutExpo(currentTime, startValue.z, changeInValue.z, duration) );
			case Type.IN_SIN:
				return new Vector3(
					InSin (currentTime, startValue.x, changeInValue.x, duration),
					InSin (currentTime, startValue.y, changeInValue.y, duration),
					InSin (currentTime, startValue.z, changeInValue.z, duration) );
			case Type.OUT_SIN:
				return new Vector3(
					OutSin(currentTime, startValue.x, changeInValue.x, duration),
					OutSin(currentTime, startValue.y, changeInValue.y, duration),
					OutSin(currentTime, startValue.z, changeInValue.z, duration) );
			case Type.INOUT_SIN:
				return new Vector3(
					InOutSin(currentTime, startValue.x, changeInValue.x, duration),
					InOutSin(currentTime, startValue.y, changeInValue.y, duration),
					InOutSin(currentTime, startValue.z, changeInValue.z, duration) );
		}
		
		return Vector3.zero;
	}

	public float Ease(Type type, float currentTime,
			float startValue, float changeInValue, float duration) {

		switch(type) {
			case Type.LINEAR:
				return Linear(currentTime, startValue, changeInValue, duration);
			case Type.OUT_QUAD:
				return OutQuad(currentTime, startValue, changeInValue, duration);
			case Type.IN_QUAD:
				return InQuad(currentTime, startValue, changeInValue, duration);
			case Type.IN_EXPO:
				return InExpo(currentTime, startValue, changeInValue, duration);
			case Type.OUT_EXPO:
				return OutExpo(currentTime, startValue, changeInValue, duration);
			case Type.IN_SIN:
				return InSin(currentTime, startValue, changeInValue, duration);
			case Type.OUT_SIN:
				return OutSin(currentTime, startValue, changeInValue, duration);
			case Type.INOUT_QUAD:
				return InOutQuad(currentTime, startValue, changeInValue, duration);
			case Type.INOUT_SIN:
				return InOutSin(currentTime, startValue, changeInValue, duration);
		}
		
		// An unmatched type leaves the value unchanged rather than throwing.
		Debug.LogWarning("Unrecognized easing type...");
		return startValue;
	}


	/// <summary>
	/// Same as ease, except with a start and end value instead of a time delta. This
	/// means the final value will always be endValue.
	/// </summary>
	public float EaseWithEnd(Type type, float currentTime, 
			float startValue, float endValue, float duration) {

		// For example, start 10 and end 4 give a change of -6, so at currentTime equal to duration
		// the result is 4.
		return Ease(type, currentTime, startValue, endValue - startValue, duration);
	}
	
	/**
	 * @brief currentTime current time passed
	 * @brief startValue value to start interpolation
	 * @brief changeInValue change in value over the whole duration
	 * @brief duration time
	 */
	public float Linear(float currentTime, float startValue, float changeInValue,
			float duration) {

		// There is no clamping, so a time past duration extrapolates. For example, change 8, time
		// 1, duration 4 and start 10 give 12.
		return changeInValue * currentTime / duration + startValue;
	}
	
	public float OutQuad(float currentTime, float startValue, float changeInValue,
			float duration) {

		// Normalizes time to 0..1. Then -c·t·(t-2) equals c·(2t - t²), so half the time covers
		// three quarters of the change.
		currentTime /= duration;
		return -changeInValue * currentTime * (currentTime-2) + startValue;
	}
	
	public float InQuad(float currentTime, float startValue, float changeInValue,
			float duration) {

		// Normalized time is squared, so half the time covers a quarter of the change.
		currentTime /= duration;
		return changeInValue * currentTime * currentTime + startValue;
	}
		
	public float InExpo(float currentTime, float startValue, float changeInValue,
			float duration) {

		// At time equal to duration the power is 2^0, giving start plus change. At time zero it is
		// 2^-10, about a thousandth of the change. At half time it is 2^-5, a thirty-second of the
		// change.
		return changeInValue * Mathf.Pow(2, 10 * (currentTime / duration - 1)) + startValue;
	}
		
	public float OutExpo(float currentTime, float startValue, float changeInValue,
			float duration) {

		// Mirrors InExpo. At half time the result is start plus 31/32 of the change. At time equal
		// to duration it falls short of the full change by 2^-10 of it.
		return changeInValue * ( -Mathf.Pow(2, -10 * currentTime/ duration) + 1) + startValue;
	}
		
	public float InSin(float currentTime, float startValue, float changeInValue,
			float duration) {

		// Computes start + change·(1 - cos(quarter turn · t/d)), which starts slowly and reaches
		// the full change at t = d.
		return -changeInValue * Mathf.Cos(currentTime/ duration * (Mathf.PI/2)) + 
				      changeInValue + startValue;
	}
		
	public float OutSin(float currentTime, float startValue, float changeInValue,
			float duration) {
		// A quarter sine wave starts fast and flattens out, reaching start plus change at t = d.
		return changeInValue * Mathf.Sin(currentTime / duration * (Mathf.PI/2)) + startValue;
	}
	
	public float InOutQuad(float currentTime, float startValue, float changeInValue,
			float duration) {
		// Measures time in half-durations. Below 1, the first half eases in. After the decrement,
		// the second half eases out. For example, at 3/4 of the duration t becomes 1.5, then 0.5,
		// giving -c/2·(0.5·-1.5 - 1) = 0.875·c.
		currentTime /= duration/2;
		if (currentTime < 1) return changeInValue/2*currentTime*currentTime + startValue;
		currentTime--;
		return -changeInValue/2 * (currentTime*(currentTime-2) - 1) + startValue;
	}

	public float InOutSin(float currentTime, float startValue, float changeInValue,
			float duration) {
		// A half cosine wave. At t = d, cos(π) = -1, so the result is -c/2·(-2) + start, which is
		// start plus change.
		return -changeInValue/2 * (Mathf.Cos(Mathf.PI*currentTime/duration) - 1) + startValue;
	}
	
	/**
	 * @brief tween coroutine
	 * @param id string to indentify the tween and to stop it, should be unique
	 * @param tweenType Type of easing function
	 * @param go Gameobject to move
	 * @param newPosition position to move to
	 * @param duration of time so movement is complete
	 * @param afterEnd afterEnd delegate will be called after the tween finished or was stopped
	 */
	IEnumerator Tween(string id, Type tweenType, GameObject go, Vector3 newPosition, float duration, AfterEndDelegate afterEnd) {
		
		// StartCoroutine runs this body up to the first yield immediately. The flag is therefore
		// set before StartLinear returns, and a StopTween right afterwards takes effect.
		coroutineRunning[id] = true;
		
		Transform objTransform = go.transform;
		// The start and the change are captured once. Any other movement of the object during the
		// tween is overwritten each frame.
		Vector3 positionChange = newPosition - objTransform.position;
		Vector3 startVector = objTransform.position;
		float time = 0;
		
		// Waits one frame so elapsed time starts counting from the next frame.
		yield return null;
		// Time is advanced before it is applied, so the last step can use a time slightly past
		// duration. The curves then extrapolate slightly, and the position is corrected below.
		while (time <= duration && coroutineRunning[id] == true) {
			time += Time.deltaTime;
			objTransform.position = VectorTween(tweenType, time, startVector, positionChange, duration);
			yield return null;
		}
		
		// ensure objects end up at correct place because of floating point arithmetic inaccuracies/lost precision
		if(time > duration) {
			objTransform.position = newPosition;
		}
		
		if(afterEnd != null) {
			// aborted is true only when the loop ended because StopTween cleared the flag before
			// time passed duration.
			afterEnd(id, (time <= duration));
		}
	}
}
