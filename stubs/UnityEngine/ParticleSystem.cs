// Stand-in for the engine's ParticleSystem. Nothing is drawn; it only keeps time. Like the
// engine's effects it plays on its own from when it is made (a clone from Instantiate starts
// then), so an effect that is only instantiated, with KillParticle, lives for its duration.
// Play starts it again, Stop ends it; it is alive while it plays, for duration seconds of game time.
namespace UnityEngine {
	public class ParticleSystem : Component {
		public float duration = 5f;
		float startTime = Time.time;
		bool playing = true;

		public void Play() {
			startTime = Time.time;
			playing = true;
		}

		public void Stop() { playing = false; }

		public bool IsAlive() { return playing && Time.time - startTime < duration; }
	}
}
