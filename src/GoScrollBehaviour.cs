/*
 * Moves its transform in local space in response to drag steps, fling speeds and snap targets,
 * keeping localPosition between boundMin and boundMax. ScrollBy applies a drag step at once,
 * ScrollOut starts a decaying fling coroutine, and Snap eases to a point using IN_EXPO from the
 * shared Easing instance. ScrollBy and Snap stop running coroutines, so a new drag cancels any
 * fling or snap in progress.
 */
using UnityEngine;
using System;
using System.Collections;


public class GoScrollBehaviour : MonoBehaviour {

	public delegate void ScrollOutEndDelegate();
	public Vector2 boundMin = new Vector2(0f, 0f);
	public Vector2 boundMax = new Vector2(0f, 0f);
	public bool flipYAxes = false;
	public bool flipXAxes = false;
	public float maxSpeed = 80f;
	public float snapBackInS = 0.5f;
	public bool rubberX = false;
	public bool rubberY = false;

	float scrollVelocityX;
	float scrollVelocityY;
	Vector2 scrollOutSpeed = new Vector2(0f, 0f);

	public void ScrollOut(float speedX, float speedY, ScrollOutEndDelegate onEnd) {
		speedX *= flipXAxes ? -1 : 1;
		speedY *= flipYAxes ? -1 : 1;

		// Clamps each axis to ±maxSpeed. For example, with maxSpeed 80 a speed of -120 becomes
		// -80.
		scrollOutSpeed = new Vector2(Mathf.Min(maxSpeed, Mathf.Max(-maxSpeed, speedX)), Mathf.Min(maxSpeed, Mathf.Max(-maxSpeed, speedY)));
		StartCoroutine(ScrollOutUpdate(onEnd));
	}

	IEnumerator ScrollOutUpdate(ScrollOutEndDelegate onEnd) {
		// Continues while the speed magnitude is above about 5.66, the square root of 32.
		// SmoothDamp pulls each axis towards zero with a 0.3 s smoothing time. The hard
		// ApplyBounds clamps rubber axes too, so a fling never overshoots.
		while(scrollOutSpeed.sqrMagnitude > 32f) {
			transform.Translate(scrollOutSpeed.x * Time.deltaTime, scrollOutSpeed.y * Time.deltaTime, 0, Space.Self);

			scrollOutSpeed.x = Mathf.SmoothDamp(scrollOutSpeed.x, 0f, ref scrollVelocityX, 0.3f);
			scrollOutSpeed.y = Mathf.SmoothDamp(scrollOutSpeed.y, 0f, ref scrollVelocityY, 0.3f);

			ApplyBounds(true);

			yield return null;
		}

		if(onEnd != null) {
			onEnd.Invoke();
		}
	}

	public bool ScrollBy(float x, float y) {
		StopAllCoroutines();

		x = flipXAxes ? -x : x;
		y = flipYAxes ? -y : y;

		transform.Translate(x, y, 0, Space.Self);

		// Past a bound on a rubber axis, half of the step is undone on every rubber axis, so
		// dragging beyond the edge moves at half speed. The second ApplyBounds reports whether the
		// target is still outside on a rubber axis.
		if(ApplyBounds()) {
			transform.Translate((rubberX ? -x / 2f : 0), (rubberY ? -y / 2f : 0), 0, Space.Self);
		}

		return ApplyBounds();
	}

	/// <summary>
	/// In soft mode, an out-of-range axis is clamped only if it is not rubber. The method returns
	/// true only when a rubber axis was left outside. With applyHard, all axes are clamped and it
	/// returns false.
	/// </summary>
	bool ApplyBounds(bool applyHard = false) {
		Vector3 pos = transform.localPosition;

		bool changedX = pos.x > boundMax.x || pos.x < boundMin.x;
		bool changedY = pos.y > boundMax.y || pos.y < boundMin.y;

		if(applyHard || changedX && !rubberX) {
			pos.x = Mathf.Max(boundMin.x, pos.x);
			pos.x = Mathf.Min(boundMax.x, pos.x);
		}
		if(applyHard || changedY && !rubberY) {
			pos.y = Mathf.Max(boundMin.y, pos.y);
			pos.y = Mathf.Min(boundMax.y, pos.y);
		}

		transform.localPosition = pos;

		return !applyHard && ((changedX && rubberX) || (changedY && rubberY));
	}

	public void Snap(float x, float y) {
		StopAllCoroutines();

		StartCoroutine(SnapBack(x, y));
	}

	IEnumerator SnapBack(float x, float y) {
		// Zeroes any fling speed.
		StopScroll();

		Vector3 snapBackPosition = new Vector3(x, y, transform.localPosition.z);
		Vector3 startPos =  transform.localPosition;
		Vector3 change = snapBackPosition - startPos;
		// Starts halfway through the IN_EXPO curve, so the first frame jumps 1/32 of the way and
		// the motion lasts about half of snapBackInS. With the default 0.5, that is about 0.25 s.
		float time = snapBackInS/2;


		Easing easing = Easing.Get();

		while(time <= snapBackInS ) {
			transform.localPosition = easing.VectorTween(Easing.Type.IN_EXPO, time, startPos, change, snapBackInS);
			ApplyBounds();
			time += Time.deltaTime;
			yield return null;
		}

		// Places the target exactly at the snap point once time passes snapBackInS.
		transform.localPosition = snapBackPosition;
		ApplyBounds();

	}
	
	public void StopScroll() {
		scrollOutSpeed = new Vector2(0f, 0f);
	}
}
