/*
 * Turns platform touches, or left-mouse presses on other platforms, into a per-frame list of
 * AbstractedTouch objects that subclasses read through touched, phase and position. A subclass
 * must call UpdateInput once per frame before reading those properties, because the list is
 * rebuilt from scratch on every call and is otherwise stale.
 */
using UnityEngine;
using System.Collections.Generic;

// this is the virtual class that needs to parse external inputs (touch/gestures,
// mouse-clicks and keypresses) and translates them
// into our internal input API - that means after updating the internal updateInput method,
// the methodis that might have subscribed to our internal api methods like "touched",
// "position" or "fingerId" will gain their respective info
public abstract class AbstractInput : MonoBehaviour {

  /// <summary>
  /// When true, every stored position goes through GetScreenNormalizedVector instead of staying in
  /// pixels.
  /// </summary>
  protected bool normalized = true; //normalized?

  protected List<AbstractedTouch> touches = new List<AbstractedTouch>();

  // "touched" is true if anything happened in this frame (touch, mousedrag)
  protected bool touched  { get { return touches.Count > 0; } }

  // "phase" is the touch phase of the first of the touches
  // of this frame, or TouchPhase.Began if there is no touching in this frame

  protected TouchPhase phase { get { return (touched) ? touches[0].phase : TouchPhase.Began; } }

  // "position" amounts the position of the first of the touches, or (0, 0)
  // if there is no touching in this frame (to be sure we always have a position
  // at hand if we need it)

  protected Vector2 position {
    get {
      return (touched) ? touches[0].position : new Vector2();
    }
  }

  /// <summary>
  /// Moves the origin to the screen centre and scales by screen size, so each axis runs from -0.5
  /// to 0.5; e.g. on 800x600, pixel (600,150) gives ((600-400)/800, (150-300)/600) = (0.25, -0.25).
  /// </summary>
  protected Vector2 GetScreenNormalizedVector(Vector2 screenPos){
    return new Vector2((screenPos.x - Screen.width/2f) / Screen.width, (screenPos.y - Screen.height/2f) / Screen.height);
  }

  // "updateInput" is the core of this class, called by the MonoBehaviour's "update" mechanism, it
  // gets the current touch state and stores it in our 4 computed variables,
  // the only thing we need to do is register to this methods "Awake" method with its event handler

  protected void UpdateInput() {

    // Clearing first makes touched false on any frame where neither branch below adds an entry.
    touches.Clear();

    // if we're on mobile, use touch

    if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
      // Android and iOS take every active touch with its own fingerId, and the return skips the
      // mouse emulation entirely.
      foreach (Touch t in Input.touches) {
        touches.Add(new AbstractedTouch(t.phase, (normalized) ? GetScreenNormalizedVector(t.position) : t.position, t.fingerId));
      }
      return;
    }

    // Down is tested before Up and before held, so a click that both starts and ends in one frame
    // is reported as Began only.
    TouchPhase touchPhase = TouchPhase.Began;
    
    // else check, if its a touch gesture emulation by mouse input
    
    if (Input.GetMouseButtonDown(0)) {
      touchPhase = TouchPhase.Began;
    } else if (Input.GetMouseButtonUp(0)) {
      touchPhase = TouchPhase.Ended;
    } else if (Input.GetMouseButton(0)) {
      touchPhase = TouchPhase.Moved;
    } else { 
      return;
      // this is the case whenever there is no mouse button pressed,
      // because checking the mousebutton guarantees there is no input if its
      // false, I use it instead of Input.touched (its redundant), the position
      // get updated anyway so this is the best way to easily go with 4 mouse-touch-states
    }

    // The mouse always yields exactly one touch with fingerId 0.
    touches.Add(new AbstractedTouch(touchPhase, (normalized) ? GetScreenNormalizedVector((Vector2)Input.mousePosition) : (Vector2)Input.mousePosition, 0));

  }

}
