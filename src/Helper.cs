/*
 * Static helpers that turn a transform towards the main camera and project a point onto a line
 * segment. ClosestPointOnLine clamps the projection to the segment's endpoints, and both distance
 * methods build on it.
 */
using UnityEngine;

public class Helper {

	public static void LookAtCamera(Transform transform) {
		transform.rotation = Camera.main.transform.rotation;
	}

	public static void LookAtCameraDirect(Transform transform) {
		transform.LookAt(Camera.main.transform);
		// LookAt aims the forward axis at the camera, and the 180° turn about Y then points the
		// forward axis away from it.
		transform.Rotate(0, 180, 0);
	}

	public static Vector3 ClosestPointOnLine(Vector3 lineStartPoint, Vector3 lineEndPoint, Vector3 outerPoint ) {
		Vector3 lineToCalculate = outerPoint - lineStartPoint;
		Vector3 normalizedLine = (lineEndPoint - lineStartPoint).normalized;
	 
		// This is the projection length along the segment. For example, with start (0,0,0), end
		// (10,0,0) and point (4,3,0), it is 4, giving the closest point (4,0,0) at distance 3. If
		// start equals end, the direction is zero, so start is returned.
		float dist = Vector3.Dot(normalizedLine, lineToCalculate);
	 
		if( dist <= 0 ) {
			return lineStartPoint;
		}
	 
		if( dist >= Vector3.Distance(lineStartPoint, lineEndPoint)) {
			return lineEndPoint;
		}
	 
		Vector3 extendVector = normalizedLine * dist;
	 
		Vector3 shortestPoint = lineStartPoint + extendVector;
	 
		return shortestPoint;
	}
	 
	public static float DistancePointToLine( Vector3 lineStartPoint, Vector3 lineEndPoint, Vector3 outerPoint) {
		Vector3 crossPoint = ClosestPointOnLine(lineStartPoint, lineEndPoint, outerPoint);
		
		return Vector3.Distance(crossPoint, outerPoint);
	}

	public class LineToPointData {
		public float distance;
		public Vector3 crossPoint;
	}
	
	public static LineToPointData DistanceAndClosestPointToLine( Vector3 lineStartPoint, Vector3 lineEndPoint, Vector3 outerPoint)
	{
		LineToPointData res = new LineToPointData();
		
		res.crossPoint = ClosestPointOnLine(lineStartPoint, lineEndPoint, outerPoint);
		res.distance = Vector3.Distance(res.crossPoint, outerPoint);
		
		return res;
	}
}
