// Stand-in for the engine's Transform: local and world pose through the parent chain, the hierarchy,
// Translate/Rotate/LookAt and lookup of children by path.
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component {
		internal List<Transform> children = new List<Transform>();
		Transform parentTransform;
		Vector3 localPos = Vector3.zero;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;

		internal Transform() { }

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }

		public Vector3 position {
			get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
			set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
			set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles {
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		internal Vector3 WorldScale {
			get { return parentTransform == null ? localScl : Vector3.Scale(parentTransform.WorldScale, localScl); }
		}

		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 p = position, s = WorldScale;
				Quaternion r = rotation;
				bool was = gameObject.activeInHierarchy;
				Detach();
				if (value != null)
					Attach(value);
				position = p;
				rotation = r;
				localScale = value == null ? s : Divide(s, value.WorldScale);
				gameObject.ActivityChanged(was);
			}
		}

		internal void Attach(Transform newParent) {
			parentTransform = newParent;
			newParent.children.Add(this);
		}

		internal void Detach() {
			if (parentTransform != null)
				parentTransform.children.Remove(this);
			parentTransform = null;
		}

		/// <summary>
		/// Private in this stub, unlike Unity, where TransformPoint is public. It applies this
		/// transform's scale, then its rotation, then its position, and hands the result up to each
		/// parent in turn.
		/// </summary>
		Vector3 TransformPoint(Vector3 p) {
			Vector3 local = localPos + localRot * Vector3.Scale(localScl, p);
			return parentTransform == null ? local : parentTransform.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 inParent = parentTransform == null ? p : parentTransform.InverseTransformPoint(p);
			return Divide(Quaternion.Inverse(localRot) * (inParent - localPos), localScl);
		}

		public Vector3 InverseTransformDirection(Vector3 direction) {
			return Quaternion.Inverse(rotation) * direction;
		}

		public void Translate(float x, float y, float z, Space relativeTo = Space.Self) {
			Vector3 v = new Vector3(x, y, z);
			position = position + (relativeTo == Space.Self ? rotation * v : v);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle) {
			localRot = localRot * Quaternion.Euler(xAngle, yAngle, zAngle);
		}

		public void Rotate(Vector3 axis, float angle) {
			localRot = localRot * Quaternion.AngleAxis(angle, axis);
		}

		public void LookAt(Transform target) {
			Vector3 direction = target.position - position;
			if (direction != Vector3.zero)
				rotation = Quaternion.LookRotation(direction, Vector3.up);
		}

		public Transform Find(string name) { return FindChild(name); }

		public Transform FindChild(string name) {
			Transform t = this;
			foreach (string part in name.Split('/')) {
				Transform next = null;
				foreach (Transform child in t.children)
					if (child.gameObject.name == part) {
						next = child;
						break;
					}
				if (next == null)
					return null;
				t = next;
			}
			return t;
		}

		static Vector3 Divide(Vector3 a, Vector3 b) {
			return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
		}
	}
}
