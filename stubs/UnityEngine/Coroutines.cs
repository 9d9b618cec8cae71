// Stand-in for the engine's coroutines: YieldInstruction, WaitForSeconds (scaled time) and Coroutine,
// resumed once a frame after the Updates.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction {
		internal static List<Coroutine> running = new List<Coroutine>();
		internal MonoBehaviour owner;
		internal string methodName;
		IEnumerator routine;
		bool done;
		int readyFrame, lastStepFrame;
		double readyTime;
		Coroutine awaited;
		List<Coroutine> waiters = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName) {
			var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			running.Add(c);
			c.Step();
			return c;
		}

		// Runs up to the next yield and notes what it waits for.
		void Step() {
			lastStepFrame = EngineHost.frameCount;
			bool more;
			try {
				more = routine.MoveNext();
			} catch (Exception e) {
				Debug.LogError(e.ToString());
				more = false;
			}
			if (done)
				return;
			if (!more) {
				Finish();
				return;
			}
			object current = routine.Current;
			readyFrame = EngineHost.frameCount + 1;
			readyTime = 0;
			awaited = null;
			if (current is WaitForSeconds wait)
				readyTime = Time.exactTime + wait.seconds;
			else if (current is IEnumerator nested)
				awaited = owner.StartCoroutine(nested);
			else if (current is Coroutine other)
				awaited = other;
			if (awaited != null && !awaited.done)
				awaited.waiters.Add(this);
		}

		void Finish() {
			Stop();
			foreach (Coroutine w in waiters)
				if (!w.done && w.awaited == this)
					w.Step();
		}

		internal void Stop() {
			done = true;
			running.Remove(this);
		}

		bool Ready {
			get {
				if (awaited != null)
					return awaited.done;
				return EngineHost.frameCount >= readyFrame && Time.exactTime >= readyTime - 1e-6;
			}
		}

		internal static void ResumeAll() {
			foreach (Coroutine c in running.ToArray())
				if (!c.done && c.lastStepFrame != EngineHost.frameCount && c.Ready)
					c.Step();
		}

		internal static void StopAll() {
			foreach (Coroutine c in running.ToArray())
				c.Stop();
		}
	}
}
