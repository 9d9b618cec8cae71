/*
 * Polls the attached particle system each frame and, once nothing is alive, deactivates this
 * object or destroys it or its parent.
 */
using UnityEngine;

public class KillParticle : MonoBehaviour {
	private ParticleSystem particleSystem;
	public bool killParent;
	public bool deactivateOnly;
	
	
	void Start() {
		particleSystem = gameObject.GetComponent<ParticleSystem>();
	}
	
	void Update() {
		if( !particleSystem.IsAlive() ) {
			if( deactivateOnly ) {
				gameObject.SetActive(false);
			}
			else {
				Destroy(killParent ? gameObject.transform.parent.gameObject : gameObject);
			}
		}
	}
}
