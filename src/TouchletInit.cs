/*
 * On start, shifts the local x and y position each by a random amount between -startDiff and
 * startDiff, once per object.
 */
using UnityEngine;

public class TouchletInit : MonoBehaviour {
	public float startDiff = 0;

	// Use this for initialization
	void Start () {
		Vector3 pos = transform.localPosition;
		pos.x += Random.Range(-startDiff, startDiff);
		pos.y += Random.Range(-startDiff, startDiff);
		transform.localPosition = pos;
	}
}
