/*
 * Sways the object sideways around its start position on a sine wave and turns it about 180
 * degrees of yaw by the same wave, scaled by 30 degrees per unit.
 */
using UnityEngine;

public class TitleMover : MonoBehaviour {
	
	Vector3 startPosition;
	public float frequency = 1.0f;
	public float amplitude = 1.0f;

	void Start () {
		startPosition = transform.position;
	}
	

	void Update () {
		transform.position = new Vector3( (startPosition.x + (Mathf.Sin( Time.time * frequency ) * amplitude)), startPosition.y, startPosition.z );
		transform.eulerAngles = new Vector3( 90.0f, (180.0f - (Mathf.Sin( Time.time * frequency ) * amplitude) * 30.0f), 0.0f );
	}
}
