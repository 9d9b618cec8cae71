/*
 * A plain holder for one touch's phase, position and finger id, with an optional world-space
 * position cached on demand.
 */
using UnityEngine;

public class AbstractedTouch {

  public TouchPhase phase;
  public Vector2 position;
  public int fingerId;

  public Vector3 camWorldPosition;	// cached mouse position converted to world-space
  
  public AbstractedTouch(TouchPhase phase, Vector2 position, int fingerId) {
    this.phase = phase;
    this.position = position;
    this.fingerId = fingerId;
  }
  
  /// <summary>
  /// camWorldPosition is only filled by this call and keeps its default until it runs.
  /// </summary>
  public void UpdateCamera(Camera newCamera) {
    camWorldPosition = newCamera.ScreenToWorldPoint(position);
  }
  
}
