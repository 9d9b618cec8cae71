// Stand-in for the engine's Random: one generator for the whole game; setting seed restarts it,
// so a run with the same seed repeats.
using System;

namespace UnityEngine {
	public static class Random {
		static int currentSeed = Environment.TickCount;
		static System.Random generator = new System.Random(currentSeed);

		public static int seed {
			get { return currentSeed; }
			set { currentSeed = value; generator = new System.Random(value); }
		}

		/// <summary>An int from min up to but not including max; min when the range is empty.</summary>
		public static int Range(int min, int max) { return max > min ? generator.Next(min, max) : min; }

		/// <summary>A float between a and b, whichever is larger.</summary>
		public static float Range(float a, float b) { return a + (b - a) * (float)generator.NextDouble(); }

		/// <summary>A float from 0 to 1.</summary>
		public static float value { get { return (float)generator.NextDouble(); } }

		/// <summary>A point inside the sphere of radius 1, evenly spread.</summary>
		public static Vector3 insideUnitSphere {
			get {
				while (true) {
					Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (p.sqrMagnitude <= 1f)
						return p;
				}
			}
		}
	}
}
