/*
 * Gives a touchable object pressed feedback by shifting it diagonally while touched, and dims or
 * brightens its colour when it is disabled or enabled.
 */
using UnityEngine;

public class ButtonFeedback : ITouchAware {
	
	public float offset = 0.25f;
	
	protected bool pressed = false;
	protected float lastTouchEvent = 0f;
	
	protected bool _buttonActive = true;
	public bool buttonEnabled = true;

	/// <summary>
	/// Each change adds or subtracts 0.6 on r, g and b, e.g. a red of 0.3 becomes 0.9 on activation
	/// and back to 0.3 on deactivation; the early return keeps repeated writes from stacking the
	/// shift.
	/// </summary>
	protected bool buttonActive {
		get { return _buttonActive; }
		set {
			if (_buttonActive == value) return;
			float multiplier = 0.6f;
			if (!value) multiplier = -multiplier;
			if (transform!=null && transform.renderer != null && transform.renderer.material != null && transform.renderer.material.HasProperty("_Color")) {
				Debug.Log(transform.renderer.material.GetColor("_Color"));
				Color tmpColor = transform.renderer.material.color;
				tmpColor.r += multiplier;
				tmpColor.g += multiplier;
				tmpColor.b += multiplier;
				transform.renderer.material.color = tmpColor;
			}
			_buttonActive = value;
			buttonEnabled = value;
		}
	}

	protected void Press() {
		pressed = true;
		transform.Translate(offset,-offset,0f);
	}
	
	protected void UnPress() {
		pressed = false;
		transform.Translate(-offset,offset,0f);
	}
	
	/// <summary>
	/// Presses on Began and releases on Ended, ignoring other phases, and stamps the time so Update
	/// can tell when touches stop.
	/// </summary>
	public override bool OnTouch(TouchPhase phase, Vector2 position, RaycastHit hitInfo) {
		if (!buttonActive) return false;
		if (!pressed && phase == TouchPhase.Began) {
			Press();
		} else if (pressed && phase == TouchPhase.Ended) {
			UnPress();
		}

		lastTouchEvent = Time.time;
		
		// Returning false on every path, including when the button is inactive, leaves the touch
		// available to other handlers.
		return false; // dont break up to other gui components with AnyTouch
	}

	private void Update() {
		// A press with no touch event for over 0.1 s is released, covering a finger that slides
		// off without an Ended.
		if (pressed && lastTouchEvent < Time.time - 0.1f ) UnPress();
		// Outside writes to buttonEnabled take effect here on the next frame, through the
		// colour-changing setter.
		if (buttonEnabled != _buttonActive) buttonActive = buttonEnabled;
	}
	
}
