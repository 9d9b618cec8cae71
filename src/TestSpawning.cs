/*
 * Spawns one instance of the prefab at Start, parented to the main camera at local position (0, 0,
 * 1).
 */
using UnityEngine;

public class TestSpawning : MonoBehaviour
{

	public GameObject touchletAnchorPrefab;
	bool toggle = false;
	
	// Use this for initialization
	void Start () {
		Spawn();
	}
	
	void Spawn()
	{
		GameObject spawned = Instantiate(touchletAnchorPrefab) as GameObject;
		spawned.transform.parent = Camera.main.transform;
		spawned.transform.localPosition = Vector3.forward;
		
		// Toggle ending function
		toggle = !toggle;
	}
}
