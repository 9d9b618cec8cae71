/*
 * Turns touch drags on this collider into scrolling of a GoScrollBehaviour target, and can settle
 * the target on an index grid along one axis. OnTouch records the start on Began. For each Moved
 * touch it converts the screen delta to world units through Camera.main, passes it to ScrollBy,
 * and records the speed. EndScroll runs on Ended, when scrolling is deactivated, or when no touch
 * event arrived for 0.1 s. It flings the target if it moved far enough, then SnapAfterScroll picks
 * an index and calls Snap. SnapToIndex forces the next index through the indexOverride sentinel.
 */
using UnityEngine;

public class GoScrollController : ITouchAware {

	public delegate void IndexSelectedDelegate(int index);
	public event IndexSelectedDelegate onIndexSelected;

	public enum SnapAxis { x, y };
	public bool fixedX = false;
	public bool fixedY = false;
	public bool indexInverted = false;
	public bool dontSnapBack = false;
	public static int pxPerUnit = 1;
	public GoScrollBehaviour target;
	private Vector2 lastPosition;

	Transform targetTransform;
	bool overbound = false;

	public bool snap = false;
	public SnapAxis snapAxis = SnapAxis.x;
	public float snapDistance = 0;
	public int maxIndex = 0;

	public bool scrollActive = true;
	/// <summary>
	/// The value -9999 means no override. GetCurrentIndex uses an override once and resets it.
	/// </summary>
	private int indexOverride = -9999;

	Vector3 touchStartTargetPosition;
	Vector3 targetPosStart;

	void Start() {
		targetTransform = target.transform;
		targetPosStart = targetTransform.localPosition;
	}

	float lastTouch = 0;
	bool pressed = false;
	void Update() {
		if(pressed && !scrollActive) {
			EndScroll();
		}

		// OnTouch only arrives while the touch raycast hits this collider, so a finger that slides
		// off ends the scroll after 0.1 s.
		if(pressed && Time.time - lastTouch > 0.1f) {
			EndScroll();
		}
	}

	public void DeactivateScroll() {
		scrollActive = false;
	}
	public void ActivateScroll() {
		scrollActive = true;
	}

	/// <summary>
	/// The offset from the start position along snapAxis is divided by snapDistance, rounded and
	/// clamped to 0..maxIndex, with the sign reversed when indexInverted is set. For example, start
	/// 0, position 4.9 and snapDistance 2 give round(2.45) = 2.
	/// </summary>
	int GetCurrentIndex() {
		if(indexOverride != -9999) {
			int index = indexOverride;
			indexOverride = -9999;
			return index;
		}

		int currentIndex;
		float currentPosition = (snapAxis == SnapAxis.x) ? targetTransform.localPosition.x : targetTransform.localPosition.y;
		float startPosition = (snapAxis == SnapAxis.x) ? targetPosStart.x : targetPosStart.y;

		if(indexInverted) {
			currentIndex = Mathf.Max(0, Mathf.Min(maxIndex, Mathf.RoundToInt((startPosition - currentPosition) / snapDistance)) );
		} else {
			currentIndex = Mathf.Max(0, Mathf.Min(maxIndex, Mathf.RoundToInt((currentPosition - startPosition) / snapDistance)) );
		}

		// If rounding lands on the previous index, a move of more than 5 units from the touch
		// start in the same direction as the last speed steps one index that way. A short flick
		// therefore still changes index.
		if(lastIndex == currentIndex) {
			float startPos = (snapAxis == SnapAxis.x) ? touchStartTargetPosition.x : touchStartTargetPosition.y;
			float diff = currentPosition - startPos;

			bool scrollUp = (((snapAxis == SnapAxis.x) ? speedX : speedY) > 0) && (diff > 5f);
			bool scrollDown = (((snapAxis == SnapAxis.x) ? speedX : speedY) < 0) && (diff < -5f);

			if(scrollUp && currentIndex < maxIndex) {
				currentIndex++;
			} else if(scrollDown && currentIndex > 0) {
				currentIndex--;
			}
		}

		lastIndex = currentIndex;

		return currentIndex;
	}

	float speedX = 0, speedY = 0;
	int lastIndex = 0;

	public override bool OnTouch(TouchPhase phase, Vector2 position, RaycastHit hitInfo)
	{
		if(target == null) {
			return true;
		}

		lastTouch = Time.time;

		// A Began event while already pressed is ignored, so a second touch cannot restart the
		// drag.
		if(scrollActive  && phase == TouchPhase.Began && !pressed ) {
			target.StopScroll();

			lastPosition = position;
			touchStartTargetPosition = targetTransform.localPosition;
			pressed = true;
		
		} else if(scrollActive  && phase == TouchPhase.Moved && pressed ) {
			// Returning false stops the event from reaching receivers further behind this one.
			if(position.x == lastPosition.x && position.y == lastPosition.y) {
				return false;
			}

			// scroll amount is the delta in global coords
			Vector2 from = Camera.main.ScreenToWorldPoint(lastPosition);
			Vector2 to = Camera.main.ScreenToWorldPoint(position);

			Vector2 offset = to - from;
			// Fixed axes pass zero. overbound records whether the target is still outside a bound
			// on a rubber axis.
			overbound = target.ScrollBy( (fixedX) ? 0 : offset.x, (fixedY) ? 0 : offset.y);

			// Speed is this frame's world delta per second. For example, 0.5 units over 0.02 s
			// gives 25. EndScroll and GetCurrentIndex use it.
			speedX = offset.x / Time.deltaTime;
			speedY = offset.y / Time.deltaTime;
			lastPosition = position;

		} else if(phase == TouchPhase.Ended && pressed) {
			EndScroll();
		}
		return true;
	}

	void EndScroll() {
		pressed = false;
		// A move of more than about 2.24 units, the square root of 5, that did not end out of
		// bounds triggers a fling. The fling calls SnapAfterScroll when it ends; otherwise the
		// snap starts now.
		if(!overbound && (touchStartTargetPosition - targetTransform.localPosition).sqrMagnitude > 5f) {
			target.ScrollOut(speedX, speedY, SnapAfterScroll);
		} else {
			SnapAfterScroll();
		}
	}

	void SnapAfterScroll() {
		// Being out of bounds alone forces a snap, even with snap off, which pulls the target back
		// inside.
		if(snap || overbound) {
			GameObject gc = GameObject.Find("GameController");

			if(gc != null) {
				SceneController sc = gc.GetComponent<SceneController>();
				if(sc != null) {
					sc.BroadcastMessage("OnScrollIndexChange", SendMessageOptions.DontRequireReceiver);
				}
			}

			int index = GetCurrentIndex();
			float targetX;
			if(indexInverted) {
				// targetX holds the position on the snap axis, whichever axis that is. Without
				// inversion, start 1, snapDistance 2 and index 3 give 7.
				targetX = (snapAxis == SnapAxis.x) ? targetPosStart.x : targetPosStart.y;
				targetX -= index * snapDistance;
			} else {
				targetX = index * snapDistance + ((snapAxis == SnapAxis.x) ? targetPosStart.x : targetPosStart.y);
			}

			// The axis that does not snap is reset to its start position.
			target.Snap((snapAxis == SnapAxis.x) ? targetX : targetPosStart.x, (snapAxis == SnapAxis.y) ? targetX : targetPosStart.y);

			if(onIndexSelected != null) {
				onIndexSelected.Invoke(index);
			}
		}
	}

	public void SnapToIndex(int index) {
		// The override is used only when snap or overbound is true. Otherwise it stays pending
		// until the next snap.
		indexOverride = index;
		SnapAfterScroll();
	}
}
