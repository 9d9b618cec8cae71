/*
 * Shows a particle burst and plays a miss sound wherever a touch begins on this object, reusing
 * finished particle systems from a pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class WrongHit : ITouchAware {
	public ParticleSystem indicator;

	public List<ParticleSystem> pool = new List<ParticleSystem>();

	/// <summary>
	/// Returns the first pooled system that is no longer alive; only when all are busy is a new one
	/// created, parented here and added.
	/// </summary>
	ParticleSystem GetSystem() {
		foreach (ParticleSystem ps in pool) {
			if (!ps.IsAlive())
				return ps;
		}

		ParticleSystem system = Instantiate(indicator) as ParticleSystem;
		system.transform.parent = transform;
		pool.Add(system);

		return system;
	}

    public override bool OnTouch(TouchPhase phase, Vector2 position, RaycastHit hitInfo) {
        if (phase == TouchPhase.Began) {
			ParticleSystem system = GetSystem();
			system.transform.position = hitInfo.point;
			system.Play();

            SoundManager.PlaySfx("game_touchlet_miss");
        }
		// Returns false for every touch phase.
		return false;
	}

	public void Activate() {
		gameObject.SetActive(true);
	}

	public void Deactivate() {
		gameObject.SetActive(false);
	}
}
