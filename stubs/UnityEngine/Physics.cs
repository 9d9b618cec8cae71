// Stand-in for the engine's ray casts: Ray, RaycastHit, BoxCollider and Physics.RaycastAll.
// A BoxCollider is the unit cube around its object's origin in the object's own space, so it
// moves, turns and scales with the object.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public struct Ray {
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit {
		public Vector3 point;
		public float distance;
		public Transform transform;
	}

	public class BoxCollider : Component {
	}

	public static class Physics {
		/// <summary>
		/// Every box on an active object whose layer is in layerMask that the ray enters within
		/// distance; a ray starting inside a box does not hit it.
		/// </summary>
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask) {
			var hits = new List<RaycastHit>();
			foreach (GameObject go in GameObject.all) {
				if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0 || go.GetComponent<BoxCollider>() == null)
					continue;
				Transform t = go.transform;
				Vector3 scale = t.WorldScale;
				if (scale.x == 0f || scale.y == 0f || scale.z == 0f)
					continue;
				// The ray in the box's own space; the same t reaches the same point in both spaces.
				Quaternion toLocal = Quaternion.Inverse(t.rotation);
				Vector3 o = toLocal * (ray.origin - t.position);
				Vector3 d = toLocal * ray.direction;
				o = new Vector3(o.x / scale.x, o.y / scale.y, o.z / scale.z);
				d = new Vector3(d.x / scale.x, d.y / scale.y, d.z / scale.z);
				float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
				if (!Slab(o.x, d.x, ref enter, ref exit) || !Slab(o.y, d.y, ref enter, ref exit) || !Slab(o.z, d.z, ref enter, ref exit))
					continue;
				if (enter < 0f || enter > distance)
					continue;
				RaycastHit hit = new RaycastHit();
				hit.point = ray.origin + ray.direction * enter;
				hit.distance = enter;
				hit.transform = t;
				hits.Add(hit);
			}
			return hits.ToArray();
		}

		// Narrows [enter, exit] to where the ray lies between -0.5 and 0.5 on one axis; false if nowhere.
		static bool Slab(float origin, float direction, ref float enter, ref float exit) {
			if (Math.Abs(direction) < 1e-9f)
				return origin >= -0.5f && origin <= 0.5f;
			float a = (-0.5f - origin) / direction, b = (0.5f - origin) / direction;
			enter = Math.Max(enter, Math.Min(a, b));
			exit = Math.Min(exit, Math.Max(a, b));
			return enter <= exit;
		}
	}
}
