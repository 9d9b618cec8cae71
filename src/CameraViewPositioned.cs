using UnityEngine;

// this class is meant to position an object horizontally just outside the left or right edge of the reference camera's view

public class CameraViewPositioned : MonoBehaviour {
  public enum Position {left, right}

  // the camera providing reference values
  public Camera referenceCamera;
  public string referenceCameraName;
  public Position position;
  public float offsetX = 3.5f;

	/// <summary>
	/// The camera is resolved in order: the assigned field, then a GameObject with the given name,
	/// then the nearest Camera on this object or up the parent chain.
	/// </summary>
	private void Awake () {

	  // if we haven't been given a camera, find by name
	  if (referenceCamera == null) {
	    // An empty name skips the lookup by name.
	    if (referenceCameraName != string.Empty) {
		    GameObject go = GameObject.Find(referenceCameraName);
		    if (go != null) referenceCamera = go.GetComponent<Camera>();
	    }
	  }

    // we have no reference camera? get first in parent tree
    if (referenceCamera == null) {
      Transform currTransf = transform;
      Camera foundCamera = null;
      while (foundCamera == null) {
        foundCamera = currTransf.gameObject.GetComponent<Camera>();
        if (foundCamera) {
          referenceCamera = foundCamera;
          break;
        } else {
          currTransf = currTransf.transform.parent;
          // Reaching the top of the hierarchy without a camera logs a warning and leaves the
          // object unmoved.
          if (currTransf == null) {
            Debug.LogWarning("Could not position GameObject " + gameObject.name + " to camera, no camera given and none found");
            return;
          }
        }
      }
    }

    Vector2 pos = new Vector2();
    switch (position) {
      case Position.left:
        // Viewport (0,0) is the camera's bottom-left corner, so leftEdge.x is the left edge in
        // world space and the offset moves further left.
        Vector3 leftEdge = referenceCamera.ViewportToWorldPoint(new Vector2(0f,0f));
        pos.x = leftEdge.x - offsetX;
        break;
      case Position.right:
        // Viewport (1,1) is the top-right corner, so rightEdge.x is the right edge and the offset
        // moves further right.
        Vector3 rightEdge = referenceCamera.ViewportToWorldPoint(new Vector2(1f,1f));
        pos.x = rightEdge.x + offsetX;
        break;
    }
    
    // Only the world x is replaced; the world y and z are kept.
    Vector3 worldPos = transform.position;
    worldPos.x = pos.x;
    transform.position = worldPos;

	}
	
}
