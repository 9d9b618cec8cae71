using UnityEngine;

/// <summary>
/// Attached to an enemy,
/// randomly mirrors it on the X axis when it gets enabled.
/// </summary>
public class EnemyRandomMirror : MonoBehaviour
{
	void OnEnable () 
    {
        if (UnityEngine.Random.value > 0.5f)
        {
            transform.localScale = Vector3.Scale(transform.localScale, new Vector3(-1, 1, 1));
        }
	}
}
